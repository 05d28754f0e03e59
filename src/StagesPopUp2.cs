/*
 * Runs the full-version offer popup on the map. Update sends the first touch's Began and Ended
 * phases to checkTouch, which hit-tests through the overlay camera. A button acts only when its
 * press and release both land on it. Continue hides the popup, starts
 * Map.instance.purchaseFullVersion and logs an analytics event. Not now hides it, returns touch to
 * the map and logs its own event.
 */
using UnityEngine;

public class StagesPopUp2 : MonoBehaviour {

	GameObject camGo;
    Camera cam;
    bool touchEnabled;
	GameObject continueButton;
    GameObject notnowButton;
	string touchedButton;
	
	// Use this for initialization
	void Awake () {
        // Both buttons are found by path under this object's name, so they must be active children
        // when Awake runs.
        continueButton = GameObject.Find(this.name+"/popup_button_continue");
        notnowButton = GameObject.Find(this.name+"/popup_button_notnow");
        camGo = GameObject.Find("OverlayCamera");
        cam = camGo.GetComponent<Camera>();
	}
	
    public void show () {
        touchEnabled = true;
        gameObject.SetActive(true);
    }

    public void hide () {
        touchEnabled = false;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Only touch 0 on iPhone or Android is read. Began and Ended are the only phases that reach
    /// checkTouch.
    /// </summary>
    void Update () {
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
            if (Input.touchCount > 0) {
                if (Input.GetTouch(0).phase == TouchPhase.Began) {
                    checkTouch(Input.GetTouch(0).position, Input.GetTouch(0).phase);
                }
                else if (Input.GetTouch(0).phase == TouchPhase.Ended) {
                    checkTouch(Input.GetTouch(0).position, Input.GetTouch(0).phase);
                }
            }
        }
    }

    void checkTouch (Vector2 pos, TouchPhase phase) {
        // touch disabled
        if (!touchEnabled) {
            return;
        }
        // Converts the touch to world space through OverlayCamera, then asks Physics2D for the
        // collider at that point.
        Vector3 wp = cam.ScreenToWorldPoint(pos);
        Vector2 touchPos = new Vector2 (wp.x, wp.y);
        Collider2D hit = Physics2D.OverlapPoint(touchPos);

        if (hit) {
            if (phase == TouchPhase.Began) {
                // The name stored on Began decides on Ended whether a release counts as a tap.
                touchedButton = hit.transform.gameObject.name;
            }
            // touch moved in/out of button
            if (phase == TouchPhase.Ended && touchedButton != hit.transform.gameObject.name) resetButtons();

            switch (hit.transform.gameObject.name) {
                case "popup_button_continue":
                    if (phase == TouchPhase.Began) {
                        // A 0.7 tint marks the pressed button.
                        hit.transform.gameObject.GetComponent<SpriteRenderer>().color = new Color(.7f,.7f,.7f,1);
                    }
                    else if (phase == TouchPhase.Ended) {
                        hit.transform.gameObject.GetComponent<SpriteRenderer>().color = new Color(1,1,1,1);
                        if (touchedButton == hit.transform.gameObject.name) {
                            // Continue does not call Map.instance.enableTouch here; the purchase
                            // path takes over from this point.
                            hide();
                            Map.instance.purchaseFullVersion();
                            GA.API.Design.NewEvent("Stages:FullVersionContinue");
                        }
                    }
                    break;
                case "popup_button_notnow":
                    if (phase == TouchPhase.Began) {
                        hit.transform.gameObject.GetComponent<SpriteRenderer>().color = new Color(.7f,.7f,.7f,1);
                    }
                    else if (phase == TouchPhase.Ended) {
                        hit.transform.gameObject.GetComponent<SpriteRenderer>().color = new Color(1,1,1,1);
                        // Pressing continue and releasing on not now restores colours but does
                        // nothing else, because the stored name differs.
                        if (touchedButton == hit.transform.gameObject.name) {
                            hide();
                            Map.instance.enableTouch();
                            GA.API.Design.NewEvent("Stages:FullVersionNotNow");
                        }
                    }
                    break;
                default:
                    resetButtons();
                    break;
            }
        }
        // touched nothing
        else if (!hit) {
            resetButtons();
            // a touch that begins on nothing presses no button
            if (phase == TouchPhase.Began) touchedButton = string.Empty;
        }
    }

    /// <summary>
    /// Sets both buttons back to white, so any pressed tint clears.
    /// </summary>
    void resetButtons () {
        continueButton.GetComponent<SpriteRenderer>().color = new Color(1,1,1,1);
        notnowButton.GetComponent<SpriteRenderer>().color = new Color(1,1,1,1);
    }

}
