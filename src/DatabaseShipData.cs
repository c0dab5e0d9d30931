using UnityEngine;

// This script contains most of the data that is used for individual ships of any class.
public class DatabaseShipData : MonoBehaviour
{
	/// <summary>
	/// Must equal this entry's index in rnDatabaseShipData or kmDatabaseShipData, because the name
	/// lookup indexes those arrays by classID.
	/// </summary>
	public int classID;				// The coordinate in the ship array.

	/// <summary>
	/// Database checks for the exact text "T2 Tanker" to give that class its own explosion.
	/// </summary>
	public string shipclass;		// The class of the ship: Arado 196, Bismarck, this is the major section.
	/// <summary>
	/// Database compares these codes exactly, for example "BB", "DD" and "SS". A code it does not
	/// know gets an empty full name and the largest secondary explosion.
	/// </summary>
	public string shipDesignation;	// The letter code for the type of vessel it is.
	/// <summary>
	/// Database indexes this by class instance number, so every instance number used must be
	/// smaller than its length.
	/// </summary>
	public string[] instancesInClass;	// All the ship names for every instance of this class (variants within class).
	public int shipCost;			// This is how much in points it will cost to be in the fleet.
	public float displacement;		// Tonnes (approximately)
	public float length;			// Meters
	public float beam;
	public float speed;				// Knots
	public float range;
	
	// Damageables. Note all units are metric, "mm" for armor and guns, "kg" for torpedoes.
	public int mainGunsNumber;
	public float mainGunsCalibre;
	public string[] mainGunsNames;
	public int secGunsNumber;
	public float secGunsCalibre;
	public int torpedoNumber;
	public float torpedoCalibre;
	public string[] torpedoNames;
	public float beltArmor;
	public float deckArmor;
	public float turretArmor;
	public int numberofAircraft;
	public int primaryAmmo;
	public int secondaryAmmo;
	public int torpedoAmmo;
	
	// Damage: mapped into an array of the following names for each individual ship
	public bool[] damageArray;

	// Quick access attributes
	public bool isCarrier;		// CAP will only be shown on carriers
	public bool isAircraftCarrier;
	public bool isEscortCarrier;
	public bool isMerchant;

	public bool isSubmarine;	// Just some attributes for leaving wakes, submarines need to be careful 
	public bool isEscort;		// about these due to de-limiting in close quarters.
	public bool hasSonar;
	public bool hasDepthCharges;
	public bool hasHedgeHog;
	public bool hasSquid;

	// Flags: country of origin is indicated with tiny sprites.
	public bool flagFlying;
	public Vector3 flagLocation;
	public Vector3 altFlagLocation;
}
