/*
 * Keeps a flare sprite hidden at its starting position until showAnimation fades it in while
 * sliding it to a target point, then fades it out and, through the onComplete callback, returns it
 * hidden to where it began.
 */
using UnityEngine;

/** 
 * To be used on the lens flare GameObject.
 * Handles animating the lens flare across the screen and fading it out.
 */ 
public class Lensflare : MonoBehaviour {
	// vars
	public float endPosX;
	public float endPosY;
	public float moveTime;
	public float timeToFadeOut;
	private Vector3 startPos;

	void Awake() {
		startPos = transform.position;
		setAnimation();
	}

	private void setAnimation() {
		iTween.Stop(gameObject);
		gameObject.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
		iTween.FadeTo(gameObject, iTween.Hash("alpha", 0f, "time", 0, "easeType", iTween.EaseType.linear));
		transform.position = startPos;
	}

	public void showAnimation() {
		gameObject.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
		iTween.FadeTo(gameObject, iTween.Hash("alpha", 1f, "time", moveTime/2, "easeType", iTween.EaseType.linear));
		iTween.MoveTo(gameObject, iTween.Hash("x", endPosX, "y", endPosY, "time", moveTime, "easeType", iTween.EaseType.easeOutQuad));
		// The fade-out waits timeToFadeOut seconds and lasts 1.3 seconds, then calls setAnimation
		// to hide the flare and put it back at its start position.
		iTween.FadeTo(gameObject, iTween.Hash("alpha", 0f, "time", 1.3f, "delay", timeToFadeOut, "easeType", iTween.EaseType.easeOutQuad, 
			"onComplete", "setAnimation", "onCompleteTarget", gameObject));
	}

	public void hide() {
		setAnimation();
	}
}
