/*
 * Makes a white sprite pulse by fading its alpha between 0 and 1 over 3 seconds each way,
 * switching direction at each end. Start picks a random direction and a random point in the cycle,
 * so several highlights fall out of step.
 */
using UnityEngine;

public class WaterHighlight : MonoBehaviour {

	private SpriteRenderer spriteRenderer;
	private float currentTime = 0;
	private float fadeValue = 1;
	private float timeItTakesToFade = 3;
	private bool isFadingIn = true;

	// Use this for initialization
	void Start () {
		spriteRenderer = GetComponent<SpriteRenderer>();

		float rand = Random.Range(0, 1f);

		if(rand > .5f)
		{
			isFadingIn = false;
			spriteRenderer.color = new Color(1, 1, 1, 1);
		}
		else
		{
			isFadingIn = true;
			spriteRenderer.color = new Color(1, 1, 1, 0);
		}

		// The first Update moves the alpha to match this offset.
		currentTime = Random.Range(0, timeItTakesToFade);
	}
	
	void Update () {

		if(!isFadingIn)
		{
			currentTime += Time.deltaTime;

			if(currentTime <= timeItTakesToFade)
			{
				// Fading out: at 1.5 s of 3, alpha is 0.5.
				fadeValue = 1 - (currentTime / timeItTakesToFade);
				spriteRenderer.color = new Color(1, 1, 1, fadeValue);
			}
			else{
				isFadingIn = true;
				currentTime = 0;
			}

		} else {
			
			currentTime += Time.deltaTime;
			
			if(currentTime <= timeItTakesToFade)
			{
				fadeValue = currentTime / timeItTakesToFade;
				spriteRenderer.color = new Color(1, 1, 1, fadeValue);
			}
			else{
				isFadingIn = false;
				currentTime = 0;
			}
		}

	}
}
