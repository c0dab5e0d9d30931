using UnityEngine;

// A row of the action report: a ship of each side and its status.
public class ActionReportListObject : MonoBehaviour
{
	public SpriteText shipClassNameAllies;
	public SpriteText statusPointsAllies;
	public SpriteText shipClassNameAxis;
	public SpriteText statusPointsAxis;
}
