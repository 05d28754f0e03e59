/*
 * Drives the title screen: it lays out the buttons for the device type, sets up saved progress and
 * the platform services once per app run, plays an intro animation and turns touches into button
 * actions. Start finds the scene objects by name and places them before anything else uses them.
 * The static firstCall decides between the animated intro, which enables touch only when the last
 * tween finishes, and an instant setup on later visits. Update passes the first touch's Began and
 * Ended phases to checkTouch, which tints the pressed button and runs its action only when the
 * touch starts and ends on the same button.
 */
using UnityEngine;
using System.Collections.Generic;

public class StartScreen : MonoBehaviour
{
	/// <summary>
	/// Being static, this survives scene reloads, so returning to this screen from another scene
	/// skips the one-time setup and the intro animation.
	/// </summary>
	private static bool firstCall = true; // only do stuff once

	private bool touchEnabled = false; // start button is deactivated by default

	/// <summary>
	/// Static so the mute choice carries across scene loads; Start reads it to show the matching
	/// sound button.
	/// </summary>
	public static bool soundMuted = false;
	private GameObject playButton;
	private GameObject rateButton;
	private GameObject monkGO;
	private GameObject soundOnButton;
	private GameObject soundOffButton;
	private GameObject shareButton;
	private GameObject achievementButton;
	private GameObject leaderboardButton;
	private RandomBalance monk;

	/// <summary>
	/// Name of the object under the touch at its Began phase; an action runs only if the Ended
	/// phase lands on an object of this same name.
	/// </summary>
	private string touchedButton = "";

	private static Dictionary<string,int> gc;


	void Awake ()
	{
		// Resets the time scale so that tweens and timed effects run at normal speed.
		Time.timeScale = 1;
	}
	
	
	// Use this for initialization
	void Start ()
	{
		touchedButton = "";
		touchEnabled = false;
		// reset strings

		playButton = GameObject.Find("play_btn");
		rateButton = GameObject.Find("rate_btn");
		monkGO = GameObject.Find("monk");
		soundOnButton = GameObject.Find("soundOn_btn");
		soundOffButton = GameObject.Find("soundOff_btn");
		shareButton = GameObject.Find("share_btn");
		achievementButton = GameObject.Find("achievements_btn");
		monk = (RandomBalance)monkGO.GetComponent(typeof(RandomBalance));
		leaderboardButton = GameObject.Find("leaderboard_button");

		// set size and position of buttons
		Vector2 sizeFactor = new Vector2(Screen.width/GlobalData.originScreenWidth,Screen.height/GlobalData.originScreenHeight);
		// Phones get buttons enlarged to 1.4 and larger offsets; otherwise iOS gets one set of
		// offsets and every other platform another.
		if(GlobalData.deviceIsPhone)
		{
			// phone
            soundOnButton.transform.localScale = new Vector3(1.4f, 1.4f, 0);
            soundOffButton.transform.localScale = new Vector3(1.4f, 1.4f, 0);
            shareButton.transform.localScale = new Vector3(1.4f, 1.4f, 0);
            achievementButton.transform.localScale = new Vector3 (1.4f, 1.4f, 0);
            leaderboardButton.transform.localScale = new Vector3 (1.4f, 1.4f, 0);
            soundOnButton.transform.ScreenPlacement(ScreenPosition.LowerRight,new Vector2(45 * sizeFactor.x, 60 * sizeFactor.y));
            soundOffButton.transform.ScreenPlacement(ScreenPosition.LowerRight,new Vector2(45 * sizeFactor.x, 60 * sizeFactor.y));
            shareButton.transform.ScreenPlacement(ScreenPosition.LowerLeft,new Vector2(45 * sizeFactor.x, 60 * sizeFactor.y));
            achievementButton.transform.ScreenPlacement(ScreenPosition.UpperRight,new Vector2(45 * sizeFactor.x, 60 * sizeFactor.y));
        }
		else
            if(GlobalData.platformIsIOS)
            {
				// ipad
                soundOnButton.transform.ScreenPlacement(ScreenPosition.LowerRight,new Vector2(35 * sizeFactor.x, 35 * sizeFactor.y));
                soundOffButton.transform.ScreenPlacement(ScreenPosition.LowerRight,new Vector2(35 * sizeFactor.x, 35 * sizeFactor.y));
                shareButton.transform.ScreenPlacement(ScreenPosition.LowerLeft,new Vector2(37 * sizeFactor.x, 35 * sizeFactor.y));
			    achievementButton.transform.ScreenPlacement(ScreenPosition.UpperRight, new Vector2(35 * sizeFactor.x, 35 * sizeFactor.y));
            }else{
				// pad
                soundOnButton.transform.ScreenPlacement(ScreenPosition.LowerRight,new Vector2(35 * sizeFactor.x, 45 * sizeFactor.y));
                soundOffButton.transform.ScreenPlacement(ScreenPosition.LowerRight,new Vector2(35 * sizeFactor.x, 45 * sizeFactor.y));
                shareButton.transform.ScreenPlacement(ScreenPosition.LowerLeft,new Vector2(35 * sizeFactor.x, 45 * sizeFactor.y));	
			    achievementButton.transform.ScreenPlacement(ScreenPosition.UpperRight, new Vector2(35 * sizeFactor.x, 45 * sizeFactor.y));	
            }

		leaderboardButton = GameObject.Find("leaderboard_button");

		// set texture filter modes for diagonal rescaling
		playButton.GetComponent<SpriteRenderer>().sprite.texture.filterMode = FilterMode.Trilinear;
		rateButton.GetComponent<SpriteRenderer>().sprite.texture.filterMode = FilterMode.Trilinear;
		soundOnButton.GetComponent<SpriteRenderer>().sprite.texture.filterMode = FilterMode.Trilinear;
		soundOffButton.GetComponent<SpriteRenderer>().sprite.texture.filterMode = FilterMode.Trilinear;
		shareButton.GetComponent<SpriteRenderer>().sprite.texture.filterMode = FilterMode.Trilinear;
		achievementButton.GetComponent<SpriteRenderer>().sprite.texture.filterMode = FilterMode.Trilinear;
		// This must come after the achievement button is placed, because the leaderboard button is
		// positioned relative to it. On phones the gap is 1.4 world units, matching that layout's
		// 1.4 button scale.
		if(GlobalData.deviceIsPhone)
		{
			leaderboardButton.transform.position = new Vector3(
				achievementButton.transform.position.x - 1.4f,
				achievementButton.transform.position.y,
				achievementButton.transform.position.z);
		}else{
			leaderboardButton.transform.position = new Vector3(
				achievementButton.transform.position.x - 1f,
				achievementButton.transform.position.y,
				achievementButton.transform.position.z);
		}

		GameObject.Find("monk/monkAnimation").GetComponent<SpriteRenderer>().sprite.texture.filterMode = FilterMode.Trilinear;
		GameObject.Find("dojo_part1").GetComponent<SpriteRenderer>().sprite.texture.filterMode = FilterMode.Trilinear;
		GameObject.Find("dojo_part2").GetComponent<SpriteRenderer>().sprite.texture.filterMode = FilterMode.Trilinear;
		GameObject.Find("logo_part1").GetComponent<SpriteRenderer>().sprite.texture.filterMode = FilterMode.Trilinear;
		GameObject.Find("logo_part2").GetComponent<SpriteRenderer>().sprite.texture.filterMode = FilterMode.Trilinear;
		GameObject.Find("logo_part1_unityfix").GetComponent<SpriteRenderer>().sprite.texture.filterMode = FilterMode.Trilinear;


		// de/activate sound buttons
		if(soundMuted)
		{
			soundOffButton.SetActive(true);
			soundOnButton.SetActive(false);
		}else{
			soundOffButton.SetActive(false);
			soundOnButton.SetActive(true);
		}


		if (firstCall)
		{
			// DO YOU STUFF ON FIRST CALL HERE
			if(PlayerPrefs.GetInt("unlockedStages") == 0)
			{
				setUserData();
			}else if(PlayerPrefs.GetInt("cliffUnlocked") == 0){
				// after update 2.0 convert player prefs to new system
				convertPlayerPrefsFromOldVersion();
			}
            Dictionary<string, object> tapjoyOptions = new Dictionary<string, object>();
			if(GlobalData.platformIsIOS)
			{
				// iap plugin init called automatically for ios
			}else{
				// android
				AndroidSocialManager.init();
                // Tapjoy options and the connect call are made only in the non-iOS branch.
                tapjoyOptions.Add("enable_logging", true);
                TapjoyPlugin.RequestTapjoyConnect("TAPJOY_APP_ID","TAPJOY_SECRET_KEY", tapjoyOptions);
            }

			SharePicLoader.init(); // load pic for sharing app
			PaymentManager.init();
			
			// The achievement and payment services are initialised once per app run, alongside
			// sharing and the intro music.
			AchievementManager.instance.init(); // use this if userAchievement have changed
	
			MasterAudio.FadeBusToVolume("loop1", 0.6f, 0, null);
			MasterAudio.PlaySound("game1");

			// set precise monk start position
			monkGO.transform.position = new Vector3(0,-1.8f,0);
			// Cleared before the tweens start, so any later Start in this app run takes the
			// instant path in the else branch.
			firstCall = false;

			// animate (create only works here on android)
			iTween.Init(playButton);
			iTween.Init(rateButton);
			// Zero-time tweens shrink both buttons to 0.3 at once, so the delayed tweens below can
			// grow them back to full size.
			iTween.ScaleTo(playButton, iTween.Hash("x", 0.3,"y", 0.3, "easeType", "easeInQuad", "time", 0.0));
			iTween.ScaleTo(rateButton, iTween.Hash("x", 0.3,"y", 0.3, "easeType", "easeInQuad", "time", 0.0));
			// can't understand why its needed twice, probably a render bug with ddol
			iTween.ScaleTo(playButton, iTween.Hash("x", 0.3,"y", 0.3, "easeType", "easeInQuad", "time", 0.0));
			iTween.ScaleTo(rateButton, iTween.Hash("x", 0.3,"y", 0.3, "easeType", "easeInQuad", "time", 0.0));
			// Timeline: the monk rises from 0.5 s to 1.25 s and then calls activateMonk. Play
			// grows and fades in from 1 s, and rate from 1.25 s. Rate's fade ends at 1.75 s and
			// calls activateTouch, so no touch counts until the intro is done.
			iTween.MoveTo(monkGO, iTween.Hash("y", 3.395f, "easeType", "easeOutBack", "time", 0.75, "delay", 0.5,"onComplete", "activateMonk","onCompleteTarget", gameObject));
			iTween.ScaleTo(playButton, iTween.Hash("x", 1.0,"y", 1.0, "easeType", "easeOutBack", "time", 0.5, "delay", 1));
			iTween.ScaleTo(rateButton, iTween.Hash("x", 1.0,"y", 1.0, "easeType", "easeOutBack", "time", 0.5, "delay", 1.25));
			// fade in buttons
			iTween.FadeFrom(playButton, iTween.Hash("alpha", 0.0, "easeType", "linear", "time", 0.5, "delay", 1));
			iTween.FadeFrom(rateButton, iTween.Hash("alpha", 0.0, "easeType", "linear", "time", 0.5, "delay", 1.25,"onComplete", "activateTouch","onCompleteTarget", gameObject));

		}else{
			// Later visits have no intro, so the monk and touch input are enabled straight away.
			activateMonk();
			activateTouch();
		}
	}
	
	private void showPlayButton()
	{
	}
	
	private void showRateButton()
	{
	}

	/// <summary>
	/// Maps the old stage counters to per-stage flags by threshold, so higher counts include every
	/// lower flag. For example, unlockedStages 3 sets cliff, dojo, volcano and sumo unlocked.
	/// masteredStages 6 sets every mastered flag and also unlocks liberty.
	/// </summary>
	private void convertPlayerPrefsFromOldVersion()
	{
		// unlocked levels
		if(PlayerPrefs.GetInt("unlockedStages") >= 1){ PlayerPrefs.SetInt("cliffUnlocked", 1); }
		if(PlayerPrefs.GetInt("unlockedStages") >= 2){ PlayerPrefs.SetInt("dojoUnlocked", 1); }
		if(PlayerPrefs.GetInt("unlockedStages") >= 3){ PlayerPrefs.SetInt("volcanoUnlocked", 1); PlayerPrefs.SetInt("sumoUnlocked", 1);}
		if(PlayerPrefs.GetInt("unlockedStages") >= 4){ PlayerPrefs.SetInt("pondUnlocked", 1); PlayerPrefs.SetInt("sumoUnlocked", 1);}
		if(PlayerPrefs.GetInt("unlockedStages") >= 5){ PlayerPrefs.SetInt("mountainUnlocked", 1); }
		if(PlayerPrefs.GetInt("unlockedStages") >= 6){ PlayerPrefs.SetInt("trainUnlocked", 1); }

		// mastered levels
		if(PlayerPrefs.GetInt("masteredStages") >= 1){ PlayerPrefs.SetInt("cliffMastered", 1); }
		if(PlayerPrefs.GetInt("masteredStages") >= 2){ PlayerPrefs.SetInt("dojoMastered", 1); }
		if(PlayerPrefs.GetInt("masteredStages") >= 3){ PlayerPrefs.SetInt("volcanoMastered", 1); }
		if(PlayerPrefs.GetInt("masteredStages") >= 4){ PlayerPrefs.SetInt("pondMastered", 1); }
		if(PlayerPrefs.GetInt("masteredStages") >= 5){ PlayerPrefs.SetInt("mountainMastered", 1); }
		if(PlayerPrefs.GetInt("masteredStages") >= 6){ PlayerPrefs.SetInt("trainMastered", 1); PlayerPrefs.SetInt("libertyUnlocked", 1); }
	}

	/// <summary>
	/// Writes the starting save: only cliff is unlocked, nothing is mastered, and the remix score
	/// and tutorial flag are zero.
	/// </summary>
	private void setUserData()
	{
		// reset all
		PlayerPrefs.SetInt("unlockedStages", 1); // DEPRECATED
		PlayerPrefs.SetInt("fullVersionUnlocked", 0); // DEPRECATED
		PlayerPrefs.SetInt("remixScore", 0);
		PlayerPrefs.SetInt("tutorialDone", 0);

		// unlocked levels
		PlayerPrefs.SetInt("cliffUnlocked", 1);
		PlayerPrefs.SetInt("dojoUnlocked", 0);
		PlayerPrefs.SetInt("volcanoUnlocked", 0);
		PlayerPrefs.SetInt("sumoUnlocked", 0);
		PlayerPrefs.SetInt("pondUnlocked", 0);
		PlayerPrefs.SetInt("mountainUnlocked", 0);
		PlayerPrefs.SetInt("trainUnlocked", 0);
		PlayerPrefs.SetInt("libertyUnlocked", 0);

		// mastered
		PlayerPrefs.SetInt("cliffMastered", 0);
		PlayerPrefs.SetInt("dojoMastered", 0);
		PlayerPrefs.SetInt("volcanoMastered", 0);
		PlayerPrefs.SetInt("sumoMastered", 0);
		PlayerPrefs.SetInt("pondMastered", 0);
		PlayerPrefs.SetInt("mountainMastered", 0);
		PlayerPrefs.SetInt("trainMastered", 0);
		PlayerPrefs.SetInt("libertyMastered", 0);
	}

	private void activateMonk()
	{
		// only done to prevent initial wrong scaling
		monk.init();
	}
	
	private void activateTouch()
	{
		touchEnabled = true;
	}

	
	
	
	/// <summary>
	/// Only mobile players read input, and only the first touch counts. Began and Ended phases are
	/// handled, while Moved and Stationary touches are ignored.
	/// </summary>
	void Update()
	{
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			if(Input.touchCount > 0)
			{
				if(Input.GetTouch(0).phase == TouchPhase.Began)
				{
					checkTouch(Input.GetTouch(0).position,Input.GetTouch(0).phase);
				}else if(Input.GetTouch(0).phase == TouchPhase.Ended){
					checkTouch(Input.GetTouch(0).position,Input.GetTouch(0).phase);
				}
			}
			
		}else if(Application.platform == RuntimePlatform.WindowsEditor)
		{

		}
	}
	
	void checkTouch(Vector2 pos, TouchPhase phase)
	{
		// Touches are ignored until activateTouch runs, which is during the intro and again after
		// startGame.
		if(!touchEnabled)
			return;

		Vector3 wp = Camera.main.ScreenToWorldPoint(pos);
		Vector2 touchPos = new Vector2(wp.x,wp.y);
		// Finds the 2D collider at the touch's world position; the buttons are told apart by their
		// GameObject names.
		Collider2D hit = Physics2D.OverlapPoint(touchPos);
		if(hit)
		{
			if(phase == TouchPhase.Began)
			{
				touchedButton = hit.transform.gameObject.name;
			}

			// Ending on a different object than the one pressed clears all tints, so dragging off
			// a button cancels it.
			if(phase == TouchPhase.Ended && (touchedButton != hit.transform.gameObject.name))
			{
				resetButtons();
			}
			switch(hit.transform.gameObject.name)
			{
				// Each button case follows one pattern: Began dims the button to 0.7 grey, and
				// Ended restores white. The action runs only if touchedButton still names this
				// button, so a touch that begins elsewhere and ends here does nothing.
				case "play_btn":
					if(phase == TouchPhase.Began)
					{
						hit.transform.gameObject.GetComponent<SpriteRenderer>().color = new Color(0.7F, 0.7F, 0.7F, 1F);
					}else if(phase == TouchPhase.Ended)
					{
						hit.transform.gameObject.GetComponent<SpriteRenderer>().color = new Color(1F, 1F, 1F, 1F);
						if(touchedButton == hit.transform.gameObject.name)
							startGame();
					}
				break;
				
				case "rate_btn":
					if(phase == TouchPhase.Began)
					{
						hit.transform.gameObject.GetComponent<SpriteRenderer>().color = new Color(0.7F, 0.7F, 0.7F, 1F);
					}else if(phase == TouchPhase.Ended)
					{
						hit.transform.gameObject.GetComponent<SpriteRenderer>().color = new Color(1F, 1F, 1F, 1F);
						if(touchedButton == hit.transform.gameObject.name)
							rate();
					}
				break;
				
				case "soundOn_btn":
					if(phase == TouchPhase.Began)
					{
						hit.transform.gameObject.GetComponent<SpriteRenderer>().color = new Color(0.7F, 0.7F, 0.7F, 1F);
					}else if(phase == TouchPhase.Ended)
					{
						hit.transform.gameObject.GetComponent<SpriteRenderer>().color = new Color(1F, 1F, 1F, 1F);
						if(touchedButton == hit.transform.gameObject.name)
							muteSound();
					}
				break;
				
				case "soundOff_btn":
					if(phase == TouchPhase.Began)
					{
						hit.transform.gameObject.GetComponent<SpriteRenderer>().color = new Color(0.7F, 0.7F, 0.7F, 1F);
					}else if(phase == TouchPhase.Ended)
					{
						hit.transform.gameObject.GetComponent<SpriteRenderer>().color = new Color(1F, 1F, 1F, 1F);
						if(touchedButton == hit.transform.gameObject.name)
							unmuteSound();
					}
				break;
				
				case "share_btn":
					if(phase == TouchPhase.Began)
					{
						hit.transform.gameObject.GetComponent<SpriteRenderer>().color = new Color(0.7F, 0.7F, 0.7F, 1F);
					}else if(phase == TouchPhase.Ended)
					{
						hit.transform.gameObject.GetComponent<SpriteRenderer>().color = new Color(1F, 1F, 1F, 1F);
						if(touchedButton == hit.transform.gameObject.name)
							openShareDialog();
					}
				break;
				
				case "achievements_btn":
					if(phase == TouchPhase.Began)
					{
						hit.transform.gameObject.GetComponent<SpriteRenderer>().color = new Color(0.7F, 0.7F, 0.7F, 1F);
					}else if(phase == TouchPhase.Ended)
					{
						hit.transform.gameObject.GetComponent<SpriteRenderer>().color = new Color(1F, 1F, 1F, 1F);
						if(touchedButton == hit.transform.gameObject.name)
							showAchievements();
					}
				break;

				case "leaderboard_button":
					if(phase == TouchPhase.Began)
					{
						hit.transform.gameObject.GetComponent<SpriteRenderer>().color = new Color(0.7F, 0.7F, 0.7F, 1F);
					}else if(phase == TouchPhase.Ended)
					{
						hit.transform.gameObject.GetComponent<SpriteRenderer>().color = new Color(1F, 1F, 1F, 1F);
						if(touchedButton == hit.transform.gameObject.name) {
							// Amazon builds show the GameCircle overlay only when the service is
							// ready, and otherwise the sign-in page. Other builds open the Google
							// Play leaderboard.
							if(GlobalData.isAmazonStore) {

								if(AGSClient.IsServiceReady())
								{
									AGSLeaderboardsClient.ShowLeaderboardsOverlay();
								}else{
									AGSClient.ShowSignInPage();

								}
							} else {
								GooglePlayManager.instance.showLeaderBoardById(AchievementManager.RemixLeaderboard);
							}
						}
					}
				break;

				default:
					// A touch on a collider that is not a button clears every tint and runs no
					// action.
					resetButtons();
				break;
			}
		}else if(!hit){
			resetButtons();
			// a touch that begins on nothing presses no button
			if(phase == TouchPhase.Began) touchedButton = "";
		}
	}

	void openShareDialog()
	{
		GA.API.Design.NewEvent("Home:Share");
		// Shares the app's text, link, mail subject and picture through an Android share intent,
		// after logging an analytics event.
		AndroidSocialGate.StartShareIntentWithSubject("Share",GlobalData.APP_SHARE_TEXT + GlobalData.APP_LINK_ANDROID, GlobalData.APP_SHARE_MAIL_SUBJECT, SharePicLoader.ShareApp, "");
	}
	
	/// <summary>
	/// Uses the same store split as the leaderboard button: an Amazon overlay or sign-in page, or
	/// the Google Play achievements screen.
	/// </summary>
	private void showAchievements()
	{
		if(GlobalData.isAmazonStore) {
			if(AGSClient.IsServiceReady())
			{
				AGSAchievementsClient.ShowAchievementsOverlay();
			}else{
				AGSClient.ShowSignInPage();
			}
		} else {
			GooglePlayManager.instance.showAchievementsUI();
		}
	}
	
	private void muteSound()
	{
		soundMuted = true;
		soundOffButton.SetActive(true);
		soundOnButton.SetActive(false);
        // The buttons switch before the audio mutes, so the visible button always matches
        // soundMuted.
        MasterAudio.MuteEverything();
	}
	
	private void unmuteSound()
	{
		soundMuted = false;
		soundOffButton.SetActive(false);
		soundOnButton.SetActive(true);
        
        MasterAudio.UnmuteEverything();
        // After unmuting, all sound is stopped and the loop music is restarted the same way as in
        // Start's first-run setup.
        MasterAudio.StopEverything();
        MasterAudio.FadeBusToVolume("loop1", 0.6f, 0, null);
        MasterAudio.PlaySound("game1");
	}
	
	private void resetButtons()
	{
		playButton.GetComponent<SpriteRenderer>().color = new Color(1F, 1F, 1F, 1F);
		rateButton.GetComponent<SpriteRenderer>().color = new Color(1F, 1F, 1F, 1F);
		shareButton.GetComponent<SpriteRenderer>().color = new Color(1F, 1F, 1F, 1F);
		achievementButton.GetComponent<SpriteRenderer>().color = new Color(1F, 1F, 1F, 1F);
		leaderboardButton.GetComponent<SpriteRenderer>().color = new Color(1F, 1F, 1F, 1F);
		// Sound buttons are re-tinted only if active; each of them is inactive while the other is
		// shown.
		if(soundOffButton.activeSelf){soundOffButton.GetComponent<SpriteRenderer>().color = new Color(1F, 1F, 1F, 1F);}
		if(soundOnButton.activeSelf){soundOnButton.GetComponent<SpriteRenderer>().color = new Color(1F, 1F, 1F, 1F);}
	}
	
	private void startGame()
	{
		// Disabling touch before the scene load stops further touches from running button actions
		// while the Map scene loads.
		touchEnabled = false;
		GA.API.Design.NewEvent("Home:Play");
		Application.LoadLevel("Map");
	}
	
	private void rate()
	{
		GA.API.Design.NewEvent("Home:Rate");
		// iOS opens the App Store link. Other builds open the Amazon or Play store link, chosen by
		// GlobalData.isAmazonStore.
		if(GlobalData.platformIsIOS)
		{
			Application.OpenURL(GlobalData.APP_LINK_IOS);
		}else
		{
			if(GlobalData.isAmazonStore) {
				// open amazon store page
				Application.OpenURL(GlobalData.STORE_DEEPLINK_AMAZON);
			} else {
				Application.OpenURL(GlobalData.STORE_DEEPLINK_PLAY);
			}
		}
	}
}
