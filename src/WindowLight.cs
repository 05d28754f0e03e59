/*
 * Shows or hides this sprite at random on Awake, then picks again every 5 to 13 seconds through a
 * coroutine that calls back into showHideRandom.
 */
using UnityEngine;
using System.Collections;

public class WindowLight : MonoBehaviour {
	void Awake () {
		showHideRandom();
	}
		
	void showHideRandom () {
		
		if(Random.Range(0, 2) == 0) {
			this.gameObject.GetComponent<SpriteRenderer>().color = new Color(1,1,1,1);
		} else {
			this.gameObject.GetComponent<SpriteRenderer>().color = new Color(1,1,1,0);
		}
		
		StartCoroutine(changeVisibility());
	}
	
	IEnumerator changeVisibility() {
		yield return new WaitForSeconds(Random.Range(5, 13f));
		showHideRandom();
	}
}
