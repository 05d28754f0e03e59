/*
 * Runs a one-button popup on the map. show and hide toggle the object and the touchEnabled gate,
 * and Update feeds the first touch's Began and Ended phases to checkTouch. A tap counts only if it
 * begins and ends on the OK button. That tap closes the popup and returns touch to Map.instance.
 */
using UnityEngine;

public class StagesPopUp1 : MonoBehaviour {

	GameObject camGo;
    Camera cam;
    bool touchEnabled;
	GameObject okButton;
	string touchedButton;
	
	// Use this for initialization
	void Awake () {
        // Awake runs when the object first activates. The OK button and OverlayCamera must exist
        // then, or resetButtons and the hit tests fail.
        okButton = GameObject.Find(this.name+"/popup_button_ok");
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
    /// Reacts only to touch 0 on iPhone or Android, and only on its Began and Ended phases. Moved
    /// and stationary frames are ignored.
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
        // Maps the screen point through the overlay camera and tests which 2D collider lies under
        // it.
        Vector3 wp = cam.ScreenToWorldPoint(pos);
        Vector2 touchPos = new Vector2 (wp.x, wp.y);
        Collider2D hit = Physics2D.OverlapPoint(touchPos);

        if (hit) {
            if (phase == TouchPhase.Began) {
                touchedButton = hit.transform.gameObject.name;
            }
            // touch moved in/out of button
            if (phase == TouchPhase.Ended && touchedButton != hit.transform.gameObject.name) resetButtons();

            switch (hit.transform.gameObject.name) {
                case "popup_button_ok":
                    // Press darkens the button to 0.7. Release restores white before deciding
                    // whether the tap counts.
                    if (phase == TouchPhase.Began) {
                        hit.transform.gameObject.GetComponent<SpriteRenderer>().color = new Color(.7f,.7f,.7f,1);
                    }
                    else if (phase == TouchPhase.Ended) {
                        hit.transform.gameObject.GetComponent<SpriteRenderer>().color = new Color(1,1,1,1);
                        // Acting only when the release lands on the button that was pressed lets
                        // the user cancel by sliding off.
                        if (touchedButton == hit.transform.gameObject.name) {
                            hide();
                            Map.instance.enableTouch();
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

    void resetButtons () {
        okButton.GetComponent<SpriteRenderer>().color = new Color(1,1,1,1);
    }

}
