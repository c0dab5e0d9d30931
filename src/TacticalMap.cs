using UnityEngine;
using System.Collections.Generic;

// The tactical map: a contact on every vessel of the level, a highlight on the active one.
public class TacticalMap : MonoBehaviour
{
	public static bool tacMapEnabled;	// True while the map is shown instead of the 3D view.

	public List<Vessel> allVesselsList = new List<Vessel>();	// Every vessel on the level.
	public GameObject[] mapContact = new GameObject[0];	// A contact per vessel, in the order of allVesselsList.
	public GameObject highlight;		// Marks the active contact.
	public GameObject tacMapHudDisplay;
	public Color sonarColor;			// Colour of a sonar contact's text.
	public int tacActiveShip;			// Index of the highlighted contact.
	public int tacPlayerShip;			// Index of the player's active ship.

	// Shows the map while it is enabled: each contact over its vessel, the highlight on the active one.
	public void SetTacticalMap () {
		tacMapHudDisplay.SetActive(tacMapEnabled);
		for (int i = 0; i < mapContact.Length && i < allVesselsList.Count; i++) {
			Vector3 p = allVesselsList[i].transform.position;
			mapContact[i].transform.position = new Vector3(p.x, mapContact[i].transform.position.y, p.z);
			mapContact[i].SetActive(tacMapEnabled);
			if (allVesselsList[i] == GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot]) {
				tacPlayerShip = i;
			}
		}
		if (tacActiveShip < mapContact.Length) {
			highlight.transform.position = mapContact[tacActiveShip].transform.position;
		}
		highlight.SetActive(tacMapEnabled);
	}

	// Distance from a vessel to the nearest enemy of it whose sonar works.
	public float GetNearestSonar (Vessel target) {
		float nearest = float.MaxValue;
		foreach (Vessel v in allVesselsList) {
			if (v.whichNavy != target.whichNavy && v.shipData.hasSonar && v.damagesystem.damageArrayValues[9] == 0 && !v.isSinking) {
				nearest = Mathf.Min(nearest, Vector3.Distance(v.transform.position, target.transform.position));
			}
		}
		return nearest;
	}

	// Empties the map when the level ends.
	public void TacticalMapCleanup () {
		foreach (GameObject contact in mapContact) {
			Destroy(contact);
		}
		mapContact = new GameObject[0];
		allVesselsList.Clear();
		tacActiveShip = 0;
		tacPlayerShip = 0;
		tacMapEnabled = false;
	}
}
