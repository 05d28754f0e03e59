/*
 * Runs the pause overlay: show mutes all audio, enables the PauseCamera and freezes time with
 * Time.timeScale 0, and hide disables that camera and restores time. On Android and iOS, Update
 * passes the first touch's Began and Ended phases to checkTouch, which hit-tests the touch with 2D
 * physics. A button acts only when the touch began and ended on the same object. Each button
 * action sets timeScale back to 1 and unmutes audio unless StartScreen.soundMuted is set, then
 * resumes the game or loads another scene.
 */
using UnityEngine;
using System.Collections.Generic;

public class Pause : MonoBehaviour
{
    // sounds
    private static Dictionary<string, int> fx;
	
	// touch
	private bool touchEnabled;
	/// <summary>
	/// Name of the object under the last Began touch; a release acts only if it ends on an object
	/// with this name.
	/// </summary>
	private string touchedButton;
	private GameObject pauseContinueButton;
	private GameObject stagesButton;
	private GameObject homeButton;
	
    void Start()
    {
        touchEnabled = true;
        // hide also sets Time.timeScale to 1, so the scene starts unpaused.
        hide();
		
		touchedButton = string.Empty;
		
		pauseContinueButton = GameObject.Find(name+"/pauseContinue_btn");
		stagesButton = GameObject.Find(name+"/stages_btn");
		homeButton = GameObject.Find(name+"/home_btn");
    }

    public void show()
    {
		// Unmuting is left to the button actions; hide does not undo this.
		MasterAudio.MuteEverything();
		
        touchEnabled = true;
        GameObject.Find("PauseCamera").camera.enabled = true;
        // With timeScale 0 Update still runs, so touches on the pause buttons keep being handled.
        Time.timeScale = 0;
    }

    public void hide()
    {
        touchEnabled = false;
        GameObject.Find("PauseCamera").camera.enabled = false;
        Time.timeScale = 1;
    }

    void Update()
    {
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer){
			if(Input.touchCount > 0){
				if(Input.GetTouch(0).phase == TouchPhase.Began){
					checkTouch(Input.GetTouch(0).position, Input.GetTouch(0).phase);
				} else if(Input.GetTouch(0).phase == TouchPhase.Ended){
					checkTouch(Input.GetTouch(0).position, Input.GetTouch(0).phase);
				}
			}
		}
    }
	
	private void checkTouch(Vector2 pos, TouchPhase phase){
		// hide clears this flag, and so does every button that fires, which blocks a second
		// release from firing again before the scene changes.
		if(!touchEnabled) return;
		
		Vector3 wp = Camera.main.ScreenToWorldPoint(pos);
		Vector2 touchPos = new Vector2(wp.x, wp.y);
		Collider2D hit = Physics2D.OverlapPoint(touchPos);
		
		if(hit){
			if(phase == TouchPhase.Began){
				touchedButton = hit.transform.gameObject.name;	
			}
			
			if(phase == TouchPhase.Ended){
				// Releasing over a different object than the one pressed clears every button's
				// grey tint.
				if(touchedButton != hit.transform.gameObject.name){
					resetButtons();
				}
			}
			
			switch(hit.transform.gameObject.name){
				case "pauseContinue_btn":
					if(phase == TouchPhase.Began){
						// A pressed button is tinted grey (0.7) until it is released.
						hit.transform.gameObject.GetComponent<SpriteRenderer>().color = new Color(.7f, .7f, .7f, 1);
					} else if(phase == TouchPhase.Ended){
						hit.transform.gameObject.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
						if(touchedButton == hit.transform.gameObject.name){
							continueGame();
							touchEnabled = false;
						}
					}
					break;
				case "stages_btn":
					if(phase == TouchPhase.Began){
						hit.transform.gameObject.GetComponent<SpriteRenderer>().color = new Color(.7f, .7f, .7f, 1);
					} else if(phase == TouchPhase.Ended){
						hit.transform.gameObject.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
						if(touchedButton == hit.transform.gameObject.name){
							gotoStagesScreen();
							touchEnabled = false;
						}
					}
					break;
				case "home_btn":
					if(phase == TouchPhase.Began){
						hit.transform.gameObject.GetComponent<SpriteRenderer>().color = new Color(.7f, .7f, .7f, 1);
					} else if(phase == TouchPhase.Ended){
						hit.transform.gameObject.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
						if(touchedButton == hit.transform.gameObject.name){
							gotoHomeScreen();
							touchEnabled = false;
						}
					}
					break;
				default:
					resetButtons();
					break;
			}
		} else if(!hit){
			resetButtons();
			// a touch that begins on nothing presses no button
			if(phase == TouchPhase.Began) touchedButton = string.Empty;
		}
	}
	
	private void resetButtons(){
		pauseContinueButton.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
		stagesButton.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
		homeButton.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
	}
	
	private void continueGame(){
		Time.timeScale = 1;
		if(!StartScreen.soundMuted){
			MasterAudio.UnmuteEverything();
		}
		
		GameCore.instance.resumeGame();
	}
	
	private void gotoStagesScreen(){
		Time.timeScale = 1;
		if(!StartScreen.soundMuted){
			MasterAudio.UnmuteEverything();
		}

		// Audio is unmuted first, then all sound stops, the loop1 bus is set to 0.6 at once and
		// game1 plays before the Map scene loads.
		MasterAudio.StopEverything();
		MasterAudio.FadeBusToVolume("loop1", 0.6f, 0, null);
		MasterAudio.PlaySound("game1");
		Application.LoadLevel("Map");
	}
	
	private void gotoHomeScreen(){
		Time.timeScale = 1;
		if(!StartScreen.soundMuted){
			MasterAudio.UnmuteEverything();
		}
		
		MasterAudio.StopEverything();
		MasterAudio.FadeBusToVolume("loop1", 0.6f, 0, null);
		MasterAudio.PlaySound("game1");
		Application.LoadLevel("StartScreen");
	}
	
}
