/*
 * Scrolls a sprite from its starting x toward a target x at a set speed and jumps it back to the
 * start on arrival, which gives a looping layer. init must run first. pause freezes it, while
 * changeSpeed and resume restart the interpolation from the current position.
 */
using UnityEngine;

/** 
 * Used to create the parallax effect.
 * Attach to each foreground/background sprite.
 */ 
public class ParallaxElement : MonoBehaviour {
	// vars
	private float speed;
	private float startTime;
	private float journeyLength;
	private Vector3 loopPoint;
	private Vector3 startPoint;
	private Vector3 endPoint;
	private StageMaster parent;
	private bool stopped = true;

	void Start () {
	
	}
	
	// Init function run by parent
	public void init(float endPos, float moveSpeed) {
		speed = moveSpeed;
		loopPoint = transform.position;
		startPoint = transform.position;
		endPoint = new Vector3(endPos, transform.position.y, transform.position.z);
		startTime = Time.time;
		journeyLength = Vector3.Distance(transform.position, endPoint);
		stopped = false;
	}
	
	public void changeSpeed(float moveSpeed) {
		speed = moveSpeed;
		startPoint = transform.position;
		startTime = Time.time;
		journeyLength = Vector3.Distance(transform.position, endPoint);
	}
	
	public void pause() {
		stopped = true;
	}
	
	public void resume() {
		stopped = false;
		startPoint = transform.position;
		startTime = Time.time;
		journeyLength = Vector3.Distance(transform.position, endPoint);
	}
	
	private void resetPosition() {
		transform.position = loopPoint;
		startPoint = transform.position;
		startTime = Time.time;
		journeyLength = Vector3.Distance(transform.position, endPoint);
	}
	
	void Update () {
		if(stopped) {
			return;
		}
		// Progress is the distance travelled since startTime divided by journeyLength. For
		// example, speed 0.1 over a 5-unit journey reaches the end after 50 seconds, and Lerp
		// clamps past 1 so the sprite stops at endPoint and the reset check fires.
		float distCovered = (Time.time - startTime) * speed;
		float fracJourney = distCovered / journeyLength;
		transform.position = Vector3.Lerp(startPoint, endPoint, fracJourney);
		
		if(transform.position.x <= endPoint.x) {
			resetPosition();
		}
	}
}
