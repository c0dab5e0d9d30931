/*
 * A partial MonoBehaviour that serves as the game's button and panel controller; this part handles
 * startup, choosing campaign or chain play, browsing the shipyard, and filling the ship
 * information panel. Most work goes through inspector-assigned managers and static flags on
 * GameDataManager and DynamicCampaign. NextShip, PrevShip and ShipyardInit step
 * DynamicCampaign.currentShipToRender and call ShipPanelInit, which then calls
 * PopulateShipInfoData. GameDataManager.startRender decides whether that panel shows only class
 * specifications (shipyard) or adds live battle data such as ammo, range and a damage roster.
 * OnApplicationQuit clears texture and material assignments that Start and other code make on
 * shared materials.
 */
using UnityEngine;

/// <summary>
/// This class defines methods needed for all button elements in the game
/// </summary>
public partial class UIFunctions : MonoBehaviour {
	public GameDataManager gamedatamanager;
	public LevelLoadManager levelloadmanager;
	public UIPanelManager panelManager;
	public AircraftManager aircraftmanager;
	public DynamicCampaign dynamiccampaign;
	public MissionManager missionmanager;
	public Database database;
	public CombatAI combatai;
	public DynamicCampaignShipInfo dynamiccampaignshipinfo;

	public int levelID;
	public PackedSprite[] StarsPerLevel;
	public UIButton[] uiinfoButtons; //0 helm 1 sonar 2 radar 3 overview 4 close
	/// <summary>
	/// Sized for four toggles when the component is created; an array assigned in the inspector
	/// replaces this default.
	/// </summary>
	public UIStateToggleBtn[] optionButtons = new UIStateToggleBtn[4];
	public UIPanel messagePanel;
	public GameObject infoPanelObject;
	public UISlider[] damageReportBars; //0 main battery 1 secondary battery 2 torpedoes 3 speed
	public UISlider[] shipStatBars = new UISlider[7]; //0 speed, 1 aa, 2 main gun, 3 secondary gun, 4 torpedo, 5 surface armor, 6 protection
	public UIButton shipDisplay;
	public SpriteText contactText;
	public SpriteText armamentText;
	public SpriteText torpedoText;
	public SpriteText protectionText;//armor text
	public SpriteText classText;
	public UIButton renownDisplay;
	public UIPanel HUD;
	public UIPanel CompleteActionButton;
	public UIPanel EnemyActionDisplay;
	public UIPanel BombRelease;
	public GameObject levelLoadMessage;
	public UIButton completeActionText;
	public UIButton bombbutton;
	public SpriteText messageDisplay;
	public SpriteText ElevationDisplay; //fine tune displays
	public SpriteText TorpedoRangeDisplay; //fine tune displays
	public SpriteText enemyactionText;
	public SpriteText[] HeadingDisplay;
	public Transform dialogueBox;
	public Transform endLevelScreen;
	public UIStateToggleBtn firecontrol;
	public UIStateToggleBtn telegraph;
	public UIStateToggleBtn[] finetunesliders;
	public UISlider ElevationSlider;
	public UISlider HeadingSlider;
	public UISlider TorpedoSlider;
	public UISlider TorpedoRangeSlider;
	public UISlider RudderSlider;
	public UISlider ElevationSliderAircraft;
	public UISlider HeadingSliderAircraft;
	/// <summary>
	/// Origin values for the rotation, elevation and torpedo range controls; they start at zero
	/// unless set in the inspector.
	/// </summary>
	public float rotationorigin = 0f;
	public float elevationorigin = 0;
	public float torprangeorigin;

	public GameObject alliesProjectile;
	public GameObject axisProjectile;
	public GameObject alliesTorpedo;
	public GameObject axisTorpedo;
	public GameObject allies_DepthChargeArray;
	public GameObject allies_HedgeHogArray;
	public GameObject allies_SquidArray;
	public GameObject axis_DepthChargeArray;
	public int torpedoType;
	public int fireTorpedoes;
	public GameObject torpedoLine;

	/// <summary>
	/// Static, so one action string is shared by every UIFunctions instance, unlike the
	/// per-instance SpriteText below it.
	/// </summary>
	public static string USNactionText;
	public SpriteText USNactionTextlocal;
	public SpriteText sonarReadout;

	Vector3 moveVec;
	Vector3 currentPosition;

	GameObject IJN;
	public GameObject GUICamera;
	public GameObject HUDCamera;
	public GameObject MainCamera;
	bool rotateShip = false;
	Quaternion weaponRotation;
	public UIStateToggleBtn shotHistoryButton;
	public UIStateToggleBtn followIJNButton;
	public UIStateToggleBtn splashHistoryButton;
	public GameObject[] shotHistoryHighlights;
	public GameObject[] shotHistoryGradients;
	public GameObject splashHistoryData;
	public SpriteText[] historyReadout;
	public SpriteText[] splashReadout;
	public GameObject[] bearinglabels;
	public GameObject distanceMarker;
	public GameObject pacificmap;
	public bool gameloaded = false;
	public bool enemyactionbaron = false;
	public GameObject cancelprojectilebutton;
	public GameObject cancelTurnButton;
	public PackedSprite flag;
	public bool dismisscompletebutton = false;
	public bool bringinHUD = false;
	public GameObject HUDholder;

	public Material guimaterial;
	public Material hudmaterial;
	public Material skyboxmaterial;
	public GameObject guiback;
	public GameObject hudback;
	public GameObject quityes;
	public Camera GUICameraObject;
	public Camera HUDCameraObject;

	public PackedSprite shippanelicons;
	public UIButton forwardship;
	public UIButton backship;
	public GameObject sonarping;

	public GameObject damagereport;

	public GameObject shipyardRightPanel;
	public AudioSource music;
	public AudioSource oceansound;
	public AudioSource windsound;
	public AudioClip[] musicScores;

	/// <summary>
	/// Holds inspector or runtime data; the upgrade order below is a fixed list of nineteen indices
	/// that sets the order upgrades are taken in.
	/// </summary>
	public int[] actionorder;
	public int[] upgradeorder = new int[] {1,4,2,12,10,9,16,18,20,22,23,24,14,19,31,21,30,32,25};
	/// <summary>
	/// Ten slots by default; an inspector value replaces this array.
	/// </summary>
	public int[] gunfiringpattern = new int[10];

	public SpriteText shipname;
	public SpriteText shipclass;
	public SpriteText shipguns;
	public SpriteText renownDisplay2;
	public SpriteText startOptionsDesc;
	public SpriteText startOptionsHelp;
	public SpriteText shipyardError;
	public SpriteText buyShipConfirm;
	public SpriteText navData;

	public SpriteText[] ActionDisplayBar;

	public PackedSprite[] upgradeIcons;
	public PackedSprite[] victoryStars;

	public UIButton shipBuyButton;
	public GameObject rankDisplay;

	/// <summary>
	/// Reset to 0 by ShipyardInit, or to 3 when GameDataManager.ActiveShip is 9.
	/// </summary>
	public int upgradeIndex;

	public GameObject[] actionButtons;

	public GameObject bearingFineTuneDisplay;
	public GameObject elevationFineTuneDisplay;
	public GameObject torpedoFineTuneDisplay;
	public GameObject torpedoRangeFineTuneDisplay;

	public Transform directionFinder;

    public bool ijnFinished;
    public bool warwon;
	public Transform rightButtons;
	public Transform damageReport;
	public Transform quitMessage;
	public Transform actionReport;
	public UIStateToggleBtn autoNext;
	public UIPanel movepanel;
	public UIPanel gunpanel;
	public UIPanel torpedopanel;
	public UIPanel airstrikepanel;
	public UIPanel aircraftpanel;
	public UIPanel specialpanel;
	public UIStateToggleBtn binoculars;
	public UIStateToggleBtn zoomToggle;
	public GameObject binocularMask;
	public GameObject periscopeMask;
	public Transform cameraMount;
	public GameObject[] damageControlIcons;
	public Transform[] damageControlPosition;
	public SpriteText shipSelectName;
	public GameObject tacmapHUDbutton;
	public GameObject playerDataButton;
	public PackedSprite bearingMarker;
	public GameObject tapeBearingGameObject;
	public GameObject tapeBearingSlider;
	public GameObject tapeTorpRangeSlider;
	public Material tapeBearing;
	public Material tapeRange;
	public Material tapeBearingSolution;
	public Material tapeBearingSolution2;
	public Transform telegraphMarker;
	public UIButton grabBox;
	public UIButton grabBox2;
	public float rangeY;
	public float bearingX;
	public float bearingTX;
	/// <summary>
	/// Roster entries used by the end-of-battle action report list.
	/// </summary>
	public ActionReportListObject[] actionReportRosterObjects;
	public SpriteText victoryText;
	public SpriteText totalPoints;
	public SpriteText earnedPoints;
	public SpriteText previousTotal;
	public SpriteText totalChain;
	public UIScrollList actionReportList;
	public GameObject tonsbytype;
	public SpriteText playerTonsType;
	public SpriteText enemyTonsType;
	public SpriteText earnedText;
	public Vector2 elevationLimits;
	public GameObject elevationError;
	public SpriteText torpRange;
	public GameObject asw_marker;
	public GameObject sonar_marker;
	public GameObject submerged_marker;
	public GameObject sonarButton;
	public AudioSource sonarPing;
	public Transform weatherholder;
	/// <summary>
	/// Static timer shared across instances; Start sets it to 1 each time the component starts.
	/// </summary>
	public static float autoNextTimer = 0;
	public static bool autoHold = false;
	public SpriteText targetInfo;
	public SpriteText highlightdata;

	public Vessel currentTarget;
	public UIStateToggleBtn allMove;
	public UIStateToggleBtn compressMove;
	public UIButton moveActionButton;
	public int moveAction = 0;
	public GameObject damageRosterPrefab;
	/// <summary>
	/// Rebuilt by PopulateShipInfoData with one entry per damage system the current class tracks.
	/// </summary>
	public DamageRosterObject[] activeDamageObjects;
	public UIScrollList damageRoster;

	public GameObject[] lightningObjects;
	public float lightningtimer = 0;
	public float lightningcount = 0;

	public SpriteText torpOnTargetDisplay;
	public SpriteText compressText;
	public SpriteText ammoSummary;
	public SpriteText ammoSummary2;
	public GameObject damageReportIcon;
	public GameObject disengageButton;
	public SpriteText currentShipName;
	public GameObject campaignSelectScreen;
	public GameObject chainSelectScreen;
	/// <summary>
	/// Static, so the torpedo camera timer and followed projectile are shared by all UIFunctions
	/// instances.
	/// </summary>
	public static float torpCameraTimer = 0;
	public static Projectile cameraFollowingTorpedo;

	public Material atlanticMap;

	public int[] classInstanceStatus;
	public SpriteText scuttleIndividualShip;
	public GameObject withdrawButton;
	public SpriteText withdrawText;
	public bool killAllMerhcants = false;

	public GameObject loadError;
	public bool submergedTarget = false;
	public GameObject[] specActions;
	public GameObject zoomButtons;
	public SpriteText fineTuneText;
	/// <summary>
	/// Set in pairs by FineTuneButton: -480 and -3200, or -1140 and -9600.
	/// </summary>
	public float factor;
	public float factorx;

	/// <summary>
	/// Releases material textures when the application quits
	/// </summary>
	void OnApplicationQuit() {
		// Start loads the Atlantic map texture into this material, so clearing it here undoes that
		// assignment; the other materials are cleared the same way.
		atlanticMap.SetTexture("_MainTex", null);
		dynamiccampaignshipinfo.infoBackgroundMaterial.SetTexture("_MainTex", null);
		dynamiccampaign.randomEventMaterial.SetTexture("_MainTex", null);
		skyboxmaterial.SetTexture("_MainTex", null);
		dynamiccampaign.portbackdrop.waterLayerMaterial.SetTexture("_MainTex", null);
		dynamiccampaign.portbackdrop.cloudLayerMaterial.SetTexture("_MainTex", null);
		levelloadmanager.celestial[0].material = null;
		levelloadmanager.celestial[1].material = null;
		// Same mid-gray that Start applies, so the HUD material holds one known color at start and
		// at quit.
		hudmaterial.color = new Color(0.5f,0.5f,0.5f,1);
	}

	/// <summary>
	/// Initializes all buttons in the start scene and hide buttons not displayed in the start scene
	/// initializes button visibility
	/// resets graphics
	/// </summary>
	void Start() {
		levelLoadMessage.SetActive(false);
		// Campaign data is loaded first so that later setup and the UI callbacks see complete
		// data.
		database.dynamiccampaigndata.LoadCompleteData();
		// The texture is loaded by path from a Resources folder and bound to the map material's
		// main texture slot.
		atlanticMap.SetTexture("_MainTex",(Texture)Resources.Load("background/atlanticMap"));
		Screen.orientation = ScreenOrientation.AutoRotation;
		hudmaterial.color = new Color(0.5f,0.5f,0.5f,1);
		// Uses the older GameObject.active property to hide every bearing label in the start
		// scene.
		foreach(GameObject lines in bearinglabels) {
			lines.active = false;
		}
		dismisscompletebutton = false;
		bringinHUD = false;

		ActionBarButtonDisplay();

		//Hide buttons not in the start scene
		pacificmap.SetActive(false);
		levelloadmanager.Background3DRender(false);
		// Replaces any inspector-assigned array with two empty slots.
		damageControlIcons = new GameObject[2];

		zoomToggle.gameObject.SetActive(false);
		FollowIJN();

		tapeBearingSlider.SetActive(false);
		// Static and shared, so this also resets the auto-advance timer for other instances.
		autoNextTimer = 1;
	}

	void FineTuneButton() {
		// The label text doubles as the state flag: whichever label is showing tells which factor
		// pair is active, and each press switches both label and factors.
		if(fineTuneText.Text == "<  >") {
			fineTuneText.Text = "<>";
			factor = -1140;
			factorx = -9600;
		}
		else {
			fineTuneText.Text = "<  >";
			factor = -480;
			factorx = -3200;
		}
	}

	/// <summary>
	/// Enters dynamic campaign selection: both mode flags are cleared, and every roster array is
	/// emptied so no ship objects from an earlier session remain.
	/// </summary>
	void CampaignSelect() {
		GameDataManager.missionMode = false;
		GameDataManager.chainMode = false;
		campaignSelectScreen.SetActive(true);
		panelManager.DismissImmediate();
		DynamicCampaign.currentShipToRender = 0;
		dynamiccampaign.activeRosterObjects = new ShipRosterObject[0];
		dynamiccampaign.activePortRosterObjects = new ShipRosterObject[0];
		dynamiccampaign.activePatrolRosterObjects = new ShipRosterObject[0];
		dynamiccampaign.activeCombatRosterObjects = new ShipRosterObject[0];
		dynamiccampaign.activeShipInstancesObjects = new ShipRosterObject[0];
		// The four per-ship campaign arrays are recreated with 40 zeroed entries each.
		dynamiccampaign.playerShipStatus = new int[40];
		dynamiccampaign.playerShipToggles = new int[40];
		dynamiccampaign.playerShipMoves = new int[40];
		dynamiccampaign.enemyLastDisturbed = new int[40];
		// AI is turned back on and its toggle button is reset to state 0 to match.
		MissionManager.noAI = false;
		missionmanager.aidisabledButton.SetToggleState(0);
	}

	/// <summary>
	/// Same entry path as CampaignSelect but sets chainMode and shows the mission star highlight;
	/// the campaign roster arrays are left as they are.
	/// </summary>
	void ChainSelect() {
		GameDataManager.missionMode = false;
		GameDataManager.chainMode = true;
		missionmanager.missionHighlightStars.gameObject.SetActive(true);
		chainSelectScreen.SetActive(true);
		panelManager.DismissImmediate();
		DynamicCampaign.currentShipToRender = 0;
		dynamiccampaign.campaignZones.SetActive(false);

		MissionManager.noAI = false;
		missionmanager.aidisabledButton.SetToggleState(0);
	}

	public void LeaveShipyard() {
		WaveSoundOff();
		ClearStartBackgroundRender();
	}

	/// <summary>
	/// Sets up the shipyard side panel and then fills the info panel; the shipdata argument is
	/// replaced by the first enemy vessel's ship data before PopulateShipInfoData runs.
	/// </summary>
	public void ShipPanelInit(ShipData shipdata) {
		shipyardError.Text = string.Empty;
		// A render already under way is cleared before startRender is set again, so two background
		// renders are not active together.
		if(GameDataManager.startRender) {
			ClearStartBackgroundRender();
		}
		GameDataManager.startRender = true;
		levelloadmanager.Background3DRender(true);
		if(GameDataManager.startRender) {
			damagereport.SetActive(false);
			shipyardRightPanel.SetActive(true);

			int shipcost = 0;
			// Navy 0 reads costs from the RN table and any other value reads from the KM table,
			// indexed by the displayed vessel's class ID.
			if(GameDataManager.playerNavy == 0) { //RN
				shipcost = database.rnDatabaseShipData[GameDataManager.enemyvesselsonlevel[0].shipData.classID].shipCost;
			}
			else { //KM
				shipcost = database.kmDatabaseShipData[GameDataManager.enemyvesselsonlevel[0].shipData.classID].shipCost;
			}
			if(GameDataManager.missionMode != true) {
				if(shipcost != 0) {
					// Costs are formatted with group separators, so 12500 shows as "Buy Ship
					// 12,500 Renown"; a class whose cost is 0 gets no buy text.
					shipBuyButton.Text = "Buy Ship " + string.Format("{0:#,0}",shipcost) + " Renown";
				}
				else {
					shipBuyButton.Text = string.Empty;
				}
			}
			else {
				shipBuyButton.Text = "Add Ship";
			}
			shipdata = GameDataManager.enemyvesselsonlevel[0].shipData;
		}
		else {
			damagereport.SetActive(true);
			shipyardRightPanel.SetActive(false);
		}
		// Because startRender is true at this point, PopulateShipInfoData fills only the class
		// specification part of the panel.
		PopulateShipInfoData(shipdata);

	}

	/// <summary>
	/// Builds the ship information text from the class record in the database for the vessel's
	/// navy; when startRender is false it also adds live ammo, speed, range, XP bars and a damage
	/// roster for the vessel in battle.
	/// </summary>
	public void PopulateShipInfoData(ShipData shipdata) {
		shipname.Text = shipdata.shipname;
		DatabaseShipData currentdata;
		if(shipdata.parentVessel.whichNavy == 0) {
			currentdata = database.rnDatabaseShipData[shipdata.classID];
		}
		else {
			currentdata = database.kmDatabaseShipData[shipdata.classID];
		}
		shipclass.Text = currentdata.shipclass + " Class " + database.GetFullDesignation(shipdata.shipDesignation);
		// These two raider classes are shown only as "Auxiliary Cruiser" and not under their class
		// names.
		if(shipclass.Text == "Kormoran Class Auxiliary Cruiser" || shipclass.Text == "Pinguin Class Auxiliary Cruiser") {
			shipclass.Text = "Auxiliary Cruiser";
		}

		shipguns.Text = string.Empty;
		// Each armament part is added only when its count is above zero, and later parts are
		// joined with " / ", giving text such as 8 x 15" / 12 x 6".
		if(currentdata.mainGunsNumber > 0) {
			shipguns.Text = currentdata.mainGunsNumber + " x " + currentdata.mainGunsCalibre + "\"";
		}
		if(currentdata.secGunsNumber > 0) {
			shipguns.Text += " / " + currentdata.secGunsNumber + " x " + currentdata.secGunsCalibre + "\"";
		}
		if(currentdata.torpedoNumber > 0) {
			// The Type XXI torpedo text is added without the " / " separator.
			if(shipdata.shipclass != "Type XXI") {
				shipguns.Text += " / " + currentdata.torpedoNumber + " x " + currentdata.torpedoCalibre + "\" TT";
			}
			else {
				shipguns.Text += currentdata.torpedoNumber + " x " + currentdata.torpedoCalibre + "\" TT";
			}
		}
		// Hedgehog and Squid are read from capableactions slots 11 and 12 of the vessel, not from
		// the class record.
		if(shipdata.parentVessel.capableactions[11]) {
			shipguns.Text += " / Hedgehog";
		}
		if(shipdata.parentVessel.capableactions[12]) {
			shipguns.Text += " / Squid";
		}

		shipguns.Text += "\n";
		if(currentdata.beltArmor != 0) {
			shipguns.Text += currentdata.beltArmor.ToString() + "\" Belt   ";
		}
		if(currentdata.turretArmor != 0) {
			shipguns.Text += currentdata.turretArmor.ToString() + "\" Turret   ";
		}
		if(currentdata.deckArmor != 0) {
			shipguns.Text += currentdata.deckArmor.ToString() + "\" Deck   ";
		}
		// A line break follows the armor text only when at least one armor value was written.
		if(currentdata.beltArmor != 0 || currentdata.turretArmor != 0 || currentdata.deckArmor != 0) {
			shipguns.Text += "\n";
		}
		shipguns.Text += string.Format("{0:#,0}",currentdata.displacement) + "t" + "   " + currentdata.speed.ToString() + " kn max" + "   ";
		if(currentdata.numberofAircraft > 0) {
			shipguns.Text += currentdata.numberofAircraft.ToString() + " x Aircraft";
		}

		// The first ammo summary uses the class's base ammo values; in battle it is cleared and
		// rebuilt from the vessel's current gun and torpedo sources.
		ammoSummary.Text = string.Empty;
		ammoSummary2.Text = string.Empty;
		if(currentdata.mainGunsNumber > 0) {
			ammoSummary.Text += currentdata.mainGunsCalibre.ToString() + "\" Shells";
			ammoSummary2.Text += currentdata.primaryAmmo;
		}
		if(currentdata.secGunsNumber > 0) {
			ammoSummary.Text += "\n" + currentdata.secGunsCalibre.ToString() + "\" Shells";
			ammoSummary2.Text += "\n" + currentdata.secondaryAmmo;
		}
		if(currentdata.torpedoNumber > 0) {
			ammoSummary.Text += "\nTorpedoes";
			ammoSummary2.Text += "\n" + currentdata.torpedoAmmo;
		}

		if(GameDataManager.startRender != true) {
			if(!GameDataManager.missionMode) {
				// Outside mission mode bars 2 and 3 show the XP bonus and the progress toward it;
				// the progress call takes the bonus value just written.
				dynamiccampaign.xpBars[2].Value = GetShipXPBonus(shipdata.rosterIndex,dynamiccampaign.playerXP[shipdata.rosterIndex]);
				dynamiccampaign.xpBars[3].Value = GetShipXPProgress(shipdata.rosterIndex,dynamiccampaign.playerXP[shipdata.rosterIndex],dynamiccampaign.xpBars[2].Value);
			}
			else {
				dynamiccampaign.xpBars[0].gameObject.SetActive(false);
				dynamiccampaign.xpBars[1].gameObject.SetActive(false);
				dynamiccampaign.xpBars[2].Value = 0;
				dynamiccampaign.xpBars[3].Value = 0;
			}

			ammoSummary.Text = string.Empty;
			ammoSummary2.Text = string.Empty;
			if(currentdata.mainGunsNumber > 0) {
				ammoSummary.Text += currentdata.mainGunsCalibre.ToString() + "\" Shells";
				ammoSummary2.Text += GetGunAmmo(shipdata.parentVessel.gunSource);
			}
			if(currentdata.secGunsNumber > 0) {
				ammoSummary.Text += "\n" + currentdata.secGunsCalibre.ToString() + "\" Shells";
				ammoSummary2.Text += "\n" + GetGunAmmo(shipdata.parentVessel.secondaryGunSource);
			}
			if(currentdata.torpedoNumber > 0) {
				ammoSummary.Text += "\nTorpedoes";
				ammoSummary2.Text += "\n" + GetTorpAmmo(shipdata.parentVessel.torpedoSource);
			}

			dynamiccampaign.shipyardOnly.SetActive(false);

			// Raw world distance from the active player vessel to this vessel, used only when no
			// range was cached earlier.
			float range = Vector3.Distance(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].transform.position,shipdata.parentVessel.transform.position);
			// lastRangeGiven of -1 means no range is cached yet; otherwise the cached value is
			// used so the shown range stays the same across panel refreshes.
			if (shipdata.lastRangeGiven != -1) {
				range = shipdata.lastRangeGiven;
			}
			else {
				// The raw distance is adjusted using the heading of the vessel's first wake bone,
				// its smoke state and whether it is illuminated, and the result is then cached.
				range = GetModifiedDistance(range, shipdata.parentVessel.wakebones[0].transform.localEulerAngles.y, shipdata.parentVessel.damagesystem.isSmoking, shipdata.isIlluminated);
				shipdata.lastRangeGiven = range;
			}

			navData.Text = "\n" + string.Format("{0:0.0}",GetVesselSpeed(shipdata.parentVessel)) + "kn";
			if(range != 0) {
				// Range is scaled by 75.13 × 4 and shown with at least four digits; a range of 10
				// gives 3005.2, shown as "3,005". A range of exactly 0 adds no range text.
				navData.Text += "  " + string.Format("{0:0,000}",range * 75.13f * 4);
			}
			// When the target readout says "Smoke", an enemy vessel's speed and range are replaced
			// by "Smoke".
			if(targetInfo.Text == "Smoke" && shipdata.parentVessel.whichNavy != GameDataManager.playerNavy) {
				navData.Text = "Smoke";
			}

			if(shipdata.parentVessel.whichNavy != GameDataManager.playerNavy) {
				dynamiccampaign.xpBars[0].gameObject.SetActive(false);
				dynamiccampaign.xpBars[1].gameObject.SetActive(false);
				// With option 3 on, enemy ammo is hidden and the method returns before the damage
				// icon is shown or the damage roster is built.
				if(gamedatamanager.optionsSettings[3] == true) {
					ammoSummary.Text = string.Empty;
					ammoSummary2.Text = string.Empty;
					damageReportIcon.SetActive(false);
					return;
				}
			}
			else {
				dynamiccampaign.xpBars[0].gameObject.SetActive(true);
				dynamiccampaign.xpBars[1].gameObject.SetActive(true);
				if(GameDataManager.chainMode) {
					dynamiccampaign.xpBars[0].Value = shipdata.shipXPRank;
					dynamiccampaign.xpBars[1].Value = dynamiccampaign.uifunctions.GetShipXPProgress(shipdata.rosterIndex,dynamiccampaign.playerXP[shipdata.rosterIndex],dynamiccampaign.xpBars[0].Value);
				}
				else if(!GameDataManager.missionMode) {
					dynamiccampaign.xpBars[0].Value = shipdata.shipXPRank;
					dynamiccampaign.xpBars[1].Value = dynamiccampaign.uifunctions.GetShipXPProgress(shipdata.rosterIndex,dynamiccampaign.playerXP[shipdata.rosterIndex],dynamiccampaign.xpBars[0].Value);
				}
			}

			damageReportIcon.SetActive(true);

			// First pass counts the systems the class tracks so the roster array can be given its
			// exact size.
			int count = 0;
			damageRoster.ClearList(true);
			foreach(bool state in currentdata.damageArray) {
				if(state == true) {
					count++;
				}
			}
			activeDamageObjects = new DamageRosterObject[count];
			int countforward = 0;
			// The loop runs from the highest damage index down to 0, so roster rows appear in
			// reverse index order; countforward fills activeDamageObjects from slot 0 in the same
			// order.
			for(int i = currentdata.damageArray.Length - 1; i > -1; i--) {
				if(currentdata.damageArray[i]) {
					DamageRosterObject roster = ObjectPoolManager.CreatePooled(damageRosterPrefab.gameObject,transform.position,Quaternion.identity).GetComponent<DamageRosterObject>();
					roster.systemName.Text = database.damageArrayNames[i];
					// Indices 22 and 23 map to torpedoNames[0] and [1]; an empty name falls back
					// to plain "Torpedo".
					if(i > 21 && i < 24) {
						if(currentdata.torpedoNames[i - 22] == string.Empty) {
							roster.systemName.Text = "Torpedo";
						}
						else {
							roster.systemName.Text = currentdata.torpedoNames[i - 22] + " Torpedo";
						}
					}
					else if(i > 11 && i < 20) {
						roster.systemName.Text = currentdata.mainGunsNames[i - 12] + " Turret";
						if(currentdata.isSubmarine) {
							roster.systemName.Text = "Deck Gun";
						}
					}
					else if(i > 2 && i < 6) {
						if(i == 3) {
							roster.systemName.Text = "Main Spot";
						}
						else if(i == 4) {
							roster.systemName.Text = "Fore Spot";
						}
						else if(i == 5) {
							roster.systemName.Text = "Aft Spot";
						}
					}
					else if(i > 5 && i < 9) {
						if(i == 6) {
							roster.systemName.Text = "Main RADAR";
						}
						else if(i == 7) {
							roster.systemName.Text = "Fore RADAR";
						}
						else if(i == 8) {
							roster.systemName.Text = "Aft RADAR";
						}
					}
					// Color follows the system's damage value: 0 is gray, 1 yellow, above 1
					// orange, and any other value (below 0) red.
					if(shipdata.parentVessel.damagesystem.damageArrayValues[i] == 0) { //no damage
						roster.damageToggle.SetColor(dynamiccampaign.colorGray);
					}
					else if(shipdata.parentVessel.damagesystem.damageArrayValues[i] == 1) {	//yellow damage
						roster.damageToggle.SetColor(dynamiccampaign.colorYellow);
					}
					else if(shipdata.parentVessel.damagesystem.damageArrayValues[i] > 1) {	//orange damage	
						roster.damageToggle.SetColor(dynamiccampaign.colorOrange);
					}
					else {	//dark red damage
						roster.damageToggle.SetColor(dynamiccampaign.colorRed);
					}

					// For submarines, index 26 is shown as the pressure hull, colored by total
					// vessel damage instead: below 0.05 gray, below 0.3 yellow, below 0.6 orange,
					// otherwise red.
					if(i == 26 && currentdata.isSubmarine) {
						roster.systemName.Text = "Pressure Hull";
						if(shipdata.parentVessel.vesselTotalDamage < 0.05f) { //no damage
							roster.damageToggle.SetColor(dynamiccampaign.colorGray);
						}
						else if(shipdata.parentVessel.vesselTotalDamage < 0.3f) {	//yellow damage
							roster.damageToggle.SetColor(dynamiccampaign.colorYellow);
						}
						else if(shipdata.parentVessel.vesselTotalDamage < 0.6f) {	//orange damage	
							roster.damageToggle.SetColor(dynamiccampaign.colorOrange);
						}
						else {	//dark red damage
							roster.damageToggle.SetColor(dynamiccampaign.colorRed);
						}
					}
					else if(i == 27) {
						// Index 27 is colored by the intact share of the superstructure; damage
						// 0.4 leaves 0.6 intact, which is not above 0.85 but is above 0.5, so it
						// shows yellow.
						float superstructureintact = (1 - shipdata.parentVessel.vesselTotalSuperstructureDamage);
						if(superstructureintact > 0.85f) { //no damage
							roster.damageToggle.SetColor(dynamiccampaign.colorGray);
						}
						else if(superstructureintact > 0.5f) {	//yellow damage
							roster.damageToggle.SetColor(dynamiccampaign.colorYellow);
						}
						else if(superstructureintact > 0.25f) {	//orange damage	
							roster.damageToggle.SetColor(dynamiccampaign.colorOrange);
						}
						else {	//dark red damage
							roster.damageToggle.SetColor(dynamiccampaign.colorRed);
						}
					}
					activeDamageObjects[countforward] = roster;
					damageRoster.AddItem(roster.gameObject);
					countforward++;
				}
			}
		}
	}

	/// <summary>
	/// Restarts the 3D background render and places the main camera in the left half of the screen,
	/// with depth 3 and a narrow 21 degree field of view.
	/// </summary>
	void ShipPanelRender() {
		ClearStartBackgroundRender();
		levelloadmanager.Background3DRender(true);
		MainCamera.camera.depth = 3;
		MainCamera.camera.rect = new Rect(0.0f,-0.6f,0.5f,1.0f);
		MainCamera.camera.fieldOfView = 21;
	}

	/// <summary>
	/// Moves to the next ship class and wraps to index 0 when the index reaches count; when option
	/// 15 is off, count is one higher, so one more index is reachable before the wrap.
	/// </summary>
	void NextShip() {
		int current = DynamicCampaign.currentShipToRender;
		int carrierCount = 0;
		int count = 0;
		if(GameDataManager.playerNavy == 0) {
			count = database.rnDatabaseShipData.Length - 1;
		}
		else {
			count = database.kmDatabaseShipData.Length - 1;
		}
		if(!gamedatamanager.optionsSettings[15]) {
			count += 1;
		}
		current++;

		if(current == count) {
			current = carrierCount;
		}
		DynamicCampaign.currentShipToRender = current;
		// startRender is set and the paging counter is reset before ShipPanelInit so the panel and
		// class instance list are rebuilt for the new index.
		GameDataManager.startRender = true;
		dynamiccampaign.nextFifty = 0;
		ShipPanelInit(GameDataManager.enemyvesselsonlevel[0].shipData);
		dynamiccampaign.PopulateShipClassInstances();
		// The date text is cleared first because CheckShipDate writes it only for classes not yet
		// available.
		dynamiccampaign.availableDate.Text = string.Empty;
		CheckShipDate();
	}

	/// <summary>
	/// Moves to the previous ship class, wrapping from index 0 to the last index of the navy's
	/// render order.
	/// </summary>
	void PrevShip() {
		int current = DynamicCampaign.currentShipToRender;
		int carrierCount = 0;
		int count = 0;
		if(GameDataManager.playerNavy == 0) {
			count = database.rnRenderOrder.Length - 1;
		}
		else {
			count = database.kmRenderOrder.Length - 1;
		}
		current--;
		if(current < 0) {
			current = count;
		}
		DynamicCampaign.currentShipToRender = current;
		GameDataManager.startRender = true;
		dynamiccampaign.nextFifty = 0;
		ShipPanelInit(GameDataManager.enemyvesselsonlevel[0].shipData);
		dynamiccampaign.PopulateShipClassInstances();
		dynamiccampaign.availableDate.Text = string.Empty;
		CheckShipDate();
	}

	/// <summary>
	/// Campaign only: the displayed index is mapped through the navy's render order to a class
	/// index, and a date is shown when that class's availability turn is later than the current
	/// campaign turn.
	/// </summary>
	public void CheckShipDate() {
		if(GameDataManager.missionMode || GameDataManager.chainMode) { return; }
		if(GameDataManager.playerNavy == 0) { //RN
			int index = database.rnRenderOrder[DynamicCampaign.currentShipToRender];
			if(database.rnClassAvailability[index] > dynamiccampaign.campaignTurn) {
				dynamiccampaign.availableDate.Text = "Available: " + dynamiccampaign.DateCalculator(database.rnClassAvailability[index]);

			}
		}
		else { //KM
			int index = database.kmRenderOrder[DynamicCampaign.currentShipToRender];
			if(database.kmClassAvailability[index] > dynamiccampaign.campaignTurn) {
				dynamiccampaign.availableDate.Text = "Available: " + dynamiccampaign.DateCalculator(database.kmClassAvailability[index]);
			}
		}
	}

	/// <summary>
	/// Closes the info display and hides the Pacific map.
	/// </summary>
	void DismissScreen() {
		DismissInfo();
		pacificmap.SetActive(false);
	}

	/// <summary>
	/// Renown is shown with group separators, for example 25000 as "Renown 25,000".
	/// </summary>
	public void ShipyardInit() {
		renownDisplay2.Text = "Renown " + string.Format("{0:#,0}",dynamiccampaign.currentRenown);
		upgradeIndex = 0;
		if(GameDataManager.ActiveShip == 9) {
			upgradeIndex = 3;
		}
		ShipPanelInit(GameDataManager.enemyvesselsonlevel[0].shipData);
		pacificmap.SetActive(false);
		// The main camera is turned on for the 3D ship render, and the bearing labels are hidden
		// while the shipyard is open.
		MainCamera.camera.enabled = true;
		foreach(GameObject lines in bearinglabels) {
			lines.SetActive(false);
		}
	}
}
