using UnityEngine;

// An illumination flare, from a star shell that has burst (the shell's own object). It lights the ships near it,
// hangs under its parachute for turnsActive turns (counted down by UIFunctions.CheckStarShells), then falls into the sea.
public class StarShell : MonoBehaviour {
	
	public int turnsActive;
	public bool down; //burnt out: falling
	
	private bool lit;
	private float driftSpeed = 0.002f; //parachute descent, units a second
	private float fallSpeed = 0.5f;
	
	void Start () {
		turnsActive = 3; //as long as UIFunctions.StarShell lights the ships near it
		down = false;
		lit = false;
	}
	
	void FixedUpdate () {
		if (!lit) {
			lit = true;
			UIFunctions uifunctions = GameObject.FindWithTag("UIFunctionsObject").GetComponent<UIFunctions>();
			CombatAI combatai = uifunctions.combatai;
			StarShell[] starshells = new StarShell[combatai.starshells.Length + 1];
			for (int i = 0; i < combatai.starshells.Length; i++) {
				starshells[i] = combatai.starshells[i];
			}
			starshells[combatai.starshells.Length] = this;
			combatai.starshells = starshells;
			uifunctions.StarShell(transform.position);
			uifunctions.SetStarshellLight();
		}
		
		float speed = driftSpeed;
		if (down) {
			speed = fallSpeed;
		}
		transform.Translate(Vector3.down * speed * Time.deltaTime, Space.World);
		
		if (transform.position.y < 1000f) {
			ObjectPoolManager.DestroyPooled(gameObject);
		}
	}
}
