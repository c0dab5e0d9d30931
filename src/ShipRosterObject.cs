using UnityEngine;

// A row of a ship roster: designation, name and damage of a ship, with its toggle (shipToggle for RN, shipToggle2 for KM).
public class ShipRosterObject : MonoBehaviour
{
	public SpriteText shipClass;
	public SpriteText shipName;
	public SpriteText shipDamage;
	public UIButton shipToggle;
	public UIButton shipToggle2;
	public int shipIndex;		// Slot of the ship in its roster.
	public int fleetSlot;		// Campaign: slot of the ship in the fleet arrays (a merchant's shipIndex holds her class).
}
