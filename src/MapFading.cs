/*
	Class Description:
	
	Functionality to handle the fading effect when the scroll view reaches the menu part.
*/

using UnityEngine;

public class MapFading : MonoBehaviour {
	
	public float startXPos;
	public float endXPos;
	public GameObject camera;
	
	/// <summary>
	/// Set by slideOut so that LateUpdate starts the slide-out tween only once after the camera
	/// leaves maxX, instead of restarting it every frame; slideIn clears it.
	/// </summary>
	private bool isOut;
	
	// Use this for initialization
	void Start () {
		isOut = false;
		transform.position = new Vector3(startXPos, transform.position.y, transform.position.z);
		
		// A zero-time fade makes the object begin fully transparent at startXPos.
		iTween.FadeTo(gameObject, iTween.Hash("alpha", 0f, "easeType", iTween.EaseType.easeOutQuad, "time", 0f));
	}
	
	void LateUpdate(){

		// While the camera stays at or past maxX, slideIn is called again on every frame.
		if(camera.transform.position.x >= camera.GetComponent<DragCamera>().maxX){
			slideIn();	
		} else {
			if(!isOut){
				slideOut ();
			}
		}
	}
	
	
	public void slideIn(){
		isOut = false;
		iTween.MoveTo(gameObject, iTween.Hash("x", endXPos, "easeType", iTween.EaseType.linear, "time", 0.5f));
		iTween.FadeTo(gameObject, iTween.Hash("alpha", 1f, "easeType", iTween.EaseType.easeInQuad, "time", 0.5f));
		
	}
	
	public void slideOut(){
		isOut = true;
		iTween.FadeTo(gameObject, iTween.Hash("alpha", 0f, "easeType", iTween.EaseType.linear, "time", 0.5f));
		iTween.MoveTo(gameObject, iTween.Hash("x", startXPos, "easeType", iTween.EaseType.easeOutQuad, "time", 0.5f));
		
	}
	
}
