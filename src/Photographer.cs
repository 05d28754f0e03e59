/*
 * Shows exactly one of three child poses. showShoot and showThrow switch poses and then use a
 * target-less iTween MoveTo as a timer of 2 or 1 seconds, whose onComplete restores the idle pose.
 */
using UnityEngine;

/**
 * Handles swapping the photographer between its idle, shoot and throw animations.
 */ 
public class Photographer : MonoBehaviour {
	// vars
	public GameObject idleGO;
	public GameObject shootGO;
	public GameObject throwGO;

	void Start () {
		// Start applies the same idle state as showIdle, so the photographer begins idle.
		idleGO.SetActive(true);
		shootGO.SetActive(false);
		throwGO.SetActive(false);
	}
	
	public void showIdle() {
		idleGO.SetActive(true);
		shootGO.SetActive(false);
		throwGO.SetActive(false);
	}
	
	public void showShoot() {
		idleGO.SetActive(false);
		shootGO.SetActive(true);
		throwGO.SetActive(false);
		iTween.MoveTo(gameObject, iTween.Hash("time", 2f, "easeType", "linear", "onComplete", "showIdle", "onCompleteTarget", gameObject));
	}
	
	public void showThrow() {
		idleGO.SetActive(false);
		shootGO.SetActive(false);
		throwGO.SetActive(true);
		iTween.MoveTo(gameObject, iTween.Hash("time", 1f, "easeType", "linear", "onComplete", "showIdle", "onCompleteTarget", gameObject));
	}
}
