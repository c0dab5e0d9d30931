using UnityEngine;

// A pattern of depth charges, hedgehog or squid bombs once dropped. It sinks to dcExplodeDepth; there its charges
// go off (explodeSprite 10) and open their blastzones (named dcblastzone), which Compartment.OnTriggerEnter reads.
// Hedgehog bombs (children named allies_hedgehog) have no blastzone: they burst only on touching a hull.
public class Projectile_DepthCharge : MonoBehaviour {
	
	public float dcExplodeDepth;
	public int explodeSprite; //10 = exploded
	public Blastzone[] blastzones = new Blastzone[0]; //none for hedgehog bombs
	
	private UIFunctions uifunctions;
	private float sinkSpeed = 0.1f; //units a second
	
	void Start () {
		uifunctions = GameObject.FindWithTag("UIFunctionsObject").GetComponent<UIFunctions>();
		explodeSprite = 0;
		for (int i = 0; i < transform.childCount; i++) {
			transform.GetChild(i).gameObject.SetActive(true); //bombs and blasts a hull switched off last time
		}
		foreach (Blastzone zone in blastzones) {
			zone.parentdcprojectile = this;
			zone.collisionvolume.enabled = false;
		}
	}
	
	void FixedUpdate () {
		if (explodeSprite != 10) {
			Vector3 pos = transform.position;
			if (pos.y - sinkSpeed * Time.deltaTime > dcExplodeDepth) {
				transform.position = new Vector3(pos.x, pos.y - sinkSpeed * Time.deltaTime, pos.z);
				return;
			}
			transform.position = new Vector3(pos.x, dcExplodeDepth, pos.z);
			Explode();
			return;
		}
		
		//wait for the blasts; a compartment switches off a blastzone once it has taken it
		foreach (Blastzone zone in blastzones) {
			if (zone.gameObject.activeSelf && zone.expand) {
				return;
			}
		}
		GameDataManager.ActionDone = true;
		ObjectPoolManager.DestroyPooled(gameObject);
	}
	
	void Explode () {
		explodeSprite = 10;
		if (blastzones.Length == 0) {
			return;
		}
		ObjectPoolManager.CreatePooled(uifunctions.database.depthcharge[0], transform.position, Quaternion.identity);
		ObjectPoolManager.CreatePooled(uifunctions.database.depthcharge[1], new Vector3(transform.position.x, 1000f + 0.03f, transform.position.z), Quaternion.identity);
		foreach (Blastzone zone in blastzones) {
			zone.Open(zone.projectileCalibre / 40f); //the charge's own calibre, from the inspector
		}
	}
}
