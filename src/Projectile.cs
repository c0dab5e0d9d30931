using UnityEngine;

// A shell, torpedo, bomb or rocket once fired. It flies (shells and bombs under gravity, torpedoes run at depth),
// detonates on a hull (Compartment.OnTriggerEnter counts alreadyHit) or on the water, opens its blastzone
// and goes back to the pool. A star shell bursts at the top of its flight and becomes a StarShell.
public class Projectile : MonoBehaviour {
	
	public int weaponType; //0 = torpedo, 1 = shell, other = bomb or rocket
	public int whichNavy;
	public Vessel firingVessel;
	public bool isLandBased;
	public bool aerial; //dropped by an aircraft
	
	public float projectileCalibre;
	public float projectileDamageModifier = 1f;
	public float projectileThroughDeck; //deck armour met on the way in
	public float projectilepitch;
	public float launchAngle;
	public bool secondaryShell;
	public bool starShell;
	public bool cameraFollowObject;
	
	public int alreadyHit; //hulls touched, counted by Compartment
	public int explodeSprite;
	public bool waterHit;
	public float timerProjectile; //torpedoes: seconds left of this turn's run
	
	public Collider shellbox;
	public Blastzone blastzone;
	public GameObject[] Explosion = new GameObject[0]; //0 = hit on a hull
	public ParticleSystem trail;
	
	//torpedoes
	public float torpedoSpeed;
	public float torpedoTotalRunTime; //run left, in units
	public float runDepth;
	public int torpdepthdirection;
	public int torpedoID;
	public Vector3 targetposition;
	public bool guidanceActive;
	public Transform torpedoGuidance;
	public bool torpedoSplash; //entry splash done (tube launched torpedoes make none)
	public bool hasTDC;
	public bool hasDetonators;
	
	private UIFunctions uifunctions;
	private bool detonated;
	private bool flare; //a star shell burst: its StarShell has taken over
	private bool runEnded; //a torpedo waiting for ActivateTorpedo
	private float gravity = 1.6f; //as UIFunctions.GetGunElevationToDistance
	private float armDistance = 1f; //clear of the firing ship before the fuze is live
	private float torpedoRunSpeed = 1.334f; //units a second: torpedoSpeed / 5 units in torpedoSpeed / 6.67 seconds
	
	void Start () {
		//a fresh flight (pooled objects come back with the last one's state)
		uifunctions = GameObject.FindWithTag("UIFunctionsObject").GetComponent<UIFunctions>();
		alreadyHit = 0;
		explodeSprite = 0;
		waterHit = false;
		projectileThroughDeck = 0f;
		detonated = false;
		flare = false;
		runEnded = false;
		shellbox.enabled = false;
		blastzone.parentprojectile = this;
		blastzone.expand = false;
		blastzone.collisionvolume.enabled = false;
		rigidbody.isKinematic = weaponType == 0; //torpedoes run themselves; the rest fly under gravity (applied here)
		rigidbody.useGravity = false;
		StarShell flareScript = GetComponent<StarShell>();
		if (flareScript != null) {
			flareScript.enabled = false;
		}
		if (weaponType == 0) {
			timerProjectile = -1f; //first run: set on the first step, from the speed its launcher gives it
		}
		if (trail) {
			trail.Play();
		}
	}
	
	void FixedUpdate () {
		if (flare) {
			return;
		}
		// The fuze stays off near the firing ship. It is never re-armed after detonation or while
		// a torpedo waits for its next turn.
		if (!shellbox.enabled && !detonated && !runEnded && (firingVessel == null || Vector3.Distance(transform.position, firingVessel.transform.position) > armDistance)) {
			shellbox.enabled = true;
		}
		
		if (detonated) {
			// The pooled object stays put until the blastzone has finished expanding.
			if (!blastzone.expand) {
				if (weaponType == 0) {
					EndRun(true);
				} else {
					Finish();
				}
			}
			return;
		}
		
		if (weaponType == 0) {
			TorpedoRun();
			return;
		}
		
		if (alreadyHit > 0) {
			Detonate();
			return;
		}
		
		// The sea surface is y = 1000. Clamping there puts the splash and blast at the waterline.
		if (transform.position.y < 1000f) {
			waterHit = true;
			transform.position = new Vector3(transform.position.x, 1000f, transform.position.z);
			uifunctions.database.CreateImpactEffect(projectileCalibre, transform.position);
			Detonate();
			return;
		}
		
		//fall, and point along the flight
		Vector3 velocity = rigidbody.velocity;
		velocity.y -= gravity * Time.deltaTime;
		rigidbody.velocity = velocity;
		transform.LookAt(transform.position + velocity);
		
		if (starShell && velocity.y <= 0f) {
			Burst();
			return;
		}
		
		//keep a fast shell from passing through a hull between two physics steps: it stops just inside what it meets
		Vector3 step = velocity * Time.deltaTime;
		RaycastHit hit;
		if (shellbox.enabled && Physics.Raycast(transform.position, step.normalized, out hit, step.magnitude)) {
			// Backing off by one step lets the physics step that follows this FixedUpdate carry
			// the shell exactly to the hit point, plus 0.01 inside it. With step (0,0,3), it is
			// placed 3 units short and ends 0.01 past the surface.
			transform.position = hit.point + step.normalized * 0.01f - step;
		}
	}
	
	void TorpedoRun () {
		blastzone.collisionvolume.enabled = false; //closed until the warhead goes off
		if (timerProjectile == -1f) {
			timerProjectile = torpedoSpeed / 6.67f; //first run, as ActivateTorpedo gives each later turn
		}
		
		// At 100 or more the torpedo is a dud and runs on after touching a hull.
		if (alreadyHit > 0 && explodeSprite < 100) { //100 = dud
			Detonate();
			return;
		}
		
		if (timerProjectile <= 0f) {
			// runEnded makes EndRun count this torpedo only once per turn. It is cleared only when
			// ActivateTorpedo refills the timer.
			if (!runEnded) {
				runEnded = true;
				EndRun(torpedoTotalRunTime <= 0f);
			}
			return;
		}
		runEnded = false;
		timerProjectile -= Time.deltaTime;
		
		Vector3 pos = transform.position;
		if (torpedoTotalRunTime <= 0f) { //run out: it sinks
			// A sinking torpedo ends its turn within half a second. EndRun then gets finished =
			// true, since no run is left.
			timerProjectile = Mathf.Min(timerProjectile, 0.5f);
			transform.position = new Vector3(pos.x, pos.y - 0.02f * Time.deltaTime, pos.z);
			return;
		}
		
		//depth keeping
		float newY = pos.y + torpdepthdirection * 0.1f * Time.deltaTime;
		// Stops at runDepth instead of overshooting it, for either direction of travel.
		if ((torpdepthdirection < 0 && newY < runDepth) || (torpdepthdirection > 0 && newY > runDepth)) {
			newY = runDepth;
		}
		transform.position = new Vector3(pos.x, newY, pos.z);
		if (!torpedoSplash && newY < 1000f) {
			uifunctions.database.CreateImpactEffect(1f, new Vector3(pos.x, 1000f, pos.z));
			torpedoSplash = true;
		}
		
		//gyro: turn onto the set bearing
		if (guidanceActive) {
			torpedoGuidance.position = transform.position;
			torpedoGuidance.LookAt(new Vector3(targetposition.x, transform.position.y, targetposition.z));
			float angle = torpedoGuidance.eulerAngles.y - transform.eulerAngles.y;
			// Wraps the difference into -180..180 so the torpedo turns the short way. Guidance at
			// 10° and heading at 350° gives -340, wrapped to +20.
			if (angle > 180f) {
				angle -= 360f;
			} else if (angle < -180f) {
				angle += 360f;
			}
			// 45 degrees a second.
			float maxTurn = 45f * Time.deltaTime;
			// Once the remaining error fits in one step's turn, this step's turn lands on the
			// bearing, so the gyro can switch off.
			if (Mathf.Abs(angle) <= maxTurn) {
				guidanceActive = false;
			}
			transform.Rotate(new Vector3(0, Mathf.Clamp(angle, -maxTurn, maxTurn), 0), Space.World);
		}
		
		float run = torpedoRunSpeed * Time.deltaTime;
		transform.Translate(0, 0, run, Space.Self);
		torpedoTotalRunTime -= run;
	}
	
	//the warhead goes off where it is
	void Detonate () {
		detonated = true;
		// Held still and kinematic, it stays where it went off while the blastzone opens.
		rigidbody.velocity = Vector3.zero;
		rigidbody.isKinematic = true;
		shellbox.enabled = false;
		if (!waterHit && Explosion.Length > 0) {
			ObjectPoolManager.CreatePooled(Explosion[0], transform.position, Quaternion.identity);
		}
		if (weaponType == 1 && cameraFollowObject && firingVessel != null) {
			//splash range for the gunnery history
			GunSource guns = firingVessel.gunSource;
			if (secondaryShell) {
				guns = firingVessel.secondaryGunSource;
			}
			// Records the splash range in the current shot's entry, indexed by shotsfired.
			guns.shotHistory[guns.shotsfired].y = Vector3.Distance(firingVessel.transform.position, transform.position);
		}
		blastzone.projectileCalibre = projectileCalibre;
		blastzone.projectileThroughDeck = projectileThroughDeck;
		// Blast size scales with calibre: calibre 15 gives 0.3.
		blastzone.Open(projectileCalibre / 50f);
	}
	
	//a star shell lights at the top of its flight and hangs as a flare
	void Burst () {
		rigidbody.velocity = Vector3.zero;
		rigidbody.isKinematic = true;
		shellbox.enabled = false;
		flare = true;
		// Only star shells reach here, and they must carry a StarShell component.
		GetComponent<StarShell>().enabled = true;
		if (cameraFollowObject) {
			GameDataManager.ActionDone = true;
		}
	}
	
	void Finish () {
		if (cameraFollowObject) {
			GameDataManager.ActionDone = true;
		}
		ObjectPoolManager.DestroyPooled(gameObject);
	}
	
	//a torpedo's run for this turn is over; all runs over ends the wait for torpedoes
	void EndRun (bool finished) {
		CombatAI combatai = uifunctions.combatai;
		combatai.torpsDone++;
		// The torpedo that brings the count to the total in the water ends the wait.
		if (combatai.torpsDone >= combatai.totalTorpsinWater) {
			GameDataManager.ActionDone = true;
		}
		
		if (!finished) {
			shellbox.enabled = false;
			if (trail) {
				trail.Stop();
			}
			return; //till ActivateTorpedo next turn
		}
		
		if (aerial) {
			if (whichNavy == 0) {
				uifunctions.aircraftmanager.alliesAerialTorpsUsed[torpedoID] = true;
			} else {
				uifunctions.aircraftmanager.axisAerialTorpsUsed[torpedoID] = true;
			}
		} else {
			// Ship-launched torpedoes need firingVessel set when they finish.
			firingVessel.torpedoSource.torpedoSlotsUsed[torpedoID] = true;
		}
		ObjectPoolManager.DestroyPooled(gameObject);
	}
}
