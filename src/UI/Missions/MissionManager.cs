/*
 * Runs the mission-selection screens for three modes flagged on GameDataManager: single missions
 * (entry 0 of missionrosterobjects is the editable custom battle), training, and a 50-mission
 * chain. Initialise methods set the mode flags, empty DynamicCampaign's ship arrays and bind list
 * toggles to MissionDelegate or TrainingDelegate, which set currentMission and call SelectMission
 * to pan the map. NextMission or NextChainMission opens a combat box whose lists are rebuilt from
 * pooled ShipRosterObject rows. Ship edits go to the shipyard through AddRN or AddKM and come back
 * through AddShip and LeaveMissionShipyard. LoadMission checks both rosters before loading the
 * level.
 */
using UnityEngine;
using System;

public class MissionManager : MonoBehaviour {
	public UIFunctions uifunctions;
	public DynamicCampaign dynamiccampaign;
	public UIScrollList missionRoster, rnRoster, kmRoster;
	/// <summary>
	/// Index 0 is the custom battle, whose ship arrays are rewritten by AddShip, DelRN and DelKM;
	/// other indices are preset missions, for which CombatBox shows the attack button at once.
	/// </summary>
	public MissionRosterObject[] missionrosterobjects;
	public MissionRosterObject[] trainingrosterobjects;
	public ShipRosterObject shiprosterobject;
	/// <summary>
	/// Each array holds the pooled rows shown in the matching list and is reallocated by the
	/// populate methods. A row's toggle Data is its position in this array, while its shipIndex
	/// points into the ship class and instance arrays.
	/// </summary>
	public ShipRosterObject[] activeRosterRNObjects, activeRosterKMObjects, activeRosterChainRNObjects, activeRosterChainKMObjects; // keep track of roster objects
	public Transform map;
	public GameObject missionGUI, combatBox, chainCombatBox, missionHighlight, trainingGUI, toolbar;
	public SpriteText missionTitle, missionSubHeader, missionDate, missionTime;
	public PackedSprite weatherDisplay, missionHighlightStars;
	/// <summary>
	/// Toggle colours double as state: yellow marks rows picked for release, blue or red
	/// player-side rows counted by NumberofPlayerChain, green the selected mission and gray the
	/// rest.
	/// </summary>
	public Color32 colorGray, colorBlue, colorYellow, colorRed, colorGreen, colorOrange;
	public UIStateToggleBtn initiativeButton, whichnavyButton, aidisabledButton, chainNavyButton;
	public UIStateToggleBtn customWeather, customTime;
	/// <summary>
	/// Index into missionrosterobjects, or into activeChainInstancesObjects in chain mode; 0
	/// selects the custom battle, which NextMission, CombatBox, SelectMission and the populate
	/// methods treat specially.
	/// </summary>
	public int currentMission;
	public int currentMissionID;
	/// <summary>
	/// Last ship shown in the shipyard for each side, stored by LeaveMissionShipyard and handed
	/// back to the shipyard by AddRN or AddKM so it reopens on the same ship.
	/// </summary>
	public int lastRNShip;
	public int lastKMShip;
	public GameObject attackbutton;
	public GameObject customiseToolbar;
	/// <summary>
	/// Set when the shipyard is opened from this screen and cleared by LoadMission.
	/// </summary>
	public bool missionport;

	/// <summary>
	/// Static flag set from aidisabledButton in LoadMission and cleared by InitialiseTraining;
	/// being static it is shared and readable without a MissionManager reference.
	/// </summary>
	public static bool noAI;
	//CHAIN
	public static int chainPlaying = 0;
	public GameObject chainGUI, chainAttackButton, chainmissioninfo;
	public MissionRosterObject chainRosterObject;
	public MissionRosterObject[] activeChainInstancesObjects;
	public UIScrollList chainMissions, chainrn, chainkm;
	public SpriteText chainMissionName, chainTime, chainRenownText;
	public PackedSprite chainWeather;
	public UIStateToggleBtn chainInitiative;
	public GameObject[] chainEditButtons;
	/// <summary>
	/// Per-mission chain settings with 50 entries each, filled by GenerateChainData and indexed by
	/// chainPlaying.
	/// </summary>
	public int[] chainWeathers, chainInitiatives, chainZones;
	public string[] chainTimes;
	/// <summary>
	/// Summed displacement of the opposing ships in each of the 50 chain missions, used as the
	/// divisor of the star ratio.
	/// </summary>
	public int[] chainZoneTonnage;
	/// <summary>
	/// Fixed 300-entry tables built in InitialiseChain: six ship slots for each of 50 missions,
	/// with -1 marking an empty slot; the instance arrays hold a per-class counter.
	/// </summary>
	public int[] kmships, rnships, kminstances, rninstances;

	[Header("Custom Missions")]
	public UIStateToggleBtn rnPlanes;
	public UIStateToggleBtn kmPlanes;
	public UIStateToggleBtn rnPlaneChoice;
	public UIStateToggleBtn kmPlaneChoice;

	[Header("Chain Errors")]
	public GameObject chainErrorBox;

	[Header("Mission Briefing")]
	public GameObject briefBackground;
	public SpriteText briefText, trainBriefText;

	public GameObject tutorialPages;

	/// <summary>
	/// Hides every overlay at scene start, so nothing shows until an Initialise method or the chain
	/// selection turns its own GUI on.
	/// </summary>
	void Start() {
		missionGUI.SetActive(false);
		chainGUI.SetActive(false);
		trainingGUI.SetActive(false);
		uifunctions.chainSelectScreen.SetActive(false);
		chainErrorBox.SetActive(false);
	}

	/// <summary>
	/// The toggle state number is used directly as both the weather animation index and the custom
	/// mission's environment value.
	/// </summary>
	private void UpdateWeather() {
		weatherDisplay.PlayAnim(customWeather.StateNum);
		missionrosterobjects[0].environment = customWeather.StateNum;
	}

	/// <summary>
	/// States 1 to 5 map to Morning through Night; 0 or any other state falls through to the Dawn
	/// default. Only the label changes, nothing on the mission record.
	/// </summary>
	private void UpdateTime() {
		string timeofday = "Dawn";

		switch(customTime.StateNum) {
			case 1:
				timeofday = "Morning";
				break;
			case 2:
				timeofday = "Noon";
				break;
			case 3:
				timeofday = "Afternoon";
				break;
			case 4:
				timeofday = "Evening";
				break;
			case 5:
				timeofday = "Night";
				break;
		}

		missionTime.Text = timeofday;
	}
	/// <summary>
	/// Opens the shipyard for the navy-0 side. In mission mode a list of ten or more rows returns
	/// early, which caps it at ten. Otherwise fleet manager data is set and playerNavy is fixed to
	/// 0 so AddShip and LeaveMissionShipyard know which side is returning, and the mission, chain
	/// and map views are hidden while the shipyard runs.
	/// </summary>
	private void AddRN() {
		bool canadd;
		if (GameDataManager.missionMode) {
			if (activeRosterRNObjects.Length < 10) {
				canadd = true;
			} else {
				return;
			}
		}
		canadd = true;
		if (canadd) {
			dynamiccampaign.SetFleetManagerData();
			GameDataManager.playerNavy = 0;
			DynamicCampaign.currentShipToRender = lastRNShip;
			missionGUI.SetActive(false);
			chainGUI.SetActive(false);
			dynamiccampaign.map.gameObject.SetActive(false);
			dynamiccampaign.ShipyardInit();
		}
		missionport = true;
	}

	/// <summary>
	/// Removes navy-0 rows whose toggle is yellow from the custom mission. The first pass counts
	/// them so the new arrays can be sized exactly; with none selected nothing changes. Example:
	/// five ships with rows 1 and 3 yellow give three-entry arrays holding the entries named by the
	/// shipIndex of rows 0, 2 and 4, written to both the custom mission and DynamicCampaign.
	/// </summary>
	private void DelRN() {
		int numshipstorelease = 0;
		for (int i = 0; i < activeRosterRNObjects.Length; i++) {
			if(activeRosterRNObjects[i].shipToggle.Color == colorYellow) {
				numshipstorelease++;
			}
		}
		if(numshipstorelease == 0) {
			return;
		}
		int[] replacementRNClasses = new int[missionrosterobjects[0].rnShipClasses.Length - numshipstorelease];
		int[] replacementRNInstances = new int[missionrosterobjects[0].rnShipClasses.Length - numshipstorelease];
		int index = 0;

		for (int i = 0; i < missionrosterobjects[0].rnShipClasses.Length; i++) {
			if(activeRosterRNObjects[i].shipToggle.Color != colorYellow) {
				replacementRNClasses[index] = missionrosterobjects[0].rnShipClasses[activeRosterRNObjects[i].shipIndex];
				replacementRNInstances[index] = missionrosterobjects[0].rnShipInstances[activeRosterRNObjects[i].shipIndex];
				index++;
			}
		}
		missionrosterobjects[0].rnShipClasses = replacementRNClasses;
		missionrosterobjects[0].rnShipInstances = replacementRNInstances;
		dynamiccampaign.playerShipClasses = replacementRNClasses;
		dynamiccampaign.playerShipInstances = replacementRNInstances;
		// Rebuilding recreates every row in blue, so no yellow selection survives.
		PopulateCombatRNShips();
	}

	/// <summary>
	/// Releases the selected chain ships by writing -1 into DynamicCampaign's player arrays instead
	/// of shrinking them, so array positions and the shipIndex of remaining rows stay put. The
	/// index order is then regenerated, the list rebuilt (it skips -1 classes) and the chain saved.
	/// </summary>
	public void ReleaseChainRN() {
		dynamiccampaign.releaseShipsBox.SetActive(false);
		for (int i = 0; i < activeRosterChainRNObjects.Length; i++) {
			if(activeRosterChainRNObjects[i].shipToggle.Color == colorYellow) {
				dynamiccampaign.playerShipClasses[activeRosterChainRNObjects[i].shipIndex] = -1;
				dynamiccampaign.playerShipInstances[activeRosterChainRNObjects[i].shipIndex] = -1;
			}
		}
		dynamiccampaign.GenerateShipIndexOrder(GameDataManager.playerNavy);
		PopulateCombatChainRNShips();
		uifunctions.database.dynamiccampaigndata.SaveChain();
	}

	/// <summary>
	/// Same as ReleaseChainRN for the navy-1 list, reading shipToggle2, which is the toggle those
	/// rows use.
	/// </summary>
	public void ReleaseChainKM() {
		dynamiccampaign.releaseShipsBox.SetActive(false);
		for (int i = 0; i < activeRosterChainKMObjects.Length; i++) {
			if(activeRosterChainKMObjects[i].shipToggle2.Color == colorYellow) {
				dynamiccampaign.playerShipClasses[activeRosterChainKMObjects[i].shipIndex] = -1;
				dynamiccampaign.playerShipInstances[activeRosterChainKMObjects[i].shipIndex] = -1;
			}
		}
		dynamiccampaign.GenerateShipIndexOrder(GameDataManager.playerNavy);
		PopulateCombatChainKMShips();
		uifunctions.database.dynamiccampaigndata.SaveChain();
	}

	/// <summary>
	/// Counterpart of DelRN for the custom mission's navy-1 side, reading shipToggle2 and writing
	/// the shortened arrays to DynamicCampaign's enemy arrays.
	/// </summary>
	private void DelKM() {
		int numshipstorelease = 0;
		for (int i = 0; i < activeRosterKMObjects.Length; i++) {
			if(activeRosterKMObjects[i].shipToggle2.Color == colorYellow) {
				numshipstorelease++;
			}
		}
		if(numshipstorelease == 0) {
			return;
		}
		int[] replacementKMClasses = new int[missionrosterobjects[0].kmShipClasses.Length - numshipstorelease];
		int[] replacementKMInstances = new int[missionrosterobjects[0].kmShipClasses.Length - numshipstorelease];

		int index = 0;
		for (int i = 0; i < activeRosterKMObjects.Length; i++) {
			if(activeRosterKMObjects[i].shipToggle2.Color != colorYellow) {
				replacementKMClasses[index] = missionrosterobjects[0].kmShipClasses[activeRosterKMObjects[i].shipIndex];
				replacementKMInstances[index] = missionrosterobjects[0].kmShipInstances[activeRosterKMObjects[i].shipIndex];
				index++;
			}
		}
		missionrosterobjects[0].kmShipClasses = replacementKMClasses;
		missionrosterobjects[0].kmShipInstances = replacementKMInstances;
		dynamiccampaign.enemyShipClasses = replacementKMClasses;
		dynamiccampaign.enemyShipInstances = replacementKMInstances;
		PopulateCombatKMShips();
	}

	/// <summary>
	/// Counterpart of AddRN for navy 1; missionport is set before the ten-row check here, so it is
	/// set even when the cap returns early.
	/// </summary>
	private void AddKM() {
		missionport = true;
		bool canadd;
		if (GameDataManager.missionMode) {
			if (activeRosterKMObjects.Length < 10) {
				canadd = true;
			} else {
				return;
			}
		}
		canadd = true;
		if (canadd) {
			dynamiccampaign.SetFleetManagerData();
			GameDataManager.playerNavy = 1;
			DynamicCampaign.currentShipToRender = lastKMShip;
			missionGUI.SetActive(false);
			chainGUI.SetActive(false);
			dynamiccampaign.map.gameObject.SetActive(false);
			dynamiccampaign.ShipyardInit();
		}
	}

	/// <summary>
	/// Takes the shipyard's choice: the class is GameDataManager.ActiveShip and the instance is
	/// currentShipInstance plus 50 times nextFifty, e.g. 3 with nextFifty 2 gives 103. The chosen
	/// side's arrays are copied into arrays one slot longer with the new ship last. In chain mode
	/// only DynamicCampaign's player arrays grow; otherwise the custom mission and DynamicCampaign
	/// grow together.
	/// </summary>
	public void AddShip() {
		if (GameDataManager.playerNavy == 0) {
			int candidateclass = GameDataManager.ActiveShip;
			int candidateinstance = dynamiccampaign.currentShipInstance + (50 * dynamiccampaign.nextFifty);

			int oldlength = missionrosterobjects[0].rnShipClasses.Length;
			// In chain mode the player fleet lives only in DynamicCampaign, so its length replaces
			// the custom mission's.
			if (GameDataManager.chainMode) {
				oldlength = dynamiccampaign.playerShipClasses.Length;
			}

			int[] replacementRNClasses = new int[oldlength + 1];
			int[] replacementRNInstances = new int[oldlength + 1];

			if (GameDataManager.chainMode) {
				for (int i = 0; i < oldlength; i++) {
					replacementRNClasses[i] = dynamiccampaign.playerShipClasses[i];
					replacementRNInstances[i] = dynamiccampaign.playerShipInstances[i];
				}
				replacementRNClasses[oldlength] = candidateclass;
				replacementRNInstances[oldlength] = candidateinstance;
				dynamiccampaign.playerShipClasses = replacementRNClasses;
				dynamiccampaign.playerShipInstances = replacementRNInstances;
				PopulateCombatChainRNShips();
			}else {
				for (int i = 0; i < oldlength; i++) {
					replacementRNClasses[i] = missionrosterobjects[0].rnShipClasses[i];
					replacementRNInstances[i] = missionrosterobjects[0].rnShipInstances[i];
				}
				replacementRNClasses[oldlength] = candidateclass;
				replacementRNInstances[oldlength] = candidateinstance;
				dynamiccampaign.playerShipClasses = replacementRNClasses;
				dynamiccampaign.playerShipInstances = replacementRNInstances;
				missionrosterobjects[0].rnShipClasses = replacementRNClasses;
				missionrosterobjects[0].rnShipInstances = replacementRNInstances;
				PopulateCombatRNShips();
			}
		} else {
			int candidateclass = GameDataManager.ActiveShip;
			int candidateinstance = dynamiccampaign.currentShipInstance + (50 * dynamiccampaign.nextFifty);

			int oldlength = missionrosterobjects[0].kmShipClasses.Length;
			// In chain mode the navy-1 fleet also goes into DynamicCampaign's player arrays, since
			// the chain keeps the player's side there whichever navy is chosen.
			if (GameDataManager.chainMode) {
				oldlength = dynamiccampaign.playerShipClasses.Length;
			}

			int[] replacementKMClasses = new int[oldlength + 1];
			int[] replacementKMInstances = new int[oldlength + 1];

			if (GameDataManager.chainMode) {
				for (int i = 0; i < oldlength; i++) {
					replacementKMClasses[i] = dynamiccampaign.playerShipClasses[i];
					replacementKMInstances[i] = dynamiccampaign.playerShipInstances[i];
				}
				replacementKMClasses[oldlength] = candidateclass;
				replacementKMInstances[oldlength] = candidateinstance;
				dynamiccampaign.playerShipClasses = replacementKMClasses;
				dynamiccampaign.playerShipInstances = replacementKMInstances;
				PopulateCombatChainKMShips();
			} else {
				for (int i = 0; i < oldlength; i++) {
					replacementKMClasses[i] = missionrosterobjects[0].kmShipClasses[i];
					replacementKMInstances[i] = missionrosterobjects[0].kmShipInstances[i];
				}
				replacementKMClasses[oldlength] = candidateclass;
				replacementKMInstances[oldlength] = candidateinstance;
				// Outside chain mode navy-1 ships are the opposing side, so they go to the enemy
				// arrays.
				dynamiccampaign.enemyShipClasses = replacementKMClasses;
				dynamiccampaign.enemyShipInstances = replacementKMInstances;
				missionrosterobjects[0].kmShipClasses = replacementKMClasses;
				missionrosterobjects[0].kmShipInstances = replacementKMInstances;
				PopulateCombatKMShips();
			}
		}
		// Returns to the mission view, then shows attack only when the custom mission has ships on
		// both sides.
		LeaveMissionShipyard();
		if (missionrosterobjects[0].rnShipClasses.Length > 0 && missionrosterobjects[0].kmShipClasses.Length > 0) {
			attackbutton.SetActive(true);
		} else {
			attackbutton.SetActive(false);
		}
	}

	/// <summary>
	/// Restores the initiative toggle from a preset mission; for the custom mission at 0 it keeps
	/// whatever the player set.
	/// </summary>
	private void InitiativeSelect() {
		if (currentMission != 0) {
			initiativeButton.SetToggleState(missionrosterobjects[currentMission].initiative);
		}
	}

	/// <summary>
	/// Saves the ship on display for the current side before the shipyard closes, then shows the
	/// map and whichever GUI matches the mode. InitialiseChain also calls it before showing the
	/// chain screen.
	/// </summary>
	public void LeaveMissionShipyard() {
		if (GameDataManager.playerNavy == 0) {
			lastRNShip = DynamicCampaign.currentShipToRender;
		} else {
			lastKMShip = DynamicCampaign.currentShipToRender;
		}
		uifunctions.LeaveShipyard();
		dynamiccampaign.fleetManager.SetActive(false);
		dynamiccampaign.map.gameObject.SetActive(true);
		if (!GameDataManager.chainMode) {
			missionGUI.SetActive(true);
		} else {
			chainGUI.SetActive(true);
		}
	}

	/// <summary>
	/// Opens the combat box for currentMission. For the custom battle in mission mode it first
	/// empties the class arrays and row records, so each visit starts with no ships; the populate
	/// methods size their rows from those class arrays.
	/// </summary>
	private void NextMission() {
		if (GameDataManager.missionMode && currentMission == 0) {
			dynamiccampaign.playerShipClasses = new int[0];
			dynamiccampaign.enemyShipClasses = new int[0];

			activeRosterRNObjects = new ShipRosterObject[0];
			activeRosterKMObjects = new ShipRosterObject[0];

			missionrosterobjects[currentMission].rnShipClasses = new int[0];
			missionrosterobjects[currentMission].kmShipClasses = new int[0];
		}
		briefBackground.SetActive(false);
		CombatBox(true);
	}

	/// <summary>
	/// Hides both combat boxes; chain mode then refreshes the star ratings, otherwise a preset
	/// mission's briefing panel returns when its text is not empty.
	/// </summary>
	public void CloseMission() {
		CombatBox(false);
		ChainCombatBox(false);

		if (GameDataManager.chainMode) {
			SetChainStars();
		} else if (missionrosterobjects[currentMission].briefing != string.Empty) {
			briefBackground.SetActive(true);
		}
	}

	/// <summary>
	/// Rebuilds the navy-0 list for currentMission from pooled rows. The custom mission follows
	/// DynamicCampaign's player index order, skipping -1 entries; presets list ships in array
	/// order.
	/// </summary>
	void PopulateCombatRNShips() {
		rnRoster.ClearList(true);
		int numrnships = missionrosterobjects[currentMission].rnShipClasses.Length;
		activeRosterRNObjects = new ShipRosterObject[numrnships];
		int index = 0;
		int[] shiporder;
		if (currentMission == 0) {
			dynamiccampaign.GenerateShipIndexOrder(0);
			shiporder = dynamiccampaign.playerIndexOrder;
		} else {
			// GenerateBlankCustomOrder reads the length of activeRosterRNObjects, which was just
			// reallocated to the class count, so it yields 0 to count-1.
			shiporder = GenerateBlankCustomOrder(0);
		}
		foreach (int i in shiporder) {
			if (i != -1) {
				GameObject GO = ObjectPoolManager.CreatePooled(shiprosterobject.gameObject, transform.position, Quaternion.identity);
				ShipRosterObject p = GO.GetComponent<ShipRosterObject>();
				activeRosterRNObjects[index] = p;
				// The class picks the database record and the instance picks the name inside it,
				// so the class and instance arrays must stay the same length with values in range.
				p.shipClass.Text = uifunctions.database.rnDatabaseShipData[missionrosterobjects[currentMission].rnShipClasses[i]].shipDesignation;
				p.shipName.Text = uifunctions.database.rnDatabaseShipData[missionrosterobjects[currentMission].rnShipClasses[i]].instancesInClass[missionrosterobjects[currentMission].rnShipInstances[i]];
				p.shipIndex = i;
				p.shipDamage.Text = string.Empty;
				p.shipToggle.gameObject.SetActive(true);
				p.shipToggle2.gameObject.SetActive(false);
				p.shipToggle.SetColor(colorBlue);
				// Data is the row position handed to the toggle delegate, while shipIndex keeps
				// the position in the class arrays; the two differ whenever the index order is not
				// 0 to n-1.
				p.shipToggle.Data = index;
				p.shipIndex = i;
				p.shipToggle.SetValueChangedDelegate(dynamiccampaign.ShipToggle);
				rnRoster.AddItem(p.gameObject);
				index++;
			}
		}
	}

	/// <summary>
	/// Builds the chain navy-0 list from DynamicCampaign's player arrays, skipping released (-1)
	/// entries. The row array is sized by GetNumberInGroup on the player classes. When the player
	/// is navy 0 the generated index order is used; otherwise GenerateBlankChainOrder gives 0 to
	/// n-1 from the array just allocated.
	/// </summary>
	public void PopulateCombatChainRNShips() {
		chainrn.ClearList(true);
		int numrnships = dynamiccampaign.GetNumberInGroup(dynamiccampaign.playerShipClasses);
		activeRosterChainRNObjects = new ShipRosterObject[numrnships];
		int index = 0;
		int[] shiporder;
		if (GameDataManager.playerNavy == 0) {
			shiporder = dynamiccampaign.playerIndexOrder;
		} else {
			shiporder = GenerateBlankChainOrder(0);
		}
		foreach (int i in shiporder) {
			if (i != -1 && dynamiccampaign.playerShipClasses[i] != -1) {
				GameObject GO = ObjectPoolManager.CreatePooled(shiprosterobject.gameObject, transform.position, Quaternion.identity);
				ShipRosterObject p = GO.GetComponent<ShipRosterObject>();
				activeRosterChainRNObjects[index] = p;
				p.shipClass.Text = uifunctions.database.rnDatabaseShipData[dynamiccampaign.playerShipClasses[i]].shipDesignation;
				p.shipName.Text = uifunctions.database.rnDatabaseShipData[dynamiccampaign.playerShipClasses[i]].instancesInClass[dynamiccampaign.playerShipInstances[i]];
				p.shipIndex = i;
				p.shipDamage.Text = string.Empty;
				p.shipToggle.gameObject.SetActive(true);
				p.shipToggle2.gameObject.SetActive(false);
				// Chain rows start gray, so NumberofPlayerChain counts none of them until their
				// colour changes.
				p.shipToggle.SetColor(colorGray);
				p.shipToggle.Data = index;
				p.shipToggle.SetValueChangedDelegate(dynamiccampaign.ShipToggle);
				chainrn.AddItem(p.gameObject);
				index++;
			}
		}
	}

	/// <summary>
	/// Rates all 50 chain missions by score divided by tonnage: exactly 1 gives three stars, at
	/// least 0.66 two, at least 0.33 one. Example: 6000 of 9000 tons gives 0.667, so two stars.
	/// Rated entries are switched active; below 0.33 only the text is cleared. MissionDelegate
	/// later reads this text to decide which missions can be picked.
	/// </summary>
	public void SetChainStars() {
		for (int i = 0; i < 50; i++) {
			// playerChainScores is created as a float array, so this is float division with no
			// integer truncation.
			float ratio = dynamiccampaign.playerChainScores[i] / chainZoneTonnage[i];
			if (ratio == 1f) {
				activeChainInstancesObjects[i].gameObject.SetActive(true);
				activeChainInstancesObjects[i].stars.Text = "# # #";
			} else if (ratio >= 0.66f){
				activeChainInstancesObjects[i].gameObject.SetActive(true);
				activeChainInstancesObjects[i].stars.Text = "# #";
			} else if (ratio >= 0.33f) {
				activeChainInstancesObjects[i].gameObject.SetActive(true);
				activeChainInstancesObjects[i].stars.Text = "#";
			} else {
				activeChainInstancesObjects[i].stars.Text = string.Empty;
			}
		}
		SetHighlightStars();
	}

	/// <summary>
	/// Same thresholds as SetChainStars for the mission in chainPlaying, mapped to highlight
	/// animations 0 to 3.
	/// </summary>
	public void SetHighlightStars() {
		float ratio = dynamiccampaign.playerChainScores[chainPlaying] / chainZoneTonnage[chainPlaying];
		if (ratio == 1f) {
			missionHighlightStars.PlayAnim(3);
		} else if (ratio >= 0.66f){
			missionHighlightStars.PlayAnim(2);
		} else if (ratio >= 0.33f) {
			missionHighlightStars.PlayAnim(1);
		} else {
			missionHighlightStars.PlayAnim(0);
		}
	}

	/// <summary>
	/// Returns 0 to n-1, where n is the current length of the chosen chain row array; callers
	/// allocate that array first, so n is the new ship count.
	/// </summary>
	private int[] GenerateBlankChainOrder(int navy) {
		int finalsize;
		if (navy == 0) {
			finalsize = activeRosterChainRNObjects.Length;
		} else {
			finalsize = activeRosterChainKMObjects.Length;
		}

		int[] tempIndexOrder = new int[finalsize];

		for (int i = 0; i < finalsize; i++) {
			tempIndexOrder[i] = i;
		}
		return tempIndexOrder;
	}

	/// <summary>
	/// Same as GenerateBlankChainOrder for the single-mission row arrays.
	/// </summary>
	private int[] GenerateBlankCustomOrder(int navy) {
		int finalsize;
		if (navy == 0) {
			finalsize = activeRosterRNObjects.Length;
		} else {
			finalsize = activeRosterKMObjects.Length;
		}

		int[] tempIndexOrder = new int[finalsize];

		for (int i = 0; i < finalsize; i++) {
			tempIndexOrder[i] = i;
		}
		return tempIndexOrder;
	}

	/// <summary>
	/// Navy-1 counterpart of PopulateCombatChainRNShips, using the KM database and shipToggle2. It
	/// also reads DynamicCampaign's player arrays, which hold the player's fleet when the player is
	/// navy 1.
	/// </summary>
	public void PopulateCombatChainKMShips() {
		chainkm.ClearList(true);
		int numkmships = dynamiccampaign.GetNumberInGroup(dynamiccampaign.playerShipClasses);
		activeRosterChainKMObjects = new ShipRosterObject[numkmships];
		int index = 0;
		int[] shiporder;
		if (GameDataManager.playerNavy == 1) {
			shiporder = dynamiccampaign.playerIndexOrder;
		} else {
			shiporder = GenerateBlankChainOrder(1);
		}
		foreach (int i in shiporder) {
			if (i != -1 && dynamiccampaign.playerShipClasses[i] != -1) {
				GameObject GO = ObjectPoolManager.CreatePooled(shiprosterobject.gameObject, transform.position, Quaternion.identity);
				ShipRosterObject p = GO.GetComponent<ShipRosterObject>();
				activeRosterChainKMObjects[index] = p;
				p.shipClass.Text = uifunctions.database.kmDatabaseShipData[dynamiccampaign.playerShipClasses[i]].shipDesignation;
				p.shipName.Text = uifunctions.database.kmDatabaseShipData[dynamiccampaign.playerShipClasses[i]].instancesInClass[dynamiccampaign.playerShipInstances[i]];
				p.shipIndex = i;
				p.shipDamage.Text = string.Empty;
				p.shipToggle.gameObject.SetActive(false);
				p.shipToggle2.gameObject.SetActive(true);
				p.shipToggle2.SetColor(colorGray);
				p.shipToggle2.Data = index;
				p.shipToggle2.SetValueChangedDelegate(dynamiccampaign.ShipToggle);
				chainkm.AddItem(p.gameObject);
				index++;
			}
		}
	}

	/// <summary>
	/// Flags combat and starts the level load, then instantiates the tutorial page prefab for
	/// currentMission from Resources; 0 and 1 share one prefab, and any index above 6 gets the
	/// default.
	/// </summary>
	private void LoadTraining() {
		uifunctions.levelloadmanager.missionCombat = true;
		trainingGUI.SetActive(false);
		uifunctions.levelloadmanager.LoadLevel();
		GameObject pages;
		switch (currentMission) {
			case 0:
				pages = (GameObject)Resources.Load("tutorials/introduction");
				break;
			case 1:
				pages = (GameObject)Resources.Load("tutorials/introduction");
				break;
			case 2:
				pages = (GameObject)Resources.Load("tutorials/movement");
				break;
			case 3:
				pages = (GameObject)Resources.Load("tutorials/gunnery");
				break;
			case 4:
				pages = (GameObject)Resources.Load("tutorials/torpedoes");
				break;
			case 5:
				pages = (GameObject)Resources.Load("tutorials/land_based_aircraft");
				break;
			case 6:
				pages = (GameObject)Resources.Load("tutorials/carrier_aircraft");
				break;
			default:
				pages = (GameObject)Resources.Load("tutorials/asw");
				break;
		}
		tutorialPages = Instantiate(pages, new Vector3(-505.9f, -47.2f, 150), Quaternion.identity) as GameObject;
	}

	/// <summary>
	/// Checks run before combat. Mission mode, which training also sets, needs at least one row on
	/// each side and copies the AI toggle into noAI. Chain mode needs at least one ship counted by
	/// NumberofPlayerChain; otherwise it swaps the chain GUI for the error box, which
	/// AcceptChainError reverses.
	/// </summary>
	private void LoadMission() {
		if (GameDataManager.missionMode) {
			if (activeRosterRNObjects.Length == 0 || activeRosterKMObjects.Length == 0) {
				return;
			}
			// State 0 means the AI plays; any other state turns it off.
			if (aidisabledButton.StateNum == 0) {
				noAI = false;
			} else
				noAI = true;
		} else if (GameDataManager.chainMode) {
			if (NumberofPlayerChain() == 0) {
				chainGUI.SetActive(false);
				chainErrorBox.SetActive(true);
				return;
			}
		}
		missionport = false;
		uifunctions.levelloadmanager.missionCombat = true;
		chainGUI.SetActive(false);
		uifunctions.levelloadmanager.LoadLevel();
	}

	/// <summary>
	/// Undoes the error state set by LoadMission so the player can pick ships again.
	/// </summary>
	void AcceptChainError() {
		chainGUI.SetActive(true);
		chainErrorBox.SetActive(false);
	}

	/// <summary>
	/// Counts player-side chain rows marked for battle: blue shipToggle colours when playerNavy is
	/// 0, red shipToggle2 colours otherwise. The chain populate methods create rows gray, so a
	/// freshly built list counts zero.
	/// </summary>
	public int NumberofPlayerChain() {
		int amountofplayerships = 0;
		if (GameDataManager.playerNavy == 0) {
			foreach (ShipRosterObject ship in activeRosterChainRNObjects) {
				if (ship.shipToggle.Color == colorBlue) {
					amountofplayerships++;
				}
			}
		} else {
			foreach (ShipRosterObject ship in activeRosterChainKMObjects) {
				if (ship.shipToggle2.Color == colorRed) {
					amountofplayerships++;
				}
			}
		}

		return amountofplayerships;
	}

	/// <summary>
	/// Navy-1 counterpart of PopulateCombatRNShips; the custom mission follows DynamicCampaign's
	/// enemy index order, and rows are red and use shipToggle2.
	/// </summary>
	void PopulateCombatKMShips() {
		kmRoster.ClearList(true);
		int numkmships = missionrosterobjects[currentMission].kmShipClasses.Length;
		activeRosterKMObjects = new ShipRosterObject[numkmships];

		int[] shiporder;

		if (currentMission == 0) {
			dynamiccampaign.GenerateShipIndexOrder(1);
			shiporder = dynamiccampaign.enemyIndexOrder;
		} else {
			shiporder = GenerateBlankCustomOrder(1);
		}

		int index = 0;
		foreach (int i in shiporder) {
			if (i != -1) {
				GameObject GO = ObjectPoolManager.CreatePooled(shiprosterobject.gameObject, transform.position, Quaternion.identity);
				ShipRosterObject p = GO.GetComponent<ShipRosterObject>();
				activeRosterKMObjects[index] = p;
				p.shipClass.Text = uifunctions.database.kmDatabaseShipData[missionrosterobjects[currentMission].kmShipClasses[i]].shipDesignation;
				p.shipName.Text = uifunctions.database.kmDatabaseShipData[missionrosterobjects[currentMission].kmShipClasses[i]].instancesInClass[missionrosterobjects[currentMission].kmShipInstances[i]];
				p.shipDamage.Text = string.Empty;
				p.shipToggle.gameObject.SetActive(false);
				p.shipToggle2.gameObject.SetActive(true);
				p.shipToggle2.SetColor(colorRed);
				p.shipToggle2.Data = index;
				p.shipIndex = i;
				p.shipToggle2.SetValueChangedDelegate(dynamiccampaign.ShipToggle);
				kmRoster.AddItem(p.gameObject);
				index++;
			}
		}
	}

	/// <summary>
	/// true shows the combat box for currentMission and fills the title, date, time, weather, both
	/// lists and initiative from the mission record. Presets show attack and hide the customise
	/// toolbar; the custom battle shows the toolbar and enables attack only with ships on both
	/// sides. false restores the list headings and clears the date and time.
	/// </summary>
	void CombatBox(bool direction) {
		if (direction) {
			combatBox.SetActive(true);
			toolbar.SetActive(false);
			missionTitle.Text = missionrosterobjects[currentMission].missionName.Text;
			missionSubHeader.Text = "Allied Forces";
			missionDate.Text = missionrosterobjects[currentMission].date;
			missionTime.Text = missionrosterobjects[currentMission].timeofday;
			weatherDisplay.PlayAnim(missionrosterobjects[currentMission].environment);
			PopulateCombatRNShips();
			PopulateCombatKMShips();
			initiativeButton.SetToggleState(missionrosterobjects[currentMission].initiative);
			if (currentMission != 0) {
				attackbutton.SetActive(true);
				customiseToolbar.SetActive(false);
			} else {
				customiseToolbar.SetActive(true);
				if (missionrosterobjects[0].rnShipClasses.Length > 0 && missionrosterobjects[0].kmShipClasses.Length > 0) {
					attackbutton.SetActive(true);
				} else {
					attackbutton.SetActive(false);
				}
			}
		} else {
			combatBox.SetActive(false);
			toolbar.SetActive(true);
			missionTitle.Text = "Single Battle";
			missionSubHeader.Text = "Select Mission";
			missionDate.Text = string.Empty;
			missionTime.Text = string.Empty;
		}
	}

	void NextChainMission() {
		ChainCombatBox(true);
	}

	/// <summary>
	/// Fills the opposing side for chain mission chainPlaying from the fixed tables. Its six slots
	/// start at chainPlaying*6, e.g. mission 3 reads indices 18 to 23. Filled slots are counted,
	/// then copied without gaps into the mission record, and the opposing list is rebuilt in red or
	/// blue. The player's list is not touched here.
	/// </summary>
	void ChainCombatBox(bool direction) {
		if (direction) {
			chainCombatBox.SetActive(true);
			chainMissionName.Text = "Mission " + (chainPlaying + 1).ToString();
			if (GameDataManager.playerNavy == 0) {
				int rowplaying = chainPlaying * 6;
				int numkm = 0;
				for (int i = rowplaying; i < rowplaying + 6; i++) {
					if (kmships[i] != -1) {
						numkm++;
					}
				}
				// Classes are sized to the filled-slot count so the loop below makes one row per
				// ship; instances are read in step through index2.
				activeChainInstancesObjects[chainPlaying].kmShipClasses = new int[numkm];
				activeChainInstancesObjects[chainPlaying].kmShipInstances = new int[6];

				int ind = 0;
				for (int i = rowplaying; i < rowplaying + 6; i++) {
					if (kmships[i] != -1) {
						activeChainInstancesObjects[chainPlaying].kmShipClasses[ind] = kmships[i];
						activeChainInstancesObjects[chainPlaying].kmShipInstances[ind] = kminstances[i];
						ind++;
					}
				}

				chainkm.ClearList(true);
				int numkmships = activeChainInstancesObjects[chainPlaying].kmShipClasses.Length;
				activeRosterChainKMObjects = new ShipRosterObject[numkmships];

				int index = 0;
				int index2 = 0;
				foreach (int i in activeChainInstancesObjects[chainPlaying].kmShipClasses) {
					GameObject GO = ObjectPoolManager.CreatePooled(shiprosterobject.gameObject, transform.position, Quaternion.identity);
					ShipRosterObject p = GO.GetComponent<ShipRosterObject>();
					activeRosterChainKMObjects[index] = p;
					p.shipClass.Text = uifunctions.database.kmDatabaseShipData[activeChainInstancesObjects[chainPlaying].kmShipClasses[index2]].shipDesignation;
					p.shipName.Text = uifunctions.database.kmDatabaseShipData[activeChainInstancesObjects[chainPlaying].kmShipClasses[index2]].instancesInClass[activeChainInstancesObjects[chainPlaying].kmShipInstances[index2]];
					p.shipDamage.Text = string.Empty;
					p.shipToggle.gameObject.SetActive(false);
					p.shipToggle2.gameObject.SetActive(true);
					p.shipToggle2.SetColor(colorRed);
					p.shipToggle2.Data = index;
					p.shipToggle2.SetValueChangedDelegate(dynamiccampaign.ShipToggle);
					chainkm.AddItem(p.gameObject);
					index++;
					index2++;
				}
			} else {
				int rowplaying = chainPlaying * 6;
				int numrn = 0;
				for (int i = rowplaying; i < rowplaying + 6; i++) {
					if (rnships[i] != -1) {
						numrn++;
					}
				}
				activeChainInstancesObjects[chainPlaying].rnShipClasses = new int[numrn];
				activeChainInstancesObjects[chainPlaying].rnShipInstances = new int[6];

				int ind = 0;
				for (int i = rowplaying; i < rowplaying + 6; i++) {
					if (rnships[i] != -1) {
						activeChainInstancesObjects[chainPlaying].rnShipClasses[ind] = rnships[i];
						activeChainInstancesObjects[chainPlaying].rnShipInstances[ind] = rninstances[i];
						ind++;
					}
				}

				// This branch clears the list with false, then returns the old rows through
				// ObjectPoolManager.DestroyPooled before the row array is replaced.
				chainrn.ClearList(false);
				int numrnships = activeChainInstancesObjects[chainPlaying].rnShipClasses.Length;

				for (int i = 0; i < activeRosterChainRNObjects.Length; i++) {
					ObjectPoolManager.DestroyPooled(activeRosterChainRNObjects[i].gameObject);
				}

				activeRosterChainRNObjects = new ShipRosterObject[numrnships];

				int index = 0;
				int index2 = 0;
				foreach (int i in activeChainInstancesObjects[chainPlaying].rnShipClasses) {
					GameObject GO = ObjectPoolManager.CreatePooled(shiprosterobject.gameObject, transform.position, Quaternion.identity);
					ShipRosterObject p = GO.GetComponent<ShipRosterObject>();
					activeRosterChainRNObjects[index] = p;
					p.shipClass.Text = uifunctions.database.rnDatabaseShipData[activeChainInstancesObjects[chainPlaying].rnShipClasses[index2]].shipDesignation;
					p.shipName.Text = uifunctions.database.rnDatabaseShipData[activeChainInstancesObjects[chainPlaying].rnShipClasses[index2]].instancesInClass[activeChainInstancesObjects[chainPlaying].rnShipInstances[index2]];
					p.shipDamage.Text = string.Empty;
					p.shipToggle.gameObject.SetActive(true);
					p.shipToggle2.gameObject.SetActive(false);
					p.shipToggle.SetColor(colorBlue);
					p.shipToggle.Data = index;
					p.shipToggle.SetValueChangedDelegate(dynamiccampaign.ShipToggle);
					chainrn.AddItem(p.gameObject);
					index++;
					index2++;
				}
			}
			// Weather, time and initiative come from the per-mission arrays filled by
			// GenerateChainData.
			chainWeather.PlayAnim(chainWeathers[chainPlaying]);
			chainTime.Text = chainTimes[chainPlaying];
			// Swaps the mission info panel for the combat box; closing reverses both.
			chainmissioninfo.SetActive(false);
			chainInitiative.SetToggleState(chainInitiatives[chainPlaying]);
		} else {
			chainCombatBox.SetActive(false);
			chainmissioninfo.SetActive(true);
		}
	}

	/// <summary>
	/// Leaves every mission mode. In chain mode both chain lists and their row arrays are emptied
	/// and the highlight stars reset. Then all mode flags are cleared, every overlay is hidden and
	/// the main menu panel is brought in.
	/// </summary>
	void BackToMain() {
		uifunctions.SwitchMusicTrack(0);
		if (GameDataManager.chainMode) {
			chainrn.ClearList(true);
			activeRosterChainRNObjects = new ShipRosterObject[0];
			chainkm.ClearList(true);
			activeRosterChainKMObjects = new ShipRosterObject[0];
			missionHighlightStars.PlayAnim(0);
		}
		GameDataManager.missionMode = false;
		GameDataManager.chainMode = false;
		GameDataManager.trainingMode = false;
		uifunctions.levelloadmanager.missionCombat = false;
		missionGUI.SetActive(false);
		chainGUI.SetActive(false);
		trainingGUI.SetActive(false);
		uifunctions.chainSelectScreen.SetActive(false);
		missionHighlight.SetActive(false);
		uifunctions.pacificmap.SetActive(false);
		uifunctions.panelManager.BringInImmediate("Main Menu");
		uifunctions.BackToMain();
	}

	/// <summary>
	/// Sets currentMission from the button Data, highlights that training entry and shows its
	/// briefing. currentMissionID is read from missionrosterobjects at the same index.
	/// </summary>
	private void TrainingDelegate(IUIObject control) {
		UIButton newControl = (UIButton)control;
		currentMission = (int)newControl.Data;
		currentMissionID = missionrosterobjects[currentMission].missionID;
		foreach (MissionRosterObject o in trainingrosterobjects) {
			o.missionToggle.SetColor(colorGray);
		}
		trainingrosterobjects[currentMission].missionToggle.SetColor(colorGreen);
		trainBriefText.Text = trainingrosterobjects[currentMission].briefing;
	}

	/// <summary>
	/// Outside chain mode any entry can be picked and its briefing shown when it has text. In chain
	/// mode a pick is ignored while the entry before it has no star text, so missions open in
	/// order; entry 0 stays open, e.g. picking 4 needs stars on 3. The highlight animation is then
	/// matched to the entry's star text.
	/// </summary>
	private void MissionDelegate(IUIObject control) {
		UIButton newControl = (UIButton)control;
		if (!GameDataManager.chainMode) {
			currentMission = (int)newControl.Data;
			chainPlaying = currentMission;
			currentMissionID = missionrosterobjects[currentMission].missionID;
			if (missionrosterobjects[currentMission].briefing != string.Empty) {
				briefBackground.SetActive(true);
				briefText.Text = missionrosterobjects[currentMission].briefing;
			} else {
				briefBackground.SetActive(false);
			}
		} else {
			int prevMission = (int)newControl.Data - 1;
			// Entry 0 has no predecessor, so it checks itself; the Data != 0 test below keeps it
			// selectable.
			if (prevMission < 0)
				prevMission = 0;

			if (activeChainInstancesObjects[prevMission].stars.Text == string.Empty && (int)newControl.Data != 0)
				return;

			currentMission = (int)newControl.Data;
			chainPlaying = currentMission;
			currentMissionID = activeChainInstancesObjects[currentMission].missionID;
			if (activeChainInstancesObjects[chainPlaying].stars.Text == string.Empty) {
				missionHighlightStars.PlayAnim(0);
			} else if (activeChainInstancesObjects[chainPlaying].stars.Text == "#") {
				missionHighlightStars.PlayAnim(1);
			} else if (activeChainInstancesObjects[chainPlaying].stars.Text == "# #") {
				missionHighlightStars.PlayAnim(2);
			} else if (activeChainInstancesObjects[chainPlaying].stars.Text == "# # #") {
				missionHighlightStars.PlayAnim(3);
			}
		}
		SelectMission(currentMission);
	}

	/// <summary>
	/// Centres the map by negating the entry's map position and adding a fixed offset, e.g.
	/// position (10, 20) gives a local map position of (-36.587, 48). Preset missions get the
	/// highlight at their position; the custom battle hides it. In chain mode the selected entry
	/// comes from chainPlaying, not the argument.
	/// </summary>
	void SelectMission(int mission) {
		MissionRosterObject selected;

		if (GameDataManager.chainMode) {
			selected = activeChainInstancesObjects[chainPlaying];
		} else {
			selected = missionrosterobjects[mission];
		}

		Vector3 mappoint = new Vector3(selected.mapPosition.x, selected.mapPosition.y, map.transform.position.z);
		map.localPosition = new Vector3(-mappoint.x - 26.587f, -mappoint.y + 68f, map.localPosition.z);

		if (currentMission != 0 && !GameDataManager.chainMode) {
			missionHighlight.transform.localPosition = new Vector3(selected.mapPosition.x, selected.mapPosition.y, -5f);
			missionHighlight.SetActive(true);
		} else {
			missionHighlight.SetActive(false);
		}
		if (!GameDataManager.chainMode) {
			foreach (MissionRosterObject o in missionrosterobjects) {
				o.missionToggle.SetColor(colorGray);
			}
		} else {
			foreach (MissionRosterObject o in activeChainInstancesObjects) {
				o.missionToggle.SetColor(colorGray);
			}
			// Chain entries are placed by zone instead of their own map position, replacing the
			// centring above; the highlight moves to that zone's weather icon and then 5 units
			// back along its forward axis.
			mappoint = dynamiccampaign.zoneButton[chainZones[chainPlaying]].transform.localPosition;
			map.localPosition = new Vector3(-mappoint.x - 26.587f, -mappoint.y + 68f, map.localPosition.z);
			missionHighlight.transform.position = dynamiccampaign.weatherIcon[chainZones[chainPlaying]].transform.position;
			missionHighlight.transform.Translate(Vector3.forward * -5);
			missionHighlight.SetActive(true);
		}
		selected.missionToggle.SetColor(colorGreen);
	}

	/// <summary>
	/// Sets training up as a form of mission mode: AI on, trainingMode and missionMode set, each
	/// training entry bound to TrainingDelegate with its index as Data, the first entry selected,
	/// the map placed at a fixed point, and DynamicCampaign's four ship arrays emptied so no fleet
	/// carries over.
	/// </summary>
	void InitialiseTraining() {
		noAI = false;
		GameDataManager.trainingMode = true;
		uifunctions.SwitchMusicTrack(2);
		GameDataManager.missionMode = true;
		GameDataManager.chainMode = false;
		missionHighlightStars.PlayAnim(0);
		uifunctions.LeaveShipyard();
		uifunctions.panelManager.DismissImmediate();
		dynamiccampaign.campaignZones.SetActive(false);
		uifunctions.pacificmap.SetActive(true);
		int count = 0;
		foreach (MissionRosterObject o in trainingrosterobjects) {
			o.missionToggle.Data = count;
			o.missionToggle.SetValueChangedDelegate(TrainingDelegate);
			count++;
		}
		currentMission = 0;
		map.localPosition = new Vector3(23.41f, 40f, map.localPosition.z);
		trainingrosterobjects[currentMission].missionToggle.SetColor(colorGreen);
		trainBriefText.Text = trainingrosterobjects[currentMission].briefing;
		uifunctions.dynamiccampaign.weatherGroup.SetActive(false);
		uifunctions.dynamiccampaign.shipsGroup.SetActive(false);
		uifunctions.dynamiccampaign.nameGroup.SetActive(false);
		uifunctions.dynamiccampaign.convoyGroup.SetActive(false);
		trainingGUI.SetActive(true);
		dynamiccampaign.shipyardOnly.SetActive(false);
		dynamiccampaign.playerShipClasses = new int[0];
		dynamiccampaign.playerShipInstances = new int[0];
		dynamiccampaign.enemyShipClasses = new int[0];
		dynamiccampaign.enemyShipInstances = new int[0];
	}

	/// <summary>
	/// Like InitialiseTraining for single missions: each entry is bound to MissionDelegate with its
	/// index as Data and numbered from 0 (entry 1 reads "1."). Entry 0's number is then blanked,
	/// SelectMission(0) centres the map, and the ship arrays are emptied.
	/// </summary>
	void InitialiseMissions() {
		uifunctions.SwitchMusicTrack(2);
		briefBackground.SetActive(false);
		GameDataManager.missionMode = true;
		GameDataManager.chainMode = false;
		missionHighlightStars.PlayAnim(0);
		uifunctions.LeaveShipyard();
		uifunctions.panelManager.DismissImmediate();
		dynamiccampaign.campaignZones.SetActive(false);
		uifunctions.pacificmap.SetActive(true);
		int count = 0;
		foreach (MissionRosterObject o in missionrosterobjects) {
			o.missionToggle.Data = count;
			o.missionToggle.SetValueChangedDelegate(MissionDelegate);
			count++;
			o.missionNumber.Text = (count - 1).ToString () + ".";
		}
		missionrosterobjects[0].missionNumber.Text = string.Empty;
		currentMission = 0;
		SelectMission(0);
		combatBox.SetActive(false);
		uifunctions.dynamiccampaign.weatherGroup.SetActive(false);
		uifunctions.dynamiccampaign.shipsGroup.SetActive(false);
		uifunctions.dynamiccampaign.nameGroup.SetActive(false);
		uifunctions.dynamiccampaign.convoyGroup.SetActive(false);
		missionGUI.SetActive(true);
		dynamiccampaign.shipyardOnly.SetActive(false);
		dynamiccampaign.playerShipClasses = new int[0];
		dynamiccampaign.playerShipInstances = new int[0];
		dynamiccampaign.enemyShipClasses = new int[0];
		dynamiccampaign.enemyShipInstances = new int[0];
	}

	// Chain mode

	void Chain0() {
		// Chain0 and Chain1 load the saved chain for navy 0 or 1 and build the chain screen;
		// Chain2 and Chain3 only set the navy and pass to VerifyCampaign.
		chainPlaying = 0;
		GameDataManager.playerNavy = 0;
		uifunctions.database.dynamiccampaigndata.LoadChain();
		InitialiseChain();
		uifunctions.SwitchMusicTrack(2);
	}

	void Chain1() {
		chainPlaying = 0;
		GameDataManager.playerNavy = 1;
		uifunctions.database.dynamiccampaigndata.LoadChain();
		InitialiseChain();
		uifunctions.SwitchMusicTrack(2);
	}

	void Chain2() {
		chainPlaying = 0;
		GameDataManager.playerNavy = 0;
		dynamiccampaign.VerifyCampaign();
	}

	void Chain3() {
		chainPlaying = 0;
		GameDataManager.playerNavy = 1;
		dynamiccampaign.VerifyCampaign();
	}

	/// <summary>
	/// Builds the chain screen: 50 pooled mission entries bound to MissionDelegate and numbered
	/// from 1, the fixed tables, per-class instance numbers and each mission's opposing tonnage.
	/// The player's navy picks which table feeds the tonnage and which database DynamicCampaign
	/// treats as player or enemy. SetChainStars comes last because it needs chainZoneTonnage
	/// filled.
	/// </summary>
	public void InitialiseChain() {
		LeaveMissionShipyard();
		uifunctions.pacificmap.SetActive(true);
		chainCombatBox.SetActive(false);
		uifunctions.chainSelectScreen.SetActive(false);
		chainGUI.SetActive(true);
		uifunctions.dynamiccampaign.weatherGroup.SetActive(false);
		uifunctions.dynamiccampaign.shipsGroup.SetActive(false);
		uifunctions.dynamiccampaign.nameGroup.SetActive(false);
		uifunctions.dynamiccampaign.convoyGroup.SetActive(false);

		ChainNavy();

		chainMissions.ClearList(true);
		activeChainInstancesObjects = new MissionRosterObject[50];
		for (int i = 0; i < activeChainInstancesObjects.Length; i++) {
			GameObject GO = ObjectPoolManager.CreatePooled(chainRosterObject.gameObject, transform.position, Quaternion.identity);
			MissionRosterObject p = GO.GetComponent<MissionRosterObject>();
			activeChainInstancesObjects[i] = p;
			p.missionToggle.Data = i;
			p.missionToggle.SetValueChangedDelegate(MissionDelegate);
			p.missionNumber.Text = (i + 1).ToString() + ".";
			chainMissions.AddItem(p.gameObject);
		}

		// Position i in this table and in rnships is the same slot of the same mission.
		kmships = new int[300]{16,-1,-1,-1,-1,-1,15,-1,-1,-1,-1,-1,11,-1,-1,-1,-1,-1,3,-1,-1,-1,-1,-1,5,5,15,-1,-1,-1,13,13,-1,-1,-1,-1,4,14,-1,-1,-1,-1,18,-1,-1,-1,-1,-1,18,3,-1,-1,-1,-1,6,6,6,15,16,16,17,7,-1,-1,-1,-1,18,18,-1,-1,-1,-1,17,17,8,-1,-1,-1,1,9,-1,-1,-1,-1,18,18,18,-1,-1,-1,1,17,-1,-1,-1,-1,0,10,-1,-1,-1,-1,1,18,18,-1,-1,-1,12,9,-1,-1,-1,-1,18,18,3,3,15,15,0,17,9,-1,-1,-1,0,1,-1,-1,-1,-1,1,1,14,-1,-1,-1,12,18,7,7,-1,-1,2,3,-1,-1,-1,-1,0,17,17,-1,-1,-1,0,0,18,-1,-1,-1,12,0,-1,-1,-1,-1,1,1,1,-1,-1,-1,12,1,1,15,15,16,2,17,17,-1,-1,-1,12,1,9,9,-1,-1,0,0,0,-1,-1,-1,2,1,-1,-1,-1,-1,12,12,3,-1,-1,-1,2,12,10,10,10,-1,2,12,1,-1,-1,-1,2,2,20,-1,-1,-1,0,0,1,1,-1,-1,19,19,8,15,15,15,2,12,0,7,7,-1,12,12,17,17,-1,-1,2,2,1,-1,-1,-1,2,12,12,-1,-1,-1,2,12,0,1,-1,-1,19,2,6,6,-1,-1,19,12,12,-1,-1,-1,2,2,12,12,-1,-1,19,2,2,20,-1,-1,19,19,2,2,8,8};
		// Zero-filled here and written by the loop below.
		kminstances = new int[300];
		rnships = new int[300]{32,-1,-1,-1,-1,-1,33,-1,-1,-1,-1,-1,27,27,28,-1,-1,-1,15,-1,-1,-1,-1,-1,16,16,30,-1,-1,-1,29,29,-1,-1,-1,-1,11,18,-1,-1,-1,-1,9,17,17,-1,-1,-1,14,37,37,37,37,-1,20,20,20,32,32,33,10,12,-1,-1,-1,-1,36,21,21,-1,-1,-1,10,9,9,-1,-1,-1,8,12,-1,-1,-1,-1,6,10,10,-1,-1,-1,4,11,-1,-1,-1,-1,1,23,23,-1,-1,-1,13,13,13,7,-1,-1,5,9,15,15,-1,-1,10,10,22,22,34,34,6,13,13,4,-1,-1,0,12,-1,-1,-1,-1,7,10,10,-1,-1,-1,3,19,-1,-1,-1,-1,2,7,-1,-1,-1,-1,8,8,9,-1,-1,-1,3,8,-1,-1,-1,-1,36,8,18,18,-1,-1,7,7,7,-1,-1,-1,3,7,7,39,39,-1,3,5,-1,-1,-1,-1,1,5,7,-1,-1,-1,2,8,-1,-1,-1,-1,6,6,4,-1,-1,-1,2,3,24,24,24,-1,3,0,4,-1,-1,-1,2,2,29,-1,-1,-1,3,0,40,8,-1,-1,2,3,0,-1,-1,-1,38,38,25,25,35,-1,3,3,7,7,-1,-1,40,40,4,4,-1,-1,3,0,4,26,-1,-1,2,2,4,-1,-1,-1,3,3,3,-1,-1,-1,38,2,22,22,-1,-1,38,2,2,-1,-1,-1,2,2,3,3,-1,-1,38,2,2,29,-1,-1,38,38,2,2,22,22};
		rninstances = new int[300];

		int kmindex = -1;
		int kmlastclass = -1;
		int rnindex = -1;
		int rnlastclass = -1;

		// Numbers repeated classes: a run of one class counts up from 0 and any change restarts at
		// 0, so classes 4, 4, 4, 7 get instances 0, 1, 2, 0. The counters are not reset at
		// six-slot boundaries, so a run that continues into the next mission keeps counting. The
		// listed classes are then set back to instance 0.
		for (int i = 0; i < kmships.Length; i++) {
			if (kmships[i] == kmlastclass) {
				kmindex++;
			} else {
				kmindex = 0;
				kmlastclass = kmships[i];
			}
			kminstances[i] = kmindex;
			if (kmships[i] == 15 || kmships[i] == 16) {
				kminstances[i] = 0;
			}
			if (rnships[i] == rnlastclass) {
				rnindex++;
			} else {
				rnindex = 0;
				rnlastclass = rnships[i];
			}
			rninstances[i] = rnindex;
			if (rnships[i] > 29 && rnships[i] < 36) {
				rninstances[i] = 0;
			}
			if (rnships[i] == 39) {
				rninstances[i] = 0;
			}
		}

		// Sums opposing displacement per mission: row counts slots and zone advances on every
		// sixth, so slots 0 to 5 add to zone 0, 6 to 11 to zone 1, up to zone 49. Each
		// displacement is cast to int before it is added.
		chainZoneTonnage = new int[50];
		int row = 0;
		int zone = 0;

		if (GameDataManager.playerNavy == 0) {
			for (int i = 0; i < kmships.Length; i++) {
				if (kmships[i] != -1) {
					chainZoneTonnage[zone] += (int)uifunctions.database.kmDatabaseShipData[kmships[i]].displacement;
				}
				row++;
				if (row == 6) {
					row = 0;
					zone++;
				}
			}
		} else {
			for (int i = 0; i < rnships.Length; i++) {
				if (rnships[i] != -1) {
					chainZoneTonnage[zone] += (int)uifunctions.database.rnDatabaseShipData[rnships[i]].displacement;
				}
				row++;
				if (row == 6) {
					row = 0;
					zone++;
				}
			}
		}
		// Edit button 0 serves navy 0 and button 1 navy 1; the database swap lets DynamicCampaign
		// look up the player's side the same way for either navy.
		if (GameDataManager.playerNavy == 0) {
			chainEditButtons[0].SetActive(true);
			chainEditButtons[1].SetActive(false);
			dynamiccampaign.playerDatabaseShipData = uifunctions.database.rnDatabaseShipData;
			dynamiccampaign.enemyDatabaseShipData = uifunctions.database.kmDatabaseShipData;
		} else {
			chainEditButtons[0].SetActive(false);
			chainEditButtons[1].SetActive(true);
			dynamiccampaign.playerDatabaseShipData = uifunctions.database.kmDatabaseShipData;
			dynamiccampaign.enemyDatabaseShipData = uifunctions.database.rnDatabaseShipData;
		}

		SelectMission(0);
		activeChainInstancesObjects[0].missionToggle.SetColor(colorGreen);
		// The #,0 format adds group separators for the current culture, e.g. 1234567 shows as
		// 1,234,567.
		chainRenownText.Text = "Renown " + string.Format("{0:#,0}", dynamiccampaign.currentRenown);
		dynamiccampaign.GenerateShipIndexOrder(GameDataManager.playerNavy);
		SetChainStars();
	}

	void ChainNavy() {
		chainNavyButton.SetToggleState(GameDataManager.playerNavy);
	}

	void ChainInitiative() {
		chainInitiative.SetToggleState(chainInitiatives[chainPlaying]);
	}

	/// <summary>
	/// Creates a fresh chain: renown of 999999999, ten empty player slots with -1 classes, zeroed
	/// XP and scores, and random initiative, zone, weather and time for each of the 50 missions.
	/// Unity's integer Random.Range leaves out its upper bound, so initiative is 0 or 1 and the
	/// first zone pick is 0 to 44.
	/// </summary>
	public void GenerateChainData() {
		dynamiccampaign.currentRenown = 999999999;
		dynamiccampaign.playerShipClasses = new int[10];
		dynamiccampaign.playerShipInstances = new int[10];
		dynamiccampaign.playerXP = new float[10];
		chainInitiatives = new int[50];
		chainZones = new int[50];
		chainWeathers = new int[50];
		chainTimes = new string[50];
		dynamiccampaign.playerChainScores = new float[50];
		for (int i = 0; i < dynamiccampaign.playerShipClasses.Length; i++) {
			dynamiccampaign.playerShipClasses[i] = -1;
		}
		for (int i = 0; i < 50; i++) {
			chainInitiatives[i] = (UnityEngine.Random.Range (0, 2));
			chainZones [i] = UnityEngine.Random.Range (0, 45);
			// Some zones are moved: 0 becomes 1 to 5, 6 becomes 7 to 10, 29 or 30 lose 2 to 12 and
			// land on 17 to 28, and 17 loses 1 to 10 to land on 7 to 16. A zone moved down to 17
			// is not moved again.
			if (chainZones [i] == 0) {
				chainZones [i] += UnityEngine.Random.Range (1, 6);
			} else if (chainZones [i] == 6) {
				chainZones [i] += UnityEngine.Random.Range (1, 5);
			} else if (chainZones [i] == 29 || chainZones [i] == 30) {
				chainZones [i] -= UnityEngine.Random.Range (2, 13);
			} else if (chainZones [i] == 17) {
				chainZones [i] -= UnityEngine.Random.Range (1, 11);
			}
			// Weather is 0 to 5; in zones below 23, weather 4 or 5 has a 30% chance of rising by 1
			// or 2, so it can reach 7.
			chainWeathers [i] = UnityEngine.Random.Range (0, 6);
			if ((chainZones [i] < 23) && (chainWeathers[i] > 3) && (UnityEngine.Random.value < 0.3f)) {
				chainWeathers [i] += UnityEngine.Random.Range (1, 3);
			}
			// Time 5 with weather above 4 is pulled back by 1 to 5, landing on 0 to 4;
			// TimeofDayName turns the number into the stored label.
			int time = UnityEngine.Random.Range (0, 6);
			if ((time == 5) && (chainWeathers [i] > 4))
				time -= UnityEngine.Random.Range (1, 6);
			chainTimes [i] = dynamiccampaign.TimeofDayName(time);
		}
	}
}
