/*
 * Bobs the object 0.5 units up and back down forever, using two chained iTween moves that start a
 * new cycle when the second ends.
 */
using UnityEngine;

public class MapHeliAnimation : MonoBehaviour {
	
	void Start(){
		startAnimation();	
	}
	
	
	private void startAnimation(){
		
		float yPosUp = gameObject.transform.position.y + 0.5f;
		float yPosDown = gameObject.transform.position.y;
		
		iTween.MoveTo(gameObject, iTween.Hash("y", yPosUp, "easetype", iTween.EaseType.linear, "time", 4f, "delay", 1f));
		// Delay 7 is the 1 s first delay plus the 4 s rise plus a 2 s rest at the top; its
		// completion calls restart.
		iTween.MoveTo(gameObject, iTween.Hash("y", yPosDown, "easetype", iTween.EaseType.linear, "time", 4f, "delay", 7f, "onComplete", "restart", "onCompleteTarget", gameObject));
	}
	
	private void restart(){
		startAnimation();	
	}
}
