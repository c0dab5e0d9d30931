using UnityEngine;
using System.IO;
using System.Collections.Generic;

// The dynamic campaign: both fleets in the 45 zones of the Atlantic map, turns of four days from
// 3 September 1939, encounters, port repairs, the shipyard's class and instance lists.
public class DynamicCampaign : MonoBehaviour {
	public UIFunctions uifunctions;
	public PortBackdrop portbackdrop;
	public Material randomEventMaterial;

	public static int campaignPlaying = 0;		// 0 RN campaign, 3 KM campaign
	public static int currentShipToRender = 0;	// position in the render order of the shipyard

	[Header("Campaign")]
	public int campaignTurn;
	public bool campaignOver;
	public int currentRenown;
	public int currentZone;
	public int[] zoneWeather;
	public int[] encounterInZonesDone;	// per zone: 0 none, 1 surface battle fought, 2 all fought
	public int[] encounterReport;		// per zone: 1 where an encounter waits this turn
	public int pShipsSunk, pShipTons, eShipsSunk, eShipTons;
	public int pMerchantsSunk, pMerchantTons, eMerchantsSunk, eMerchantTons;
	public int[] playerWarshipsInZone, playerSubmarinesInZone, enemyWarshipsInZone, enemySubmarinesInZone;

	[Header("Player Fleet")]
	public DatabaseShipData[] playerDatabaseShipData;
	public int[] playerShipClasses;		// class of each of the 40 slots, -1 when free
	public int[] playerShipInstances;
	public float[] playerXP;
	public float[] playerChainScores;
	public int[] playerShipClassesSunk, playerShipInstancesSunk;
	public int[] playerShipLocations;	// zone, -1 when sunk
	public int[] playerShipMoves;		// moves made this turn
	public int[] playerShipToggles;		// 1 when picked to move
	public int[] playerShipStatus;		// 0 ready, 1 under repair in port
	public int[] playerShipRepairTime;	// turns left in dock, or -turn of the last refit
	public string[] playerDamageStatus;
	public int[] playerPrimaryAmmo, playerSecondaryAmmo, playerTorpedoAmmo;
	public int[] playerIndexOrder;		// filled slots in roster order, then -1
	// damage of each slot: 0-9 compartments, 10-28 systems (-10 lost), 27 superstructure, 29 total
	public int[] p0d, p1d, p2d, p3d, p4d, p5d, p6d, p7d, p8d, p9d;
	public int[] p10d, p11d, p12d, p13d, p14d, p15d, p16d, p17d, p18d, p19d;
	public int[] p20d, p21d, p22d, p23d, p24d, p25d, p26d, p27d, p28d, p29d;
	public int[] p30d, p31d, p32d, p33d, p34d, p35d, p36d, p37d, p38d, p39d;

	[Header("Enemy Fleet")]
	public DatabaseShipData[] enemyDatabaseShipData;
	public int[] enemyShipClasses;
	public int[] enemyShipInstances;
	public int[] enemyShipClassesSunk, enemyShipInstancesSunk;
	public int[] enemyShipLocations;
	public int[] enemyShipStatus;
	public int[] enemyShipRepairTime;
	public int[] enemyInFormationWith;	// slot of the group's leader, -1 for a leader
	public int[] enemyLastDisturbed;	// turn of the ship's last encounter
	public int[] enemyPrimaryAmmo, enemySecondaryAmmo, enemyTorpedoAmmo;
	public int[] enemyIndexOrder;
	public int[] e0d, e1d, e2d, e3d, e4d, e5d, e6d, e7d, e8d, e9d;
	public int[] e10d, e11d, e12d, e13d, e14d, e15d, e16d, e17d, e18d, e19d;
	public int[] e20d, e21d, e22d, e23d, e24d, e25d, e26d, e27d, e28d, e29d;
	public int[] e30d, e31d, e32d, e33d, e34d, e35d, e36d, e37d, e38d, e39d;

	[Header("Rosters")]
	public ShipRosterObject[] activeRosterObjects;			// player ships of the encounter
	public ShipRosterObject[] activeCombatRosterObjects;	// enemy ships of the encounter
	public ShipRosterObject[] activePortRosterObjects;
	public ShipRosterObject[] activePatrolRosterObjects;
	public ShipRosterObject[] activeShipInstancesObjects;	// shipyard: the instances of the class
	public UIScrollList playerCombatList, enemyCombatList, zoneList, shipInstanceList;

	[Header("Shipyard")]
	public int currentShipInstance;
	public int nextFifty;
	public bool assignToFleet = true;
	public SpriteText availableDate;
	public GameObject fleetManager, shipyardOnly, buyShipDialogue, dialogueErrorBox, releaseShipsBox;
	public UISlider[] xpBars;	// 0 rank, 1 progress, 2 bonus, 3 bonus progress
	public Color32 colorGray, colorYellow, colorOrange, colorRed;

	[Header("Map")]
	public Transform map;
	public GameObject campaignZones, filterBar, zoneInfoToolbar, zoneInfoPanel, combatBox;
	public GameObject weatherGroup, shipsGroup, nameGroup, convoyGroup;
	public UIButton[] zoneButton;
	public PackedSprite[] weatherIcon;

	[Header("Random Events")]
	public GameObject rndEventPage;
	public SpriteText rndEventTitle, rndEventText, rndEventDate;

	const int fleetSlots = 40;
	const int zones = 45;
	const int damageSlots = 30;
	const int daysPerTurn = 4;
	const int startRenown = 50000;
	static readonly System.DateTime warStart = new System.DateTime(1939, 9, 3);
	static readonly int[] rnPorts = {0, 6, 17};
	static readonly int[] kmPorts = {29, 30};

	// NEW CAMPAIGNS

	// Royal Navy, from September 1939.
	public void Camp1() {
		Database db = uifunctions.database;
		campaignPlaying = 0;
		GameDataManager.playerNavy = 0;
		NewCampaign(db.rn39Classes, db.rn39Instances, db.rn39Positions, db.km39Classes, db.km39Instances, db.km39Positions, 0);
	}

	// Kriegsmarine, from January 1941.
	public void Camp4() {
		Database db = uifunctions.database;
		campaignPlaying = 3;
		GameDataManager.playerNavy = 1;
		// TurnOfDate rounds up: 1 January 1941 is 486 days in, and 486 / 4 = 121.5 gives turn 122,
		// which is 3 January 1941.
		NewCampaign(db.km41Classes, db.km41Instances, db.km41Positions, db.rn41Classes, db.rn41Instances, db.rn41Positions, TurnOfDate(new System.DateTime(1941, 1, 1)));
	}

	/// <summary>
	/// SetDatabases must run first, because Rearm reads the class data of each slot.
	/// </summary>
	void NewCampaign(int[] playerClasses, int[] playerInstances, int[] playerPositions, int[] enemyClasses, int[] enemyInstances, int[] enemyPositions, int turn) {
		SetDatabases();
		campaignTurn = turn;
		campaignOver = false;
		currentRenown = startRenown;
		currentZone = HomePort(GameDataManager.playerNavy);
		pShipsSunk = pShipTons = eShipsSunk = eShipTons = 0;
		pMerchantsSunk = pMerchantTons = eMerchantsSunk = eMerchantTons = 0;
		zoneWeather = new int[zones];
		encounterInZonesDone = new int[zones];
		encounterReport = new int[zones];
		NewWeather();

		playerShipClasses = Slots(playerClasses, -1);
		playerShipInstances = Slots(playerInstances, 0);
		playerShipLocations = Slots(playerPositions, -1);
		playerXP = new float[fleetSlots];
		playerShipClassesSunk = new int[0];
		playerShipInstancesSunk = new int[0];
		playerShipMoves = new int[fleetSlots];
		playerShipToggles = new int[fleetSlots];
		playerShipStatus = new int[fleetSlots];
		playerShipRepairTime = new int[fleetSlots];
		playerDamageStatus = new string[fleetSlots];
		playerPrimaryAmmo = new int[fleetSlots];
		playerSecondaryAmmo = new int[fleetSlots];
		playerTorpedoAmmo = new int[fleetSlots];

		enemyShipClasses = Slots(enemyClasses, -1);
		enemyShipInstances = Slots(enemyInstances, 0);
		enemyShipLocations = Slots(enemyPositions, -1);
		enemyShipClassesSunk = new int[0];
		enemyShipInstancesSunk = new int[0];
		enemyShipStatus = new int[fleetSlots];
		enemyShipRepairTime = new int[fleetSlots];
		enemyInFormationWith = new int[fleetSlots];
		enemyLastDisturbed = new int[fleetSlots];
		enemyPrimaryAmmo = new int[fleetSlots];
		enemySecondaryAmmo = new int[fleetSlots];
		enemyTorpedoAmmo = new int[fleetSlots];

		for (int i = 0; i < fleetSlots; i++) {
			// Each slot's damage array is found by the field name "p"/"e" + slot + "d", so the
			// fields p0d..p39d and e0d..e39d must keep those exact names and there must be one per
			// fleet slot; a missing or renamed field makes GetField return null and this line
			// throw.
			GetType().GetField("p" + i + "d").SetValue(this, new int[damageSlots]);
			GetType().GetField("e" + i + "d").SetValue(this, new int[damageSlots]);
			// The start counts as the last refit of every ship.
			playerShipRepairTime[i] = -turn;
			enemyShipRepairTime[i] = -turn;
			enemyLastDisturbed[i] = -1;
			Rearm(true, i);
			Rearm(false, i);
			// ships that start in the same zone sail together behind the first of them
			enemyInFormationWith[i] = -1;
			// Only earlier slots that are leaders and lie in the same zone can be joined, so each
			// group has exactly one leader: its lowest slot.
			for (int j = 0; j < i; j++) {
				if (enemyShipClasses[i] != -1 && enemyShipClasses[j] != -1 && enemyInFormationWith[j] == -1 && enemyShipLocations[j] == enemyShipLocations[i]) {
					enemyInFormationWith[i] = j;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Pads to 40 slots with the empty value and cuts longer sources; a null source gives all-empty
	/// slots.
	/// </summary>
	int[] Slots(int[] source, int empty) {
		int[] slots = new int[fleetSlots];
		for (int i = 0; i < fleetSlots; i++) {
			slots[i] = (source != null && i < source.Length) ? source[i] : empty;
		}
		return slots;
	}

	// STARTING A CAMPAIGN

	// Chosen from the campaign screen: the saved campaign of the navy, or a new one.
	public void VerifyCampaign() {
		GameDataManager.missionMode = false;
		GameDataManager.chainMode = false;
		campaignPlaying = (GameDataManager.playerNavy == 0) ? 0 : 3;
		string saveFile = (campaignPlaying == 3) ? "/kmcampaignInfo.dat" : "/rncampaignInfo.dat";
		bool saved = File.Exists(Application.persistentDataPath + saveFile);
		uifunctions.database.dynamiccampaigndata.Load();	// without a save: Camp1/Camp4, then CampaignVerifyYES
		if (saved) {
			CampaignVerifyYES();
		}
	}

	// Opens the campaign map on the loaded or new campaign and saves it.
	public void CampaignVerifyYES() {
		GameDataManager.missionMode = false;
		GameDataManager.chainMode = false;
		SetDatabases();
		// No ship is picked to move when the map opens; the damage texts are filled again by
		// CountShipsInZones for the ships at sea or in port.
		playerShipToggles = new int[fleetSlots];
		playerDamageStatus = new string[fleetSlots];
		uifunctions.campaignSelectScreen.SetActive(false);
		uifunctions.chainSelectScreen.SetActive(false);
		uifunctions.panelManager.DismissImmediate();
		uifunctions.pacificmap.SetActive(true);
		uifunctions.SwitchMusicTrack(2);
		map.gameObject.SetActive(true);
		campaignZones.SetActive(true);
		filterBar.SetActive(true);
		zoneInfoToolbar.SetActive(true);
		zoneInfoPanel.SetActive(false);
		combatBox.SetActive(false);
		fleetManager.SetActive(false);
		for (int z = 0; z < zoneButton.Length; z++) {
			zoneButton[z].Data = z;
			zoneButton[z].SetValueChangedDelegate(ZoneDelegate);
		}
		GenerateShipIndexOrder(0);
		GenerateShipIndexOrder(1);
		SetFilter();
		uifunctions.database.dynamiccampaigndata.Save();
	}

	void SetDatabases() {
		Database db = uifunctions.database;
		playerDatabaseShipData = (GameDataManager.playerNavy == 0) ? db.rnDatabaseShipData : db.kmDatabaseShipData;
		enemyDatabaseShipData = (GameDataManager.playerNavy == 0) ? db.kmDatabaseShipData : db.rnDatabaseShipData;
	}

	// TURNS

	// Fights the next encounter of the turn; when none is left the turn ends.
	// Pressed again while an encounter is shown, the encounter is declined.
	public void NextTurn() {
		if (campaignOver) {
			return;
		}
		// Pressing again while the box is open sets the zone to 2, which declines both its surface
		// and its submarine encounter.
		if (combatBox.activeSelf && EncounterWaiting(currentZone)) {
			encounterInZonesDone[currentZone] = 2;
		}
		combatBox.SetActive(false);
		CountShipsInZones();
		// Zones are tried in index order and only one encounter is shown per press; the turn ends
		// only when no zone has one left.
		for (int z = 0; z < zones; z++) {
			if (EncounterWaiting(z)) {
				ShowEncounter(z);
				return;
			}
		}
		EndTurn();
	}

	void EndTurn() {
		// The order matters. Ships are serviced before the enemy moves, so a leader sent home only
		// docks on the next turn. MoveEnemyShips runs before campaignTurn++, so enemyLastDisturbed
		// == campaignTurn picks out the ships met in the turn that is ending.
		ServiceShips(true);
		ServiceShips(false);
		MoveEnemyShips();
		campaignTurn++;
		NewWeather();
		CountShipsInZones();
		for (int z = 0; z < zones; z++) {
			encounterInZonesDone[z] = 0;
			encounterReport[z] = EncounterWaiting(z) ? 1 : 0;
		}
		CheckCampaignOver();
		SetFilter();
		uifunctions.database.dynamiccampaigndata.Save();
	}

	void NewWeather() {
		for (int z = 0; z < zones; z++) {
			// Random.Range with ints excludes the upper bound, so the weather is 0..5. Zones below
			// 23 that roll 4 or 5 get +1 or +2 with a 30% chance, reaching up to 7, so the weather
			// icons need frames 0..7.
			zoneWeather[z] = Random.Range(0, 6);
			if (z < 23 && zoneWeather[z] > 3 && Random.value < 0.3f) {
				zoneWeather[z] += Random.Range(1, 3);
			}
		}
	}

	bool EncounterWaiting(int zone) {
		if (IsPort(zone, 0) || IsPort(zone, 1)) {
			return false;
		}
		if (playerWarshipsInZone[zone] + playerSubmarinesInZone[zone] == 0) {
			return false;
		}
		// A zone holding both kinds of enemy gives two encounters: warships first while the value
		// is 0, then submarines while it is still below 2.
		return (enemyWarshipsInZone[zone] > 0 && encounterInZonesDone[zone] == 0) || (enemySubmarinesInZone[zone] > 0 && encounterInZonesDone[zone] < 2);
	}

	// The combat box: the player's ships in the zone against its warships, or else its submarines.
	void ShowEncounter(int zone) {
		currentZone = zone;
		zoneInfoPanel.SetActive(false);
		// The submarine side is shown once the surface battle has been fought (1) or when the zone
		// has no enemy warships.
		bool submarines = encounterInZonesDone[zone] == 1 || enemyWarshipsInZone[zone] == 0;
		activeRosterObjects = FillRoster(playerCombatList, true, zone, 0);
		activeCombatRosterObjects = FillRoster(enemyCombatList, false, zone, submarines ? 1 : 2);
		foreach (ShipRosterObject row in activeCombatRosterObjects) {
			// This marks the ships met this turn so that MoveEnemyShips sends their leaders away.
			enemyLastDisturbed[row.fleetSlot] = campaignTurn;
		}
		combatBox.SetActive(true);
	}

	// The combat box's choice to fight no battle: the action report lists both sides of the encounter.
	public void AutoResolve() {
		combatBox.SetActive(false);
		uifunctions.InitialiseEndOfLevelAutoResolve();
		// Report rows are shared by both sides, so as many are shown as the larger side has ships;
		// actionReportRosterObjects must be at least that long.
		for (int m = 0; m < Mathf.Max(activeRosterObjects.Length, activeCombatRosterObjects.Length); m++) {
			uifunctions.actionReportList.AddItem(uifunctions.actionReportRosterObjects[m].gameObject);
			uifunctions.actionReportRosterObjects[m].gameObject.SetActive(true);
		}
		uifunctions.endLevelScreen.position = new Vector3(-500f, 1f, 0f);
	}

	// The report closed: the campaign goes on as after a battle (UIFunctions.CleanupLevel).
	public void EndAutoResolve() {
		uifunctions.endLevelScreen.position = new Vector3(-480f, -250f, 0f);
		// Only the first enemy row is read. An "SS" row means the submarine encounter, so the zone
		// is closed (2). Otherwise 1 leaves any submarines still to come. ShowEncounter only opens
		// with at least one enemy row of the chosen side.
		encounterInZonesDone[currentZone] = (activeCombatRosterObjects[0].shipClass.Text == "SS") ? 2 : 1;
		uifunctions.database.dynamiccampaigndata.Save();
		NextTurn();
	}

	// Ships in their own ports are rearmed; damaged ones go into dock and come out refitted.
	void ServiceShips(bool player) {
		int[] classes = player ? playerShipClasses : enemyShipClasses;
		int[] locations = player ? playerShipLocations : enemyShipLocations;
		int[] status = player ? playerShipStatus : enemyShipStatus;
		int[] repair = player ? playerShipRepairTime : enemyShipRepairTime;
		int navy = player ? GameDataManager.playerNavy : 1 - GameDataManager.playerNavy;
		for (int s = 0; s < classes.Length; s++) {
			if (player) {
				// Moves and picks are cleared for every slot each turn, including ships at sea.
				playerShipMoves[s] = 0;
				playerShipToggles[s] = 0;
			}
			if (classes[s] == -1 || !IsPort(locations[s], navy)) {
				continue;
			}
			Rearm(player, s);
			int[] damage = uifunctions.database.GetRosterShipDamage(s, player ? "player" : "enemy");
			if (status[s] == 0 && IsDamaged(damage)) {
				status[s] = 1;
				// Dock time comes from the total damage in integer steps of 50. For example, 120
				// gives 1 + 2 = 3, so the ship comes out on the third later turn it spends in
				// port.
				repair[s] = 1 + damage[29] / 50;
			}
			else if (status[s] == 1 && --repair[s] <= 0) {
				System.Array.Clear(damage, 0, damage.Length);
				status[s] = 0;
				// A negative value records the turn of the last refit, the same convention
				// NewCampaign uses with -turn.
				repair[s] = -campaignTurn;
			}
		}
	}

	void Rearm(bool player, int slot) {
		int shipclass = player ? playerShipClasses[slot] : enemyShipClasses[slot];
		if (shipclass == -1) {
			return;
		}
		DatabaseShipData data = player ? playerDatabaseShipData[shipclass] : enemyDatabaseShipData[shipclass];
		if (player) {
			playerPrimaryAmmo[slot] = data.primaryAmmo;
			playerSecondaryAmmo[slot] = data.secondaryAmmo;
			playerTorpedoAmmo[slot] = data.torpedoAmmo;
		}
		else {
			enemyPrimaryAmmo[slot] = data.primaryAmmo;
			enemySecondaryAmmo[slot] = data.secondaryAmmo;
			enemyTorpedoAmmo[slot] = data.torpedoAmmo;
		}
	}

	bool IsDamaged(int[] damage) {
		foreach (int d in damage) {
			if (d != 0) {
				return true;
			}
		}
		return false;
	}

	// Group leaders: damaged ones make for port, those met this turn move off, the others roam now and then.
	// The rest of a group follows its leader.
	void MoveEnemyShips() {
		int navy = 1 - GameDataManager.playerNavy;
		for (int s = 0; s < enemyShipClasses.Length; s++) {
			int leader = enemyInFormationWith[s];
			// A follower is skipped while its leader's slot is still filled. If the leader was
			// sunk, the follower becomes a leader on the next line.
			if (enemyShipClasses[s] == -1 || enemyShipStatus[s] == 1 || (leader != -1 && enemyShipClasses[leader] != -1)) {
				continue;
			}
			enemyInFormationWith[s] = -1;
			if (IsDamaged(uifunctions.database.GetRosterShipDamage(s, "enemy"))) {
				// A damaged leader returns to the home port and is docked there on a later turn.
				enemyShipLocations[s] = HomePort(navy);
			}
			else if (enemyLastDisturbed[s] == campaignTurn || Random.value < 0.3f) {
				enemyShipLocations[s] = RandomSeaZone();
			}
		}
		// Followers copy their leader's zone after all the leaders have moved. A docked follower
		// stays where it is.
		for (int s = 0; s < enemyShipClasses.Length; s++) {
			int leader = enemyInFormationWith[s];
			if (enemyShipClasses[s] != -1 && enemyShipStatus[s] == 0 && leader != -1) {
				enemyShipLocations[s] = enemyShipLocations[leader];
			}
		}
	}

	int RandomSeaZone() {
		int zone;
		do {
			zone = Random.Range(0, zones);
		} while (IsPort(zone, 0) || IsPort(zone, 1));
		return zone;
	}

	bool IsPort(int zone, int navy) {
		return System.Array.IndexOf(navy == 0 ? rnPorts : kmPorts, zone) != -1;
	}

	int HomePort(int navy) {
		// The first entry of each port list is the home port, so the order of rnPorts and kmPorts
		// matters.
		return (navy == 0) ? rnPorts[0] : kmPorts[0];
	}

	// Over when a fleet is gone or the war ends; won by sinking more tonnage than lost.
	void CheckCampaignOver() {
		bool playerLost = GetNumberInGroup(playerShipClasses) == 0;
		bool enemyLost = GetNumberInGroup(enemyShipClasses) == 0;
		if (!playerLost && !enemyLost && campaignTurn < TurnOfDate(new System.DateTime(1945, 5, 8))) {
			return;
		}
		campaignOver = true;
		// Equal tonnage is not a win, and losing the whole fleet is always a defeat, even if the
		// enemy fleet is gone too.
		bool won = !playerLost && (enemyLost || eShipTons + eMerchantTons > pShipTons + pMerchantTons);
		rndEventPage.SetActive(true);
		rndEventDate.Text = DateCalculator(campaignTurn);
		if (!won) {
			rndEventTitle.Text = "Defeat";
			rndEventText.Text = "The campaign is lost, Commander.";
		}
		else if (GameDataManager.playerNavy == 0) {
			randomEventMaterial.SetTexture("_MainTex", (Texture)Resources.Load("background/event_allies_victory"));
			rndEventTitle.Text = "Allied Victory";
			rndEventText.Text = "Congratulations Commander: you have secured the flow of war materials\nfor the invasion and liberation of Europe.";
			GameDataManager.rnCampaignComplete = true;
		}
		else {
			randomEventMaterial.SetTexture("_MainTex", (Texture)Resources.Load("background/event_axis_victory"));
			rndEventTitle.Text = "Axis Victory";
			rndEventText.Text = "Congratulations Commander: you have denied the allies control of the Atlantic\nforcing Great Britain into submission.";
			GameDataManager.kmCampaignComplete = true;
		}
		if (won) {
			uifunctions.database.dynamiccampaigndata.SaveCompleteData();
		}
	}

	// MAP

	// Refreshes the map: date and renown, ship counts, weather and the zone buttons.
	public void SetFilter() {
		CountShipsInZones();
		// "{0:#,0}" groups thousands, so 50000 shows as "50,000" under an English culture.
		uifunctions.renownDisplay.Text = DateCalculator(campaignTurn) + "\nRenown " + string.Format("{0:#,0}", currentRenown);
		weatherGroup.SetActive(true);
		shipsGroup.SetActive(true);
		nameGroup.SetActive(true);
		convoyGroup.SetActive(false);
		for (int z = 0; z < zoneButton.Length && z < zones; z++) {
			int ships = playerWarshipsInZone[z] + playerSubmarinesInZone[z];
			zoneButton[z].Text = (ships > 0) ? ships.ToString() : string.Empty;
		}
		for (int z = 0; z < weatherIcon.Length && z < zones; z++) {
			weatherIcon[z].PlayAnim(zoneWeather[z]);
		}
	}

	void CountShipsInZones() {
		playerWarshipsInZone = new int[zones];
		playerSubmarinesInZone = new int[zones];
		enemyWarshipsInZone = new int[zones];
		enemySubmarinesInZone = new int[zones];
		for (int s = 0; s < playerShipClasses.Length; s++) {
			// A location of -1 (sunk) would index out of range, so those ships are left out of the
			// count.
			if (playerShipClasses[s] != -1 && playerShipLocations[s] >= 0) {
				if (playerDatabaseShipData[playerShipClasses[s]].shipDesignation == "SS") {
					playerSubmarinesInZone[playerShipLocations[s]]++;
				}
				else {
					playerWarshipsInZone[playerShipLocations[s]]++;
				}
				playerDamageStatus[s] = DamageText(uifunctions.database.GetRosterShipDamage(s, "player"));
			}
		}
		for (int s = 0; s < enemyShipClasses.Length; s++) {
			if (enemyShipClasses[s] != -1 && enemyShipLocations[s] >= 0) {
				if (enemyDatabaseShipData[enemyShipClasses[s]].shipDesignation == "SS") {
					enemySubmarinesInZone[enemyShipLocations[s]]++;
				}
				else {
					enemyWarshipsInZone[enemyShipLocations[s]]++;
				}
			}
		}
	}

	string DamageText(int[] damage) {
		// The total is in hundredths. Zero shows nothing, below 75 shows Light, 75 to 149 Medium,
		// and 150 or more Heavy; for example, 120 gives 1.2, which is Medium.
		float total = damage[29] / 100f;
		if (total == 0f) {
			return string.Empty;
		}
		if (total < 0.75f) {
			return "Light";
		}
		return (total < 1.5f) ? "Medium" : "Heavy";
	}

	// A zone picked on the map: the ships picked to move sail there, then the zone's ships are listed.
	void ZoneDelegate(IUIObject control) {
		int zone = (int)control.Data;
		for (int s = 0; s < playerShipClasses.Length; s++) {
			// A ship moves at most once per turn, never out of dock, and never to the zone it is
			// already in. Every pick is cleared, moved or not.
			if (playerShipToggles[s] == 1 && playerShipClasses[s] != -1 && playerShipMoves[s] == 0 && playerShipStatus[s] == 0 && playerShipLocations[s] != zone) {
				playerShipLocations[s] = zone;
				playerShipMoves[s]++;
			}
			playerShipToggles[s] = 0;
		}
		currentZone = zone;
		SetFilter();
		ShipRosterObject[] rows = FillRoster(zoneList, true, zone, 0);
		bool port = IsPort(zone, GameDataManager.playerNavy);
		// ShipToggle searches both arrays, so a zone's rows are in exactly one of them and the
		// other is empty.
		activePortRosterObjects = port ? rows : new ShipRosterObject[0];
		activePatrolRosterObjects = port ? new ShipRosterObject[0] : rows;
		zoneInfoPanel.SetActive(true);
	}

	// Rows of one side's ships in a zone, in roster order. kind: 0 all, 1 submarines, 2 the others.
	ShipRosterObject[] FillRoster(UIScrollList list, bool player, int zone, int kind) {
		list.ClearList(true);
		int[] classes = player ? playerShipClasses : enemyShipClasses;
		int[] instances = player ? playerShipInstances : enemyShipInstances;
		int[] locations = player ? playerShipLocations : enemyShipLocations;
		DatabaseShipData[] data = player ? playerDatabaseShipData : enemyDatabaseShipData;
		int navy = player ? GameDataManager.playerNavy : 1 - GameDataManager.playerNavy;
		// The order is rebuilt on each call, so rows follow the fleet as it stands now.
		GenerateShipIndexOrder(navy);
		List<ShipRosterObject> rows = new List<ShipRosterObject>();
		foreach (int s in player ? playerIndexOrder : enemyIndexOrder) {
			if (s == -1 || locations[s] != zone) {
				continue;
			}
			bool submarine = data[classes[s]].shipDesignation == "SS";
			if ((kind == 1 && !submarine) || (kind == 2 && submarine)) {
				continue;
			}
			ShipRosterObject row = NewRow(data[classes[s]], instances[s], navy, rows.Count);
			row.shipIndex = data[classes[s]].shipDesignation == "MS" ? classes[s] : s;	// a merchant row holds its class, as the action report reads it
			row.fleetSlot = s;
			row.shipDamage.Text = DamageText(uifunctions.database.GetRosterShipDamage(s, player ? "player" : "enemy"));
			if (list == zoneList) {
				row.shipToggle.SetValueChangedDelegate(ShipToggle);
				row.shipToggle2.SetValueChangedDelegate(ShipToggle);
			}
			list.AddItem(row.gameObject);
			rows.Add(row);
		}
		return rows.ToArray();
	}

	ShipRosterObject NewRow(DatabaseShipData data, int instance, int navy, int index) {
		GameObject GO = ObjectPoolManager.CreatePooled(uifunctions.missionmanager.shiprosterobject.gameObject, transform.position, Quaternion.identity);
		ShipRosterObject row = GO.GetComponent<ShipRosterObject>();
		row.shipClass.Text = data.shipDesignation;
		row.shipName.Text = data.instancesInClass[instance];
		row.shipDamage.Text = string.Empty;
		row.shipToggle.gameObject.SetActive(navy == 0);
		row.shipToggle2.gameObject.SetActive(navy == 1);
		row.shipToggle.SetColor(colorGray);
		row.shipToggle2.SetColor(colorGray);
		// Data is the row's position in its list. For shipyard rows this is the position within
		// the page, which InstanceToggle stores as currentShipInstance.
		row.shipToggle.Data = index;
		row.shipToggle2.Data = index;
		return row;
	}

	// ROSTERS

	// A roster row pressed. Campaign: picks the ship to move (yellow). Battles and chain:
	// grey -> navy colour (in the battle) -> yellow (to release) -> back.
	public void ShipToggle(IUIObject control) {
		UIButton toggle = (UIButton)control;
		if (!GameDataManager.missionMode && !GameDataManager.chainMode) {
			ShipRosterObject row = FindRow(toggle, activePortRosterObjects);
			if (row == null) {
				row = FindRow(toggle, activePatrolRosterObjects);
			}
			if (row == null) {
				return;
			}
			playerShipToggles[row.fleetSlot] = 1 - playerShipToggles[row.fleetSlot];
			toggle.SetColor((playerShipToggles[row.fleetSlot] == 1) ? colorYellow : colorGray);
			return;
		}
		MissionManager mm = uifunctions.missionmanager;
		bool km = FindRow(toggle, mm.activeRosterKMObjects) != null || FindRow(toggle, mm.activeRosterChainKMObjects) != null;
		// In chain mode, only rows of the player's navy respond.
		if (GameDataManager.chainMode && (km ? 1 : 0) != GameDataManager.playerNavy) {
			return;
		}
		Color side = km ? mm.colorRed : mm.colorBlue;
		// Colours are compared exactly, so the colours set here must be the MissionManager colours
		// themselves.
		if (toggle.Color == mm.colorYellow) {
			toggle.SetColor(GameDataManager.chainMode ? (Color)mm.colorGray : side);
		}
		else if (toggle.Color == mm.colorGray) {
			toggle.SetColor(side);
		}
		else {
			toggle.SetColor(mm.colorYellow);
		}
	}

	ShipRosterObject FindRow(UIButton toggle, ShipRosterObject[] rows) {
		if (rows == null) {
			return null;
		}
		foreach (ShipRosterObject row in rows) {
			if (row != null && (row.shipToggle == toggle || row.shipToggle2 == toggle)) {
				return row;
			}
		}
		return null;
	}

	// Number of filled slots (a free slot is -1).
	public int GetNumberInGroup(int[] group) {
		int count = 0;
		foreach (int shipclass in group) {
			if (shipclass != -1) {
				count++;
			}
		}
		return count;
	}

	// First free slot of the player's (or the enemy's) fleet, -1 when full.
	public int GetNextFreeFleetSlot(bool player) {
		int[] classes = player ? playerShipClasses : enemyShipClasses;
		return System.Array.IndexOf(classes, -1);
	}

	// Roster order of one navy's side (by class, then instance), then -1 for the free slots.
	// In single battles the player's arrays hold the RN side, otherwise the player's navy.
	public void GenerateShipIndexOrder(int navy) {
		int playerside = GameDataManager.missionMode ? 0 : GameDataManager.playerNavy;
		int[] classes = (navy == playerside) ? playerShipClasses : enemyShipClasses;
		int[] instances = (navy == playerside) ? playerShipInstances : enemyShipInstances;
		List<int> filled = new List<int>();
		for (int i = 0; i < classes.Length; i++) {
			if (classes[i] != -1) {
				filled.Add(i);
			}
		}
		// Sorted by class, then by instance. For example, classes {3, 1, -1, 1} with instances {0,
		// 2, 0, 0} give the order {3, 1, 0, -1}.
		filled.Sort((a, b) => (classes[a] != classes[b]) ? classes[a].CompareTo(classes[b]) : instances[a].CompareTo(instances[b]));
		int[] order = new int[classes.Length];
		for (int i = 0; i < order.Length; i++) {
			order[i] = (i < filled.Count) ? filled[i] : -1;
		}
		if (navy == playerside) {
			playerIndexOrder = order;
		}
		else {
			enemyIndexOrder = order;
		}
	}

	// DATES

	public string TimeofDayName(int time) {
		switch (time) {
			case 1: return "Morning";
			case 2: return "Noon";
			case 3: return "Afternoon";
			case 4: return "Evening";
			case 5: return "Night";
		}
		// Zero and any value outside 1..5 give Dawn.
		return "Dawn";
	}

	// Date of a campaign turn (class availability numbers are turns too): four days a turn from 3 September 1939.
	public string DateCalculator(int turn) {
		// The invariant culture keeps English month names. For example, turn 10 is 40 days in: 13
		// October 1939.
		return warStart.AddDays(turn * daysPerTurn).ToString("d MMMM yyyy", System.Globalization.CultureInfo.InvariantCulture);
	}

	int TurnOfDate(System.DateTime date) {
		return Mathf.CeilToInt((float)(date - warStart).TotalDays / daysPerTurn);
	}

	// SHIPYARD

	// The shipyard panel, ready for buying.
	public void SetFleetManagerData() {
		fleetManager.SetActive(true);
		shipyardOnly.SetActive(true);
		buyShipDialogue.SetActive(false);
		dialogueErrorBox.SetActive(false);
		xpBars[0].gameObject.SetActive(false);
		xpBars[1].gameObject.SetActive(false);
		uifunctions.renownDisplay2.Text = "Renown " + string.Format("{0:#,0}", currentRenown);
	}

	// Opens the shipyard on class currentShipToRender; campaign purchases join the fleet in a home port.
	public void ShipyardInit() {
		if (!GameDataManager.missionMode && !GameDataManager.chainMode) {
			SetFleetManagerData();
			campaignZones.SetActive(false);
			zoneInfoPanel.SetActive(false);
			// A purchase joins the fleet in currentZone, so away from a port the home port is
			// used.
			if (!IsPort(currentZone, GameDataManager.playerNavy)) {
				currentZone = HomePort(GameDataManager.playerNavy);
			}
		}
		map.gameObject.SetActive(false);
		nextFifty = 0;
		currentShipInstance = 0;
		GameDataManager.ActiveShip = RenderClass();
		if (GameDataManager.enemyvesselsonlevel == null || GameDataManager.enemyvesselsonlevel.Length == 0) {
			uifunctions.levelloadmanager.Background3DRender(true);
			GameDataManager.startRender = true;
		}
		uifunctions.ShipyardInit();
		PopulateShipClassInstances();
		availableDate.Text = string.Empty;
		uifunctions.CheckShipDate();
	}

	// Back from the shipyard to the campaign map.
	public void LeaveShipyard() {
		uifunctions.LeaveShipyard();
		fleetManager.SetActive(false);
		uifunctions.pacificmap.SetActive(true);
		map.gameObject.SetActive(true);
		campaignZones.SetActive(true);
		SetFilter();
	}

	int RenderClass() {
		Database db = uifunctions.database;
		return (GameDataManager.playerNavy == 0) ? db.rnRenderOrder[currentShipToRender] : db.kmRenderOrder[currentShipToRender];
	}

	// Lists the instances of the shown class (fifty a page) with their status in
	// UIFunctions.classInstanceStatus: 0 free, 1 in the fleet, 2 sunk. Picks a free one.
	public void PopulateShipClassInstances() {
		Database db = uifunctions.database;
		int navy = GameDataManager.playerNavy;
		int shipclass = RenderClass();
		GameDataManager.ActiveShip = shipclass;
		DatabaseShipData data = (navy == 0) ? db.rnDatabaseShipData[shipclass] : db.kmDatabaseShipData[shipclass];
		int[] status = new int[data.instancesInClass.Length];
		bool enemyside = GameDataManager.missionMode && navy == 1;
		int[] classes = enemyside ? enemyShipClasses : playerShipClasses;
		int[] instances = enemyside ? enemyShipInstances : playerShipInstances;
		for (int i = 0; i < classes.Length && i < instances.Length; i++) {
			if (classes[i] == shipclass && instances[i] >= 0 && instances[i] < status.Length) {
				status[instances[i]] = 1;
			}
		}
		if (!GameDataManager.missionMode && !GameDataManager.chainMode && playerShipClassesSunk != null) {
			for (int i = 0; i < playerShipClassesSunk.Length; i++) {
				// A sunk instance overrides an in-fleet mark, because it is written after the
				// in-fleet marks.
				if (playerShipClassesSunk[i] == shipclass && playerShipInstancesSunk[i] < status.Length) {
					status[playerShipInstancesSunk[i]] = 2;
				}
			}
		}
		uifunctions.classInstanceStatus = status;

		shipInstanceList.ClearList(true);
		int first = 50 * nextFifty;
		// Fifty instances per page. For example, with 120 instances, page 2 starts at 100 and
		// holds 20; a page beyond the end holds 0.
		int count = Mathf.Clamp(status.Length - first, 0, 50);
		activeShipInstancesObjects = new ShipRosterObject[count];
		for (int k = 0; k < count; k++) {
			ShipRosterObject row = NewRow(data, first + k, navy, k);
			row.shipIndex = first + k;
			row.shipDamage.Text = (status[first + k] == 1) ? "In Fleet" : (status[first + k] == 2) ? "Sunk" : string.Empty;
			row.shipToggle.SetValueChangedDelegate(InstanceToggle);
			row.shipToggle2.SetValueChangedDelegate(InstanceToggle);
			shipInstanceList.AddItem(row.gameObject);
			activeShipInstancesObjects[k] = row;
		}
		// The index is relative to the page. If it is off the page or not free, the lowest free
		// instance on the page is picked (the loop runs downward, so the smallest one wins), or 0
		// when none is free.
		if (currentShipInstance >= count || status[first + currentShipInstance] != 0) {
			currentShipInstance = 0;
			for (int k = count - 1; k >= 0; k--) {
				if (status[first + k] == 0) {
					currentShipInstance = k;
				}
			}
		}
		ShowInstance();
	}

	void InstanceToggle(IUIObject control) {
		currentShipInstance = (int)control.Data;
		ShowInstance();
	}

	// Colours the instance rows (picked yellow, in the fleet orange, sunk red) and names the picked ship.
	void ShowInstance() {
		int[] status = uifunctions.classInstanceStatus;
		for (int k = 0; k < activeShipInstancesObjects.Length; k++) {
			ShipRosterObject row = activeShipInstancesObjects[k];
			// status is indexed by the absolute instance in shipIndex, while k and
			// currentShipInstance count within the page.
			Color32 c = (status[row.shipIndex] == 1) ? colorOrange : (status[row.shipIndex] == 2) ? colorRed : colorGray;
			if (k == currentShipInstance) {
				c = colorYellow;
			}
			row.shipToggle.SetColor(c);
			row.shipToggle2.SetColor(c);
		}
		// An empty page leaves currentShipInstance at 0 with no rows, so the ship name is left as
		// it was.
		if (currentShipInstance < activeShipInstancesObjects.Length) {
			uifunctions.shipname.Text = activeShipInstancesObjects[currentShipInstance].shipName.Text;
		}
	}
}
