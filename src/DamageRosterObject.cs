/*
 * Holds inspector-set UI references for one damage roster row; it has no behaviour.
 */
using UnityEngine;

public class DamageRosterObject : MonoBehaviour
{
	public UIListItemContainer container;
	public UIButton damageToggle;
	public SpriteText systemName;
	public SpriteText systemDamage;
}
