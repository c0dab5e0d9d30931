using UnityEngine;

// A carrier's air wings: their state (0 in the hangar, 1 on the flight deck, 2 in the air, 3 just launched),
// loadouts and strikes, and the aircraft shown on deck.
public class AirwingSource : MonoBehaviour {
	
	public int wingSize; //aircraft in a wing
	public int currentWing;
	public int currentStrike;
	public int currentLoadout;
	public int wingOnDeck = -1; //-1 = flight deck clear
	public bool hasDiveBombers;
	
	//per wing
	public int[] airWingStatus = new int[3];
	public int[] airWingLoadout = new int[3];
	public int[] airStrikesAvailable = new int[3];
	public GameObject[] airWingObjects; //the wing ranged on deck
	public GameObject[] airWingShadows;
	public GameObject[] airWingLaunchObjects; //prefabs flown off the catapult (LaunchAircraft)
	
	public bool[] wing1Loadouts = new bool[5]; //loadouts the second wing may carry
	
	public Transform catapultPosition;
	
	//shows a wing ranged on the flight deck
	public void SetAirwing (int wing, bool show, bool showShadows) {
		HideAirwing();
		airWingObjects[wing].SetActive(show);
		airWingShadows[wing].SetActive(showShadows);
	}
	
	public void HideAirwing () {
		for (int i = 0; i < airWingObjects.Length; i++) {
			airWingObjects[i].SetActive(false);
		}
		for (int i = 0; i < airWingShadows.Length; i++) {
			airWingShadows[i].SetActive(false);
		}
	}
	
	//flight deck lost: the wing on deck is struck down to the hangar
	public void ClearAirwing () {
		HideAirwing();
		if (wingOnDeck != -1) {
			airWingStatus[wingOnDeck] = 0;
		}
		wingOnDeck = -1;
	}
}
