using UnityEngine;

// An aircraft on an attack run. It is spawned over the aim point facing away from the attack; it flies out, turns
// and comes back along the attack bearing. The player's aircraft drops on the bomb release (DropBomb), others at the
// aim point; one that overflies without dropping jettisons (forcedrop). Ships' anti-aircraft fire may bring it down.
public class Aircraft : MonoBehaviour {
	
	public int whichNavy;
	public Projectile projectile; //the ordnance carried: a disabled child, copied live when dropped
	public Vessel takeoffVessel; //carrier, or null for land-based aircraft
	public float startcameradist = 2f;
	
	public float flightSpeed = 1.3f; //units a second
	public float approachDistance = 8f;
	public float releaseDistance = 0.25f; //release offered within this of the aim point
	public float torpedoRelease = 3.3f; //a torpedo is dropped this far (1,000 yards) short of the aim point
	public float timerLong; //seconds it may stay over the battle
	
	public bool bombsAway;
	public bool forcedrop;
	public bool goingDown;
	
	private UIFunctions uifunctions;
	private Vector3 aimPoint;
	private bool aaChecked;
	private bool gone;
	
	void Start () {
		uifunctions = GameObject.FindWithTag("UIFunctionsObject").GetComponent<UIFunctions>();
		timerLong = 40f;
		bombsAway = false;
		forcedrop = false;
		goingDown = false;
		aaChecked = false;
		gone = false;
		projectile.enabled = false; //carried: it does not fly of itself
		projectile.gameObject.SetActive(true);
		projectile.shellbox.enabled = false;
		projectile.blastzone.collisionvolume.enabled = false;
		projectile.rigidbody.isKinematic = true; //carried
		rigidbody.isKinematic = true; //it flies itself
		if (whichNavy == GameDataManager.playerNavy) {
			GameDataManager.playerinair++;
		} else {
			GameDataManager.enemyinair++;
		}
		
		aimPoint = transform.position;
		transform.Translate(Vector3.forward * approachDistance, Space.Self);
		transform.Rotate(0, 180, 0);
		if (projectile.weaponType != 0) { //bombs fall ahead: release short of the aim point
			aimPoint -= transform.forward * flightSpeed * Mathf.Sqrt(2f * (transform.position.y - 1000f) / 1.6f);
		} else { //a torpedo runs in from its release point
			aimPoint -= transform.forward * torpedoRelease;
		}
	}
	
	void FixedUpdate () {
		timerLong -= Time.deltaTime;
		
		if (goingDown) {
			transform.Translate(Vector3.forward * flightSpeed * Time.deltaTime, Space.Self);
			transform.Translate(Vector3.down * flightSpeed * Time.deltaTime, Space.World);
			if (transform.position.y < 1000f) {
				uifunctions.database.CreateImpactEffect(5f, new Vector3(transform.position.x, 1000f, transform.position.z));
				KillAircraft();
			}
			return;
		}
		
		transform.Translate(Vector3.forward * flightSpeed * Time.deltaTime, Space.Self);
		if (timerLong <= 0f) {
			KillAircraft(); //out of time: leaves the battle
			return;
		}
		if (bombsAway) {
			return;
		}
		
		Vector3 toAim = new Vector3(aimPoint.x - transform.position.x, 0f, aimPoint.z - transform.position.z);
		if (toAim.magnitude < releaseDistance) {
			if (!aaChecked) {
				aaChecked = true;
				AntiAircraftFire();
				if (goingDown) {
					return;
				}
			}
			if (whichNavy == GameDataManager.playerNavy) {
				if (!GameDataManager.dropbomb) {
					GameDataManager.dropbomb = true;
					uifunctions.BombRelease.StartTransition("Bring In Forward");
				}
			} else if (Vector3.Dot(toAim, transform.forward) <= 0f) {
				DropOrdnance(); //over the release point
			}
		} else if (Vector3.Dot(toAim, transform.forward) < 0f) {
			forcedrop = true; //overflown without a release
			DropOrdnance();
		}
	}
	
	//the ships of the other side within range shoot at it, once, as it comes over the aim point
	void AntiAircraftFire () {
		Vessel[] ships = GameDataManager.enemyvesselsonlevel;
		if (whichNavy != GameDataManager.playerNavy) {
			ships = GameDataManager.playervesselsonlevel;
		}
		foreach (Vessel ship in ships) {
			if (!ship.isSinking && !ship.submerged && Vector3.Distance(ship.transform.position, transform.position) < approachDistance) {
				if (Random.value * 100f < ship.shipData.antiAircraftValues.z) {
					goingDown = true;
				}
			}
		}
	}
	
	//releases the ordnance: a live copy of the one carried
	public void DropOrdnance () {
		if (bombsAway || goingDown) {
			return;
		}
		bombsAway = true;
		timerLong = Mathf.Min(timerLong, 3f); //then it flies off
		GameObject ordnance = ObjectPoolManager.CreatePooled(projectile.gameObject, projectile.transform.position, transform.rotation);
		projectile.gameObject.SetActive(false);
		
		Projectile dropped = ordnance.GetComponent<Projectile>();
		dropped.enabled = true;
		dropped.whichNavy = whichNavy;
		dropped.firingVessel = takeoffVessel;
		dropped.isLandBased = takeoffVessel == null;
		dropped.aerial = true;
		dropped.cameraFollowObject = true;
		dropped.projectileCalibre = projectile.projectileCalibre; //as carried (a pooled copy may hold its last flight's)
		dropped.torpedoSpeed = projectile.torpedoSpeed;
		dropped.torpedoTotalRunTime = projectile.torpedoTotalRunTime;
		
		if (dropped.weaponType != 0) {
			ordnance.rigidbody.velocity = transform.forward * flightSpeed;
			return;
		}
		
		//a torpedo: into the water on the attack bearing, to run with the others
		ordnance.transform.position = new Vector3(ordnance.transform.position.x, 1000f, ordnance.transform.position.z);
		ordnance.transform.rotation = Quaternion.Euler(0, transform.eulerAngles.y, 0);
		dropped.runDepth = 999.98f;
		dropped.torpdepthdirection = -1;
		dropped.guidanceActive = false;
		
		AircraftManager aircraftmanager = uifunctions.aircraftmanager;
		if (whichNavy == 0) {
			dropped.torpedoID = aircraftmanager.alliesTorpNumber;
			aircraftmanager.alliesAerialTorps[dropped.torpedoID] = dropped;
			aircraftmanager.alliesAerialTorpsUsed[dropped.torpedoID] = false;
			aircraftmanager.alliesTorpNumber++;
		} else {
			dropped.torpedoID = aircraftmanager.axisTorpNumber;
			aircraftmanager.axisAerialTorps[dropped.torpedoID] = dropped;
			aircraftmanager.axisAerialTorpsUsed[dropped.torpedoID] = false;
			aircraftmanager.axisTorpNumber++;
		}
		uifunctions.combatai.totalTorpsinWater++;
	}
	
	//the aircraft is gone from the battle (shot down, crashed or flown off)
	public void KillAircraft () {
		if (gone) {
			return;
		}
		gone = true;
		if (whichNavy == GameDataManager.playerNavy) {
			GameDataManager.playerinair--;
		} else {
			GameDataManager.enemyinair--;
		}
		if (!bombsAway) {
			GameDataManager.ActionDone = true; //no ordnance will end the action
		}
		ObjectPoolManager.DestroyPooled(gameObject);
	}
}
