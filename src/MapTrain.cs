/*
 * Moves the object from startPosY to endPosY over 10 seconds, then snaps it back, waits 2 seconds
 * and repeats.
 */
using UnityEngine;
using System.Collections;

public class MapTrain : MonoBehaviour {
	
	public float startPosY;
	public float endPosY;
	
	void Start(){
		transform.position = new Vector3(transform.position.x, startPosY, transform.position.z);
		startAnimation();	
	}
	
	private void startAnimation(){
		iTween.MoveTo(gameObject, iTween.Hash("y", endPosY, "easetype", iTween.EaseType.linear, "time", 10f, "onComplete", "restartDelay", "onCompleteTarget", gameObject));
	}
	
	/// <summary>
	/// The reset comes before the wait, so the object rests 2 seconds at startPosY before moving
	/// again.
	/// </summary>
	IEnumerator restartDelay(){
		transform.position = new Vector3(transform.position.x, startPosY, transform.position.z);
		yield return new WaitForSeconds(2f);
		
		startAnimation();	
	}
}
