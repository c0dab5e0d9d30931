/*
 * Sets up and runs one ship in a turn-based naval battle. Start seeds the ship's speeds, the
 * action flags in capableactions, ammunition and saved damage from campaign or mission data.
 * FixedUpdate floats the hull on its buoyancy compartments, handles sleeping, sinking and
 * capsizing, and animates wake, tracers and bow wave. Update dives or surfaces submarines between
 * depthTiers and plays out a timed move whenever moveAhead is set. Moves share state through
 * shipSpeed.z (the speed carried from move to move), aheadtimer (seconds spent in the current
 * move) and combatai.shipsMoving, and the last ship to finish hands control on through
 * GameDataManager.ActionDone and PlayersTurn. Physics stays off after SleepVessel until WakeVessel
 * is called.
 */
using UnityEngine;

public class Vessel : MonoBehaviour {
	
	public UIFunctions uifunctions;
	
	public int shipID;
	public DamageSystem damagesystem;
	
	//Offensive Instruments on Ship
	public bool hasGuns;
	public GunSource gunSource;
	public bool hasSecondaryGuns;
	public GunSource secondaryGunSource;
	public bool hasTorpedoes;
	public TorpedoSource torpedoSource;
	public bool isSubmarine;
	public SubmarineFunctions submarineFunctions;
	
	public int[] equipmentlist = new int[40];
	
	public bool hasAirWings;
	public AirwingSource airwingsource;
	
	public ShipData shipData;
	public bool playercontrolled;
	
	public Vector3 shipSpeed; //carries the ship's static speed and current speeds
	/// <summary>
	/// AI steering input. x replaces the rudder-based turn value for AI ships; after a move's first
	/// frame, y multiplies shipSpeed.z.
	/// </summary>
	public Vector3 navdata;
	
	/// <summary>
	/// Start sets this to 1000. It is the base water line that the flooding term in FixedUpdate
	/// raises.
	/// </summary>
	public float waterLevel;
	/// <summary>
	/// Start sets this to 0.08. It scales how far total flooding lifts the effective water line.
	/// </summary>
	public float damageBouyancy;
	/// <summary>
	/// Divides a compartment's depth below the water line, so a depth of one unit gives that
	/// compartment its full share of lift.
	/// </summary>
	private float floatHeight = 1f;
	private float bounceDamp = 0.05f;
	public Vector2 sinkingparameters;
	/// <summary>
	/// Start derives this from hull length and beam. FixedUpdate divides it into the mesh roll
	/// amount, so bigger hulls sway less.
	/// </summary>
	public float compartmentvolume;
	
	public Vector3 centerOfMassOffset;
	
	public bool gunsaimed; //if the guns are aimed at the current target when moving - if they are, then the random rotation modifier is turned off to avoid shots missing
	
	public float gunmodifier;
	
	/// <summary>
	/// Each entry receives its own buoyancy force in FixedUpdate and is reset and given a maximum
	/// damage value in Start.
	/// </summary>
	public Compartment[] bouyancyCompartments;
	
	public bool isCapsizing;
	public bool isSinking;
	public float sinkModifier;
	
	public bool moveAhead;
	
	public float aheadModifier;
	
	public float rudderModifier;
	
	public bool detected;
	public bool submerged;
	
	public bool surfacing; //surfacing and diving re-assigned at subfunctions
	public bool diving;
	
	public float newXLocation;
	
	public float lookDistance;
	
	public float vesselTotalDamage;
	public float vesselTotalFlooding;
	public float vesselPropulsionDamage;
	public float vesselTotalSuperstructureDamage;
	
	public ParticleEmitter tracerEmitter;
	public Transform tracertarget;
	
	public int turnNumber;
	
	public int whichNavy;
	
	public bool lastShotHit;
	
	public int lastActionTaken;
	
	public bool isSleeping;
	/// <summary>
	/// WakeVessel loads it with a duration; FixedUpdate counts it down and puts the vessel to sleep
	/// once it is zero or below.
	/// </summary>
	public float sleepTimer;
	
	/// <summary>
	/// Makes sure FixedUpdate wakes a damaged, surfaced, sleeping submarine once per lifetime.
	/// </summary>
	public bool doonce;
	
	public Rigidbody vesselRigidbody;
	/// <summary>
	/// Amount added to the centre-of-mass height while capsizing. It grows by 0.001 per second up
	/// to 0.4.
	/// </summary>
	public float capsizevalue;
	
	public int atomichits;
	public GameObject ijnDepthCharge;
	
	public float bouyancymodifier;
	public bool maglasthit;
	public bool closinggunrange;
	public int takenaction;
	public int torpsfired;
	/// <summary>
	/// Seconds elapsed in the current move. Zero marks a move's first frame, when the move speed is
	/// computed.
	/// </summary>
	public float aheadtimer;
	
	public Transform meshHolder;
	
	public bool sinknotice;
	public bool flightdecknotice;
	
	//Animation variables
	public GameObject wakeObject;
	public SkinnedMeshRenderer wakeRenderer;
	public Transform[] wakebones;
	public ParticleSystem bowwave;
	
	public bool wakeMoving;
	
	/// <summary>
	/// Set to -1 while diving and 1 while surfacing. FadeWake darkens the wake only for -1.
	/// </summary>
	public int wakedirection;
	public float wakeSpeed;
	
	public float wakeuvOffset;
	
	public bool hasProps;
	public GameObject propsCav;
	public ParticleSystem cavBubbles;
	public Transform[] props;
	public AudioSource engineSound;
	public Vector3 propParameters;
	
	public Vector4 lastSliderValues;
	public float CurrentElevation;
	public float CurrentHeading;
	public float CurrentAircraftElevation;
	public float CurrentAircraftHeading;
	public float RudderAngle;
	public int Telegraphvalue; // 0 - full reverse, 1 - half/slow reverse, 2 - stop, 3 - slow ahead, 4 - half ahead, 5 - full ahead
	public int lastPlayerSlotAttacked;
	
	public bool forcedmove;
	
	public int vesselNumberofMoves;
	/// <summary>
	/// Holds the last saved ground positions as (x, z). SaveShipPosition fills it from index 1 and
	/// shifts it once 39 is passed, so it needs at least 40 slots.
	/// </summary>
	public Vector2[] vesselPositionHistory;
	
	public bool inConvoy;
	public Vessel[] convoy;
	
	public float wakeRotationMod;
	
	public Transform[] bMarkers;
	/// <summary>
	/// Counts position saves made part-way through a compressed or smoking move. Each save is due
	/// once aheadtimer passes one base move length times this count.
	/// </summary>
	public int numberOfMoves;
	
	/// <summary>
	/// Per-action availability flags indexed by action number, set in Start from guns, torpedoes,
	/// air wings, depth charges, class and mark2.
	/// </summary>
	public bool[] capableactions = new bool[23];
	
	public Vessel lastTarget;
	public int lastTargetVesselIndex;
	public int turnsOnTarget;
	public string lastTargetName;
	
	/// <summary>
	/// Sign of the last change to shipSpeed.z: 1 when speeding up, -1 when slowing, 0 when
	/// unchanged.
	/// </summary>
	public int speedDirection;
	
	/// <summary>
	/// Target local height of the bow wave, never above 0. The more speed falls below shipSpeed.y,
	/// the lower it sits.
	/// </summary>
	public float bowwaveHeight;
	public float wakeMultiplier;
	/// <summary>
	/// Direction Update slews the bow wave and wake multiplier: -1 down, 1 up, 0 hold.
	/// </summary>
	public int bowwavedirection;
	
	public Transform[] tracerpos;
	
	public float turnModifier;
	public float currentTurnModifier;
	public bool damageTakenThisCombat;
	
	public Vector2 shotHistoryData;
	
	
	
	
	
	/// <summary>
	/// When GameDataManager.startRender is set, only speeds and the bow wave are set and Start
	/// returns early. Otherwise it resets all combat state, loads ammo and saved damage, and then
	/// runs the shared tail: the mission override, the turn modifier and the unlocks that depend on
	/// mark2.
	/// </summary>
	public void Start () {
		shotHistoryData = Vector2.zero;
		lastTargetVesselIndex = -1;
		wakeRenderer.material.SetColor("_Color", Environment.whiteLevel); //sets the wake's color to be the same as the vessel (depends on time of day)
		// The scroll rate is divided by the parent's world x scale, so scaled ships show the same
		// apparent flow. With a scale of 2, for example, the value is 0.0075.
		wakeRenderer.material.SetFloat("_ScrollX",.015f * (1f/wakeRenderer.gameObject.transform.parent.transform.lossyScale.x));
		bowwave.startColor = Environment.whiteLevel; //sets the bow wave's color to be the same as the vessel as well
		
		
		//set ship speed first
		if (GameDataManager.startRender) {
			// x is the rated speed, y is a tenth of it and z, the current speed, starts at three
			// quarters of y. For a rated speed of 30 this gives 30, 3 and 2.25.
			shipSpeed.x = shipData.speed;
			shipSpeed.y = shipSpeed.x / 10;
			shipSpeed.z = shipSpeed.y * .75f;
			
			// The ratio z / (x/10) is current speed over y. For 2.25 over 3 the height is (-1 +
			// 0.75) * 0.1 = -0.025, and the wake multiplier below becomes (0.1 - 0.025) * 10 =
			// 0.75.
			bowwaveHeight = ((-1f + shipSpeed.z / (shipSpeed.x / 10)) * .1f);
			
			if (bowwaveHeight > 0){
				bowwaveHeight = 0f; //means low bow waves
			}
			wakeRenderer.material.SetFloat("_MMultiplier",(0.1f+bowwaveHeight)*10f);
			bowwave.transform.localPosition = new Vector3(0f,bowwaveHeight,bowwave.transform.localPosition.z);
			return;
		} else {
			// -0.025 is the height the formula gives when z is 0.75 of y, the starting ratio of
			// player ships.
			bowwaveHeight = -0.025f;
		
			if (bowwaveHeight > 0){
				bowwaveHeight = 0f; //means low bow waves
			}
			wakeRenderer.material.SetFloat("_MMultiplier",(0.1f+bowwaveHeight)*10f);
			bowwave.transform.localPosition = new Vector3(0f,bowwaveHeight,bowwave.transform.localPosition.z);
			Telegraphvalue = 4; //4 is half speed ahead and start the game out this way
			waterLevel = 1000;
			
			turnsOnTarget = 0;
			
			//set the ship's center of mass
			centerOfMassOffset = new Vector3(0,-.01f,0);
			
			forcedmove = false;
			
			// Scales how strongly turning bends the wake. A length of 150 gives 0.405 + 0.6875 =
			// 1.0925.
			wakeRotationMod = (0.0027f * shipData.length) + 0.6875f;
			
			if (!isSubmarine) {
					//move ship up
				transform.position = new Vector3(transform.position.x,1000,transform.position.z);
			}
			
			//game settings
			
			uifunctions = GameObject.FindWithTag("UIFunctionsObject").GetComponent("UIFunctions") as UIFunctions;
		
			//set ship speed
			if (whichNavy != GameDataManager.playerNavy) {
				// Enemy surface ships start at the combat AI's shared globalSpeed / 10. Submarines
				// and player ships start at 0.75 of y.
				if (!isSubmarine) {
					shipSpeed.x = shipData.speed;
					shipSpeed.y = shipSpeed.x / 10;
					shipSpeed.z = uifunctions.combatai.globalSpeed/10;
				} else {
					shipSpeed.x = shipData.speed;
					shipSpeed.y = shipSpeed.x/10;
					shipSpeed.z = shipSpeed.y * .75f;
				}
			} else {
				shipSpeed.x = shipData.speed;
				shipSpeed.y = shipSpeed.x / 10;
				shipSpeed.z = shipSpeed.y * .75f;
			}
		
		//damage setup for each ship here, we use this before the mesh damage because if this occurs, we wont need to run mesh damage at all
		
			if (GameDataManager.chainMode) {
				// The XP rank is refreshed in chain mode and in the campaign, where neither
				// mission nor chain mode is set. Pure mission mode keeps the rank already in
				// shipData.
				shipData.shipXPRank = uifunctions.GetShipXPBonus(shipData.rosterIndex,uifunctions.dynamiccampaign.playerXP[shipData.rosterIndex]);
			} else if (!GameDataManager.missionMode) {
				shipData.shipXPRank = uifunctions.GetShipXPBonus(shipData.rosterIndex,uifunctions.dynamiccampaign.playerXP[shipData.rosterIndex]);
			}
		
			shipData.collidedVessel = null;
			// A hull 150 long and 15 wide gives 2250 / 15 + 300 = 450.
			compartmentvolume = ((shipData.length * shipData.beam) / 15) + 300;
			
			if (hasGuns) {
				capableactions[0] = true; //fire on surface target
				capableactions[1] = true; //fire on land target
				capableactions[4] = false;//fire illumination shells
				// Illumination shells are allowed only at night, and then only with a primary
				// calibre under 9 or with secondary guns.
				if (GameDataManager.isNight) {
					if (gunSource.gunCalibre < 9) {
						capableactions[4] = true;
					} else if (hasSecondaryGuns) {
						capableactions[4] = true;
					}
				}
			}
			
			if (hasSecondaryGuns) {
				capableactions[2] = true; //fire on surface a target
				capableactions[3] = true; //AA guns
			}
			
			if (hasTorpedoes) {
				capableactions[5] = true; //admiral can fire torpedo salvos
			}
			
			if (hasAirWings) {
				capableactions[15] = true;//now turn this action on
				airwingsource.HideAirwing();
			}
			
			if (shipData.hasDepthCharges) {
				capableactions[10] = true; //drop depth charges
			}
			
			capableactions[23] = true;//anyone can flee combat unless stated otherwise
			
			flightdecknotice = false;
			CurrentAircraftElevation = 0.5f;
			CurrentAircraftHeading = 0.5f;
			
			lastActionTaken = 0;
			// Gunless ships default to action 23 and the "Type XXI" class to action 5. All other
			// ships default to 0.
			if (!hasGuns) {
				lastActionTaken = 23;
			} else if (shipData.shipclass == "Type XXI") {
				lastActionTaken = 5;
			}
			
			sinknotice = false;
			aheadtimer = 0f;
			
			torpsfired = 0;
			
			audio.volume = GameDataManager.currentvolume;
			
			// Random value in [0, 0.08], fixed for this ship's life.
			bouyancymodifier = Random.value * 0.08f;
			
			closinggunrange = false;
			gunsaimed = false;
			
			atomichits = 0;
		
			
			detected = true; //ship in view
		
			
			// AdjustProps multiplies by 10, so passing speed / 10 drives the props at the rated
			// speed.
			AdjustProps(shipData.speed / 10);
		
			sinkModifier = 0f;
			capsizevalue = 0f;
			
			int childs = transform.childCount;
		
			// Re-activates each direct child object in case an earlier battle left some of them
			// off.
			for (int i = 0; i < childs;i++) {
				transform.GetChild(i).active = true;
			}
		
			isCapsizing = false;
			capsizevalue = 0;
			isSinking = false;
			//new: ship hp and return values reset
			vesselTotalDamage = 0f;
			vesselTotalFlooding = 0f;
			vesselPropulsionDamage = 0f;
			vesselTotalSuperstructureDamage = 0f;
		
			damageBouyancy = 0.08f;
			
			tracerEmitter.emit = false;
			
			turnNumber = 0;
			
			lastShotHit = false;
			
			navdata = new Vector3(0,0,0);
			
			RudderAngle = 0; //used for when ships stop - straitens the rudder
			
			moveAhead = false;
			
			// Every compartment starts dry, afloat and unburnt. Its lowest Y starts at its own
			// height.
			for(int i = 0; i < bouyancyCompartments.Length; i++) {
				bouyancyCompartments[i].lowestYValue = bouyancyCompartments[i].compartmentHeight;
				bouyancyCompartments[i].isSinking = false;
				bouyancyCompartments[i].isCapsizing = false;
				bouyancyCompartments[i].isBurning = false;
				
				bouyancyCompartments[i].floodingAmount = 0f;
				
				// Maximum damage depends on the compartment's name: 0.09 for the "11", "12", "51"
				// and "52" group, 0.315 for the "2x" and "4x" group and 0.9 for "31" and "32". Any
				// other name keeps its current value.
				if (bouyancyCompartments[i].name == "11" || bouyancyCompartments[i].name == "12" || bouyancyCompartments[i].name == "51" || bouyancyCompartments[i].name == "52") { 
					bouyancyCompartments[i].compartmentMaximumDamage = .09f;
				} else if (bouyancyCompartments[i].name == "21" || bouyancyCompartments[i].name == "22" || bouyancyCompartments[i].name == "41" || bouyancyCompartments[i].name == "42") {
					bouyancyCompartments[i].compartmentMaximumDamage = .315f;
				} else if (bouyancyCompartments[i].name == "31" || bouyancyCompartments[i].name == "32") {
					bouyancyCompartments[i].compartmentMaximumDamage = .9f;
				}
				
			}
			
			cavBubbles.startColor = Environment.whiteLevel;
			cavBubbles.Play();
			
			//set invisible on spawn until we are told to do other wise
			damagesystem.SetMeshes(0);
		
			// Submarines spawn at depth tier 1, undetected and submerged, with a random yaw within
			// ±30 degrees, no wake, no bow wave and no crew. The periscope wave plays and the
			// periscope is raised to periscopeHeight.
			if (shipData.isSubmarine) {
				submerged = true;
				detected = false;
			
				submarineFunctions.currentDepth = 1;
			
				transform.position = new Vector3(transform.position.x,submarineFunctions.depthTiers[submarineFunctions.currentDepth],transform.position.z);
				
				transform.Rotate(new Vector3(0,Random.Range(-30f,30f),0));
				
				//turn off the wake
				wakeObject.SetActive(false);
				
				wakeRenderer.material.SetColor("_Color",Color.black);
				
				damagesystem.RemoveCrew();
				
				//turn off bow wave
				bowwave.Stop();
				
				submarineFunctions.periWave.Play();
				submarineFunctions.periscope.transform.localPosition = new Vector3(submarineFunctions.periscope.transform.localPosition.x,submarineFunctions.periscopeHeight,submarineFunctions.periscope.transform.localPosition.z);
			}
		
			if (shipData.shipDesignation == "HK") {
				detected = false;
			}
			
			if (GameDataManager.startRender) {
				return;
			}
			
			// Surface warships start with their smoke off. Merchants and submarines are skipped.
			if (!isSubmarine && !shipData.isMerchant) {
				uifunctions.VesselSetSmoke(damagesystem.parentVessel,false);
			}
			
			if (shipData.isMerchant) {
				// Merchants get their sink-check markers at a fixed local height of 0.04.
				foreach (Transform marker in bMarkers) {
					marker.localPosition = new Vector3(marker.localPosition.x,0.04f,marker.localPosition.z);
				}
			}
		
			// In mission and chain modes, ammo comes from shipData. The torpedo count is set
			// before InitialLoadTubes so the tubes are loaded from the new count.
			if (GameDataManager.missionMode || GameDataManager.chainMode) {
				//mission ammo load here
				
				if (hasGuns) {
					gunSource.ammoShells = shipData.primaryAmmo;
					
					if (hasSecondaryGuns) {
						secondaryGunSource.ammoShells = shipData.secondaryAmmo;
					}
				}
				
				if (hasTorpedoes) {
					torpedoSource.currentTorpsOnBoard = shipData.torpedoAmmo;
					torpedoSource.InitialLoadTubes();
				}
				
			}
			
			//override for any and all ships - removed Data Manager access for antiAircraftValues
			
			shipData.antiAircraftValues.z = shipData.antiAircraftValues.x + ((shipData.antiAircraftValues.z / 10) * shipData.shipXPRank);
			
			damagesystem.damageArrayValues = new int[28];
			
			// In campaign battles, non-merchant ships take ammo and saved damage from the dynamic
			// campaign. The arrays are indexed by rosterIndex, and the "player" or "enemy" side
			// follows whichNavy.
			if (!GameDataManager.missionMode && !GameDataManager.chainMode && !shipData.isMerchant) {
		
				//do this for all ships except those in mission Mode
				
				string whichplayer = "player";
				
				if (whichNavy != GameDataManager.playerNavy) {
					whichplayer = "enemy";
				}
				
				//now load in info
				if (whichplayer == "player") {
					if (hasGuns) {
						gunSource.ammoShells = uifunctions.dynamiccampaign.playerPrimaryAmmo[shipData.rosterIndex];
					}
					
					if (hasSecondaryGuns) {
						secondaryGunSource.ammoShells = uifunctions.dynamiccampaign.playerSecondaryAmmo[shipData.rosterIndex];
					}
					
					if (hasTorpedoes) {
						torpedoSource.currentTorpsOnBoard = uifunctions.dynamiccampaign.playerTorpedoAmmo[shipData.rosterIndex];
						//clip load & loadout tubes
						torpedoSource.InitialLoadTubes();
					}
				} else {
					if (hasGuns) {
						gunSource.ammoShells = uifunctions.dynamiccampaign.enemyPrimaryAmmo[shipData.rosterIndex];
					}
					
					if (hasSecondaryGuns) {
						secondaryGunSource.ammoShells = uifunctions.dynamiccampaign.enemySecondaryAmmo[shipData.rosterIndex];
					}
					
					if (hasTorpedoes) {
						torpedoSource.currentTorpsOnBoard = uifunctions.dynamiccampaign.enemyTorpedoAmmo[shipData.rosterIndex];
						//clip load & loadout tubes
						torpedoSource.InitialLoadTubes();
					}
				}
		
			
				//now check all the flags 
				
				int[] thisshipspersistence = uifunctions.database.GetRosterShipDamage(shipData.rosterIndex,whichplayer);
				
				for (int t = 0; t < 10; t++) {
				
					bouyancyCompartments[t].compartmentCurrentDamage = thisshipspersistence[t] / 100f;
					
				}
				
				// A damaged surface ship is woken for 20 seconds so its physics settles with the
				// loaded damage.
				vesselTotalDamage = thisshipspersistence[29] / 100f;
				
				if (vesselTotalDamage > 0) {
					if (!isSubmarine) {
						WakeVessel(20f);
					}
				}
				
				for (int t = 10; t < 27; t++) {
					
					if (thisshipspersistence[t] == -10) {
						damagesystem.damageArrayValues[t] = -10;
						
						// Persistence slots 12 to 19 map to gun indices 0 to 7. Only guns still
						// flagged true in damageArray are destroyed.
						if (t > 11 && t < 20 && damagesystem.damageArray[t] == true) {
							damagesystem.DestroyGun(t - 12);//destroy the specific gun
						}
						
					}
				}
				
				vesselTotalSuperstructureDamage = thisshipspersistence[27] / 100f;
				// Example: an x of 10, a rank of 2 and superstructure damage of 0.25 give (10 + 2)
				// * 0.75 = 9. The clamp below keeps damage above 1 from producing a negative
				// value.
				shipData.antiAircraftValues.z = (shipData.antiAircraftValues.x + ((shipData.antiAircraftValues.x / 10) * shipData.shipXPRank)) * (1.0f - vesselTotalSuperstructureDamage);
				
				//avoid a negative value
				
				if (shipData.antiAircraftValues.z < 0f) {
					shipData.antiAircraftValues.z = 0f;
				}
				
				// Sensor flags 10, 24 and 25 destroy sensors 0, 1 and 2 and mark the value pairs
				// (3, 6), (4, 7) and (5, 8).
				if (thisshipspersistence[10] == -10) {
					//primary gun sight
					damagesystem.DestroySensor(0);
					damagesystem.damageArrayValues[3] = -10;
					damagesystem.damageArrayValues[6] = -10;
				}
				
				if (thisshipspersistence[24] == -10) {
					damagesystem.DestroySensor(1);
					damagesystem.damageArrayValues[4] = -10;
					damagesystem.damageArrayValues[7] = -10;
				}
				
				if (thisshipspersistence[25] == -10) {
					damagesystem.DestroySensor(2);
					damagesystem.damageArrayValues[5] = -10;
					damagesystem.damageArrayValues[8] = -10;
				}
				
				if (thisshipspersistence[28] == -10) {
					damagesystem.damageArrayValues[9] = -10;
				}
				
			} else {
				damagesystem.damageArrayValues = new int[28];
			}
			
		} //end not startrender
		
		// Scripted starting damage for ships of classID 10 in mission 10. It presets flooding, a
		// fixed speed of 8 and several destroyed components.
		if (GameDataManager.missionMode && uifunctions.missionmanager.missionrosterobjects[uifunctions.missionmanager.currentMission].missionID == 10 && shipData.classID == 10) {
			bouyancyCompartments[5].compartmentCurrentDamage = 0.5f;
			vesselTotalDamage = 1f;
			vesselTotalFlooding = 0.5f;
			WakeVessel(20f);
			shipSpeed = new Vector3(8f,0.8f,0.8f);
			damagesystem.damageArrayValues[12] = -10;
			damagesystem.damageArrayValues[14] = -10;
			damagesystem.damageArrayValues[15] = -10;
			damagesystem.damageArrayValues[22] = -10;//set howitzer to destroyed at start
			damagesystem.damageArrayValues[23] = -10;
			damagesystem.damageArrayValues[0] = 5;
		}    
		
		
		// Runs on both the campaign and mission paths, after any scripted override.
		CalculateTurnModifier();
			
			float flagroll = 0f;
			// mark2 is a campaign progress value that gates the unlocks below. It is -500 in chain
			// mode and in mission 0, minus the mission's equivalentTurn in other missions, and the
			// ship's repair-time entry in the campaign.
			int mark2 = 0;
			if (GameDataManager.missionMode || GameDataManager.chainMode) {
				if (GameDataManager.chainMode) {
					mark2 = -500; //yep, -500 is bad
				} else {
					if (uifunctions.missionmanager.currentMission == 0) {
						mark2 = -500;
					} else {
						mark2 = -uifunctions.missionmanager.missionrosterobjects[uifunctions.missionmanager.currentMission].equivalentTurn;
					}
				}
			} else {
				mark2 = uifunctions.dynamiccampaign.playerShipRepairTime[shipData.rosterIndex];
			}
			
			if (shipData.isCarrier) {
				
				// Chain battles before chain 29 count as mark2 0 for carriers, which keeps the
				// dive-bomber threshold below from being met.
				if (GameDataManager.chainMode && MissionManager.chainPlaying < 29) mark2 = 0;
				
				if (shipData.shipclass == "Illustrious") {
					// Below -321, the "Illustrious" class moves its slot 2 wing objects, shadows
					// and launch objects into slot 1 and disables wing-1 loadout 4.
					if (mark2 < -321) {
						airwingsource.hasDiveBombers = true;
						airwingsource.airWingObjects[1] = airwingsource.airWingObjects[2];
						airwingsource.airWingShadows[1] = airwingsource.airWingShadows[2];
						airwingsource.airWingLaunchObjects[1] = airwingsource.airWingLaunchObjects[2];
						airwingsource.wing1Loadouts[4] = false;
					} else {
						airwingsource.hasDiveBombers = false;
					}
				}
			} //carriers only
		
			if (shipData.shipclass == "Type XXI") {
				capableactions[0] = false;
				capableactions[1] = false;
				capableactions[4] = false;
			}
		
			// Navy 0 escorts of designation "DD" or "DC" get hasHedgeHog. classID 28 trades it for
			// hasSquid instead.
			if (shipData.isEscort) {
				if (whichNavy == 0) {
					if (shipData.shipDesignation == "DD") {
						capableactions[11] = true; //hh
						shipData.hasHedgeHog = true;
					} else if (shipData.shipDesignation == "DC") {
						capableactions[11] = true; //hh
						shipData.hasHedgeHog = true;
					}
					
					if (shipData.classID == 28) {
						capableactions[11] = false;
						shipData.hasHedgeHog = false;
						
						capableactions[12] = true;//squid
						shipData.hasSquid = true;
					}
				}
				
				// hasHedgeHog is withdrawn unless training mode is on or mark2 is -303 or lower.
				if(capableactions[11] && !GameDataManager.trainingMode && mark2 > -303)
					{
						capableactions[11] = false;
						shipData.hasHedgeHog = false;
					}
			
				// hasSquid needs mark2 of -353 or lower, with no training exemption.
				if(capableactions[12] && mark2 > -353)
					{
						capableactions[12] = false;
						shipData.hasSquid = false;
					}

										
			}
			
			// Navy 0 merchants play flag animation 1 with a 10% chance while mark2 is above -217,
			// and with a 50% chance after that.
			if (shipData.isMerchant && whichNavy == 0) {	
				flagroll = Random.value;
				if (mark2 > -217) {
					if (flagroll < 0.1f) {
						shipData.flag.PlayAnim(1); //shaded
					} else {
						shipData.flag.PlayAnim(0);
					}
				} else {
					if (flagroll < 0.5f) {
						shipData.flag.PlayAnim(1); //shaded
					} else {
						shipData.flag.PlayAnim(0);
					}
				}
			}
	}
	
	/// <summary>
	/// Maps the designation string to a fixed value: 6 for "BB", "BC" and "CV"; 4.5 for "CVE",
	/// "CA", "CL", "HK" and "MS"; 3 for "DD", "TB", "DC", "SS" and any unlisted designation.
	/// </summary>
	private void CalculateTurnModifier() {
		
		switch (shipData.shipDesignation) {
		case "BB":
			turnModifier = 6f;
			break;
		case "BC":
			turnModifier = 6f;
			break;
		case "CV":
			turnModifier = 6f;
			break;
		case "CVE": //same as CA
			turnModifier = 4.5f;
			break;
		case "CA":
			turnModifier = 4.5f;
			break;
		case "CL":
			turnModifier = 4.5f;
			break;
		case "HK":
			turnModifier = 4.5f;
			break;
		case "DD": //same as TB
			turnModifier = 3f;
			break;
		case "TB":
			turnModifier = 3f;
			break;
		case "DC": //same as SS
			turnModifier = 3f;
			break;
		case "SS":
			turnModifier = 3f;
			break;
		case "MS":
			turnModifier = 4.5f;
			break;
		default:
			turnModifier = 3f; //Average turning, for merchants mainly
			break;
		}
		
	}
	
	/// <summary>
	/// The argument is a per-move speed, scaled up by 10. Passing 3 gives 30, so prop speed is 4,
	/// cavitation speed 0.2 and bubble rate about 5.77.
	/// </summary>
	public void AdjustProps(float speed) {
		
		speed *= 10;
		propParameters = new Vector3(speed / 7.5f, speed / 150f,speed / 5.2f);	//y = cav speed, x = prop speed, z = cav bubbles
		
		cavBubbles.startSpeed = -propParameters.y; //set cav bubbles
		cavBubbles.emissionRate = propParameters.z;//set cav bubbles
		
		float enginevolume = GameDataManager.currentvolume;//new lower engine
		// Volume scales with current speed over y. At 2.25 over 3 it is 0.75 of the game volume,
		// halved when submerged and halved again when applied.
		enginevolume *= shipSpeed.z / (shipSpeed.x / 10);
		
		// A zero or negative ratio (stopped, or a negative z) stops the engine sound.
		if (enginevolume > 0) {
			if (submerged) {
				enginevolume /= 2;
			}
			engineSound.volume = enginevolume / 2;
			if (!engineSound.isPlaying) {
				engineSound.Play();
			}
		} else {
			engineSound.Stop();
		}
		
	}
	
	/// <summary>
	/// Physics step. It animates the hull roll, wake, tracers and bow wave, and manages the sleep
	/// timer. It sinks the ship once it is low enough. While awake it applies per-compartment
	/// buoyancy, checks the markers for sinking and capsizing, and shifts the centre of mass when
	/// capsizing.
	/// </summary>
	void FixedUpdate () {
		
		//animate ship
		
		if (!isSinking && !isCapsizing) {
			// With compartmentvolume at 450, the spread is 200 / 450 + 0.4 ≈ 0.84, so larger hulls
			// follow the shared clock values less.
			float meshSpreadValue = 200f / compartmentvolume * 1.0f + 0.4f;
			float zrot = GameDataManager.xclock;//reversed this role
			
			// A Slerp with t of 1 returns the target rotation outright. Pitch follows yclock / 15
			// and roll follows xclock.
			meshHolder.localRotation = Quaternion.Slerp(transform.localRotation,Quaternion.Euler(meshSpreadValue * GameDataManager.yclock / 15f,0,meshSpreadValue * zrot / 1.0f),1f);
			
		}
		
		//wake
		if (wakeMoving) {
			FadeWake();
		}
		
		//tracers
		if (tracerEmitter.emit && !submerged) {
			Tracers();
		}
		
		//bowwave
		if (bowwave.isPlaying && shipSpeed.y <= 0) {
			bowwave.Stop();
		} else if (!bowwave.isPlaying && shipSpeed.y > 0 && !submerged) {
			bowwave.Play();
		}
		
		// Once the timer is zero or below, a vessel that is neither sinking nor capsizing sleeps,
		// which turns off gravity and the buoyancy below.
		if (sleepTimer > 0) {
			sleepTimer -= Time.deltaTime;
		} else {
			if (!isSinking && !isCapsizing) {
				SleepVessel();
			}
		}
		
		// A submarine that has taken damage and is on the surface is woken once, so it floats
		// physically rather than staying asleep.
		if (shipData.isSubmarine && isSleeping && vesselTotalDamage > 0 && !submerged && !doonce) {
			WakeVessel(20f);
			doonce = true;
		}
		
		sleepTimer ++;
		
		//setting up burning animation
		if (damagesystem.isBurning && !isSubmarine) {
			damagesystem.CheckFireHeight();
		}
		
		//setting up smoking animation
		if (damagesystem.isSmoking) {
			damagesystem.CheckSmokeScreenHeight();
		}
		Vector3 currentpos = transform.position;
		
		//deal with sinking
		if (isSinking) {
			// A sinking ship below y 994 is deactivated and its screech stops.
			if (currentpos.y < 994) {
				gameObject.SetActive(false);
				damagesystem.screechSound.Stop();
			}
			
			// While sinking, the wake greys out at 0.05 per second until black.
			Color wakeVal = wakeRenderer.material.GetColor("_Color");
			float wakevalue = wakeVal.r;
			if (wakevalue > 0) {
				wakevalue -= 0.05f * Time.fixedDeltaTime;
				wakeRenderer.material.SetColor("_Color",new Color(wakevalue,wakevalue,wakevalue,1));
			}
		}
		
		// Buoyancy runs only while awake. vesselTotalFlooding is rebuilt each step from
		// compartment damage.
		if (!isSleeping) {
			vesselTotalFlooding = 0;
			float floodingAmt = 0;
			
			float totalFlooding = 0;
			
			for (int i = 0; i < bouyancyCompartments.Length; i++) {
				Compartment bouyancycomp = bouyancyCompartments[i];
				
				totalFlooding += bouyancycomp.floodingAmount;
				
				vesselTotalFlooding += bouyancycomp.compartmentCurrentDamage;
				
				if (isCapsizing) {
					bouyancycomp.isCapsizing = true;
				}
			
			}
			
			float magmodifier = 0;
			
				// Totals under 1 are squared, which softens light flooding: 0.5 counts as 0.25.
				if (totalFlooding < 1) {
					totalFlooding *= totalFlooding;
				}
			
				// A total of 0.25 with a damageBouyancy of 0.08 raises the water line by 0.02, to
				// 1000.02. With no flooding it stays at waterLevel.
				magmodifier = (totalFlooding * damageBouyancy);
			
				if (totalFlooding > 0 && waterLevel < waterLevel + magmodifier) {
					magmodifier += waterLevel;
				} else {
					magmodifier = waterLevel;
				}
			
				// Negative y speed is clamped to zero.
				if (shipSpeed.y < 0) {
					shipSpeed.y = 0;
				}
			
			
			for (int i = 0; i < bouyancyCompartments.Length; i++) {
				
				Vector3 floatPosition = bouyancyCompartments[i].transform.position;
				// Each compartment's lift share depends on how far it sits below the raised line,
				// divided by the compartment count. At y 1000.5, with the line at 1000.02 and 10
				// compartments, the share is (1 - 0.48) / 10 = 0.052. A compartment above the line
				// gets none.
				float waterHeight = (1 - (floatPosition.y - magmodifier) / floatHeight) / bouyancyCompartments.Length;
			
				if (waterHeight > 0) {
					Vector3 strength = -Physics.gravity * (waterHeight - rigidbody.velocity.y * bounceDamp / bouyancyCompartments.Length * Time.deltaTime);
					Compartment bouyancycomp = bouyancyCompartments[i];
					floodingAmt = bouyancycomp.floodingAmount;
					// A fully flooded compartment (floodingAmount 1) gives no upward force.
					// Because force is applied at each compartment's position, uneven flooding
					// tilts the hull.
					strength.y *= 1 - floodingAmt;
					rigidbody.AddForceAtPosition(strength, floatPosition);
				}
			
			}
			
			// A surfaced ship that is neither sinking nor capsizing starts sinking when any marker
			// dips below y 999.98. Markers "BF" and "BA" add a 20% capsize chance and "BP" and
			// "BS" a 40% chance, rolled each time this check runs.
			if (isCapsizing || isSinking || submerged) {
			} else {
				foreach (Transform mark in bMarkers) {
					if (mark.transform.position.y < 999.98f) {
						switch (mark.name) {
						case "BF":
							bouyancyCompartments[0].SinkShip(bouyancyCompartments[0].activeVessel, false);
							float sinkCap = Random.value;
							if (sinkCap < 0.2f) {
									isCapsizing = true;
								}
							break;
						case "BA":
							bouyancyCompartments[0].SinkShip(bouyancyCompartments[0].activeVessel, false);
							float sinkCap2 = Random.value;
							if (sinkCap2 < 0.2f) {
									isCapsizing = true;
								}
							break;
						case "BP":
							bouyancyCompartments[0].SinkShip(bouyancyCompartments[0].activeVessel, false);
							float sinkCap3 = Random.value;
							if (sinkCap3 < 0.4f) {
									isCapsizing = true;
								}
							break;
						case "BS":
							bouyancyCompartments[0].SinkShip(bouyancyCompartments[0].activeVessel, false);
							float sinkCap4 = Random.value;
							if (sinkCap4 < 0.4f) {
									isCapsizing = true;
								}
							break;
						}
					}
				}
			}	
			
			// Capsizing raises the centre of mass step by step above centerOfMassOffset. Otherwise
			// it is reset to the offset each step.
			if (isCapsizing) {
				
				if (capsizevalue < 0.4f) {
					capsizevalue += 0.001f * Time.deltaTime;
					rigidbody.centerOfMass = new Vector3(0f,centerOfMassOffset.y + capsizevalue,0f);

				}
				
			} else {
				rigidbody.centerOfMass = centerOfMassOffset;
			}
		}
		
		// Sinking or capsizing ships stop moving. Below y 1001 a random one of the first nine
		// screech clips plays whenever none is playing.
		if (isCapsizing || isSinking) {
			shipSpeed.y = 0;
			
			if (!damagesystem.screechSound.isPlaying && currentpos.y < 1001f) {
				int sounds = Random.Range(0,9);
			
			damagesystem.screechSound.clip = damagesystem.screeches[sounds];
			damagesystem.screechSound.volume = GameDataManager.currentvolume;
			damagesystem.screechSound.Play();
			}
		}
		
	} // end fixed update
		
/// <summary>
/// Makes this ship the UI's current target. With binoculars it fills the stats and info panels. In
/// other camera modes except 1 and 10, it points the camera at the ship, never closer than the
/// ship's cameraDistance. Stats open only when the ship is clicked while already the camera target
/// and the tactical map is off.
/// </summary>
public void CameraShipSelection() {
	
	if (GameDataManager.startRender) {
		return;
	}
	
	if (submerged) {
		uifunctions.submergedTarget = true;
	}
	
	// Leaves aircraft-follow mode and restores the saved zoom.
	if (ManualCameraZoom.followingAircraft) {
		ManualCameraZoom.followingAircraft = false;
		ManualCameraZoom.distance = GameDataManager.lastcamerazoom;
	}
	
	uifunctions.currentTarget = damagesystem.parentVessel;
		
	int whichcamera = GameDataManager.freeLookMode;
	
	Transform meshy = transform;
	
	
	
	// vesselTotalFlooding is forced to 2 for sinking or capsizing ships before the info panel is
	// filled. FixedUpdate overwrites it on the next step while awake.
	if (ManualCameraZoom.binoculars) {
		if (isSinking || isCapsizing) {
			vesselTotalFlooding = 2;
		}
		
		uifunctions.ManualGetShipStats();
		
		uifunctions.PopulateShipInfoData(shipData);
	}
	
	else if (whichcamera != 1 && whichcamera != 10) {
		if (ManualCameraZoom.target == meshy && !TacticalMap.tacMapEnabled) {
			uifunctions.ManualGetShipStats();
		}
		
		ManualCameraZoom.target = meshy;
		
		ManualCameraZoom.minDistance = shipData.cameraDistance;
		
		if (ManualCameraZoom.distance < shipData.cameraDistance) {
			ManualCameraZoom.distance = shipData.cameraDistance;
		}
		
			uifunctions.SolutionUpdate();
			
			if (isSinking || isCapsizing) {
				vesselTotalFlooding = 2;
			}
			
			uifunctions.PopulateShipInfoData(shipData);
	}
}
	
	/// <summary>
	/// Aims the tracer emitter just ahead of the target along the target's forward axis and moves
	/// the emitter to a random tracer point. Emission is toggled off during the move so no
	/// particles spawn mid-jump.
	/// </summary>
	void Tracers() {
		
		if (tracertarget) {
			float dist;
			dist = Vector3.Distance(transform.position, tracertarget.position);
			if (dist > 1f) {
				// The lead grows with range: at a distance of 10, the aim point is 10 * 0.15 + 1 =
				// 2.5 units ahead. Within 1 unit the aim is left as it is.
				tracerEmitter.transform.LookAt(tracertarget.TransformPoint(Vector3.forward * (dist * 0.15f + 1f)));
			}
			tracerEmitter.emit = false;
			if (tracerpos.Length > 0) {
				tracerEmitter.transform.position = tracerpos[Random.Range(0, tracerpos.Length)].position;
			}
			tracerEmitter.emit = true;
		}
		
	}
	
	/// <summary>
	/// Restarts the sleep countdown with the given time. If the vessel is asleep, it also
	/// re-enables every compartment and gravity.
	/// </summary>
	public void WakeVessel(float time) {
		if (isSleeping) {
			
			foreach (Compartment comp in bouyancyCompartments) {
				comp.isSleeping = false;
			}
			
			isSleeping = false;
			
			sleepTimer = time;
			
			vesselRigidbody.useGravity = true;//new
			
		} else {
			sleepTimer = time;
		}
	}
	
	/// <summary>
	/// Marks every compartment asleep and turns off gravity, so FixedUpdate skips buoyancy until
	/// WakeVessel runs.
	/// </summary>
	public void SleepVessel() {
		foreach (Compartment comp in bouyancyCompartments) {
			comp.isSleeping = true;
		}
		
		isSleeping = true;
		
		vesselRigidbody.useGravity = false;//new
		
	}
	
	
    /// <summary>
    /// Per-frame work: it aligns smoke to the shared wind angle, moves a diving or surfacing
    /// submarine toward its tier depth, and plays out the current move until aheadtimer reaches its
    /// length.
    /// </summary>
    private void Update() {

		//smoke calculations
		if (!isSleeping && damagesystem.canSmoke && damagesystem.smoke.isPlaying) {
			damagesystem.smoke.transform.rotation = Quaternion.Slerp(damagesystem.smoke.transform.rotation,Quaternion.Euler(0,GameDataManager.smokeAngle - 90,0),1);
		}
		
		//submarine functions
		if (surfacing || diving) {
			Vector3 currentpos = transform.position;
			// Physics is kept asleep every frame of a dive or ascent, so the depth change below is
			// set directly rather than fought by buoyancy.
			SleepVessel();
			float playerdepth = submarineFunctions.depthTiers[submarineFunctions.currentDepth];
			float rate = 0.2f;
			// Above tier 1, depth changes at 0.1 units per second; below it, at 0.2.
			if (currentpos.y > submarineFunctions.depthTiers[1]) {
				rate = 0.1f;
			}
			if (diving) {
				if (currentpos.y > playerdepth) {
					transform.position = new Vector3(currentpos.x,currentpos.y - (rate * Time.deltaTime),currentpos.z);
					wakedirection = -1;
					ApplyDiveRotation();
				} else {
					transform.position = new Vector3(currentpos.x,playerdepth,currentpos.z);
					diving = false;
					submerged = true;
					if (submarineFunctions.currentDepth == 1) {
						submarineFunctions.periWave.Play();
						// At periscope depth (tier 1), visual range is the level range / 8.
						// Surfacing restores it to / 4.
						shipData.visualRange = (LevelLoadManager.visualRange / 4);
						shipData.visualRange /= 2;
					} else {
						submarineFunctions.periWave.Stop(); //kills the peri wave if they go down to two
					}
					
					if (!forcedmove) { //this will make it move forward with half and quarter speed if the submarine crash dives
						
						//caused by close combat ai
						moveAhead = true;
					} else {
						forcedmove = false; //this will allow it to stop
					}
				}
			} else {

				if (currentpos.y < playerdepth) {
					transform.position = new Vector3(currentpos.x,currentpos.y + (rate * Time.deltaTime),currentpos.z);
					wakedirection = 1;
					ApplyDiveRotation();
				} else {
					transform.position = new Vector3(currentpos.x,playerdepth,currentpos.z);
					surfacing = false; 
					// Only reaching tier 0 counts as surfaced. Intermediate tiers keep the
					// submarine submerged. Either way a move follows.
					if (submarineFunctions.currentDepth == 0) {
						submerged = false;
						WakeVessel(20f);
						detected = true;
					
						damagesystem.AddSubCrew();
						shipData.visualRange = (LevelLoadManager.visualRange / 4); //restore main visual range on surface
					}
					moveAhead = true;
				}
			}
		}
		
		//moving ahead within levels
		if (moveAhead) {
			
			// With binoculars, the camera mount tracks the active player vessel at 1000.2, or at
			// 1000.048 when that vessel is submerged.
			if (ManualCameraZoom.binoculars && playercontrolled){
				Vessel attachedvessel = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot];
				float camerapos = 1000.2f;
				
				if (GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].submerged) {
					camerapos = 1000.048f;
				}
			
				ManualCameraZoom.cameraMount.transform.position = new Vector3(attachedvessel.transform.position.x,camerapos,attachedvessel.transform.position.z);
			}
			
			Vector3 currentpos = transform.position;
			float yPos = currentpos.y;
			
			if (aheadtimer < 0f) {
				aheadtimer = 0f;
			}
			
			float translateLocalValue = 0;
			// The player turn rate is the rudder angle over currentTurnModifier. AI ships replace
			// it with navdata.x below.
			float rotateLocalValue = RudderAngle / currentTurnModifier;
	
			float directionValue = 1;
			
			if (playercontrolled) {
				//get actual speed - should be a function called once every 1 second
				
				/*
				TelegraphValue legend
				
				0 - Full Reverse
				1 - Slow Reverse
				2 - Stop
				3 - Slow Ahead
				4 - Half Ahead
				5 - Full Ahead
				
				*/
				if (aheadtimer == 0f) {
					// Telegraph values 0 to 5 give factors -0.5, -0.25, 0, 0.5, 0.75 and 1 of y.
					// For example, full ahead with a y of 3 and an aheadModifier of 1 gives 3.
					translateLocalValue = (-1 + Telegraphvalue - (Telegraphvalue < 3 ? 1 : 0)) / 4f * shipSpeed.y; //4 = number of speeds; stop (2) gives none
					translateLocalValue *= aheadModifier;
					// The new speed moves a third of the way from the old z toward the order. From
					// a z of 2.25 and an order of 3, it becomes (3 + 4.5) / 3 = 2.5.
					translateLocalValue = (translateLocalValue + shipSpeed.z + shipSpeed.z)/ 3;
					
					// A vessel within 4 units ahead blocks forward motion only. Reversing away is
					// still allowed.
					int colls = CheckCollision();
					if (colls == -1 && translateLocalValue > 0) {
						translateLocalValue = 0;
					}
					

					if (translateLocalValue > shipSpeed.z) {
						speedDirection = 1;
					} else if (translateLocalValue < shipSpeed.z) {
						speedDirection = -1;
					} else {
						speedDirection = 0;
					}
					
					shipSpeed.z = translateLocalValue;
					
					// The bow wave and wake are re-targeted from the new speed. They are only
					// slewed toward it later in the frame.
					bowwaveHeight = ((-1f + translateLocalValue / (shipSpeed.x / 10)) * .1f);
					
					if (bowwaveHeight > 0){
						bowwaveHeight = 0f; //means low bow waves
					}
					
					if (bowwave.transform.localPosition.y > bowwaveHeight) {
						bowwavedirection = -1;
					} else if (bowwave.transform.localPosition.y < bowwaveHeight) {
						bowwavedirection = 1;
					} else {
						bowwavedirection = 0;
					}
					
					//instruct wake to mofify here
					wakeMultiplier = (0.1f+bowwaveHeight)*10f;
					
					if (diving) {
						detected = false;
					}
					
					AdjustProps(translateLocalValue);
				} else {
					// Later frames of a move reuse the z fixed on the first frame.
					translateLocalValue = shipSpeed.z;
				}
				
			} else { 
				rotateLocalValue = navdata.x;
				
				if (aheadtimer == 0f) {
					// AI ships always order full y. When blocked ahead, they back off at -0.25 y,
					// blended the same way.
					translateLocalValue = 1 * shipSpeed.y;
					
					translateLocalValue *= aheadModifier;
					translateLocalValue = (translateLocalValue + shipSpeed.z + shipSpeed.z)/ 3;
				
					int collsions = CheckCollision();
				
					if (collsions == -1){
						translateLocalValue = -0.25f * shipSpeed.y;
						
						translateLocalValue *= aheadModifier;
						translateLocalValue = (translateLocalValue + shipSpeed.z + shipSpeed.z)/ 3;
					}
					
					if (translateLocalValue > shipSpeed.z) {
						speedDirection = 1;
					} else if (translateLocalValue < shipSpeed.z) {
						speedDirection = -1;
					} else {
						speedDirection = 0;
					}
					
					shipSpeed.z = translateLocalValue;
					
					// When the combat AI is not engaged, surface AI ships store the shared
					// globalSpeed / 10 for later moves. This move still uses the blended value.
					if (!uifunctions.combatai.engaged && !isSubmarine) {
						
						shipSpeed.z = uifunctions.combatai.globalSpeed/10;
					
				
					}
					
					bowwaveHeight = ((-1f + translateLocalValue / (shipSpeed.x / 10)) * .1f);
				
					if (bowwaveHeight > 0){
						bowwaveHeight = 0f; //means low bow waves
					}
					
					if (bowwave.transform.localPosition.y > bowwaveHeight) {
						bowwavedirection = -1;
					} else if (bowwave.transform.localPosition.y < bowwaveHeight) {
						bowwavedirection = 1;
					} else {
						bowwavedirection = 0;
					}
					
					//instruct wake to mofify here
					wakeMultiplier = (0.1f+bowwaveHeight)*10f;
					
					if (diving) {
						detected = false;
					}
					
					AdjustProps(translateLocalValue);
				} else {
					if (navdata.y != 1) { //turn the ship around, not change speed
						translateLocalValue = navdata.y * shipSpeed.z; // value will be - 1 to turn around
					} else {
						translateLocalValue = shipSpeed.z;
					}
				}
			} //end ai and player controlled split for ahead movement
			
			
			// Submerged boats other than the "Type XXI" class move at 0.4 speed. A surfaced "Type
			// XXI" moves at 0.9.
			if (shipData.shipclass != "Type XXI" && submerged) {
				translateLocalValue *= 0.4f;
			} else if (shipData.shipclass == "Type XXI" && !submerged) {
				translateLocalValue *= 0.9f;
			}
			
			// Negative speed becomes a positive duration, with directionValue -1 making the ship
			// move astern and flipping the turn.
			if (translateLocalValue < 0f) {
				translateLocalValue *= -1;
				directionValue = -1;
			}
			
			//adjust wake here
			
			if (bowwavedirection == -1) {
				
				// The bow wave slews 0.2 units per second toward its target height, and the wake
				// multiplier slews 1 per second.
				if (bowwave.transform.localPosition.y > bowwaveHeight) {
					bowwave.transform.localPosition = new Vector3(0,bowwave.transform.localPosition.y - (Time.deltaTime * 0.2f),bowwave.transform.localPosition.z);
				}
				
					float wvm = wakeRenderer.material.GetFloat("_MMultiplier");
					
					if (wvm > wakeMultiplier) {
						wakeRenderer.material.SetFloat("_MMultiplier",wvm - (Time.deltaTime * 1f));
					}
				
			} else if (bowwavedirection == 1){
				
				if (bowwave.transform.localPosition.y < bowwaveHeight) {
					bowwave.transform.localPosition = new Vector3(0,bowwave.transform.localPosition.y + (Time.deltaTime * 0.2f),bowwave.transform.localPosition.z);
				}
				
					float wvm = wakeRenderer.material.GetFloat("_MMultiplier");
					
					if (wvm < wakeMultiplier) {
						wakeRenderer.material.SetFloat("_MMultiplier",wvm + (Time.deltaTime * 1f));
					}
			}
			
			// The timer counts real seconds, so a move's length in seconds equals its speed value.
			aheadtimer += 1f * Time.deltaTime;
			
			rotateLocalValue *= 1.5f;
			
			rotateLocalValue *= rudderModifier;
			rotateLocalValue *= directionValue;
			
			if (submerged) {
				rotateLocalValue *= 2;
			}
			
			// Slower ships turn harder: at full y, atp is 0.5 and the turn is ×1.5; stopped, atp
			// is 1 and the turn is ×2.
			float atp = 1f - ((shipSpeed.z / (shipSpeed.x / 10)) * .5f);
			
			rotateLocalValue *= 1 + atp;
			
			//now modify rotation for wake to manage it
			float omodifer =  -rotateLocalValue * 2.55f * wakeRotationMod;
			
			float vectormodifier = 1;
			
			// Compressed moves multiply duration by StateNum + 1, covering several base moves in
			// one.
			if (uifunctions.compressMove.StateNum != 0) {
				vectormodifier =  uifunctions.compressMove.StateNum + 1f;
			}
			
			float finalval = translateLocalValue * vectormodifier;
			
			// The ship always moves at 1 unit per second along its own z. Running for finalval
			// seconds covers about finalval units: 2.5 seconds at compress 0 gives about 2.5
			// units.
			if (aheadtimer < finalval) {
				
				transform.Translate(0, 0, directionValue * Time.deltaTime,Space.Self);
				
				transform.Rotate(new Vector3(0, rotateLocalValue, 0)*Time.deltaTime,Space.World);
				
				// Restores the height from before the move, so pitching from roll or dive rotation
				// cannot drift the ship vertically.
				transform.position = new Vector3(transform.position.x,yPos,transform.position.z);
			
				
				float localwx = wakebones[1].transform.localEulerAngles.y;
				
				
				// Euler angles come back as 0 to 360, so values above 180 are mapped to negative
				// angles for comparison with omodifer. omodifer is the bend the turn asks for
				// (-turn * 2.55 * wakeRotationMod).
				if (localwx > 180) {
					localwx -= 360;
				}
				
				// The rear wake bone turns at half the remaining gap per second, and the front
				// bone at a fifth of that, so the wake eases into the curve.
				float finalrotation = (omodifer - localwx)/2;
				
				if (omodifer < localwx) {
					wakebones[1].transform.Rotate(new Vector3(0,0,finalrotation) * Time.deltaTime,Space.Self);
					wakebones[0].transform.Rotate(new Vector3(0,0,finalrotation / 5) * Time.deltaTime,Space.Self);
				}
			
				if (omodifer > localwx) {
					wakebones[1].transform.Rotate(new Vector3(0,0,finalrotation) * Time.deltaTime,Space.Self);
					wakebones[0].transform.Rotate(new Vector3(0,0,finalrotation / 5) * Time.deltaTime,Space.Self);
				}
				
				if (uifunctions.compressMove.StateNum != 0 || damagesystem.isSmoking) { 
				
				// During compressed or smoking moves, a position is saved after each base move
				// length, so the history keeps one point per base move.
				if (aheadtimer > (finalval / vectormodifier) * numberOfMoves) {
					SaveShipPosition();
					numberOfMoves++;
				}
				}
			} else {
				// End of move: the final position is saved, fire checked and the mover count
				// decremented. A diving or surfacing submarine returns without handing control on.
				SaveShipPosition();
				
				damagesystem.CheckFireStatus();
				
				uifunctions.combatai.shipsMoving--;
				aheadtimer = 0;
			
				moveAhead = false;
				
				if (surfacing || diving) {
					return;
				} else {
					// The last ship to finish hands control on. An AI ship that took action 1
					// completes the action unless the active player's vessel is sinking. Otherwise
					// ActionDone is set, and for player ships PlayersTurn is cleared when
					// CheckIfPlayersTurn returns false.
					if (uifunctions.combatai.shipsMoving == 0) { //finished moving
						if (!playercontrolled) {
							GameDataManager.ActionDone = false;
							if (takenaction == 1) {
								if (!GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].isSinking) {
									uifunctions.CompleteAction();
								} else {
									GameDataManager.ActionDone = true;
								}
							}else {
								GameDataManager.ActionDone = true;
							}
						} else {
							GameDataManager.ActionDone = true;
			            
							if (!uifunctions.CheckIfPlayersTurn()) {
								GameDataManager.PlayersTurn = false;
							}
			            
						}
					}
				}
			}
	    }        
    }
	
	/// <summary>
	/// Returns 0 with no collision partner, or once the partner is 4 or more units away, which also
	/// clears the link on both ships. It returns -1 when the bearing to the partner is strictly
	/// between -90 and 90, and 1 otherwise.
	/// </summary>
	int CheckCollision() {

		float collisionangle = 0;
		
		if (shipData.collidedVessel != null) {
			float d;
			d = Vector3.Distance(transform.position, shipData.collidedVessel.transform.position);
			if (d < 4) { 
				collisionangle = uifunctions.GetBearingToVessel(damagesystem.parentVessel, shipData.collidedVessel);
			} else {
				shipData.collidedVessel.shipData.collidedVessel = null;
				shipData.collidedVessel = null;
				return 0;
			}
			
			if (collisionangle > -90 && collisionangle < 90) {
				return -1;
			} else {
				return 1;
			}
		} else {
			return 0;
		}

	}
	
	/// <summary>
	/// The count is raised before writing, so the first save goes to index 1.
	/// </summary>
	public void SaveShipPosition() {
		
		vesselNumberofMoves ++;
		
		// Past 39, the count is pinned at 39 and entries shift down one, dropping the oldest, so
		// the newest is always at 39.
		if (vesselNumberofMoves > 39) {
			
			vesselNumberofMoves = 39;
			
			vesselPositionHistory[0] = vesselPositionHistory[1];
			vesselPositionHistory[1] = vesselPositionHistory[2];
			vesselPositionHistory[2] = vesselPositionHistory[3];
			vesselPositionHistory[3] = vesselPositionHistory[4];
			vesselPositionHistory[4] = vesselPositionHistory[5];
			vesselPositionHistory[5] = vesselPositionHistory[6];
			vesselPositionHistory[6] = vesselPositionHistory[7];
			vesselPositionHistory[7] = vesselPositionHistory[8];
			vesselPositionHistory[8] = vesselPositionHistory[9];
			vesselPositionHistory[9] = vesselPositionHistory[10];
			
			vesselPositionHistory[10] = vesselPositionHistory[11];
			vesselPositionHistory[11] = vesselPositionHistory[12];
			vesselPositionHistory[12] = vesselPositionHistory[13];
			vesselPositionHistory[13] = vesselPositionHistory[14];
			vesselPositionHistory[14] = vesselPositionHistory[15];
			vesselPositionHistory[15] = vesselPositionHistory[16];
			vesselPositionHistory[16] = vesselPositionHistory[17];
			vesselPositionHistory[17] = vesselPositionHistory[18];
			vesselPositionHistory[18] = vesselPositionHistory[19];
			vesselPositionHistory[19] = vesselPositionHistory[20];
			
			vesselPositionHistory[20] = vesselPositionHistory[21];
			vesselPositionHistory[21] = vesselPositionHistory[22];
			vesselPositionHistory[22] = vesselPositionHistory[23];
			vesselPositionHistory[23] = vesselPositionHistory[24];
			vesselPositionHistory[24] = vesselPositionHistory[25];
			vesselPositionHistory[25] = vesselPositionHistory[26];
			vesselPositionHistory[26] = vesselPositionHistory[27];
			vesselPositionHistory[27] = vesselPositionHistory[28];
			vesselPositionHistory[28] = vesselPositionHistory[29];
			vesselPositionHistory[29] = vesselPositionHistory[30];
			
			vesselPositionHistory[30] = vesselPositionHistory[31];
			vesselPositionHistory[31] = vesselPositionHistory[32];
			vesselPositionHistory[32] = vesselPositionHistory[33];
			vesselPositionHistory[33] = vesselPositionHistory[34];
			vesselPositionHistory[34] = vesselPositionHistory[35];
			vesselPositionHistory[35] = vesselPositionHistory[36];
			vesselPositionHistory[36] = vesselPositionHistory[37];
			vesselPositionHistory[37] = vesselPositionHistory[38];
			vesselPositionHistory[38] = vesselPositionHistory[39];
		}
		
		// The ground position is kept as (x, z) in the Vector2's x and y.
		vesselPositionHistory[vesselNumberofMoves].x = transform.position.x;
		vesselPositionHistory[vesselNumberofMoves].y = transform.position.z;
		
	}
	
	/// <summary>
	/// While diving and above zero, the wake darkens at 0.3 per second. Otherwise it brightens at
	/// the same rate until it reaches the red level of Environment.whiteLevel, which ends the fade.
	/// </summary>
	void FadeWake() {
		Color wakeVal = wakeRenderer.material.GetColor("_Color");
		float wakevalue = wakeVal.r;
		if (wakedirection == -1 && wakevalue > 0) {
			wakevalue -= .3f * Time.fixedDeltaTime;
			wakeRenderer.material.SetColor("_Color",new Color(wakevalue,wakevalue,wakevalue,1));
		} else {
			if (wakevalue < Environment.whiteLevel.r) {
				wakevalue += .3f * Time.fixedDeltaTime;
				wakeRenderer.material.SetColor("_Color",new Color(wakevalue,wakevalue,wakevalue,1));
			} else {
				wakeMoving = false;
			}
		}
	}
	
	
	/// <summary>
	/// Pitches a submarine along a hump-shaped curve while it moves between tiers below tier 1. The
	/// curve is flat at both tiers and steepest midway.
	/// </summary>
	void ApplyDiveRotation () {
		
		if (transform.position.y > submarineFunctions.depthTiers[1]) {
			return;
		}
		
		float totaldepth = 0;
		float curentdepth = 0; 
		
		// curentdepth is the fraction of the transit completed, from 0 to 1. Diving measures from
		// the tier above the target, and surfacing from the tier below it.
		if (diving) {
			totaldepth = submarineFunctions.depthTiers[submarineFunctions.currentDepth] - submarineFunctions.depthTiers[submarineFunctions.currentDepth - 1];
			curentdepth = (transform.position.y - submarineFunctions.depthTiers[submarineFunctions.currentDepth]) / totaldepth;
			curentdepth *= -1;
		} else {
			totaldepth = submarineFunctions.depthTiers[submarineFunctions.currentDepth] - submarineFunctions.depthTiers[submarineFunctions.currentDepth + 1];
			curentdepth = (transform.position.y - submarineFunctions.depthTiers[submarineFunctions.currentDepth + 1]) / totaldepth;
		}
		
		// The curve 20.979 * c * (1 - c) - 0.0559 peaks at about 5.19 degrees when c is 0.5. It is
		// slightly negative at the ends, and the clamp turns that into 0.
		float finaldepth = ((-20.979f) * (curentdepth * curentdepth)) + ((20.979f) * (curentdepth)) - (0.0559f);
		
		if (finaldepth < 0f) {
			finaldepth = 0;
		}
		
		if (diving) {
			finaldepth *= -1;
		}
		
		// Navy 1 boats pitch twice as far, up to about 10.38 degrees.
		if (whichNavy == 1) {
			finaldepth *= 2;
		}
		
		// The x angle is negated, so diving gives a positive x angle and surfacing a negative one,
		// while yaw and roll are kept.
		transform.rotation = Quaternion.Slerp(transform.rotation,Quaternion.Euler(-finaldepth,transform.eulerAngles.y,transform.eulerAngles.z), 1);
	}
}
