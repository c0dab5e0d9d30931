/*
 * Hands this object back to the object pool on each physics step while the HUD is off.
 */
using UnityEngine;

public class DestroyonHUDoff : MonoBehaviour
{
	private void FixedUpdate () {
		if (!GameDataManager.HUDActive) {
			ObjectPoolManager.DestroyPooled(gameObject);
		}
	}
}
