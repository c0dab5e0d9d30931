using UnityEngine;

// A carrier's wing flying off the catapult: the wing leaves the flight deck (launchedAirwing), climbs away
// and, once clear, ends the launch action.
public class LaunchAircraft : MonoBehaviour {
	
	public AirwingSource launchedAirwing;
	public float catapultHeight; //above the catapult position
	public float launchSpeed = 1f; //units a second
	public float climbRate = 0.2f;
	public float launchTime = 3f;
	
	private float timer;
	
	void Start () {
		timer = 0f;
		launchedAirwing.HideAirwing(); //the deck is empty once they are off
		rigidbody.isKinematic = true; //it flies itself
	}
	
	void FixedUpdate () {
		transform.Translate(Vector3.forward * launchSpeed * Time.deltaTime, Space.Self);
		transform.Translate(Vector3.up * climbRate * Time.deltaTime, Space.World);
		
		timer += Time.deltaTime;
		if (timer >= launchTime) {
			GameDataManager.ActionDone = true;
			ObjectPoolManager.DestroyPooled(gameObject);
		}
	}
}
