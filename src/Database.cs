using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Database : MonoBehaviour
{
	public SortArray sortarray;
	
	public DynamicCampaignData dynamiccampaigndata;
	
	/// <summary>
	/// Entries here are indexed by the codes in shipDesignation.
	/// </summary>
	public PackedSprite[] flagObjects;		// Sprites that make up the flags that fly on ships.
	/// <summary>
	/// Indexed by the ShipData classID when a ship's instance name is looked up.
	/// </summary>
	public DatabaseShipData[] kmDatabaseShipData;	// All the ship data is stored in here, per class of ship.
	public DatabaseShipData[] rnDatabaseShipData;
	public int[] kmRenderOrder;		// Order for the ship previews on the ship builder page. Queue order.
	public int[] rnRenderOrder;
	public int[] kmClassAvailability;	// Classes that are available, k-Flotte 1 through 45.
	public int[] rnClassAvailability;
	
	public string[] damageArrayNames;

	public GameObject[] impactEffects;	// Effects active on hitting a ship.
	public GameObject[] secondaryExplosions;	// Effects active when a ship has started sinking and the guns stop firing.
	public GameObject[] magazineExplosions;		// Effects active on a ship's magazine explosion.
	public GameObject[] oilSlicks;				// Effects left behind when a ship sinks.
	public GameObject[] muzzleFlashes;			// Effects showing up when a ship is firing its main guns.
	public GameObject[] depthcharge;			// Effects for when depthcharges are fired by a ship.

	// Air Cover - this will determine whether CAP shows up over the roster.
	public Vector3[] alliesAirCover;	// Defines what planes, and how much of them, are flying over a group of ships.
	public Vector3[] axisAirCover;
	
	// 1939 Territories for O.O.B. Scenarios: Numbers are Territory ID's (0 to 44). 
	// Empty spaces with no ship are -1.
	public int[] rn39Classes;
	public int[] rn39Instances;
	public int[] rn39Positions;
	public int[] km39Classes;
	public int[] km39Instances;
	public int[] km39Positions;
	
	// 1941 Territories for O.O.B. Scenarios: 
	public int[] rn41Classes;
	public int[] rn41Instances;
	public int[] rn41Positions;
	public int[] km41Classes;
	public int[] km41Instances;
	public int[] km41Positions;
	
	/// <summary>
	/// Any navy string other than "player" reads the enemy slots. Only roster indices 0 to 39 are
	/// mapped; any other index returns a new empty array rather than null.
	/// </summary>
	public int[] GetRosterShipDamage(int rosterIndex, string navy) {
		int[] thisShipDamage = new int[0];
		if (navy == "player") {
			switch (rosterIndex) {
			case 0: thisShipDamage = dynamiccampaigndata.dynamicCampaign.p0d; break;
			case 1: thisShipDamage = dynamiccampaigndata.dynamicCampaign.p1d; break;
			case 2: thisShipDamage = dynamiccampaigndata.dynamicCampaign.p2d; break;
			case 3: thisShipDamage = dynamiccampaigndata.dynamicCampaign.p3d; break;
			case 4: thisShipDamage = dynamiccampaigndata.dynamicCampaign.p4d; break;
			case 5: thisShipDamage = dynamiccampaigndata.dynamicCampaign.p5d; break;
			case 6: thisShipDamage = dynamiccampaigndata.dynamicCampaign.p6d; break;
			case 7: thisShipDamage = dynamiccampaigndata.dynamicCampaign.p7d; break;
			case 8: thisShipDamage = dynamiccampaigndata.dynamicCampaign.p8d; break;
			case 9: thisShipDamage = dynamiccampaigndata.dynamicCampaign.p9d; break;
			case 10: thisShipDamage = dynamiccampaigndata.dynamicCampaign.p10d; break;
			case 11: thisShipDamage = dynamiccampaigndata.dynamicCampaign.p11d; break;
			case 12: thisShipDamage = dynamiccampaigndata.dynamicCampaign.p12d; break;
			case 13: thisShipDamage = dynamiccampaigndata.dynamicCampaign.p13d; break;
			case 14: thisShipDamage = dynamiccampaigndata.dynamicCampaign.p14d; break;
			case 15: thisShipDamage = dynamiccampaigndata.dynamicCampaign.p15d; break;
			case 16: thisShipDamage = dynamiccampaigndata.dynamicCampaign.p16d; break;
			case 17: thisShipDamage = dynamiccampaigndata.dynamicCampaign.p17d; break;
			case 18: thisShipDamage = dynamiccampaigndata.dynamicCampaign.p18d; break;
			case 19: thisShipDamage = dynamiccampaigndata.dynamicCampaign.p19d; break;
			case 20: thisShipDamage = dynamiccampaigndata.dynamicCampaign.p20d; break;
			case 21: thisShipDamage = dynamiccampaigndata.dynamicCampaign.p21d; break;
			case 22: thisShipDamage = dynamiccampaigndata.dynamicCampaign.p22d; break;
			case 23: thisShipDamage = dynamiccampaigndata.dynamicCampaign.p23d; break;
			case 24: thisShipDamage = dynamiccampaigndata.dynamicCampaign.p24d; break;
			case 25: thisShipDamage = dynamiccampaigndata.dynamicCampaign.p25d; break;
			case 26: thisShipDamage = dynamiccampaigndata.dynamicCampaign.p26d; break;
			case 27: thisShipDamage = dynamiccampaigndata.dynamicCampaign.p27d; break;
			case 28: thisShipDamage = dynamiccampaigndata.dynamicCampaign.p28d; break;
			case 29: thisShipDamage = dynamiccampaigndata.dynamicCampaign.p29d; break;
			case 30: thisShipDamage = dynamiccampaigndata.dynamicCampaign.p30d; break;
			case 31: thisShipDamage = dynamiccampaigndata.dynamicCampaign.p31d; break;
			case 32: thisShipDamage = dynamiccampaigndata.dynamicCampaign.p32d; break;
			case 33: thisShipDamage = dynamiccampaigndata.dynamicCampaign.p33d; break;
			case 34: thisShipDamage = dynamiccampaigndata.dynamicCampaign.p34d; break;
			case 35: thisShipDamage = dynamiccampaigndata.dynamicCampaign.p35d; break;
			case 36: thisShipDamage = dynamiccampaigndata.dynamicCampaign.p36d; break;
			case 37: thisShipDamage = dynamiccampaigndata.dynamicCampaign.p37d; break;
			case 38: thisShipDamage = dynamiccampaigndata.dynamicCampaign.p38d; break;
			case 39: thisShipDamage = dynamiccampaigndata.dynamicCampaign.p39d; break;
			}
		} else {
			switch (rosterIndex) {
			case 0: thisShipDamage = dynamiccampaigndata.dynamicCampaign.e0d; break;
			case 1: thisShipDamage = dynamiccampaigndata.dynamicCampaign.e1d; break;
			case 2: thisShipDamage = dynamiccampaigndata.dynamicCampaign.e2d; break;
			case 3: thisShipDamage = dynamiccampaigndata.dynamicCampaign.e3d; break;
			case 4: thisShipDamage = dynamiccampaigndata.dynamicCampaign.e4d; break;
			case 5: thisShipDamage = dynamiccampaigndata.dynamicCampaign.e5d; break;
			case 6: thisShipDamage = dynamiccampaigndata.dynamicCampaign.e6d; break;
			case 7: thisShipDamage = dynamiccampaigndata.dynamicCampaign.e7d; break;
			case 8: thisShipDamage = dynamiccampaigndata.dynamicCampaign.e8d; break;
			case 9: thisShipDamage = dynamiccampaigndata.dynamicCampaign.e9d; break;
			case 10: thisShipDamage = dynamiccampaigndata.dynamicCampaign.e10d; break;
			case 11: thisShipDamage = dynamiccampaigndata.dynamicCampaign.e11d; break;
			case 12: thisShipDamage = dynamiccampaigndata.dynamicCampaign.e12d; break;
			case 13: thisShipDamage = dynamiccampaigndata.dynamicCampaign.e13d; break;
			case 14: thisShipDamage = dynamiccampaigndata.dynamicCampaign.e14d; break;
			case 15: thisShipDamage = dynamiccampaigndata.dynamicCampaign.e15d; break;
			case 16: thisShipDamage = dynamiccampaigndata.dynamicCampaign.e16d; break;
			case 17: thisShipDamage = dynamiccampaigndata.dynamicCampaign.e17d; break;
			case 18: thisShipDamage = dynamiccampaigndata.dynamicCampaign.e18d; break;
			case 19: thisShipDamage = dynamiccampaigndata.dynamicCampaign.e19d; break;
			case 20: thisShipDamage = dynamiccampaigndata.dynamicCampaign.e20d; break;
			case 21: thisShipDamage = dynamiccampaigndata.dynamicCampaign.e21d; break;
			case 22: thisShipDamage = dynamiccampaigndata.dynamicCampaign.e22d; break;
			case 23: thisShipDamage = dynamiccampaigndata.dynamicCampaign.e23d; break;
			case 24: thisShipDamage = dynamiccampaigndata.dynamicCampaign.e24d; break;
			case 25: thisShipDamage = dynamiccampaigndata.dynamicCampaign.e25d; break;
			case 26: thisShipDamage = dynamiccampaigndata.dynamicCampaign.e26d; break;
			case 27: thisShipDamage = dynamiccampaigndata.dynamicCampaign.e27d; break;
			case 28: thisShipDamage = dynamiccampaigndata.dynamicCampaign.e28d; break;
			case 29: thisShipDamage = dynamiccampaigndata.dynamicCampaign.e29d; break;
			case 30: thisShipDamage = dynamiccampaigndata.dynamicCampaign.e30d; break;
			case 31: thisShipDamage = dynamiccampaigndata.dynamicCampaign.e31d; break;
			case 32: thisShipDamage = dynamiccampaigndata.dynamicCampaign.e32d; break;
			case 33: thisShipDamage = dynamiccampaigndata.dynamicCampaign.e33d; break;
			case 34: thisShipDamage = dynamiccampaigndata.dynamicCampaign.e34d; break;
			case 35: thisShipDamage = dynamiccampaigndata.dynamicCampaign.e35d; break;
			case 36: thisShipDamage = dynamiccampaigndata.dynamicCampaign.e36d; break;
			case 37: thisShipDamage = dynamiccampaigndata.dynamicCampaign.e37d; break;
			case 38: thisShipDamage = dynamiccampaigndata.dynamicCampaign.e38d; break;
			case 39: thisShipDamage = dynamiccampaigndata.dynamicCampaign.e39d; break;
			}
		}
			
		// Arrays are reference types, so writing into the returned array changes the campaign's
		// own damage record.
		return thisShipDamage;
	}
	
	// This function initialises the ship class with its instance name.
	public void InitialiseClassInstance(ShipData shipdata, int whichNavy, string classname, int classInstance) {
		// Navy 0 reads the rn table and every other value reads the km table. shipdata.classID
		// must already be set and classInstance must be within that class's instancesInClass.
		if (whichNavy == 0) {
			shipdata.shipname = rnDatabaseShipData[shipdata.classID].instancesInClass[classInstance];
		} else {
			shipdata.shipname = kmDatabaseShipData[shipdata.classID].instancesInClass[classInstance];
		}
	}

	// This renders a splash effect on anything that's hit in the water. Decoration only.
	public void CreateImpactEffect(float calibre, Vector3 impactPosition) {
		// Each bound is strict, so 18 gets impactEffects[3], 12 gets impactEffects[2] and 5 gets
		// impactEffects[0]. Above 18 the splash is replaced by magazineExplosions[1], raised to a
		// height of 1000 and turned to the shared smoke angle.
		if (calibre > 18) {
			ObjectPoolManager.CreatePooled(magazineExplosions[1], new Vector3(impactPosition.x, 1000f, impactPosition.z), Quaternion.Euler(0f, GameDataManager.smokeAngle, 0f));
		} else if (calibre > 12) {
			ObjectPoolManager.CreatePooled(impactEffects[3], impactPosition, Quaternion.identity);
		} else if (calibre > 7) {
			ObjectPoolManager.CreatePooled(impactEffects[2], impactPosition, Quaternion.identity);
		} else if (calibre > 5) {
			ObjectPoolManager.CreatePooled(impactEffects[1], impactPosition, Quaternion.identity);
		} else {
			ObjectPoolManager.CreatePooled(impactEffects[0], impactPosition, Quaternion.identity);
		}
	}

	// This creates artificial explosions on sunk ships. Not all ships have secondary explosions, but
	// some do, and in cases of battleships further guns by the player cause magazine explosions instead.
	public void CreateSecondaryEffect(Vector3 explosionPosition, string shipDesignation, bool epic) {
		int whichExplosion = 0;
		// Random.Range with ints excludes its upper bound, so these pairs give indices 0–1 for
		// SS/DC, 1–2 for DD/TB and 2–3 for everything else. secondaryExplosions needs at least
		// four entries.
		int explosionRange;
		
		// Longer secondary explosions on larger ships, short secondaries on smaller ones.

		if (shipDesignation == "SS" || shipDesignation == "DC") {
			explosionRange = 2;
		} else if (shipDesignation == "DD" || shipDesignation == "TB") {
			whichExplosion = 1;
			explosionRange = 3;
		} else {
			whichExplosion = 2;
			explosionRange = 4;
		}
		
		ObjectPoolManager.CreatePooled(secondaryExplosions[Random.Range(whichExplosion, explosionRange)],
				new Vector3(explosionPosition.x, 1000f, explosionPosition.z), // This should put it under the ocean.
				Quaternion.Euler(0f, GameDataManager.smokeAngle, 0f));
	}

	// Called when a Wehrmacht ship is destroyed. Only battleships explode in a major manner, 
	// cruisers and battlecruisers follow the pattern of secondary explosions, the rest have some
	// combination thereof.
	public void CreateMagazineExplosion(Vector3 explosionPosition, string shipDesignation, string shipclass) {
		// The designation is tested before the class name. Random.Range(0,3) only picks indices 0
		// to 2, which leaves magazineExplosions[3] for the tanker branch alone.
		if (shipDesignation == "BB" || shipDesignation == "BC" || shipDesignation == "CV" || shipDesignation == "CA") {
			ObjectPoolManager.CreatePooled(magazineExplosions[Random.Range(0,3)],
				new Vector3(explosionPosition.x, 1000f, explosionPosition.z), // Again, below waterline?
				Quaternion.Euler(0f, GameDataManager.smokeAngle, 0f));
		} else if (shipclass == "T2 Tanker") {
			// Send tanker explodes.
			ObjectPoolManager.CreatePooled(magazineExplosions[3],
				new Vector3(explosionPosition.x, 1000f, explosionPosition.z), // Again, below waterline?
				Quaternion.Euler(0f, GameDataManager.smokeAngle, 0f));
		} else {
		// Much weaker: intended for almost every other blowup, ostensibly depending on ship size.
		// When this is called, TB's for example will catch the second explosion.
			CreateSecondaryEffect(explosionPosition, shipDesignation, true); //'true' not needed
		}
	}
	
	/// <summary>
	/// Matching is exact and case-sensitive. Any code not listed returns string.Empty rather than
	/// null.
	/// </summary>
	public string GetFullDesignation(string designation) {
		string longDesignation = string.Empty;
		if (designation == "SS") {
			longDesignation = "Submarine";
		} else if (designation == "DD") {
			longDesignation = "Destroyer";
		} else if (designation == "CL") {
			longDesignation = "Light Cruiser";
		} else if (designation == "CVE") {
			longDesignation = "Escort Carrier";
		} else if (designation == "CA") {
			longDesignation = "Heavy Cruiser";
		} else if (designation == "BB") {
			longDesignation = "Battleship";
		} else if (designation == "CV") {
			longDesignation = "Aircraft Carrier";
		} else if (designation == "BC") {
			longDesignation = "Battlecruiser";
		} else if (designation == "MS") {
			longDesignation = "Merchant";
		} else if (designation == "TB") {
			longDesignation = "Torpedo Boat";
		} else if (designation == "HK") {
			longDesignation = "Auxiliary Cruiser";
		} else if (designation == "DC") {
			longDesignation = "Corvette";
		}
		
		return longDesignation;
	}
}
