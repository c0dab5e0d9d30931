/*
 * After pausetime seconds (a random 0.3 to 1.3 when randomtimer is set, replacing the inspector
 * value), spawns one pooled PlumeVerticle at this object's X and Z with a fixed height and 45
 * degree yaw.
 */
using UnityEngine;
using System.Collections;

public class CreateOnDelay : MonoBehaviour
{
	public GameObject PlumeVerticle;
	public float pausetime;
	public bool randomtimer;
	
	void Start ()
	{
		if (randomtimer)
		{
			pausetime = Random.value + 0.3f;
		}
		StartCoroutine(WaitAndPrint(pausetime));
	}
	
	IEnumerator WaitAndPrint(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		ObjectPoolManager.CreatePooled(PlumeVerticle, new Vector3(transform.position.x, 999.45f, transform.position.z), Quaternion.Euler(0f, 45f, 0f));
	}
}
