using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The map's main camera. A one-finger horizontal drag scrolls the map between its left end (minX)
/// and maxX and tells the Map it is scrolling, so the release is not taken as a tap. A touch that
/// starts on one of uiGameObjects, as seen through the UI camera, does not scroll.
/// </summary>
public class DragCamera : MonoBehaviour {
	
	public List<GameObject> uiGameObjects = new List<GameObject>();
	public float minX;
	public float maxX;
	
	// A finger has to move this many pixels before the map scrolls.
	private float dragThreshold = 10f;
	
	private Camera uiCamera;
	private bool dragging;
	private bool scrolling;
	private float touchStartX;
	private float camStartX;
	
	void Start () {
		uiCamera = GameObject.Find("UICamera").GetComponent<Camera>();
	}
	
	void Update () {
		if(Input.touchCount != 1) {
			dragging = false;
			return;
		}
		
		Touch touch = Input.GetTouch(0);
		if(touch.phase == TouchPhase.Began) {
			dragging = Map.instance.touchEnabled && !touchesUI(touch.position);
			scrolling = false;
			touchStartX = touch.position.x;
			camStartX = transform.position.x;
		}
		else if(dragging && (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Ended)) {
			float moved = touch.position.x - touchStartX;
			if(!scrolling && Mathf.Abs(moved) > dragThreshold) {
				scrolling = true;
				Map.instance.mapScrolling();
			}
			if(scrolling) {
				// Not on the release: the Map clears isScrolling on the touch after it, which then
				// would be lost.
				if(touch.phase == TouchPhase.Moved) Map.instance.isScrolling = true;
				// pixels to world units through the camera's orthographic height
				setXPos(camStartX - moved * 2 * camera.orthographicSize / Screen.height);
			}
		}
	}
	
	private bool touchesUI(Vector2 pos) {
		Vector3 wp = uiCamera.ScreenToWorldPoint(pos);
		Collider2D hit = Physics2D.OverlapPoint(new Vector2(wp.x, wp.y));
		return hit && uiGameObjects.Contains(hit.gameObject);
	}
	
	public void setXPos(float x) {
		transform.position = new Vector3(Mathf.Clamp(x, minX, maxX), transform.position.y, transform.position.z);
	}
	
	public void moveTo(float x, float time) {
		iTween.MoveTo(gameObject, iTween.Hash("x", Mathf.Clamp(x, minX, maxX), "easeType", "easeOutQuad", "time", time));
	}
	
	/// <summary>
	/// 0 at the map's left end (minX), 1 at maxX.
	/// </summary>
	public float getPrecPosition() {
		return maxX == minX ? 0 : (transform.position.x - minX) / (maxX - minX);
	}
}
