using UnityEngine;

// The data of one vessel on the level: its class and name, its figures and its state in the battle.
public class ShipData : MonoBehaviour
{
	public Vessel parentVessel;
	public int classID;				// Index of the class in the navy's DatabaseShipData.
	public int instanceOfClass;		// Index of the name in the class's instancesInClass.
	public int rosterIndex;			// Slot in the fleet roster (campaign arrays).
	public int vesselListIndex;		// Slot in the level's vessel list.
	public string shipclass;
	public string shipname;
	public string shipDesignation;	// BB, CA, DD, SS, MS ...

	// Figures, from the class
	public float length;			// Meters
	public float beam;
	public float speed;				// Knots
	public float cameraDistance;	// Closest the camera comes to this ship.
	public float visualRange;
	public int primaryAmmo;
	public int secondaryAmmo;
	public int torpedoAmmo;
	public Vector3 antiAircraftValues;	// x base value, z current value.
	public float shipXPRank;

	// Kind and equipment
	public bool isCarrier;
	public bool isEscort;
	public bool isMerchant;
	public bool isSubmarine;
	public bool hasSonar;
	public bool hasDepthCharges;
	public bool hasHedgeHog;
	public bool hasSquid;
	public bool aswHunt;
	public Transform depthChargeMount;

	// Flag
	public PackedSprite flag;
	public bool flagFlying;
	public Vector3 altFlagLocation;

	// State in the battle
	public float lastRangeGiven = -1f;	// -1 until a range is given this turn.
	public int isIlluminated;		// Turns left under a star shell.
	public Vessel collidedVessel;
	public int turnsSinceLastZig;
	public bool disengage;			// Ordered to leave the battle.
	public bool disengaged;			// Has left it.
	public bool scuttled;
}
