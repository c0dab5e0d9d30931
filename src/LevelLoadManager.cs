/*
 * Builds a battle from the roster of whichever mode is active. LoadLevel turns that roster into
 * {class, instance, slot} triples for each navy, resets the per-battle statics of GameDataManager
 * and CombatAI, and sets weather and light. It then spawns both fleets through SpawnFleet and
 * BuildVessel, which put each ship together from empty GameObjects, colliders and components using
 * its DatabaseShipData. The vessels are published to GameDataManager's static arrays, to CombatAI
 * and to the tactical map, whose list order gives each ship its vesselListIndex. BeginBattle waits
 * a frame, loads the barrels and hands the turn to UIFunctions.CompleteAction; Background3DRender
 * reuses BuildEnvironment and BuildVessel to stage one ship behind the menus.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// Builds the battle: both fleets assembled from the ship database, weather, time of day, the tactical map and the HUD.
// Scale: 1 unit = 300.52 yards (274.8 m), sea level at y = 1000.
public class LevelLoadManager : MonoBehaviour {

	public UIFunctions uifunctions;
	public TacticalMap tacticalmap;
	public Windmeter windmeterobject;
	public Environment environment;			// Made with each level (and each background render)
	public GameObject environmentObject;
	public GameObject oceanObjectInstance;
	public Behaviour oceanblending;
	public MeshRenderer[] celestial;		// Sun and moon
	public GameObject[] enemyactionbackground;	// 0 axis, 1 allies banner of the enemy action bar
	public Transform directorTapePosition;
	public Transform scopeTransformPosition;
	public Color tapeColor;

	public bool missionCombat;
	public int environmenttype;				// Weather: 0 clear to 7 severe storm
	public static bool isStorm;
	/// <summary>
	/// Set only by SetEnvironment. LoadLevel reads it to place the enemy fleet, and BuildVessel
	/// copies it into each ship's ShipData, so it must be set before any ship is built.
	/// </summary>
	public static float visualRange;		// Units, for this weather and time

	/// <summary>
	/// Indexed by environmenttype 0 to 7. At night SetEnvironment divides the value by three, e.g.
	/// weather 4 gives 49.9 by day and about 16.6 units at night.
	/// </summary>
	static readonly float[] weatherVisualRange = {133.1f, 116.5f, 99.8f, 83.2f, 49.9f, 41.6f, 33.3f, 24.9f};	// By weather, daytime
	/// <summary>
	/// Indexed by time 0 to 5. Index 5 is the one SetEnvironment treats as night, and the campaign
	/// draws a random index over the whole length.
	/// </summary>
	static readonly float[] daylight = {0.45f, 0.65f, 0.75f, 0.7f, 0.45f, 0.15f};	// By time of day
	/// <summary>
	/// Divides the database's metre lengths into scene units, so a 274.8 m hull is exactly one unit
	/// long.
	/// </summary>
	const float metresPerUnit = 274.8f;
	/// <summary>
	/// Gap in units between neighbouring ships of a fleet; at 300.52 yards a unit this is about
	/// 1200 yards.
	/// </summary>
	const float fleetSpacing = 4f;

	// Spawns the battle of the current mission, training lesson, chain mission or campaign combat.
	public void LoadLevel() {
		// The menu's background ship and scene are cleared first, because the battle builds a new
		// environment and fills the same enemy arrays that the background render used.
		uifunctions.ClearStartBackgroundRender();
		MissionManager missions = uifunctions.missionmanager;
		DynamicCampaign campaign = uifunctions.dynamiccampaign;
		AircraftManager aircraft = uifunctions.aircraftmanager;
		// Both strike counts start at zero, so only training lesson 5 and the custom battle
		// (mission 0) below give a side land-based aircraft.
		aircraft.CleanupAircraft();
		aircraft.alliesAirStrikes = 0;
		aircraft.axisAirStrikes = 0;

		// SpawnFleet reads [0] as the index into the navy's database array, [1] as the instance
		// within the class and [2] as the slot stored in ShipData.rosterIndex.
		List<int[]> rn = new List<int[]>();		// class, instance, roster slot
		List<int[]> km = new List<int[]>();
		int weather, time, initiative;
		// The flags are tested in this order, so training wins over mission mode, which wins over
		// chain mode; with none of them set the dynamic campaign is fought.
		if (GameDataManager.trainingMode) {
			MissionRosterObject m = missions.trainingrosterobjects[missions.currentMission];
			// Training always puts the player in the Royal Navy, whatever the navy button shows.
			GameDataManager.playerNavy = 0;
			AddShips(rn, m.rnShipClasses, m.rnShipInstances);
			AddShips(km, m.kmShipClasses, m.kmShipInstances);
			weather = m.environment;
			time = TimeIndex(m.timeofday);
			initiative = m.initiative;
			if (missions.currentMission == 5) {
				aircraft.alliesAirStrikes = 3;	// the lesson on land-based aircraft
			}
		} else if (GameDataManager.missionMode) {
			MissionRosterObject m = missions.missionrosterobjects[missions.currentMission];
			GameDataManager.playerNavy = missions.whichnavyButton.StateNum;
			AddShips(rn, m.rnShipClasses, m.rnShipInstances);
			AddShips(km, m.kmShipClasses, m.kmShipInstances);
			weather = m.environment;
			// The custom battle takes its time of day from its own button; other missions look
			// their named time up with TimeIndex.
			time = missions.currentMission == 0 ? missions.customTime.StateNum : TimeIndex(m.timeofday);
			// Read as a navy number: the player moves first when it equals playerNavy (see
			// BeginBattle).
			initiative = missions.initiativeButton.StateNum;
			if (missions.currentMission == 0) {	// custom battle: its land-based aircraft
				aircraft.alliesAirStrikes = missions.rnPlanes.StateNum;
				aircraft.alliesStrikeLoadout = missions.rnPlaneChoice.StateNum;
				aircraft.axisAirStrikes = missions.kmPlanes.StateNum;
				aircraft.axisStrikeLoadout = missions.kmPlaneChoice.StateNum;
			}
		} else if (GameDataManager.chainMode) {
			int c = MissionManager.chainPlaying;
			MissionRosterObject m = missions.activeChainInstancesObjects[c];
			bool rnPlayer = GameDataManager.playerNavy == 0;
			// Only the player's side comes from the chain roster. A row counts when its toggle
			// shows the selected colour, blue on the RN toggle or red on the KM one, and
			// row.shipIndex picks the class and instance from the campaign's player fleet arrays.
			foreach (ShipRosterObject row in rnPlayer ? missions.activeRosterChainRNObjects : missions.activeRosterChainKMObjects) {
				if (rnPlayer ? row.shipToggle.Color == missions.colorBlue : row.shipToggle2.Color == missions.colorRed) {	// chosen for this mission
					(rnPlayer ? rn : km).Add(new int[] {campaign.playerShipClasses[row.shipIndex], campaign.playerShipInstances[row.shipIndex], row.shipIndex});
				}
			}
			// The opposing side always comes from the chain mission's own lists.
			if (rnPlayer) {
				AddShips(km, m.kmShipClasses, m.kmShipInstances);
			} else {
				AddShips(rn, m.rnShipClasses, m.rnShipInstances);
			}
			weather = missions.chainWeathers[c];
			time = TimeIndex(missions.chainTimes[c]);
			initiative = missions.chainInitiative.StateNum;
		} else {	// dynamic campaign: the combat in the current zone
			bool rnPlayer = GameDataManager.playerNavy == 0;
			AddRosterRows(rnPlayer ? rn : km, campaign.activeRosterObjects, campaign.playerShipClasses, campaign.playerShipInstances);
			AddRosterRows(rnPlayer ? km : rn, campaign.activeCombatRosterObjects, campaign.enemyShipClasses, campaign.enemyShipInstances);
			weather = campaign.zoneWeather[campaign.currentZone];
			// A uniform pick over all six times, so a campaign battle is at night one time in six.
			time = Random.Range(0, daylight.Length);
			// 0 or 1, so each navy takes the initiative half of the time.
			initiative = Random.Range(0, 2);
		}

		int navy = GameDataManager.playerNavy;
		// Created only when no pool manager is found, so repeated battles share one.
		// LaunchAircraft returns its objects through ObjectPoolManager.DestroyPooled.
		if (FindObjectOfType(typeof(ObjectPoolManager)) == null) {
			new GameObject("ObjectPoolManager").AddComponent<ObjectPoolManager>();	// the level's pools, destroyed by CleanupLevel
		}
		// Must come before SetEnvironment, which copies the smokeAngle that ResetBattle randomises
		// into the wind meter. Both must come before spawning, which reads visualRange.
		ResetBattle();
		SetEnvironment(weather, time);

		// The player fleet is centred on the origin facing heading 0. The enemy centre lies on a
		// random bearing within 60 degrees of that heading, at three quarters of the visual range
		// capped at 60 units: a clear day gives 99.8, so 60, while a night storm of weather 7
		// gives about 6.2 units.
		Vessel[] players = SpawnFleet(navy == 0 ? rn : km, navy, true, Vector3.zero, 0f);
		Vector3 centre = Quaternion.Euler(0f, Random.Range(-60f, 60f), 0f) * Vector3.forward * Mathf.Min(visualRange * 0.75f, 60f);
		Vessel[] enemies = SpawnFleet(navy == 0 ? km : rn, 1 - navy, false, centre, Random.Range(0f, 360f));

		GameDataManager.playervesselsonlevel = players;
		GameDataManager.playershipsonlevel = ShipObjects(players);
		GameDataManager.playerNumberofShips = players.Length;
		GameDataManager.enemyvesselsonlevel = enemies;
		GameDataManager.enemyshipsonlevel = ShipObjects(enemies);
		GameDataManager.enemyNumberofShips = enemies.Length;
		// The player fleet must hold at least one ship, since players[0] is read here and again by
		// ShowHUD.
		GameDataManager.ActiveShip = players[0].shipID;

		CombatAI combatai = uifunctions.combatai;
		combatai.enemyVessels = enemies;
		// Starts at 100 and drops to three quarters of the slowest surface ship's speed, e.g.
		// enemies of 30 and 24 give 18. If every enemy is a submarine it stays at 100.
		combatai.globalSpeed = 100f;
		foreach (Vessel v in enemies) {
			if (!v.isSubmarine) {
				combatai.globalSpeed = Mathf.Min(combatai.globalSpeed, v.shipData.speed * 0.75f);	// the formation keeps the slowest ship's cruise
			}
		}

		// Players come first, so their vesselListIndex runs from 0 to playerNumberofShips minus 1
		// and the enemies follow. tacPlayerShip 0 below is therefore the first player ship.
		tacticalmap.allVesselsList.Clear();
		tacticalmap.allVesselsList.AddRange(players);
		tacticalmap.allVesselsList.AddRange(enemies);
		// One empty contact object per vessel, at the same index as in allVesselsList and parented
		// under the map.
		tacticalmap.mapContact = new GameObject[tacticalmap.allVesselsList.Count];
		for (int i = 0; i < tacticalmap.allVesselsList.Count; i++) {
			Vessel v = tacticalmap.allVesselsList[i];
			v.shipData.vesselListIndex = i;
			tacticalmap.mapContact[i] = new GameObject("contact " + v.shipData.shipname);
			tacticalmap.mapContact[i].transform.parent = tacticalmap.transform;
		}
		tacticalmap.tacActiveShip = 0;
		tacticalmap.tacPlayerShip = 0;

		ShowHUD(players[0]);
		// Started last, so every vessel, the map and the HUD exist before the first turn runs.
		StartCoroutine(BeginBattle(initiative == navy));
	}

	// The first turn, once the vessels have run Start: the guns loaded from the magazines that Start filled,
	// then the side with the initiative moves first.
	IEnumerator BeginBattle(bool playerFirst) {
		// Waits one frame so that the new components' Start methods have run before the magazines
		// are drawn on.
		yield return null;
		foreach (Vessel v in tacticalmap.allVesselsList) {
			LoadBarrels(v.gunSource);
			if (v.hasSecondaryGuns) {
				LoadBarrels(v.secondaryGunSource);
			}
		}
		// When the enemy holds the initiative, every player vessel gets takenaction 2 before
		// CompleteAction is called; when the player holds it they keep their starting value.
		if (!playerFirst) {
			foreach (Vessel v in GameDataManager.playervesselsonlevel) {
				v.takenaction = 2;
			}
		}
		uifunctions.CompleteAction();
	}

	/// <summary>
	/// Matches the name against DynamicCampaign.TimeofDayName for each daylight index and returns
	/// the first hit.
	/// </summary>
	int TimeIndex(string timeofday) {
		for (int i = 0; i < daylight.Length; i++) {
			if (uifunctions.dynamiccampaign.TimeofDayName(i) == timeofday) {
				return i;
			}
		}
		// An unknown name falls back to index 2, the same daylight that Background3DRender uses.
		return 2;
	}

	/// <summary>
	/// The slot is the position in the mission's arrays. instances must be at least as long as
	/// classes, or the read throws.
	/// </summary>
	static void AddShips(List<int[]> fleet, int[] classes, int[] instances) {
		for (int i = 0; i < classes.Length; i++) {
			fleet.Add(new int[] {classes[i], instances[i], i});
		}
	}

	// Campaign roster rows: the ships in their slots of the fleet arrays.
	static void AddRosterRows(List<int[]> fleet, ShipRosterObject[] rows, int[] classes, int[] instances) {
		foreach (ShipRosterObject row in rows) {
			// fleetSlot indexes both the class and instance arrays and becomes the rosterIndex,
			// and the order of the rows sets the order of the fleet.
			fleet.Add(new int[] {classes[row.fleetSlot], instances[row.fleetSlot], row.fleetSlot});
		}
	}

	static GameObject[] ShipObjects(Vessel[] vessels) {
		GameObject[] ships = new GameObject[vessels.Length];
		for (int i = 0; i < vessels.Length; i++) {
			ships[i] = vessels[i].gameObject;
		}
		return ships;
	}

	/// <summary>
	/// Puts back every per-battle value that a previous battle may have left in the static
	/// GameDataManager, the tallies and CombatAI, so that a second battle starts from turn 1 with
	/// nothing sunk.
	/// </summary>
	void ResetBattle() {
		GameDataManager.startRender = false;
		GameDataManager.HUDActive = true;
		GameDataManager.turnNumber = 1;
		GameDataManager.PlayersTurn = false;
		GameDataManager.ActionDone = false;
		GameDataManager.CurrentAction = -1;
		GameDataManager.activePlayerSlot = 0;
		GameDataManager.playersunk = 0;
		GameDataManager.enemysunk = 0;
		GameDataManager.freeLookMode = 2;
		GameDataManager.playermessage = string.Empty;
		// A fresh random wind each battle; SetEnvironment passes it on to the wind meter.
		GameDataManager.smokeAngle = Random.Range(0f, 360f);
		GameDataManager manager = uifunctions.gamedatamanager;
		manager.tonnageTally = 0;
		manager.totalplayertonnagesunk = 0;
		manager.totalplayermerchanttonnagesunk = 0;
		manager.totalenemytonnagesunk = 0;
		manager.totalenemymerchanttonnagesunk = 0;

		CombatAI combatai = uifunctions.combatai;
		combatai.engaged = false;
		combatai.aggressive = false;
		combatai.disengage = false;
		combatai.shipsMoving = 0;
		// An empty array rather than null, so code that loops over star shells finds none.
		combatai.starshells = new StarShell[0];
		combatai.playertorpchecked = false;
		combatai.enemytorpchecked = false;
		combatai.totalTorpsinWater = 0;
		combatai.torpsDone = 0;
		combatai.globalCRudderAngle = -100f;
		combatai.globalERudderAngle = -100f;
		combatai.turnsSinceLastFormationZig = 0;

		uifunctions.ijnFinished = false;
		uifunctions.enemyactionbaron = false;
		uifunctions.currentTarget = null;
	}

	/// <summary>
	/// Weather selects the visual range and the dimming of light; time selects day or night and the
	/// base daylight.
	/// </summary>
	void SetEnvironment(int weather, int time) {
		environmenttype = weather;
		// Only weathers 6 and 7 count as storms.
		isStorm = weather >= 6;
		GameDataManager.isNight = time == 5;
		// e.g. weather 7 at night gives 24.9 / 3, about 8.3 units.
		visualRange = weatherVisualRange[weather] * (GameDataManager.isNight ? 1f / 3f : 1f);
		tapeColor = GameDataManager.isNight ? Color.white : Color.black;
		// Each weather step takes 5 % off the daylight: time 2 (0.75) in weather 4 gives 0.75 ×
		// 0.8 = 0.6, and a night of weather 7 gives 0.15 × 0.65, about 0.1.
		BuildEnvironment(daylight[time] * (1f - weather * 0.05f));
		// Kept on CombatAI because EnvironmentSwitch reads it back when the view comes up from
		// underwater. It must be read after BuildEnvironment, which replaces the environment.
		uifunctions.combatai.currentAmbient = environment.ambientcolor;
		Windmeter.winddirection = GameDataManager.smokeAngle;
		Windmeter.windcolor = tapeColor;
	}

	// The sky and sea of a scene: ambient light and the white of wakes and foam.
	void BuildEnvironment(float light) {
		// The ocean is destroyed together with the previous environment object, so a rebuild never
		// leaves two of either.
		if (environmentObject != null) {
			Destroy(environmentObject);
			Destroy(oceanObjectInstance);
		}
		environmentObject = new GameObject("Environment");
		environment = environmentObject.AddComponent<Environment>();
		oceanObjectInstance = new GameObject("Ocean");
		environment.ambientcolor = new Color(light, light, light, 1f);
		// Foam is 0.3 brighter than the ambient light and capped at white, e.g. light 0.6 gives
		// 0.9 and light 0.75 gives 1.
		float white = Mathf.Min(1f, 0.3f + light);
		Environment.whiteLevel = new Color(white, white, white, 1f);
		RenderSettings.ambientLight = environment.ambientcolor;
	}

	/// <summary>
	/// Hides every menu panel, switches from the GUI camera to the HUD and main cameras, starts the
	/// battle music and sea sound, and frames the given ship.
	/// </summary>
	void ShowHUD(Vessel first) {
		MissionManager missions = uifunctions.missionmanager;
		DynamicCampaign campaign = uifunctions.dynamiccampaign;
		uifunctions.pacificmap.SetActive(false);
		missions.missionGUI.SetActive(false);
		missions.chainGUI.SetActive(false);
		missions.trainingGUI.SetActive(false);
		campaign.combatBox.SetActive(false);
		campaign.zoneInfoPanel.SetActive(false);
		campaign.filterBar.SetActive(false);
		campaign.zoneInfoToolbar.SetActive(false);
		uifunctions.GUICamera.active = false;
		uifunctions.HUDCamera.active = true;
		uifunctions.MainCamera.active = true;
		uifunctions.MainCamera.GetComponent<AudioListener>().enabled = true;
		uifunctions.ResetMainCamera();
		uifunctions.HUDholder.SetActive(true);
		uifunctions.EnemyActionDisplay.gameObject.SetActive(true);
		uifunctions.completeActionText.Text = "Next";
		uifunctions.SwitchMusicTrack(1);
		uifunctions.oceansound.Play();
		windmeterobject.Start();
		// The camera starts at twice the ship's minimum distance, which BuildVessel derives from
		// its length.
		ManualCameraZoom.target = first.transform;
		ManualCameraZoom.minDistance = first.shipData.cameraDistance;
		ManualCameraZoom.distance = first.shipData.cameraDistance * 2f;
	}

	// Renders the menus' 3D background; with a ship, the shipyard's current class as enemyvesselsonlevel[0].
	public void Background3DRender(bool on) {
		// Runs without LoadLevel, so the light is the fixed daylight[2], and visualRange keeps
		// whatever value the last battle or none has set.
		GameDataManager.startRender = true;
		BuildEnvironment(daylight[2]);
		uifunctions.MainCamera.active = true;
		// Reset before the early return, so with no ship requested no enemy vessel is counted.
		GameDataManager.enemyNumberofShips = 0;
		if (!on) {
			return;
		}
		Database database = uifunctions.database;
		int navy = GameDataManager.playerNavy;
		// The render order maps the shipyard's position currentShipToRender to an index in the
		// navy's database array.
		int[] order = navy == 0 ? database.rnRenderOrder : database.kmRenderOrder;
		DatabaseShipData data = (navy == 0 ? database.rnDatabaseShipData : database.kmDatabaseShipData)[order[DynamicCampaign.currentShipToRender]];
		GameDataManager.ActiveShip = data.classID;
		// Adds 50 for each nextFifty page and clamps to the class's last instance, e.g. instance 3
		// on page 1 is 53, or the last one in a class with fewer.
		int instance = Mathf.Min(uifunctions.dynamiccampaign.currentShipInstance + 50 * uifunctions.dynamiccampaign.nextFifty, data.instancesInClass.Length - 1);	// may still be the pick in the class turned from
		// Built as roster slot 0, not player controlled, at sea level (y 1000) with heading 150.
		Vessel preview = BuildVessel(data, navy, instance, 0, false, new Vector3(0f, 1000f, 0f), 150f);
		GameDataManager.enemyshipsonlevel = new GameObject[] {preview.gameObject};
		GameDataManager.enemyvesselsonlevel = new Vessel[] {preview};
		GameDataManager.enemyNumberofShips = 1;
		ManualCameraZoom.target = preview.transform;
		ManualCameraZoom.minDistance = preview.shipData.cameraDistance;
		ManualCameraZoom.distance = preview.shipData.cameraDistance * 2f;
	}

	// Light of the view above or below the surface.
	public void EnvironmentSwitch(bool underwater) {
		ManualCameraZoom.underwater = underwater;
		// Underwater the scene takes a fixed blue-green ambient; above water it returns to the
		// battle's stored ambient.
		RenderSettings.ambientLight = underwater ? new Color(0.1f, 0.2f, 0.3f, 1f) : uifunctions.combatai.currentAmbient;
	}

	Vessel[] SpawnFleet(List<int[]> ships, int navy, bool player, Vector3 centre, float heading) {
		DatabaseShipData[] data = navy == 0 ? uifunctions.database.rnDatabaseShipData : uifunctions.database.kmDatabaseShipData;
		// All ships of a fleet share one heading and are spread along its local x axis, side by
		// side.
		Quaternion facing = Quaternion.Euler(0f, heading, 0f);
		Vessel[] fleet = new Vessel[ships.Count];
		for (int i = 0; i < ships.Count; i++) {	// in line abreast
			// Offsets are centred on zero: three ships sit at -4, 0 and 4 units, and two at -2 and
			// 2.
			Vector3 position = centre + facing * new Vector3((i - (ships.Count - 1) / 2f) * fleetSpacing, 0f, 0f);
			// y is forced to sea level whatever the centre's height.
			fleet[i] = BuildVessel(data[ships[i][0]], navy, ships[i][1], ships[i][2], player, new Vector3(position.x, 1000f, position.z), heading);
		}
		return fleet;
	}

	/// <summary>
	/// Every generated part goes through here: a new child at the given local position with no
	/// rotation of its own.
	/// </summary>
	static Transform Part(Transform parent, string name, float x, float y, float z) {
		Transform part = new GameObject(name).transform;
		part.parent = parent;
		part.localPosition = new Vector3(x, y, z);
		part.localRotation = Quaternion.identity;
		return part;
	}

	static ParticleSystem Effect(Transform parent, string name, float x, float y, float z) {
		return Part(parent, name, x, y, z).gameObject.AddComponent<ParticleSystem>();
	}

	static MeshFilter Filter(Transform parent, string name) {
		return Part(parent, name, 0f, 0f, 0f).gameObject.AddComponent<MeshFilter>();
	}

	static Mesh[] Meshes() {
		return new Mesh[] {new Mesh(), new Mesh()};	// intact, destroyed
	}

	/// <summary>
	/// Counts the true flags in [start, start + n), e.g. 12 to 19 for main mounts. The array must
	/// reach start + n or the read throws.
	/// </summary>
	static int Count(bool[] flags, int start, int n) {
		int count = 0;
		for (int i = start; i < start + n; i++) {
			if (flags[i]) {
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Maps a local z to hull row 0 (bow) to 4 (stern). z = 0.4 L gives floor(0.5) = 0, z = 0 gives
	/// 2, z = -0.45 L gives floor(4.75) = 4, and points past the ends are clamped.
	/// </summary>
	static int Row(float z, float length) {
		return Mathf.Clamp(Mathf.FloorToInt((0.5f - z / length) * 5f), 0, 4);
	}

	/// <summary>
	/// Each compartment is a trigger box with a maximum damage of 1 and no decals. It takes its
	/// navy from the vessel, so vessel.whichNavy must be set before the first call.
	/// </summary>
	static Compartment AddCompartment(Vessel vessel, Transform parent, string name, int type, Vector3 position, Vector3 size, float armor) {
		Transform part = Part(parent, name, position.x, position.y, position.z);
		BoxCollider box = part.gameObject.AddComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = true;
		Compartment compartment = part.gameObject.AddComponent<Compartment>();
		compartment.activeVessel = vessel;
		compartment.compartmentType = type;
		compartment.compartmentArmor = armor;
		compartment.compartmentMaximumDamage = 1f;
		compartment.whichNavy = vessel.whichNavy;
		compartment.decals = new PackedSprite[0];
		return compartment;
	}

	// A ship as Vessel, DamageSystem and Compartment expect it, assembled from its class data.
	Vessel BuildVessel(DatabaseShipData data, int navy, int instance, int roster, bool player, Vector3 position, float heading) {
		// Lengths and beams below are in units; a 220 m hull is about 0.8 units.
		float length = data.length / metresPerUnit;
		float beam = data.beam / metresPerUnit;
		GameObject ship = new GameObject(data.shipclass);
		ship.layer = 13;	// the ships' layer, for rays that pick a target
		Transform root = ship.transform;
		root.position = position;
		root.rotation = Quaternion.Euler(0f, heading, 0f);
		Vessel vessel = ship.AddComponent<Vessel>();
		DamageSystem damage = ship.AddComponent<DamageSystem>();
		ShipData shipdata = ship.AddComponent<ShipData>();
		Rigidbody body = ship.AddComponent<Rigidbody>();
		ship.AddComponent<AudioSource>();
		// The root's collider is the whole hull box, one beam wide, one length long and 0.1 units
		// high.
		ship.AddComponent<BoxCollider>().size = new Vector3(beam, 0.1f, length);
		Transform mesh = Part(root, "mesh", 0f, 0f, 0f);

		vessel.uifunctions = uifunctions;
		vessel.damagesystem = damage;
		vessel.shipData = shipdata;
		vessel.vesselRigidbody = body;
		vessel.meshHolder = mesh;
		vessel.whichNavy = navy;
		vessel.playercontrolled = player;
		vessel.shipID = data.classID;
		// 24 flags, one per action number, the same count as GameDataManager.ActionNames.
		vessel.capableactions = new bool[24];	// actions 0 to 23
		vessel.vesselPositionHistory = new Vector2[40];
		vessel.convoy = new Vessel[0];
		vessel.tracerpos = new Transform[0];
		damage.parentVessel = vessel;

		shipdata.parentVessel = vessel;
		shipdata.classID = data.classID;
		shipdata.instanceOfClass = instance;
		shipdata.rosterIndex = roster;
		shipdata.shipclass = data.shipclass;
		// Fills the instance's details, including shipname, which the next line reads for the
		// object's name, so this call must come first.
		uifunctions.database.InitialiseClassInstance(shipdata, navy, data.shipclass, instance);
		ship.name = shipdata.shipname;
		shipdata.shipDesignation = data.shipDesignation;
		shipdata.length = data.length;
		shipdata.beam = data.beam;
		shipdata.speed = data.speed;
		// e.g. a 0.9 unit hull gives a minimum camera distance of 3.7 units.
		shipdata.cameraDistance = 1f + length * 3f;
		// A submarine sees an eighth of the weather's range, e.g. 133.1 becomes about 16.6 units.
		shipdata.visualRange = data.isSubmarine ? visualRange / 8f : visualRange;	// submarines start at periscope depth
		shipdata.primaryAmmo = data.primaryAmmo;
		shipdata.secondaryAmmo = data.secondaryAmmo;
		shipdata.torpedoAmmo = data.torpedoAmmo;
		// With secondaries each one counts; without them half the main guns do, so 8 main guns and
		// no secondaries give 4.
		float aa = data.secGunsNumber > 0 ? data.secGunsNumber : data.mainGunsNumber / 2f;
		shipdata.antiAircraftValues = new Vector3(aa, 0f, aa);
		shipdata.isCarrier = data.isCarrier;
		shipdata.isEscort = data.isEscort;
		shipdata.isMerchant = data.isMerchant;
		shipdata.isSubmarine = data.isSubmarine;
		shipdata.hasSonar = data.hasSonar;
		shipdata.hasDepthCharges = data.hasDepthCharges;
		shipdata.flagFlying = data.flagFlying;
		shipdata.altFlagLocation = data.altFlagLocation;
		// At the stern, on the root, so it does not move with the mesh holder.
		shipdata.depthChargeMount = Part(root, "depthcharges", 0f, 0f, -length / 2f);
		if (data.flagFlying || data.isMerchant) {
			shipdata.flag = Part(mesh, "flag", data.flagLocation.x, data.flagLocation.y, data.flagLocation.z).gameObject.AddComponent<PackedSprite>();
		}

		// Hull: ten compartments, 11 bow port to 52 stern starboard, across the waterline
		bool bulged = data.shipDesignation == "BB" || data.shipDesignation == "BC" || data.shipDesignation == "CV";
		vessel.bouyancyCompartments = new Compartment[10];
		// Compartment i lies in row i / 2, to port when i is even. Rows run from z = 0.4 L to -0.4
		// L in steps of L / 5, each half a beam wide, and the belt armour is scaled down by ten.
		for (int i = 0; i < vessel.bouyancyCompartments.Length; i++) {
			int row = i / 2;
			float side = i % 2 == 0 ? -1f : 1f;
			Compartment hull = AddCompartment(vessel, root, (row + 1).ToString() + (i % 2 + 1).ToString(), 0,
				new Vector3(side * beam / 4f, 0f, length * (0.4f - 0.2f * row)), new Vector3(beam / 2f, 0.06f, length / 5f), data.beltArmor / 10f);
			// Battleships, battlecruisers and carriers get 0.5 torpedo defence on every hull
			// compartment; all others get none.
			hull.compartmentTorpDefense = bulged ? 0.5f : 0f;
			// Only the midships row (31 and 32) is linked, port to battery 1 and starboard to
			// battery 2.
			if (row == 2 && data.secGunsNumber > 0) {
				hull.linkedSecondary = i % 2 + 1;	// port or starboard battery
			}
			vessel.bouyancyCompartments[i] = hull;
		}
		AddCompartment(vessel, root, "superstructure", 3, new Vector3(0f, 0.045f, 0f), new Vector3(beam * 0.6f, 0.03f, length * 0.16f), 0f);
		AddCompartment(vessel, root, "deck", 4, new Vector3(0f, 0.032f, 0f), new Vector3(beam, 0.004f, length * 0.9f), data.deckArmor / 10f);

		// Main guns, each with its magazine; range finders rf0 (main), rf1 (fore), rf2 (aft) with their sensors
		GunSource guns = ship.AddComponent<GunSource>();
		vessel.gunSource = guns;
		// Each true flag among damageArray 12 to 19 is a mount, so there are at most eight.
		// Without main guns SetGuns gets 0 mounts, builds empty arrays, and the magazine loop
		// below is skipped.
		int mounts = Count(data.damageArray, 12, 8);
		vessel.hasGuns = data.mainGunsNumber > 0 && mounts > 0;
		SetGuns(guns, mesh, vessel.hasGuns ? mounts : 0, data.mainGunsNumber, data.mainGunsCalibre, length, beam, false);
		for (int i = 0; i < guns.gunMounts.Length; i++) {
			// Each magazine sits under its mount and is linked to both hull compartments of that
			// mount's row; a mount at 0.35 L is in row 0, so 11 and 12.
			int row = Row(guns.gunMounts[i].localPosition.z, length);
			Compartment magazine = AddCompartment(vessel, root, "magazine" + i, 1, new Vector3(0f, -0.015f, guns.gunMounts[i].localPosition.z),
				new Vector3(beam * 0.4f, 0.02f, length * 0.05f), data.turretArmor / 10f);
			magazine.linkedGun = i;
			magazine.linkedCompartment1 = vessel.bouyancyCompartments[row * 2];
			magazine.linkedCompartment2 = vessel.bouyancyCompartments[row * 2 + 1];
		}
		List<Transform> finders = new List<Transform>();
		for (int k = 0; k < 3; k++) {
			// Flags 3 to 5 of damageArray decide which finders exist. Finders sit at 0.08 L and
			// 0.13 L forward and 0.15 L aft, each with a sensor compartment whose linkedGun is its
			// k.
			if (vessel.hasGuns && data.damageArray[3 + k]) {
				float z = k == 2 ? -length * 0.15f : length * (0.08f + 0.05f * k);
				finders.Add(Part(mesh, "rf" + k, 0f, 0.08f, z));
				AddCompartment(vessel, root, "sensor" + k, 6, new Vector3(0f, 0.08f, z), new Vector3(beam * 0.3f, 0.02f, length * 0.03f), 0f).linkedGun = k;
			}
		}
		// Assigned after SetGuns, which empties rangeFinders. Missing finders leave no gap, so an
		// array index can differ from k.
		guns.rangeFinders = finders.ToArray();

		if (data.secGunsNumber > 0) {	// secondary battery: half its mounts to port ("gunp"), half to starboard ("guns")
			GunSource secondaries = Part(root, "secondary", 0f, 0f, 0f).gameObject.AddComponent<GunSource>();
			vessel.secondaryGunSource = secondaries;
			vessel.hasSecondaryGuns = true;
			// Two mounts per four secondary guns, at least one a side: 12 guns give 6 mounts, 3
			// per side, and 2 guns give 2. The battery lives on its own child object, and its
			// rangeFinders stay empty.
			SetGuns(secondaries, mesh, 2 * Mathf.Max(1, data.secGunsNumber / 4), data.secGunsNumber, data.secGunsCalibre, length, beam, true);
		}

		if (data.torpedoNumber > 0 || data.isCarrier) {	// carriers keep their aircraft's torpedoes here
			TorpedoSource torpedoes = ship.AddComponent<TorpedoSource>();
			vessel.torpedoSource = torpedoes;
			vessel.hasTorpedoes = data.torpedoNumber > 0;
			string d = data.shipDesignation;
			// Submarines have a bow and a stern launcher; destroyers, torpedo boats and DC types
			// have two centreline launchers; all others have one on each beam.
			string[] names = data.isSubmarine ? new string[] {"torpf", "torpr"} : d == "DD" || d == "TB" || d == "DC" ? new string[] {"torpd", "torpd"} : new string[] {"torphp", "torphs"};
			// Counts flags 22 and 23 but never goes below one, so a torpedo ship always has a
			// launcher. A carrier without torpedoes gets a TorpedoSource with none.
			int launchers = vessel.hasTorpedoes ? Mathf.Clamp(Count(data.damageArray, 22, 2), 1, 2) : 0;
			torpedoes.torpedoLaunchers = new Transform[launchers];
			torpedoes.numberOfTubes = new int[launchers];
			torpedoes.turnsToReload = new int[launchers];
			for (int k = 0; k < launchers; k++) {
				float x = names[k] == "torphp" ? -beam * 0.4f : names[k] == "torphs" ? beam * 0.4f : 0f;
				// Submarine tubes sit 0.45 L fore and aft; centreline launchers at -0.05 L and
				// -0.25 L (rows 2 and 3); beam launchers both at -0.05 L.
				float z = data.isSubmarine ? (k == 0 ? 0.45f : -0.45f) * length : names[k] == "torpd" ? -length * (0.05f + 0.2f * k) : -length * 0.05f;
				torpedoes.torpedoLaunchers[k] = Part(mesh, names[k], x, data.isSubmarine ? -0.01f : 0.04f, z);
				// Tubes are shared evenly with integer division, at least one each: 8 torpedoes on
				// 2 launchers give 4 each, and 5 give 2 each.
				torpedoes.numberOfTubes[k] = Mathf.Max(1, data.torpedoNumber / launchers);
				torpedoes.turnsToReload[k] = 3;
				int row = Row(z, length);
				for (int s = 0; s < 2; s++) {	// the hull compartments beside the launcher
					// A beam launcher links only the hull compartment on its own side; centreline
					// and submarine launchers link both. linkedTorp counts launchers from 1.
					if ((names[k] != "torphp" || s == 0) && (names[k] != "torphs" || s == 1)) {
						vessel.bouyancyCompartments[row * 2 + s].linkedTorp = k + 1;
					}
				}
			}
			torpedoes.torpedoRange = data.isSubmarine ? 8000f : 12000f;	// yards
			torpedoes.torpedoSpeed = data.isSubmarine ? 30f : 40f;		// knots
		}

		if (data.isSubmarine) {
			SubmarineFunctions sub = ship.AddComponent<SubmarineFunctions>();
			vessel.submarineFunctions = sub;
			vessel.isSubmarine = true;
			sub.depthTiers = new float[] {1000f, 999.96f, 999.84f, 999.7f, 999.55f};	// surface, periscope, shallow, deep, very deep
			sub.periscope = Part(mesh, "periscope", 0f, 0f, length * 0.05f);
			sub.periscopeHeight = 0.03f;
			sub.periWave = Effect(root, "periWave", 0f, 0f, length * 0.05f);
		}

		if (data.isCarrier) {	// three wings: on deck, their shadows, their launches
			AirwingSource air = ship.AddComponent<AirwingSource>();
			vessel.airwingsource = air;
			vessel.hasAirWings = true;
			AircraftManager aircraft = uifunctions.aircraftmanager;
			air.airWingObjects = new GameObject[3];
			air.airWingShadows = new GameObject[3];
			for (int w = 0; w < air.airWingObjects.Length; w++) {
				air.airWingObjects[w] = Part(mesh, "wing" + w, 0f, 0.05f, -length * 0.2f).gameObject;
				air.airWingShadows[w] = Part(mesh, "shadow" + w, 0f, 0.045f, -length * 0.2f).gameObject;
			}
			// A copy of the navy's array, so each carrier can change its own entries without
			// touching the manager's. The GameObjects in it are still shared.
			air.airWingLaunchObjects = (GameObject[])(navy == 0 ? aircraft.alliesWingLaunch : aircraft.axisWingLaunch).Clone();
			air.airWingStatus = new int[3];
			air.airWingLoadout = new int[3];
			air.airStrikesAvailable = new int[3];
			// At least five loadouts, all available to the first wing.
			air.wing1Loadouts = new bool[Mathf.Max(5, aircraft.ordnanceNames.Length)];
			for (int l = 0; l < air.wing1Loadouts.Length; l++) {
				air.wing1Loadouts[l] = true;
			}
			// One aircraft in wingSize for each nine carried, at least one: 36 aircraft give 4.
			air.wingSize = Mathf.Max(1, data.numberofAircraft / 9);
			air.wingOnDeck = -1;
			air.catapultPosition = Part(mesh, "catapult", 0f, 0.05f, length * 0.4f);
		}

		// Fires over compartments 21/22, 31/32, 41/42; smoke screen; sounds; damage meshes
		damage.fires = new ParticleSystem[] {Effect(mesh, "fire1", 0f, 0.04f, length * 0.2f), Effect(mesh, "fire2", 0f, 0.04f, 0f), Effect(mesh, "fire3", 0f, 0.04f, -length * 0.2f)};
		damage.smoke = Effect(root, "smoke", 0f, 0.05f, 0f);
		// The smoke screen collider starts disabled, so it blocks nothing until a screen is laid.
		damage.smokeScreenCollider = damage.smoke.gameObject.AddComponent<BoxCollider>();
		damage.smokeScreenCollider.size = new Vector3(1f, 0.3f, 3f);
		damage.smokeScreenCollider.isTrigger = true;
		damage.smokeScreenCollider.enabled = false;
		damage.sinkingBubbles = Effect(root, "sinkingBubbles", 0f, 0f, 0f);
		Transform sounds = Part(root, "sounds", 0f, 0f, 0f);
		damage.fireSound = sounds.gameObject.AddComponent<AudioSource>();
		damage.klaxonSound = sounds.gameObject.AddComponent<AudioSource>();
		damage.screechSound = sounds.gameObject.AddComponent<AudioSource>();
		damage.screeches = new AudioClip[9];
		damage.damageSprites = new PackedSprite[0];
		damage.hullDimensions = new Vector4(0.03f, -0.03f, length / 2f, -length / 2f);
		// Damage meshes are switched on but every mesh is a new empty one, so the swaps change
		// nothing visible.
		damage.usesDamageMeshes = true;
		damage.hull0Mesh = Meshes();
		damage.hull1Mesh = Meshes();
		damage.hull2Mesh = Meshes();
		damage.crewMesh = Meshes();
		damage.hull0Filter = Filter(mesh, "hull0");
		damage.hull1Filter = Filter(mesh, "hull1");
		damage.hull2Filter = Filter(mesh, "hull2");
		damage.crewFilter = Filter(mesh, "crew");
		damage.gunCrewFilter = new MeshFilter[0];
		damage.gunCrewMesh = new Mesh[0];
		damage.deck0Mesh = damage.deck1Mesh = damage.deck2Mesh = new Mesh[0];
		damage.transMesh = damage.trans1Mesh = new Mesh[0];
		damage.staticAircraftMesh = damage.staticAircraftMesh2 = new Mesh[0];

		// Wake, bow wave, propellers, tracers, buoyancy markers, and the handle other ships ram
		Transform wake = Part(root, "wake", 0f, 0f, -length / 2f);
		vessel.wakeObject = wake.gameObject;
		vessel.wakeRenderer = wake.gameObject.AddComponent<SkinnedMeshRenderer>();
		Transform bone = Part(wake, "wakebone0", 0f, 0f, 0f);
		// The second bone trails one hull length behind the first, which sits at the stern.
		vessel.wakebones = new Transform[] {bone, Part(bone, "wakebone1", 0f, 0f, -length)};
		vessel.bowwave = Effect(root, "bowwave", 0f, 0f, length / 2f);
		vessel.hasProps = true;
		vessel.propsCav = Part(root, "props", 0f, -0.02f, -length * 0.45f).gameObject;
		vessel.cavBubbles = vessel.propsCav.AddComponent<ParticleSystem>();
		vessel.props = new Transform[] {Part(vessel.propsCav.transform, "prop", 0f, 0f, 0f)};
		vessel.engineSound = vessel.propsCav.AddComponent<AudioSource>();
		vessel.tracerEmitter = Part(mesh, "tracers", 0f, 0.05f, 0f).gameObject.AddComponent<ParticleEmitter>();
		// Markers at the bow, stern, port and starboard edges of the hull, 0.02 units up.
		vessel.bMarkers = new Transform[] {Part(root, "BF", 0f, 0.02f, length / 2f), Part(root, "BA", 0f, 0.02f, -length / 2f),
			Part(root, "BP", -beam / 2f, 0.02f, 0f), Part(root, "BS", beam / 2f, 0.02f, 0f)};
		// A trigger box the size of the hull on its own child, separate from the root's collider.
		BoxCollider handle = Part(root, "Select Handle", 0f, 0f, 0f).gameObject.AddComponent<BoxCollider>();
		handle.size = new Vector3(beam, 0.1f, length);
		handle.isTrigger = true;

		// Called last, once every DamageSystem field above is assigned.
		damage.DamageInit();
		return vessel;
	}

	// Each mount's barrels loaded from the magazine while it has shells, as TorpedoSource.InitialLoadTubes loads the tubes.
	static void LoadBarrels(GunSource guns) {
		for (int i = 0; i < guns.numberOfLoadedBarrels.Length; i++) {
			// Magazine shells fill mounts in order until they run out: 10 shells for three
			// 4-barrel mounts load 4, 4 and 2, and any further mounts get none.
			guns.numberOfLoadedBarrels[i] = Mathf.Min(guns.numberOfLoadedBarrels[i], guns.ammoShells);
			guns.ammoShells -= guns.numberOfLoadedBarrels[i];
		}
	}

	// Gun mounts with barrels and muzzles: main turrets named gun0.. forward then aft, secondaries gunp / guns.
	void SetGuns(GunSource guns, Transform parent, int mounts, int barrels, float calibre, float length, float beam, bool secondary) {
		guns.gunMounts = new Transform[mounts];
		guns.gunBarrels = new Transform[mounts];
		guns.muzzleFlashes = new Transform[mounts];
		guns.numberOfBarrels = new int[mounts];
		guns.numberOfLoadedBarrels = new int[mounts];
		guns.gunsReloadStatus = new int[mounts];
		guns.turnsToReload = new int[mounts];
		guns.trainAngles = new Vector3[mounts];		// x, y: arc of bearings; z: bearing at rest
		guns.barrelDistance = new float[mounts];
		// The forward half rounds up: 4 mounts give 2 forward and 2 aft, 3 give 2 forward and 1
		// aft.
		int forward = (mounts + 1) / 2;
		for (int i = 0; i < mounts; i++) {
			string name = "gun" + i;
			float x = 0f;
			float z;
			Vector3 arc;
			if (secondary) {
				// The first mounts / 2 go to port. Within each side the mounts step aft by 0.08 L
				// from 0.12 L, and they rest facing 90 degrees to their side.
				bool port = i < mounts / 2;
				name = port ? "gunp" : "guns";
				x = (port ? -0.4f : 0.4f) * beam;
				// Forward turrets step aft from 0.35 L and rest facing ahead. Aft turrets step aft
				// from -0.25 L and rest facing astern.
				z = length * (0.12f - 0.08f * (port ? i : i - mounts / 2));
				arc = port ? new Vector3(-170f, -10f, -90f) : new Vector3(10f, 170f, 90f);
			} else if (i < forward) {
				z = length * (0.35f - 0.1f * i);
				arc = new Vector3(-150f, 150f, 0f);
			} else {
				z = -length * (0.25f + 0.1f * (i - forward));
				arc = new Vector3(-30f, 30f, 180f);
			}
			Transform mount = Part(parent, name, x, secondary ? 0.07f : 0.06f, z);
			mount.localRotation = Quaternion.Euler(0f, arc.z, 0f);
			guns.gunMounts[i] = mount;
			guns.gunBarrels[i] = Part(mount, "barrel", 0f, 0.01f, 0f);
			guns.muzzleFlashes[i] = Part(guns.gunBarrels[i], "muzzle", 0f, 0f, 0.05f);
			// Barrels per mount are rounded, at least one: 9 barrels on 3 mounts give 3, and 8
			// also give 3. With 0 mounts the loop never runs, so nothing divides by zero.
			guns.numberOfBarrels[i] = Mathf.Max(1, Mathf.RoundToInt((float)barrels / mounts));
			guns.numberOfLoadedBarrels[i] = guns.numberOfBarrels[i];
			guns.turnsToReload[i] = 1;
			guns.trainAngles[i] = arc;
			guns.barrelDistance[i] = 0.004f;
		}
		guns.isSecondary = secondary;
		guns.gunCalibre = calibre;
		// e.g. 15-inch guns give 38000 / 300.52, about 126.4 units, and a fireForce of about 14.2.
		guns.maxRange = (calibre * 2400f + 2000f) / 300.52f;	// units
		guns.fireForce = Mathf.Sqrt(guns.maxRange * 1.6f);		// reaches maxRange at 45 degrees under the shells' gravity of 1.6
		guns.elevationRange = new Vector2(0f, secondary ? 45f : 40f);
		// Flash size by calibre: under 6 inches 0, 6 up to 11 inches 1, larger 2.
		guns.muzzleFlashIndex = calibre < 6f ? 0 : calibre < 11f ? 1 : 2;
		// Always cleared here; BuildVessel fills the main battery's finders afterwards.
		guns.rangeFinders = new Transform[0];
	}
}
