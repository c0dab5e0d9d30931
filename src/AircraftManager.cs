using UnityEngine;

// Carrier air wings and land-based air strikes of both navies.
// A wing's airWingStatus: 0 in the hangar, 1 on the flight deck, 2 in the air (airstrikes to fly, then recover), 3 just launched.
public class AircraftManager : MonoBehaviour {

	public string[] airWingNames;		// Name of each carrier wing
	public string[] ordnanceNames;		// Name of each loadout
	public SpriteText airstrikeWingName;
	public SpriteText airStrikeLoadoutName;
	public SpriteText airstrikeNumbers;

	// Prefabs edited in the inspector: a carrier's launch (LaunchAircraft) per wing, its aircraft (Aircraft) per loadout
	public GameObject[] alliesWingLaunch;
	public GameObject[] axisWingLaunch;
	public GameObject[] alliesWingAircraft;
	public GameObject[] axisWingAircraft;

	public float startHeight = 1005f;
	public float aircraftSpeed = 65f;
	public Aircraft currentAirStrikeAircraft;

	// Land-based air strikes
	public int alliesAirStrikes;
	public int axisAirStrikes;
	public int alliesStrikeLoadout;
	public int axisStrikeLoadout;
	public GameObject alliesStrikeAircraft { get { return alliesWingAircraft[alliesStrikeLoadout]; } }	// the aircraft that carries the strike's loadout
	public GameObject axisStrikeAircraft { get { return axisWingAircraft[axisStrikeLoadout]; } }

	// Aerial torpedoes dropped and not yet run: an Aircraft puts its torpedo at [TorpNumber] with Used false and counts it
	public Projectile[] alliesAerialTorps = new Projectile[0];
	public bool[] alliesAerialTorpsUsed = new bool[0];
	public int alliesTorpNumber;
	public int alliesTorpNumberDone;
	public Projectile[] axisAerialTorps = new Projectile[0];
	public bool[] axisAerialTorpsUsed = new bool[0];
	public int axisTorpNumber;
	public int axisTorpNumberDone;

	const int maxAerialTorps = 50;

	// Makes the first wing in the hangar the current one; -1 when none.
	public int GetFirstReadyAirwing(AirwingSource airwingsource) {
		return SelectWing(airwingsource, 0, 0);
	}

	// Makes the first wing back from its sorties (awaiting recovery) the current one; -1 when none.
	public int GetFirstRecoverAirwing(AirwingSource airwingsource) {
		return SelectWing(airwingsource, 2, 0);
	}

	// Makes the first airborne wing with airstrikes left the current strike; -1 when none.
	public int GetFirstAirstrike(AirwingSource airwingsource) {
		for (int i = 0; i < airwingsource.airWingStatus.Length; i++) {
			if (airwingsource.airWingStatus[i] == 2 && airwingsource.airStrikesAvailable[i] > 0) {
				airwingsource.currentStrike = i;
				airwingsource.currentWing = i;
				return i;
			}
		}
		return -1;
	}

	int SelectWing(AirwingSource airwingsource, int status, int start) {
		int count = airwingsource.airWingStatus.Length;
		for (int n = 0; n < count; n++) {
			int i = (start + n) % count;
			if (airwingsource.airWingStatus[i] == status) {
				airwingsource.currentWing = i;
				return i;
			}
		}
		return -1;
	}

	// Next wing fit for the current action (13 airstrike, 15 prepare, 17 recover) of the active carrier.
	public void GetNextWing() {
		AirwingSource airwingsource = ActiveAirwing();
		int count = airwingsource.airWingStatus.Length;
		int start = airwingsource.currentWing + 1;
		if (GameDataManager.CurrentAction == 13) {
			for (int n = 0; n < count; n++) {
				int i = (start + n) % count;
				if (airwingsource.airWingStatus[i] == 2 && airwingsource.airStrikesAvailable[i] > 0) {
					airwingsource.currentStrike = i;
					airwingsource.currentWing = i;
					break;
				}
			}
		} else {
			SelectWing(airwingsource, GameDataManager.CurrentAction == 17 ? 2 : 0, start);
		}
		airwingsource.currentLoadout = FirstLoadout(airwingsource, airwingsource.currentWing, 0);
		SetAirWingText(airwingsource, airwingsource.currentWing);
	}

	// Next loadout the current wing can carry (wing 1 as wing1Loadouts allows; the others carry loadout 0).
	public void GetNextLoadout() {
		AirwingSource airwingsource = ActiveAirwing();
		airwingsource.currentLoadout = FirstLoadout(airwingsource, airwingsource.currentWing, airwingsource.currentLoadout + 1);
		SetAirWingText(airwingsource, airwingsource.currentWing);
	}

	int FirstLoadout(AirwingSource airwingsource, int wing, int start) {
		if (wing != 1) {
			return 0;
		}
		int count = airwingsource.wing1Loadouts.Length;
		for (int n = 0; n < count; n++) {
			int i = (start + n) % count;
			if (airwingsource.wing1Loadouts[i]) {
				return i;
			}
		}
		return 0;
	}

	AirwingSource ActiveAirwing() {
		return GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].airwingsource;
	}

	// Shows the wing's name, its loadout and the airstrikes it has left.
	public void SetAirWingText(AirwingSource airwingsource, int wing) {
		int loadout = airwingsource.airWingStatus[wing] == 0 ? airwingsource.currentLoadout : airwingsource.airWingLoadout[wing];
		airstrikeWingName.Text = airWingNames[wing];
		airStrikeLoadoutName.Text = ordnanceNames[loadout];
		airstrikeNumbers.Text = airwingsource.airStrikesAvailable[wing].ToString();
	}

	// Sets the active carrier's air actions from the state of its wings and flight deck.
	public void CheckAirWingActions() {
		Vessel carrier = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot];
		AirwingSource airwingsource = carrier.airwingsource;
		bool inHangar = false;
		bool airborne = false;
		bool strikes = false;
		for (int i = 0; i < airwingsource.airWingStatus.Length; i++) {
			inHangar |= airwingsource.airWingStatus[i] == 0;
			airborne |= airwingsource.airWingStatus[i] == 2;
			strikes |= airwingsource.airWingStatus[i] == 2 && airwingsource.airStrikesAvailable[i] > 0;
		}
		bool onDeck = airwingsource.wingOnDeck != -1;
		carrier.capableactions[13] = strikes;
		carrier.capableactions[15] = inHangar && !onDeck;
		carrier.capableactions[16] = onDeck;
		carrier.capableactions[17] = airborne && !onDeck;
		carrier.capableactions[18] = onDeck;
		GameDataManager.updateactions = true;
	}

	// The aircraft prefab for a sortie of the carrier's current strike wing, by that wing's loadout.
	public GameObject GetAircraftLaunched(Vessel activeVessel) {
		AirwingSource airwingsource = activeVessel.airwingsource;
		GameObject[] aircraft = activeVessel.whichNavy == 0 ? alliesWingAircraft : axisWingAircraft;
		return aircraft[airwingsource.airWingLoadout[airwingsource.currentStrike]];
	}

	// Clears the aircraft and aerial torpedoes of a level (at its end, and before the next).
	public void CleanupAircraft() {
		if (currentAirStrikeAircraft != null) {
			ObjectPoolManager.DestroyPooled(currentAirStrikeAircraft.gameObject);
		}
		currentAirStrikeAircraft = null;
		alliesAerialTorps = new Projectile[maxAerialTorps];
		alliesAerialTorpsUsed = new bool[maxAerialTorps];
		axisAerialTorps = new Projectile[maxAerialTorps];
		axisAerialTorpsUsed = new bool[maxAerialTorps];
		alliesTorpNumber = 0;
		alliesTorpNumberDone = 0;
		axisTorpNumber = 0;
		axisTorpNumberDone = 0;
		GameDataManager.playerinair = 0;
		GameDataManager.enemyinair = 0;
	}
}
