using UnityEngine;

// The main camera: orbits its target at a distance, at bearing x and elevation y; through the binoculars it looks along x.
public class ManualCameraZoom : MonoBehaviour
{
	public static Transform target;
	public static float distance;
	public static float minDistance;
	public static float minAircraftDistance;
	public static float x;					// Bearing of the view, degrees.
	public static float y;					// Elevation of the view, degrees.
	public static bool followingAircraft;
	public static bool binoculars;
	public static Transform cameraMount;	// The binoculars' mount.
	public static Transform maincameratransform;
	public static bool underwater;

	public LevelLoadManager levelloadmanager;

	private void Start () {
		maincameratransform = transform;
		x = transform.eulerAngles.y;	// As placed in the scene.
		y = transform.eulerAngles.x;
		GameDataManager.manualcamerazoom = this;
	}

	public void LateUpdate () {
		if (binoculars) {
			transform.rotation = Quaternion.Euler(0f, x, 0f);
		} else if (target != null) {
			float min = followingAircraft ? minAircraftDistance : minDistance;
			if (distance < min) {
				distance = min;
			}
			Quaternion rotation = Quaternion.Euler(y, x, 0f);
			transform.rotation = rotation;
			transform.position = target.position + rotation * new Vector3(0f, 0f, -distance);
			bool below = transform.position.y < 1000f;	// Sea level is at 1000.
			if (below != underwater) {
				levelloadmanager.EnvironmentSwitch(below);
			}
		}
	}
}
