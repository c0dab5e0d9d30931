using UnityEngine;

// A ship's battery of guns (main or secondary): the mounts, their barrels and ammunition, and the record of its salvoes.
public class GunSource : MonoBehaviour {
	
	public bool isSecondary;
	public float gunCalibre; //inches
	public float fireForce; //muzzle velocity given to the shell
	public float maxRange;
	public Vector2 elevationRange; //x = lowest, y = highest elevation
	public bool usesGunCrews;
	
	//per mount, indexed as gunMounts
	public Transform[] gunMounts;
	public Transform[] gunBarrels;
	public Transform[] muzzleFlashes;
	public int[] numberOfBarrels;
	public int[] numberOfLoadedBarrels;
	public int[] gunsReloadStatus; //-1 = gun destroyed
	public int[] turnsToReload;
	public Vector3[] trainAngles; //x, y = firing arc, z = rest angle
	public float[] barrelDistance;
	
	public Transform[] rangeFinders; //named rf0, rf1, rf2
	public int muzzleFlashIndex;
	
	public int ammoShells;
	
	public float currentHeading;
	public float currentElevation;
	
	public int totalGunsOnTarget;
	public int totalShellsFired;
	
	//salvo history, the last seven salvoes
	public int shotsfired;
	public int totalshotsfired;
	public Vector4[] shotHistory = new Vector4[7]; //x = elevation, y = splash range
	public Vector4[] positionHistory = new Vector4[7]; //x, y = firing position
	public string[] targetFiredAt = new string[7];
	public bool[] lastShotHit = new bool[7];
}
