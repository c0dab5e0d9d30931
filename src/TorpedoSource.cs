using UnityEngine;

// A ship's torpedo launchers: their tubes, the torpedoes on board, the salvo being set and the torpedoes in the water.
public class TorpedoSource : MonoBehaviour {
	
	public float torpedoRange; //a run of torpedoRange / 4 / 75.13 units
	public float torpedoSpeed; //knots
	public bool flipTubes;
	
	//per launcher, indexed as torpedoLaunchers (named torpf, torpr, torpd, torphp, torphs)
	public Transform[] torpedoLaunchers;
	public int[] numberOfTubes;
	public int[] numberOfLoadedTubes;
	public int[] torpedoReloadStatus;
	public int[] turnsToReload;
	
	public int currentTorpsOnBoard; //spare torpedoes, not in the tubes
	
	public float currentHeading;
	public float currentElevation;
	
	//the salvo being set, one entry per torpedo marked
	public int torpedoNumber;
	public GameObject[] torpedoLines = new GameObject[0];
	public float[] torpedoBearings = new float[0];
	public int[] torpedoTypePattern = new int[0];
	public int[] torpedoSourcePattern = new int[0]; //launcher each torpedo leaves from
	public Vector3[] torpedoTargetLocations = new Vector3[0];
	public bool[] torpedoSubTarget = new bool[0];
	
	//torpedoes fired, by torpedoID
	public int torpedoNumberActive;
	public int totalTorpedoesFired;
	public Projectile[] torpedoesInWater = new Projectile[0];
	public bool[] torpedoSlotsUsed = new bool[0]; //true once the torpedo has run out or hit
	public bool alreadychecked;
	
	private int firedCounted; //totalTorpedoesFired when the salvo was last reset
	
	//loads the tubes from the torpedoes on board at the start of a battle
	public void InitialLoadTubes () {
		int total = currentTorpsOnBoard;
		int salvo = 0;
		numberOfLoadedTubes = new int[numberOfTubes.Length];
		torpedoReloadStatus = new int[numberOfTubes.Length];
		for (int i = 0; i < numberOfTubes.Length; i++) {
			int load = Mathf.Min(numberOfTubes[i], currentTorpsOnBoard);
			numberOfLoadedTubes[i] = load;
			currentTorpsOnBoard -= load;
			salvo += numberOfTubes[i];
		}
		
		torpedoNumber = 0;
		torpedoNumberActive = 0;
		totalTorpedoesFired = 0;
		firedCounted = 0;
		
		torpedoLines = new GameObject[salvo + 1];
		torpedoBearings = new float[salvo + 1];
		torpedoTypePattern = new int[salvo + 1];
		torpedoSourcePattern = new int[salvo + 1];
		torpedoTargetLocations = new Vector3[salvo + 1];
		torpedoSubTarget = new bool[Mathf.Max(salvo, total) + 1];
		torpedoesInWater = new Projectile[total + 1];
		torpedoSlotsUsed = new bool[total + 1];
	}
	
	//clears the salvo; torpedoes marked but never fired go back into their tubes
	public void ResetTorpedoTubes () {
		if (totalTorpedoesFired == firedCounted) {
			for (int i = 0; i < torpedoNumber; i++) {
				int tube = torpedoSourcePattern[i];
				if (numberOfLoadedTubes[tube] < numberOfTubes[tube]) {
					numberOfLoadedTubes[tube]++;
				}
			}
		}
		firedCounted = totalTorpedoesFired;
		torpedoNumber = 0;
		for (int i = 0; i < torpedoSubTarget.Length; i++) {
			torpedoSubTarget[i] = false;
		}
	}
}
