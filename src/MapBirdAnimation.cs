/*
 * Moves the bird along the "birdPath" iTween path over two seconds, then waits four seconds and
 * repeats. Halfway through each flight it lowers the cliff's sorting order from 4 to 2 and flips
 * the bird's X scale from -1 to 1.
 */
using UnityEngine;
using System.Collections;

public class MapBirdAnimation : MonoBehaviour {
	
	public GameObject bird;
	public GameObject cliff;
	
	/// <summary>
	/// Flight duration in seconds; switchSorting waits half of it, so 1 second with the default 2.
	/// </summary>
	float time = 2.0f;
	
	// Use this for initialization
	void Start () {
		startAnimation();
	}
	
	void startAnimation() {
		
		cliff.GetComponent<SpriteRenderer>().sortingOrder = 4;		
		
		bird.transform.localScale = new Vector3(-1.0f,1.0f,1.0f);
		
		StartCoroutine(switchSorting());
		
		// iTween calls restart by name on this object when the path ends, so renaming restart
		// stops the loop.
		iTween.MoveTo(bird, iTween.Hash("path", iTweenPath.GetPath("birdPath"),
										"movetopath",false,
										"easetype",iTween.EaseType.linear,
										"time", time,
										"onComplete", "restart",
																	
										"onCompleteTarget", gameObject));
										
																						
	}
		
	void restart() {
		StartCoroutine(restartDelay());
	}
	
	IEnumerator restartDelay() {
		yield return new WaitForSeconds(4.0f);
		startAnimation();
	}
	
	IEnumerator switchSorting() {
		
		yield return new WaitForSeconds(time / 2.0f);
		
		cliff.GetComponent<SpriteRenderer>().sortingOrder = 2;		
		
		bird.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
	}
}
