using UnityEngine;

// A submarine's depths and periscope. Enabled by the dive and surface orders to raise or lower the periscope.
public class SubmarineFunctions : MonoBehaviour {
	
	public float[] depthTiers = new float[5]; //y of surface, periscope depth, shallow, deep, very deep
	public int currentDepth;
	public bool canDisangage;
	
	public Transform periscope;
	public float periscopeHeight; //local y of the raised periscope
	public ParticleSystem periWave;
	
	public bool upScope;
	public bool downScope;
	
	private float scopeSpeed = 0.05f;
	
	void Update () {
		Vector3 scopePos = periscope.localPosition;
		float target = 0f; //lowered
		if (currentDepth == 1) {
			target = periscopeHeight; //up at periscope depth only
		}
		
		float step = scopeSpeed * Time.deltaTime;
		if (Mathf.Abs(target - scopePos.y) <= step) {
			periscope.localPosition = new Vector3(scopePos.x, target, scopePos.z);
			upScope = false;
			downScope = false;
			enabled = false; //done until the next dive or surface order
		} else if (target > scopePos.y) {
			periscope.localPosition = new Vector3(scopePos.x, scopePos.y + step, scopePos.z);
		} else {
			periscope.localPosition = new Vector3(scopePos.x, scopePos.y - step, scopePos.z);
		}
	}
}
