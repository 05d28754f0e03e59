/*
 * Shakes the attached transform vertically, one frame up and the next back down, with each up-step
 * smaller than the last. The saved position is restored when the named coroutine times out or
 * stopRumble runs. rumble and rumbleSumo differ only in duration.
 */
using UnityEngine;
using System.Collections;

/** 
 * Shakes the camera with a bounce that gets smaller each time, for a set duration.
 */ 
public class RumbleCam : MonoBehaviour {
	// vars
	private float jiggleAmt;
	private Vector3 camStartPos;
	private int shakeDirection;
	private float quakeAmt;
	private float shakeCount;

	void Start () {

	}
	
	void Update () {
		if(jiggleAmt > 0) {
			Vector3 pos = transform.position;
			if(shakeDirection == 0) {
				shakeCount += 0.5f;
				shakeDirection = 1;
				// With jiggleAmt 0.2 and shakeCount starting at 0.5, the up-steps are 0.2, 0.133,
				// 0.1, then 0.08.
				quakeAmt = jiggleAmt/shakeCount;
				pos.y += quakeAmt;
			}
			else {
				shakeDirection = 0;
				pos.y -= quakeAmt;
			}
			transform.position = pos;
		}
	}
	
	public void rumble() {
		stopRumble();
		shakeCount = 0.5f;
		shakeDirection = 0;
		camStartPos = transform.position;
		jiggleAmt = 0.2f;
		StartCoroutine("jiggleCam2", 0.5f);
	}
	
	public void rumbleSumo() {
		stopRumble();
		shakeCount = 0.5f;
		shakeDirection = 0;
		camStartPos = transform.position;
		jiggleAmt = 0.2f;
		StartCoroutine("jiggleCam2", 0.25f);
	}
	
	public void stopRumble() {
		if(jiggleAmt != 0f) {
			StopCoroutine("jiggleCam2");
			jiggleAmt = 0f;

			transform.position = camStartPos;
		}
	}

	private IEnumerator jiggleCam2(float duration) {
		// wait
		yield return new WaitForSeconds(duration);

		// Stop Jiggle
		jiggleAmt = 0f;
		transform.position = camStartPos;
	}
}
