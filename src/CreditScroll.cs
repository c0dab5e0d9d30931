/*
 * Moves creditObject up at scrollSpeed units per second and snaps its local Y back to zero
 * whenever scrolltimer passes resetTime, so the credits loop.
 */
using UnityEngine;

public class CreditScroll : MonoBehaviour
{
	public Transform creditObject;
	public float scrollSpeed;
	public float scrolltimer;
	public float resetTime;
	
	void Update ()
	{
		creditObject.transform.Translate(Vector3.up * scrollSpeed * Time.deltaTime);	
		
		scrolltimer += Time.deltaTime;
		if (scrolltimer > resetTime)
		{
			scrolltimer = 0f;
			creditObject.transform.localPosition = new Vector3(creditObject.transform.localPosition.x, 0f, creditObject.transform.localPosition.z);
		}
	}
}
