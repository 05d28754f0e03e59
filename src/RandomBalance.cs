/*
 * Rocks the object with endless iTween rotations to small random angles, switching side on each
 * swing, from init until stop.
 */
using UnityEngine;

public class RandomBalance : MonoBehaviour {
	
	int direction;
	
	void Start () {
		direction = Random.Range(0, 2);
	}
	
	public void init(){
		balanceMove();
	}
	
	public void stop(){
		iTween.Stop(gameObject);	
	}
	
	private void balanceMove(){
		
		// The angle is 0 to 19 degrees, and on the other side it becomes 360 − angle, so 15 gives
		// 345, a tilt of −15.
		int angle = Random.Range(0, 20);
		if(direction == 0){
			direction = 1;
			
		} else {
			direction = 0;
			angle = 360 - angle;	
		}
		
		float delayTime = Random.Range(0f, 0.7f);
		 
		iTween.Stop(gameObject);
		iTween.RotateTo(gameObject, iTween.Hash("z", angle, "easeType", "easeInOutBack", "time", 1.5, "delay", delayTime, "onComplete", "balanceMove", "onCompleteTarget", gameObject)); 
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
