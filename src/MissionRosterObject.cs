using UnityEngine;

// A mission: its row in the missions list and its data (forces, date, time, weather, briefing, place on the map).
public class MissionRosterObject : MonoBehaviour
{
	public UIButton missionToggle;
	public SpriteText missionNumber;
	public SpriteText missionName;
	public SpriteText stars;		// "#", "# #" or "# # #" in the chain campaign.

	public int missionID;
	public string date;
	public string timeofday;
	public int environment;		// Weather.
	public int initiative;		// Toggle state of the initiative button.
	public int equivalentTurn;	// Campaign turn the mission's date matches.
	public int[] rnShipClasses = new int[0];
	public int[] rnShipInstances = new int[0];
	public int[] kmShipClasses = new int[0];
	public int[] kmShipInstances = new int[0];
	public string briefing = string.Empty;
	public Vector3 mapPosition;
}
