/*
 * Swims fish1 along "fishPath1" and fish2 along "fishPath2" in turn, two seconds per swim with a
 * one-second pause between. Each fish stays hidden with Y scale 0, appears with Y scale 1 after
 * 0.05 seconds, and is flipped to Y scale -1 at the midpoint of its path. fishAnimID picks which
 * fish swims next, and restart hides both fish before waiting to start the other one.
 */
using UnityEngine;
using System.Collections;

public class MapFishAnimation : MonoBehaviour {
	
	public GameObject fish1;
	public GameObject fish2;
	
	/// <summary>
	/// 0 means fish1 swims next and 1 means fish2; startAnimation flips it before starting each
	/// move.
	/// </summary>
	int fishAnimID;
	
	float time = 2.0f;
	
	/// <summary>
	/// Runs before Start, so both fish are hidden before the first swim begins.
	/// </summary>
	void Awake () {
		fishAnimID = 0;
		
		fish1.transform.localScale = new Vector3(fish1.transform.localScale.x,0.0f,fish1.transform.localScale.z);
		fish2.transform.localScale = new Vector3(fish2.transform.localScale.x,0.0f,fish2.transform.localScale.z);
	}
	
	// Use this for initialization
	void Start () {
		startAnimation();
	}
	
	void startAnimation() {
						
		if (fishAnimID == 0) {
			
			fishAnimID = 1;
			
			StartCoroutine(showFish1Delay());
			StartCoroutine(rotateFish1());
		
			// iTween calls restart by name on this object when the path ends, which keeps the two
			// fish alternating.
			iTween.MoveTo(fish1, iTween.Hash("path", iTweenPath.GetPath("fishPath1"),
											"movetopath",false,
											"easetype",iTween.EaseType.linear,
											"time", time,
											"onComplete", "restart",
																		
											"onCompleteTarget", gameObject));
		}
		else {
		
			fishAnimID = 0;
			
			StartCoroutine(showFish2Delay());
			StartCoroutine(rotateFish2());
			
			iTween.MoveTo(fish2, iTween.Hash("path", iTweenPath.GetPath("fishPath2"),
											"movetopath",false,
											"easetype",iTween.EaseType.linear,
											"time", time,
											"onComplete", "restart",
																		
											"onCompleteTarget", gameObject));
		}
	}
	
	void restart() {
		
		fish1.transform.localScale = new Vector3(fish1.transform.localScale.x,0.0f,fish1.transform.localScale.z);
		fish2.transform.localScale = new Vector3(fish2.transform.localScale.x,0.0f,fish2.transform.localScale.z);
		
		StartCoroutine(restartDelay());
	}
		
	IEnumerator showFish1Delay() {
		
		yield return new WaitForSeconds(0.05f);
		
		showFish1();
	}
	
	IEnumerator showFish2Delay() {
		
		yield return new WaitForSeconds(0.05f);
		
		showFish2();
	}
	
	void showFish1() {
		fish1.transform.localScale = new Vector3(fish1.transform.localScale.x,1.0f,fish1.transform.localScale.z);
	}
	
	void showFish2() {
		fish2.transform.localScale = new Vector3(fish2.transform.localScale.x,1.0f,fish2.transform.localScale.z);
	}
	
	IEnumerator restartDelay() {
		yield return new WaitForSeconds(1.0f);
		startAnimation();
	}
	
	IEnumerator rotateFish1() {
		
		// Midpoint of the swim: 1 second with time at 2.
		yield return new WaitForSeconds(time / 2.0f);
		
		fish1.transform.localScale = new Vector3(fish1.transform.localScale.x,-1.0f,fish1.transform.localScale.z);
	}
	
	IEnumerator rotateFish2() {
		yield return new WaitForSeconds(time / 2.0f);
		
		fish2.transform.localScale = new Vector3(fish2.transform.localScale.x,-1.0f,fish2.transform.localScale.z);
	}
}
