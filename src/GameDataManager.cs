using UnityEngine;

// Holds the state of the game in play: modes, turn, active ship and action, the vessels on the level and the tallies.
public class GameDataManager : MonoBehaviour
{
	// Modes
	public static bool missionMode;			// Single battle (or training) instead of the dynamic campaign.
	public static bool chainMode;			// Chain campaign of 50 missions.
	public static bool trainingMode;
	public static int playerNavy;			// 0 Royal Navy, 1 Kriegsmarine.
	public static bool rnCampaignComplete;	// Completion flags, saved in cc.dat.
	public static bool kmCampaignComplete;
	public static bool rnChainComplete;
	public static bool kmChainComplete;

	// Turn and action
	public static int turnNumber;
	public static bool PlayersTurn;
	public static bool HUDActive;
	public static int ActiveShip;			// Class of the active ship.
	public static int activePlayerSlot;		// Index of the active ship in playervesselsonlevel.
	public static int CurrentAction = -1;	// -1 when no action is chosen.
	public static bool ActionDone;
	public static bool updateactions;
	public static float globalcooldown;
	public static bool cooldownonce;
	public static float gunsontargetmodifier;
	public static GameObject currentProjectile;
	public static int currentProjectileType;	// 0 torpedoes, 1 aircraft.
	public static bool dropbomb;
	public static string playermessage = string.Empty;

	// Vessels on the level
	public static int playerNumberofShips;
	public static int enemyNumberofShips;
	public static GameObject[] playershipsonlevel;
	public static GameObject[] enemyshipsonlevel;
	public static Vessel[] playervesselsonlevel;
	public static Vessel[] enemyvesselsonlevel;
	public static int playersunk;
	public static int enemysunk;
	public static int playerinair;			// Aircraft in the air.
	public static int enemyinair;

	// View and environment
	public static ManualCameraZoom manualcamerazoom;
	public static float lastcamerazoom;
	public static bool followIJN;			// The camera follows the enemy's moves.
	public static bool followIJNAutoRotate;
	public static int freeLookMode;
	public static bool startRender;
	public static bool isNight;
	public static float smokeAngle;			// Direction the smoke blows (wind).
	public static float xclock;				// Roll and pitch clocks that rock the ships.
	public static float yclock;
	public static float currentvolume;
	public static float currentmusicvolume;

	// Edited in the inspector
	public float gameVersion;
	public string[] ActionNames = new string[24];	// Name shown for each action number.
	public bool[] optionsSettings = new bool[16];
	public int CurrentCost;

	// Tallies of the battle
	public int tonnageTally;
	public int totalplayertonnagesunk;
	public int totalplayermerchanttonnagesunk;
	public int totalenemytonnagesunk;
	public int totalenemymerchanttonnagesunk;

	private float clock;

	// Swings the clocks: a slow roll and a slower pitch of the sea.
	private void FixedUpdate () {
		clock += Time.fixedDeltaTime;
		xclock = Mathf.Sin(clock * 0.9f) * 1.5f;
		yclock = Mathf.Sin(clock * 0.6f) * 15f;
	}
}
