using UnityEngine;

// The blast of a detonating shell, torpedo, bomb or depth charge: a trigger sphere (collisionvolume) that expands
// from the point of detonation. Compartment.OnTriggerEnter reads it for each compartment it reaches.
public class Blastzone : MonoBehaviour {
	
	public Projectile parentprojectile;
	public Projectile_DepthCharge parentdcprojectile;
	public SphereCollider collisionvolume;
	
	public float projectileCalibre;
	public float projectileThroughDeck;
	public float projectileArmorPiercing = 1f; //1 = armour piercing
	
	public bool expand;
	public bool damagedealt; //set after the first compartment takes the blast
	public bool decalApplied;
	public bool bouyancyhit;
	public bool superstructurehit;
	
	private float maxRadius;
	private float expandTime = 0.5f; //seconds to full size
	
	//opens the blast, growing to radius
	public void Open (float radius) {
		maxRadius = radius;
		damagedealt = false;
		decalApplied = false;
		bouyancyhit = false;
		superstructurehit = false;
		gameObject.SetActive(true);
		collisionvolume.radius = 0.01f;
		collisionvolume.enabled = true;
		expand = true;
	}
	
	void FixedUpdate () {
		if (!expand) {
			return;
		}
		collisionvolume.radius += maxRadius / expandTime * Time.deltaTime;
		if (collisionvolume.radius >= maxRadius) {
			expand = false;
			collisionvolume.enabled = false;
		}
	}
}
