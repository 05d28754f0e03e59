/*
 * Offsets the object's x from its start by moveSpeed times (getPrecPosition − 0.5), so it sits at
 * startXPos when that value is 0.5.
 */
using UnityEngine;

public class MapParallax : MonoBehaviour {
	
	public float moveSpeed;
	public Camera mapCamera;
	
	private float startXPos;
	
	void Awake(){
		startXPos = transform.position.x;
	}
	
	void LateUpdate () {
		transform.position = new Vector3(startXPos + moveSpeed * (mapCamera.GetComponent<DragCamera>().getPrecPosition() - 0.5f), transform.position.y, transform.position.z);
	}
}
