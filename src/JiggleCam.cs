using UnityEngine;
using System.Collections;

/** 
 * Shakes the camera with a random bounce for a set duration.
 */ 
public class JiggleCam : MonoBehaviour {
	// vars
	private float jiggleAmt;
	private Vector3 camStartPos;
	private int shakeDirection;
	private float quakeAmt;

	void Start () {

	}
	
	/// <summary>
	/// The offset alternates each frame: up by a fresh random amount, then back down by the same
	/// amount, so the camera returns to its base height every second frame.
	/// </summary>
	void Update () {
		if(jiggleAmt > 0) {
			Vector3 pos = transform.position;
			if(shakeDirection == 0) {
				shakeDirection = 1;
				quakeAmt = Random.value*jiggleAmt;
				pos.y += quakeAmt;
			}
			else {
				shakeDirection = 0;
				pos.y -= quakeAmt;
			}
			transform.position = pos;
		}
	}
	
	public void jiggleCam(float amt, float duration) {
		// A shake still running is stopped first, so the camera is captured at rest.
		stopJiggleCam();
		// Captured so the camera can be snapped back when the shake ends or is stopped early.
		camStartPos = transform.position;
		shakeDirection = 0;
		jiggleAmt = amt;
		StartCoroutine("jiggleCam2", duration);
	}
	
	public void stopJiggleCam() {
		// Skips the restore when no shake is running, since camStartPos may be stale or unset.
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
