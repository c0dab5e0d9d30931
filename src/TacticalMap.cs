using UnityEngine;
using System.Collections.Generic;

// The tactical map: a contact on every vessel of the level, a highlight on the active one.
public class TacticalMap : MonoBehaviour
{
	public static bool tacMapEnabled;	// Shown instead of the 3D view.

	public List<Vessel> allVesselsList = new List<Vessel>();
	public GameObject[] mapContact = new GameObject[0];	// One per vessel.
	public GameObject highlight;
	public GameObject tacMapHudDisplay;
	public UIButton tacMapButton;		// The HUD's map button.
	public Color sonarColor;
	public int tacActiveShip;			// The highlighted contact.
	public int tacPlayerShip;			// The player's active ship.

	void Start () {
		tacMapButton.SetValueChangedDelegate(TacMapDelegate);
	}

	// The HUD's map button: the map shown, or hidden again.
	void TacMapDelegate (IUIObject control) {
		tacMapEnabled = !tacMapEnabled;
		SetTacticalMap();
	}

	// Each contact over its vessel, the highlight on the active one, shown while the map is.
	public void SetTacticalMap () {
		tacMapHudDisplay.SetActive(tacMapEnabled);
		for (int i = 0; i < mapContact.Length; i++) {
			Vector3 p = allVesselsList[i].transform.position;
			mapContact[i].transform.position = new Vector3(p.x, mapContact[i].transform.position.y, p.z);
			mapContact[i].SetActive(tacMapEnabled);
			if (allVesselsList[i] == GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot]) {
				tacPlayerShip = i;
			}
		}
		highlight.transform.position = mapContact[tacActiveShip].transform.position;
		highlight.SetActive(tacMapEnabled);
	}

	// Distance from a vessel to the nearest enemy with a working sonar.
	public float GetNearestSonar (Vessel target) {
		float nearest = float.MaxValue;
		foreach (Vessel v in allVesselsList) {
			if (v.whichNavy != target.whichNavy && v.shipData.hasSonar && v.damagesystem.damageArrayValues[9] == 0 && !v.isSinking) {
				nearest = Mathf.Min(nearest, Vector3.Distance(v.transform.position, target.transform.position));
			}
		}
		return nearest;
	}

	public void TacticalMapCleanup () {
		foreach (GameObject contact in mapContact) {
			Destroy(contact);
		}
		mapContact = new GameObject[0];
		allVesselsList.Clear();
		tacMapEnabled = false;
	}
}
