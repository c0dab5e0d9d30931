using UnityEngine;

public class DestroyTimer : MonoBehaviour
{
	public float timer;		// This is set to a fixed amount of seconds in the editor to destroy pooled effects.
	private float countdown;	
	
	private void Start () {
		countdown = timer;
	}
	
	private void FixedUpdate () {
		if (!GameDataManager.HUDActive) {
			// Setting the countdown below zero sends the effect to the else branch in this same
			// step, so it returns to the pool at once instead of outliving the HUD.
			countdown = -1f;	// Disappears with HUD, cleaner this way
		}
		if (countdown > 0) {
			countdown -= Time.deltaTime;	// Counting down
		} else {
			// A countdown of exactly zero also lands here.
			ObjectPoolManager.DestroyPooled(gameObject);
		}
	}
}
