/*
 * Runs the stage-select map scene: it loads stage progress and purchase state from PlayerPrefs
 * into static fields, finds the scene's buttons, popups and cameras by name, places the UI against
 * screen corners, and turns first-finger touches into stage launches, popups, purchases, sharing
 * and leaderboard views. Progress crosses scene loads through the statics: Start reads
 * newStageUnlockedId, newStageMasteredId and showBuyPopUpAfterGame and replays a timed chain of
 * coroutines while touchEnabled is false, and endUnlockAnimation or a popup path ends it.
 * unlockFullVersion sets these statics itself and reloads the scene. Awake fills the static arrays
 * before Start and setupPositions read them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Map : MonoBehaviour
{	
	/// <summary>
	/// Assigned in Start rather than Awake, so it is only usable once this object's Start has run.
	/// </summary>
	public static Map instance;
	
	private Camera uiCamera;
	private DragCamera dragCamera;
	
	/// <summary>
	/// Set from outside this class; while it is true, checkTouch resets every button and ignores
	/// the touch. resetButtons and resetButtonsUI clear it again, so only one touch is swallowed.
	/// </summary>
	public bool isScrolling;
	public bool touchEnabled;
	
	/// <summary>
	/// Name of the collider hit when the touch began. An action fires only if the touch ends on a
	/// collider with the same name, so a press that slides off a button does nothing.
	/// </summary>
	private string touchedButton;
	
	/// <summary>
	/// Index i holds the key for stage id i + 1, so "cliffUnlocked" is stage 1. The order must
	/// match MasteredStagesPlayerPrefs and the eight-slot static arrays, which getUserData fills by
	/// the length of this array.
	/// </summary>
	private string [] UnlockedStagesPlayerPrefs = new string[]{
		"cliffUnlocked",
		"dojoUnlocked",
		"volcanoUnlocked",
		"sumoUnlocked",
		"pondUnlocked",
		"mountainUnlocked",
		"trainUnlocked",
		"libertyUnlocked"
	};
	
	private string [] MasteredStagesPlayerPrefs = new string[]{
		"cliffMastered",
		"dojoMastered",
		"volcanoMastered",
		"sumoMastered",
		"pondMastered",
		"mountainMastered",
		"trainMastered",
		"libertyMastered"
	};
	
	/// <summary>
	/// Filled from PlayerPrefs in getUserData; index = stage id - 1, so unlockedStages[3] is stage
	/// 4.
	/// </summary>
	public static bool [] unlockedStages =  new bool[8];
	public static bool [] masteredStages =  new bool[8];
	
	public static bool fullVersionUnlocked = false;
	
	public static int remixScore = 0;
	
	/// <summary>
	/// 0 means the remix mode and 1 to 8 are the stage buttons; stageSelected sets it just before
	/// loading the "Game" scene.
	/// </summary>
	public static int selectedStageId = 0;
	/// <summary>
	/// 0 means nothing to show. 2 to 8 play the mastery of the previous stage followed by the path
	/// to this one, and 9 plays the mastery of stage 8 with no following stage (see
	/// showStageUnlock).
	/// </summary>
	public static int newStageUnlockedId = 0;
	public static int newStageMasteredId = 0;
	/// <summary>
	/// Set by unlockFullVersion together with newStageUnlockedId = 5, so that the reloaded map
	/// plays showPathAnimation for stage 5 instead of the normal mastery sequence. showStageUnlock
	/// clears it once used.
	/// </summary>
	public static bool unlockFullVersionAfterLastFreeStage = false;
	public static bool showBuyPopUpAfterGame = false;
	
	
	private StagesPopUp1 popUp1;
	private StagesPopUp2 popUp2;
	private StagesPopUp3 popUp3;
	private StagesPopUp4 popUp4;
	private StageButtonMap stageButton1;
	private StageButtonMap stageButton2;
	private StageButtonMap stageButton3;
	private StageButtonMap stageButton4;
	private StageButtonMap stageButton5;
	private StageButtonMap stageButton6;
	private StageButtonMap stageButton7;
	private StageButtonMap stageButton8;
	public RemixButtonMap remixButton;
	private RemixUnlockIcon remixUnlockIcon;
	
	private GameObject title;
	private GameObject remixButtonGO;
	private GameObject stageButtonGO1;
	private GameObject stageButtonGO2;
	private GameObject stageButtonGO3;
	private GameObject stageButtonGO4;
	private GameObject stageButtonGO5;
	private GameObject stageButtonGO6;
	private GameObject stageButtonGO7;
	private GameObject stageButtonGO8;
	private GameObject backButton;
	private GameObject achievementsButton;
	private GameObject leaderboardButton;
	private GameObject purchaseButton;
	private GameObject fader;
	private GameObject unlockButton;
	private GameObject unlockButtonAndroidHolder;
	private GameObject restoreButton;
	private GameObject facebookButton;
	private GameObject twitterButton;
	private GameObject popUp1GO;
	private GameObject popUp2GO;
	private GameObject popUp3GO;
	private GameObject popUp4GO;
	
	public bool isFirstTimer;
	
	private float targetCamXPos;
	private float camStartXPos;
	private float dragStartXPos;
	
	/// <summary>
	/// Loads the saved flags here rather than in Start so that the static arrays are ready before
	/// any Start runs.
	/// </summary>
	void Awake()
	{	
		getUserData();		
	}
	
	void Start()
	{
		// Every reference below comes from GameObject.Find by exact object name, so renaming or
		// deactivating one of these scene objects leaves its field null.
		instance = (Map)gameObject.GetComponent(typeof(Map));
		
		this.touchedButton = string.Empty;
		
		this.popUp1GO = GameObject.Find("PopUp1");
		this.popUp2GO = GameObject.Find("PopUp2");
		this.popUp3GO = GameObject.Find("PopUp3");
		this.popUp4GO = GameObject.Find("PopUp4");
		this.fader = GameObject.Find("mainFader");
		this.restoreButton = GameObject.Find("ui_button_restore");
		this.facebookButton = GameObject.Find("share_facebook_btn");
		this.twitterButton = GameObject.Find("share_twitter_btn");
		this.backButton = GameObject.Find("ui_button_back");
		this.purchaseButton = GameObject.Find("ui_button_purchase");
		this.achievementsButton = GameObject.Find("ui_button_achievements");
		this.leaderboardButton = GameObject.Find("ui_button_leaderboard");
		this.remixButtonGO = GameObject.Find("remixButton");
		this.title = GameObject.Find("ui_title");
		this.stageButtonGO1 = GameObject.Find("stageButton1");
		this.stageButtonGO2 = GameObject.Find("stageButton2");
		this.stageButtonGO3 = GameObject.Find("stageButton3");
		this.stageButtonGO4 = GameObject.Find("stageButton4");
		this.stageButtonGO5 = GameObject.Find("stageButton5");
		this.stageButtonGO6 = GameObject.Find("stageButton6");
		this.stageButtonGO7 = GameObject.Find("stageButton7");
		this.stageButtonGO8 = GameObject.Find("stageButton8");
		
		this.stageButton1 = (StageButtonMap)stageButtonGO1.GetComponent(typeof(StageButtonMap));
		this.stageButton2 = (StageButtonMap)stageButtonGO2.GetComponent(typeof(StageButtonMap));
		this.stageButton3 = (StageButtonMap)stageButtonGO3.GetComponent(typeof(StageButtonMap));
		this.stageButton4 = (StageButtonMap)stageButtonGO4.GetComponent(typeof(StageButtonMap));
		this.stageButton5 = (StageButtonMap)stageButtonGO5.GetComponent(typeof(StageButtonMap));
		this.stageButton6 = (StageButtonMap)stageButtonGO6.GetComponent(typeof(StageButtonMap));
		this.stageButton7 = (StageButtonMap)stageButtonGO7.GetComponent(typeof(StageButtonMap));
		this.stageButton8 = (StageButtonMap)stageButtonGO8.GetComponent(typeof(StageButtonMap));
		this.remixButton = (RemixButtonMap)remixButtonGO.GetComponent(typeof(RemixButtonMap));
		
		this.uiCamera = GameObject.Find("UICamera").GetComponent<Camera>();
		this.dragCamera = GameObject.Find("DragCamera").GetComponent<DragCamera>();
		
		this.popUp1 = (StagesPopUp1)popUp1GO.GetComponent(typeof(StagesPopUp1));
		this.popUp2 = (StagesPopUp2)popUp2GO.GetComponent(typeof(StagesPopUp2));
		this.popUp3 = (StagesPopUp3)popUp3GO.GetComponent(typeof(StagesPopUp3));
		this.popUp4 = (StagesPopUp4)popUp4GO.GetComponent(typeof(StagesPopUp4));
		this.remixUnlockIcon = GameObject.Find("RemixUnlockIcon").GetComponent<RemixUnlockIcon>();
		this.unlockButtonAndroidHolder = GameObject.Find("ui_button_unlock_android_holder");
		this.unlockButton = GameObject.Find("ui_button_unlock_android");
		
		// Hidden at once. It is still registered with the drag camera and positioned in
		// setupPositions, and resetButtonsUI still recolours it.
		restoreButton.SetActive(false);
		
		// The unlock button for the other platform is switched off here; only the android holder
		// and its button stay in use.
		GameObject unlockButtonIOS = GameObject.Find("ui_button_unlock");
		unlockButtonIOS.SetActive(false);
		
		dragCamera.uiGameObjects.Add(leaderboardButton);
		dragCamera.uiGameObjects.Add(unlockButton);
		dragCamera.uiGameObjects.Add(restoreButton);
		dragCamera.uiGameObjects.Add(facebookButton);
		dragCamera.uiGameObjects.Add(twitterButton);
		dragCamera.uiGameObjects.Add(backButton);
		dragCamera.uiGameObjects.Add(purchaseButton);
		dragCamera.uiGameObjects.Add(achievementsButton);
		dragCamera.uiGameObjects.Add(title);
		
		// Must come after every Find and GetComponent above, because setupPositions moves these
		// objects and hides the four popups.
		setupPositions();
		
		// A missing "tutorialDone" key reads as 0, so a fresh install is treated as a first-timer.
		isFirstTimer = PlayerPrefs.GetInt("tutorialDone") == 0 ? true : false;
		
		if(!isFirstTimer)
		{
			GameObject overlay = GameObject.Find("firsttimerOverlay");
			overlay.SetActive(false);
		}
		else
		{
			// For first-timers the UI camera is switched off, and checkTouch ignores every hit
			// except the overlay.
			uiCamera.gameObject.SetActive(false);
			
			if(GlobalData.deviceIsPhone)
			{
				// Phones get the overlay scaled up and shifted left.
				GameObject overlay = GameObject.Find("firsttimerOverlay");
				overlay.transform.localScale = new Vector3(1.3f, 1.3f, 1f);
				overlay.transform.position = new Vector3(-12.8f, 0f, 0f);
			}
		}
			
		// Fades mainFader to alpha 0 over one second to reveal the map.
		iTween.Init(fader);
		iTween.FadeTo(fader, iTween.Hash("alpha", 0.0, "easeType", "linear", "time", 1.0));
		
		if(masteredStages[2]) // volcano
		{
			// Mastering stage 3 (masteredStages index 2) reports this achievement on every visit
			// to the map.
			AchievementManager.instance.updateAchievement(AchievementManager.YouDidItNowTestYourMight, 1, true);
		}
		
		// set map position to the last unlocked stage
		if(unlockedStages[7])
		{
			// The chain checks stages from the highest down and centres the drag camera on the
			// first unlocked one it finds, so a player with stages 1 to 3 unlocked starts at
			// stageButton3.
			Camera.main.GetComponent<DragCamera>().setXPos(stageButton8.gameObject.transform.position.x);
		}
		else if(unlockedStages[6])
		{
			Camera.main.GetComponent<DragCamera>().setXPos(stageButton7.gameObject.transform.position.x);
		}
		else if(unlockedStages[5])
		{
			Camera.main.GetComponent<DragCamera>().setXPos(stageButton6.gameObject.transform.position.x);
		}
		else if(unlockedStages[4])
		{
			// When unlockedStages[4] is set but the full version is not, the camera stays on stage
			// 4 rather than stage 5.
			if(fullVersionUnlocked)
			{
				Camera.main.GetComponent<DragCamera>().setXPos(stageButton5.gameObject.transform.position.x);
			}
			else
			{
				Camera.main.GetComponent<DragCamera>().setXPos(stageButton4.gameObject.transform.position.x);
			}
		}
		else if(unlockedStages[3])
		{
			Camera.main.GetComponent<DragCamera>().setXPos(stageButton4.gameObject.transform.position.x);
		}
		else if(unlockedStages[2])
		{
			Camera.main.GetComponent<DragCamera>().setXPos(stageButton3.gameObject.transform.position.x);
		}
		else if(unlockedStages[1])
		{
			Camera.main.GetComponent<DragCamera>().setXPos(stageButton2.gameObject.transform.position.x);
		}
		else if(unlockedStages[0])
		{
			Camera.main.GetComponent<DragCamera>().setXPos(stageButton1.gameObject.transform.position.x);
		}
		
		// An unlock takes priority over a mastery and both over the buy popup. Touch stays
		// disabled until endUnlockAnimation or a popup flow ends it.
		if(newStageUnlockedId != 0)
		{
			// disable user input during the unlock
			touchEnabled = false;
			// The normal unlock path does not clear newStageUnlockedId straight away; dotAnimation
			// reads it later, and endUnlockAnimation or showBuyPopup resets it to 0.
			showStageUnlock();
		}
		else if(newStageMasteredId != 0)
		{
			// disable user input during the unlock
			touchEnabled = false;
			showStageMastered();
		}
		else if(showBuyPopUpAfterGame)
		{
			// showBuyPopup disables touch itself, so touchEnabled is not set on this branch.
			StartCoroutine(showBuyPopup(1));
		}
		else
		{
			// enable user input
			touchEnabled = true;
		}
	}
	
	void showStageMastered()
	{
		// Shows the button in its unlocked look without animation, then plays the mastery sequence
		// with no next stage, which ends after 6 seconds. A value outside 1 to 8 matches no case,
		// so nothing starts and touch stays disabled.
		switch (newStageMasteredId)
		{
		case 1:
			stageButton1.showUnlocked(false);
			showUnlockAnimation(stageButton1, null, 1);
			break;
		case 2:
			stageButton2.showUnlocked(false);
			showUnlockAnimation(stageButton2, null, 2);
			break;
		case 3:
			stageButton3.showUnlocked(false);
			showUnlockAnimation(stageButton3, null, 3);
			break;
		case 4:
			stageButton4.showUnlocked(false);
			showUnlockAnimation(stageButton4, null, 4);
			break;
		case 5:
			stageButton5.showUnlocked(false);
			showUnlockAnimation(stageButton5, null, 5);
			break;
		case 6:
			stageButton6.showUnlocked(false);
			showUnlockAnimation(stageButton6, null, 6);
			break;
		case 7:
			stageButton7.showUnlocked(false);
			showUnlockAnimation(stageButton7, null, 7);
			break;
		case 8:
			stageButton8.showUnlocked(false);
			showUnlockAnimation(stageButton8, null, 8);
			break;
		}
	}
	
	void showStageUnlock()
	{
		// Each case masters the stage before the new one and walks the dots to the new one. The
		// last argument is the dot count that sets the camera move time: for 3 that is 5 dots, so
		// the move takes 5 * MapDot.animationDelay. Case 9 plays the mastery of stage 8 only.
		switch (newStageUnlockedId)
		{
		case 2:
			showUnlockAnimation(stageButton1, stageButton2, 1, 4);
			break;
		case 3:
			showUnlockAnimation(stageButton2, stageButton3, 2, 5);
			break;
		case 4:
			showUnlockAnimation(stageButton3, stageButton4, 3, 6);
			break;
		case 5:
			
			// Reached only after unlockFullVersion reloaded the map. Stage 4 was already mastered
			// earlier, so it skips the remix icon sequence and goes straight to the path.
			if(unlockFullVersionAfterLastFreeStage)
			{
				unlockFullVersionAfterLastFreeStage = false;
				showPathAnimation(stageButton4, stageButton5, 4, 5);
			}
			else
			{
				showUnlockAnimation(stageButton4, stageButton5, 4, 5);
			}
			break;
		case 6:
			// Id 1 is not handled here, since stage 1 is never the newly unlocked stage.
			showUnlockAnimation(stageButton5, stageButton6, 5, 5);
			break;
		case 7:
			showUnlockAnimation(stageButton6, stageButton7, 6, 4);
			break;
		case 8:
			showUnlockAnimation(stageButton7, stageButton8, 7, 7);
			break;
		case 9:
			showUnlockAnimation(stageButton8, null, 8);
			break;
		}
	}
	
	void showPathAnimation(StageButtonMap button1, StageButtonMap button2, int masteredId, float numDots = 0)
	{
		// Timeline with d = MapDot.animationDelay: the mastered full-version icon at 2 s, dots at
		// 3 s, the camera move from 3 s lasting numDots * d, the unlocked icon at 3 + numDots * d,
		// and input back at 4 + 4d. For stage 5 (numDots 5) the unlocked icon appears at 3 + 5d.
		float delay = 3;
		
		Camera.main.GetComponent<DragCamera>().setXPos(button1.gameObject.transform.position.x);
		
		// The mastered icon is set immediately, and the full-version variant replaces it after 2
		// seconds.
		button1.showIconMastered();
		
		StartCoroutine(showIconMasteredFullVersionUnlocked(button1, 2));
		StartCoroutine(showDotAnimation(delay));
		
		StartCoroutine(moveToNewStage(button2, numDots * MapDot.animationDelay, delay));
		
		StartCoroutine(endUnlockAnimation(4 + 4 * MapDot.animationDelay));
		StartCoroutine(showIconUnlocked(button2, numDots * MapDot.animationDelay + delay));
	}
	
	void showUnlockAnimation(StageButtonMap button1, StageButtonMap button2, int masteredId, float numDots = 0)
	{
		// All steps start at once as coroutines, each waiting for its own delay. Timeline:
		// mastered icon at 2 s, remix icon flight at 3 s, remix button unlock at 5 s, then either
		// the end at 6 s, the buy popup at 6 s, or dots at 6 s with input back at 7 + 4 *
		// MapDot.animationDelay.
		Camera.main.GetComponent<DragCamera>().setXPos(button1.gameObject.transform.position.x);
		
		
		// With no next stage the last-stage mastered look is used; this covers every
		// showStageMastered call and case 9.
		StartCoroutine(showIconMastered(button1, 2, button2 == null ? true: false));
		StartCoroutine(remixIconAnimation(masteredId, button1.transform.position, 3));
		StartCoroutine(showRemixUnlock(5));
		
		
		if(button2 == null)
		{
			StartCoroutine(endUnlockAnimation(6));
		}
		else
		{
			// if the new stage is the 5th, the full version should be unlocked, therefore
			// no new stage is unlocked
			if(newStageUnlockedId == 5 && !fullVersionUnlocked)
			{
				StartCoroutine(showBuyPopup(6));
			}
			else
			{
				float delay = 6;
		
				// The dots start at the same moment as the camera move, and both read
				// newStageUnlockedId before endUnlockAnimation clears it at 7 + 4d seconds, which
				// is always later than 6 seconds.
				StartCoroutine(showDotAnimation(delay));
		
				StartCoroutine(moveToNewStage(button2, numDots * MapDot.animationDelay, delay));
				
				StartCoroutine(endUnlockAnimation(7 + 4 * MapDot.animationDelay));
				StartCoroutine(showIconUnlocked(button2, numDots * MapDot.animationDelay + delay));
			}
		}
	}
	
	IEnumerator moveToNewStage(StageButtonMap button, float time, float delay)
	{
		yield return new WaitForSeconds(delay);
		// Reads the button position after the wait, so the pan targets where the button is at that
		// moment.
		Camera.main.GetComponent<DragCamera>().moveTo(button.gameObject.transform.position.x, time);
	}
	
	IEnumerator showBuyPopup(float delay)
	{
		yield return new WaitForSeconds(delay);
		
		// Clearing newStageUnlockedId here ends the unlock state, since no endUnlockAnimation runs
		// on this path.
		newStageUnlockedId = 0;
				
		// disable input until the popup has been closed
		touchEnabled = false;
		
		popUp3.show();
		
		showBuyPopUpAfterGame = false;
	}
	
	IEnumerator remixIconAnimation(int id, Vector3 buttonPosition, float delay)
	{
		yield return new WaitForSeconds(delay);
		
		// Turns the map button's world position into UI-camera space by subtracting the drag
		// camera's x and adding the UI camera's y, so the icon starts over the button as seen on
		// screen.
		Vector3 startPos = new Vector3(buttonPosition.x + dragCamera.gameObject.transform.position.x * -1, buttonPosition.y + uiCamera.gameObject.transform.position.y, buttonPosition.z);
		Vector3 endPos;
		
		// The icon lands left of the remix button for id 1, on it for id 2, and 1.41 units right
		// of it for any other id. Stage 4 therefore ends at x + 1.41.
		if(id == 1) 	endPos = new Vector3(remixButton.gameObject.transform.position.x - 1.41f, remixButton.gameObject.transform.position.y, remixButton.gameObject.transform.position.z);
		else if(id == 2)endPos = new Vector3(remixButton.gameObject.transform.position.x, remixButton.gameObject.transform.position.y, remixButton.gameObject.transform.position.z);
		else            endPos = new Vector3(remixButton.gameObject.transform.position.x + 1.41f, remixButton.gameObject.transform.position.y, remixButton.gameObject.transform.position.z);
		
		remixUnlockIcon.showUnlockAnimation(id, startPos, endPos);
	}
	
	IEnumerator showRemixUnlock(float delay)
	{
		// Runs before the wait, so the remix button is put into its pre-unlock state at the moment
		// the sequence starts.
		remixButton.prepareUnlockAnimation();
		
		yield return new WaitForSeconds(delay);
		
		remixButton.unlockAnimation();
	}
	
	IEnumerator showIconMastered(StageButtonMap button, float delay, bool isLastStage = false)
	{
		yield return new WaitForSeconds(delay);
		
		if(!isLastStage)
		{
			button.showMastered();
		}
		else
		{
			button.showMasteredLastStage();
		}
	}
	
	IEnumerator showIconMasteredFullVersionUnlocked(StageButtonMap button, float delay)
	{
		yield return new WaitForSeconds(delay);
		
		button.showMasteredFullVersionUnlocked();
	}
	
	IEnumerator showIconUnlocked(StageButtonMap button, float delay)
	{
		yield return new WaitForSeconds(delay);
		
		button.showUnlocked(true);
	}
	
	IEnumerator showDotAnimation(float delay)
	{
		yield return new WaitForSeconds(delay);
		
		dotAnimation();
	}
	
	IEnumerator endUnlockAnimation(float delay)
	{
		// Clearing both ids here means a later reload of the scene does not replay the same
		// animation.
		yield return new WaitForSeconds(delay);
		
		newStageUnlockedId = 0;
		newStageMasteredId = 0;
		
		// enable user input again
		touchEnabled = true;
	}
		
	void dotAnimation()
	{
		// Every object tagged "MapDot" is told the same value, newStageUnlockedId - 2. For a new
		// stage 3 that is 1, and each dot decides from it whether and how to animate.
		GameObject[] gos = GameObject.FindGameObjectsWithTag("MapDot");
			
		foreach (GameObject go in gos)
		{
			go.GetComponent<MapDot>().showAnimation(newStageUnlockedId - 2);
		}
	}
	
	private void getUserData()
	{
		for(int i=0; i<UnlockedStagesPlayerPrefs.Length; i++)
		{
			// Any nonzero stored value counts as true and a missing key reads as 0, so a new
			// player has no stage unlocked here.
			unlockedStages[i] = PlayerPrefs.GetInt(UnlockedStagesPlayerPrefs[i]) == 0 ? false : true;
		}
		
		for(int i=0; i<MasteredStagesPlayerPrefs.Length; i++)
		{
			masteredStages[i] = PlayerPrefs.GetInt(MasteredStagesPlayerPrefs[i]) == 0 ? false : true;
		}
		
		// Unlike the stage flags, only exactly 1 counts as unlocked.
		fullVersionUnlocked = PlayerPrefs.GetInt("fullVersionUnlocked") == 1 ? true : false;
		remixScore = PlayerPrefs.GetInt("remixScore");
	}
	
	void Update()
	{
		// Only touch platforms are handled, and only the first touch's Began and Ended phases
		// reach checkTouch; moves and other phases are ignored, as is input on any other platform.
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			if(Input.touchCount > 0)
			{
				if(Input.GetTouch(0).phase == TouchPhase.Began)
				{
					checkTouch(Input.GetTouch(0).position, Input.GetTouch(0).phase);
				}
				else if(Input.GetTouch(0).phase == TouchPhase.Ended)
				{
					checkTouch(Input.GetTouch(0).position, Input.GetTouch(0).phase);
				}
			}
		}
		else if(Application.platform == RuntimePlatform.OSXEditor)
		{
			
		}
	}
	
	private void addOffset(GameObject go, float offsetX, float offsetY)
	{
		go.transform.position = new Vector3(go.transform.position.x + offsetX, go.transform.position.y + offsetY, go.transform.position.z);
	}
	
	private void setupPositions()
	{
		// ScreenPlacement snaps each anchor to a corner or edge of the UI camera's view, and
		// addOffset then pulls it inward by fixed world units. The objects placed after it are
		// positioned relative to these anchors, so the anchors must be placed first.
		backButton.transform.ScreenPlacement(ScreenPosition.UpperLeft, uiCamera);
		addOffset(backButton, 0.8f, -0.8f);
		
		this.achievementsButton.transform.ScreenPlacement(ScreenPosition.UpperRight, uiCamera);
		addOffset(achievementsButton, -0.8f, -0.8f);
	
		this.title.transform.ScreenPlacement(ScreenPosition.UpperMiddle, uiCamera);
		addOffset(title, 0f, -0.8f);
		
		this.unlockButtonAndroidHolder.transform.ScreenPlacement(ScreenPosition.LowerRight, uiCamera);
		addOffset(unlockButtonAndroidHolder, -1.84f, 1.22f);
		
		// Restore and purchase sit relative to the android unlock holder: restore 0.605 units
		// below it, purchase 2.2 units left of it and 0.22 units below.
		this.restoreButton.transform.position = new Vector3(unlockButtonAndroidHolder.transform.position.x, unlockButtonAndroidHolder.transform.position.y - 0.605f, unlockButtonAndroidHolder.transform.position.z);
		this.purchaseButton.transform.position = new Vector3(unlockButtonAndroidHolder.transform.position.x - 2.2f, unlockButtonAndroidHolder.transform.position.y - 0.22f, unlockButtonAndroidHolder.transform.position.z);
		
		this.leaderboardButton.transform.position = new Vector3(achievementsButton.transform.position.x - 1f, achievementsButton.transform.position.y, achievementsButton.transform.position.z);
		
		this.remixButtonGO.transform.ScreenPlacement(ScreenPosition.LowerLeft, uiCamera);
		addOffset(remixButtonGO, 2.605f, 1.425f);
		
		this.facebookButton.transform.position = new Vector3(remixButtonGO.transform.position.x + 2.8f, remixButtonGO.transform.position.y + 0.54f, remixButtonGO.transform.position.z);
		this.twitterButton.transform.position = new Vector3(remixButtonGO.transform.position.x + 2.8f, remixButtonGO.transform.position.y - 0.62f, remixButtonGO.transform.position.z);
		
		// The score text is a GUIText placed in pixels, so the remix button's world position is
		// projected to screen coordinates to line it up.
		Vector3 v = uiCamera.WorldToScreenPoint(remixButtonGO.transform.position);
		GameObject.Find("scoreText").guiText.pixelOffset = new Vector2(v.x, v.y);
		
		if(fullVersionUnlocked)
		{
			unlockButton.SetActive(false);
			restoreButton.SetActive(false);
			purchaseButton.SetActive(false);
		}
		
		// The share buttons appear only once stage 3 is mastered and a nonzero remix score exists.
		if(!masteredStages[2] || remixScore == 0)
		{ 
			facebookButton.SetActive(false);
			twitterButton.SetActive(false);
		}
		
		popUp1.hide();
		popUp2.hide();
		popUp3.hide();
		popUp4.hide();
	}
	
	private void checkTouch(Vector2 pos, TouchPhase phase)
	{
		// Returning here also leaves touchedButton unchanged, so while input is disabled no press
		// is recorded or released.
		if(!touchEnabled)
		{
			return;
		}
		
		// While scrolling, a touch only clears the pressed looks of both button sets; resetButtons
		// clears isScrolling, so the next touch is handled normally.
		if(isScrolling)
		{
			this.resetButtons();
			this.resetButtonsUI();
			return;
		}
		
		// First pass: hit-test the map through the main camera. A second pass below repeats the
		// test through the UI camera, and both passes share touchedButton.
		Vector3 worldPos = Camera.main.ScreenToWorldPoint(pos);
		Vector2 touchPos = new Vector2(worldPos.x, worldPos.y);
		Collider2D hit = Physics2D.OverlapPoint(touchPos);
		
		if(hit)
		{
			if(phase == TouchPhase.Began)
			{
				touchedButton = hit.transform.gameObject.name;
			}
			
			if(phase == TouchPhase.Ended)
			{
				// A release over a different map object than the one pressed clears all pressed
				// looks, and the switch below then fires no action because the names differ.
				if(touchedButton != hit.transform.gameObject.name)
				{
					resetButtons();
				}
			}
			
			// During the tutorial only the overlay reacts, and it acts as stage 1.
			if(isFirstTimer && hit.transform.gameObject.name != "firsttimerOverlay")
			{
				return;
			}
			
			switch(hit.transform.gameObject.name)
			{
			case "stageButton1":
			case "firsttimerOverlay":
				if(phase == TouchPhase.Began)
				{
					stageButton1.pressButton();
				}
				else if(phase == TouchPhase.Ended)
				{
					stageButton1.resetButton();
					
					if(touchedButton == hit.transform.gameObject.name)
					{
						// Fires on release only. stageSelected either loads the game or opens a
						// popup, and the event name below is sent only when the stage is playable.
						stageSelected(1, stageButton1.stageUnlocked());
						if(stageButton1.stageUnlocked())
						{
							GA.API.Design.NewEvent("Stages:Cliff");
						}
					}
				}
				break;
				
			case "stageButton2":
				if(phase == TouchPhase.Began)
				{
					stageButton2.pressButton();
				}
				else if(phase == TouchPhase.Ended)
				{
					stageButton2.resetButton();
					
					if(touchedButton == hit.transform.gameObject.name)
					{
						stageSelected(2, stageButton2.stageUnlocked());
						if(stageButton2.stageUnlocked())
						{
							GA.API.Design.NewEvent("Stages:Dojo");
						}
					}
				}
				break;
				
			case "stageButton3":
				if(phase == TouchPhase.Began)
				{
					stageButton3.pressButton();
				}
				else if(phase == TouchPhase.Ended)
				{
					stageButton3.resetButton();
					
					if(touchedButton == hit.transform.gameObject.name)
					{
						stageSelected(3, stageButton3.stageUnlocked());
						if(stageButton3.stageUnlocked())
						{
							GA.API.Design.NewEvent("Stages:Volcano");
						}
					}
				}
				break;
				
			case "stageButton4":
				if(phase == TouchPhase.Began)
				{
					stageButton4.pressButton();
				}
				else if(phase == TouchPhase.Ended)
				{
					stageButton4.resetButton();
					
					if(touchedButton == hit.transform.gameObject.name)
					{
						stageSelected(4, stageButton4.stageUnlocked());
						if(stageButton4.stageUnlocked())
						{
							GA.API.Design.NewEvent("Stages:Sumo");
						}
					}
				}
				break;
				
			case "stageButton5":
				if(phase == TouchPhase.Began)
				{
					stageButton5.pressButton();
				}
				else if(phase == TouchPhase.Ended)
				{
					stageButton5.resetButton();
					
					if(touchedButton == hit.transform.gameObject.name)
					{
						stageSelected(5, stageButton5.stageUnlocked());
						if(stageButton5.stageUnlocked())
						{
							GA.API.Design.NewEvent("Stages:Lake");
						}
					}
				}
				break;
				
			case "stageButton6":
				if(phase == TouchPhase.Began)
				{
					stageButton6.pressButton();
				}
				else if(phase == TouchPhase.Ended)
				{
					stageButton6.resetButton();
					
					if(touchedButton == hit.transform.gameObject.name)
					{
						stageSelected(6, stageButton6.stageUnlocked());
						if(stageButton6.stageUnlocked())
						{
							GA.API.Design.NewEvent("Stages:Mountain");
						}
					}
				}
				break;
				
			case "stageButton7":
				if(phase == TouchPhase.Began)
				{
					stageButton7.pressButton();
				}
				else if(phase == TouchPhase.Ended)
				{
					stageButton7.resetButton();
					
					if(touchedButton == hit.transform.gameObject.name)
					{
						stageSelected(7, stageButton7.stageUnlocked());
						if(stageButton7.stageUnlocked())
						{
							GA.API.Design.NewEvent("Stages:Train");
						}
					}
				}
				break;
				
			case "stageButton8":
				if(phase == TouchPhase.Began)
				{
					stageButton8.pressButton();
				}
				else if(phase == TouchPhase.Ended)
				{
					stageButton8.resetButton();
					
					if(touchedButton == hit.transform.gameObject.name)
					{
						stageSelected(8, stageButton8.stageUnlocked());
						if(stageButton8.stageUnlocked())
						{
							GA.API.Design.NewEvent("Stages:Liberty");
						}
					}
				}
				break;
			default:
				// Any other map collider, such as a dot or the background, clears the pressed
				// looks.
				resetButtons();
				break;
			}
		}
		else
		{
			if(!hit) resetButtons();
		}
		
		// Second pass through the UI camera. It runs even after a map hit, so a single touch can
		// reach both passes.
		Vector3 uiWorldPos = uiCamera.ScreenToWorldPoint(pos);
		Vector2 uiTouchPos = new Vector2(uiWorldPos.x, uiWorldPos.y);
		Collider2D uiHit = Physics2D.OverlapPoint(uiTouchPos);
		
		if(uiHit) // UI Button touched
		{
			// First-timers cannot use any UI button; the earlier pass has already handled the
			// overlay.
			if(isFirstTimer)
			{
				return;
			}
			
			if(phase == TouchPhase.Began)
			{
				touchedButton = uiHit.transform.gameObject.name;
			}
			
			if(phase == TouchPhase.Ended)
			{
				if(touchedButton != uiHit.transform.gameObject.name)
				{
					resetButtonsUI();
				}
			}
			
			switch(uiHit.transform.gameObject.name)
			{
			case "share_facebook_btn":
				if(phase == TouchPhase.Began)
				{
					// Pressed buttons are tinted to 70 percent grey on touch begin and restored to
					// white on release, whether or not the action fires.
					uiHit.transform.gameObject.GetComponent<SpriteRenderer>().color = new Color(0.7f, 0.7f, 0.7f, 1);
				}
				else if(phase == TouchPhase.Ended)
				{
					uiHit.transform.gameObject.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1);
					
					if(touchedButton == uiHit.transform.gameObject.name)
					{
						shareFacebook();
						GA.API.Design.NewEvent("Stages:RemixFB");
					}
				}
				break;
			case "share_twitter_btn":
				if(phase == TouchPhase.Began)
				{
					uiHit.transform.gameObject.GetComponent<SpriteRenderer>().color = new Color(0.7f, 0.7f, 0.7f, 1);
				}
				else if(phase == TouchPhase.Ended)
				{
					uiHit.transform.gameObject.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1);
					
					if(touchedButton == uiHit.transform.gameObject.name)
					{
						shareTwitter();
						GA.API.Design.NewEvent("Stages:RemixTwitter");
					}
				}
				break;
			case "ui_button_unlock":
			// Both unlock button names lead to the same purchase flow as the purchase button
			// below.
			case "ui_button_unlock_android":
				if(phase == TouchPhase.Began)
				{
					uiHit.transform.gameObject.GetComponent<SpriteRenderer>().color = new Color(0.7f, 0.7f, 0.7f, 1);
				}
				else if(phase == TouchPhase.Ended)
				{
					uiHit.transform.gameObject.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1);
					
					if(touchedButton == uiHit.transform.gameObject.name)
					{
						purchaseFullVersion();
						GA.API.Design.NewEvent("Stages:UnlockAllStages");
					}
				}
				break;
			case "ui_button_purchase":
				if(phase == TouchPhase.Began)
				{
					uiHit.transform.gameObject.GetComponent<SpriteRenderer>().color = new Color(0.7f, 0.7f, 0.7f, 1);
				}
				else if(phase == TouchPhase.Ended)
				{
					uiHit.transform.gameObject.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1);
					
					if(touchedButton == uiHit.transform.gameObject.name)
					{
						purchaseFullVersion();
						GA.API.Design.NewEvent("Stages:UnlockAllStages");
					}
				}
				break;
			case "ui_button_restore":
				if(phase == TouchPhase.Began)
				{
					uiHit.transform.gameObject.GetComponent<SpriteRenderer>().color = new Color(0.7f, 0.7f, 0.7f, 1);
				}
				else if(phase == TouchPhase.Ended)
				{
					uiHit.transform.gameObject.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1);
					
					if(touchedButton == uiHit.transform.gameObject.name)
					{
						restorePurchase();
					}
				}
				break;
			case "ui_button_back":
				if(phase == TouchPhase.Began)
				{
					uiHit.transform.gameObject.GetComponent<SpriteRenderer>().color = new Color(0.7f, 0.7f, 0.7f, 1);
				}
				else if(phase == TouchPhase.Ended)
				{
					uiHit.transform.gameObject.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1);
					
					if(touchedButton == uiHit.transform.gameObject.name)
					{
						backToStartScreen();
					}
				}
				break;
			case "ui_button_achievements":
				if(phase == TouchPhase.Began)
				{
					uiHit.transform.gameObject.GetComponent<SpriteRenderer>().color = new Color(0.7f, 0.7f, 0.7f, 1);
				}
				else if(phase == TouchPhase.Ended)
				{
					uiHit.transform.gameObject.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1);
					
					if(touchedButton == uiHit.transform.gameObject.name)
					{
						// GlobalData.isAmazonStore picks the overlay provider: if that service is
						// not ready, its sign-in page opens instead of the overlay.
						if(GlobalData.isAmazonStore)
						{
							if(AGSClient.IsServiceReady())
							{
								AGSAchievementsClient.ShowAchievementsOverlay();
							}
							else
							{
								AGSClient.ShowSignInPage();
							}
						}
						else
						{
							GooglePlayManager.instance.showAchievementsUI();
						}
					}
				}
				break;
			case "ui_button_leaderboard":
				if(phase == TouchPhase.Began)
				{
					uiHit.transform.gameObject.GetComponent<SpriteRenderer>().color = new Color(0.7f, 0.7f, 0.7f, 1);
				}
				else if(phase == TouchPhase.Ended)
				{
					uiHit.transform.gameObject.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1);
					
					if(touchedButton == uiHit.transform.gameObject.name)
					{
						if(GlobalData.isAmazonStore)
						{
							if(AGSClient.IsServiceReady())
							{
								AGSLeaderboardsClient.ShowLeaderboardsOverlay();
							}
							else
							{
								AGSClient.ShowSignInPage();
							}
						}
						else
						{
							GooglePlayManager.instance.showLeaderBoardById(AchievementManager.RemixLeaderboard);
						}
					}
				}
				break;
			case "remixButton":
				
				if(phase == TouchPhase.Began)
				{
					remixButton.pressButton();
				}
				
				if(phase == TouchPhase.Ended)
				{
					remixButton.resetButton();
					
					if(touchedButton == uiHit.transform.gameObject.name)
					{
						// Id 0 marks the remix mode; stageSelected opens popUp4 when remix is
						// still locked.
						stageSelected(0, remixButton.isUnlocked);
						if(remixButton.isUnlocked)
						{
							GA.API.Design.NewEvent("Stages:Remix");
						}
					}
				}
				break;
			default:
				resetButtonsUI();
				break;
			}
		}
		else
		{
			if(!uiHit) resetButtonsUI();
		}
	}

	/// <summary>
	/// Public hook for scrolling: clearing touchedButton means a press that started before the
	/// scroll cannot fire when it is released.
	/// </summary>
	public void mapScrolling()
	{
		resetButtons();
		touchedButton = string.Empty;
	}
	
	private void resetButtons()
	{	
		this.stageButton1.resetButton();
		this.stageButton2.resetButton();
		this.stageButton3.resetButton();
		this.stageButton4.resetButton();
		this.stageButton5.resetButton();
		this.stageButton6.resetButton();
		this.stageButton7.resetButton();
		this.stageButton8.resetButton();
		
		isScrolling = false;
	}

	private void resetButtonsUI()
	{
		isScrolling = false;
		
		this.facebookButton.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1);
		this.twitterButton.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1);
		this.backButton.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1);
		this.purchaseButton.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1);
		this.unlockButton.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1);
		this.restoreButton.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1);
		this.leaderboardButton.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1);
		this.achievementsButton.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1);
		this.remixButton.resetButton();	
	}
	
	private void shareFacebook()
	{
		// Sends the share text without the store link, together with
		// AndroidSocialManager.shareImageAppUrl.
		AndroidSocialManager.instance.FacebookPost(getShareTextNoLink(), AndroidSocialManager.shareImageAppUrl);
	}
	
	private void shareTwitter()
	{
		AndroidSocialManager.instance.TwitterPost(getShareText(), SharePicLoader.ShareApp, 0);
	}
	
	private string getShareText()
	{
		string appLink = GlobalData.platformIsIOS ? GlobalData.APP_LINK_IOS : GlobalData.APP_LINK_ANDROID;
		// Reads the score from PlayerPrefs again rather than the cached remixScore, then appends a
		// newline and the store link for the current platform.
		return GlobalData.SHARE_TEXT_REMIX_PART1 + PlayerPrefs.GetInt("remixScore") + GlobalData.SHARE_TEXT_REMIX_PART2 + "\n" + appLink;
	}
	
	private string getShareTextNoLink()
	{
		return GlobalData.SHARE_TEXT_REMIX_PART1 + PlayerPrefs.GetInt("remixScore") + GlobalData.SHARE_TEXT_REMIX_PART2;
	}
	
	public void purchaseFullVersion()
	{
		Debug.Log("purchaseFullVersion");
		
		// Input stays disabled after the call; nothing in this class turns it back on except
		// enableTouch or a scene reload.
		touchEnabled = false;
		PaymentManager.buyFullVersion();
	}
	
	private void restorePurchase()
	{	
		Debug.Log("restorePurchase");
		
		touchEnabled = false;
		PaymentManager.restore();
	}
	
	public static void unlockFullVersion()
	{
		// Returns early when the static flag is already set. The flag itself is not set here: the
		// scene reload triggers Awake, and getUserData then reads the stored 1.
		if(fullVersionUnlocked)
		{
			return;
		}
		
		PlayerPrefs.SetInt("fullVersionUnlocked", 1);
		
		// If stage 4 (index 3) is already mastered, the reloaded map plays the path animation to
		// stage 5 through showStageUnlock case 5.
		if(masteredStages[3])
		{
			newStageUnlockedId = 5;
			unlockFullVersionAfterLastFreeStage = true;
		}
		
		Application.LoadLevel("Map");
	}
	
	public void enableTouch()
	{
		touchEnabled = true;
	}
	
	public void stageSelected(int id, bool unlocked)
	{	
		// Locked choices open a popup with touch disabled. The remix mode opens popUp4; with the
		// full version, or for stages 1 to 4, popUp1 opens. For stages 5 to 8 without it, popUp3
		// opens if stages 1 to 4 are all mastered and popUp2 otherwise. For example, tapping
		// locked stage 6 with stages 1 to 4 mastered and no purchase opens popUp3.
		if(unlocked)
		{
			selectedStageId = id;
			Application.LoadLevel("Game");
		}
		else
		{
			if(id == 0)
			{
				touchEnabled = false;
				popUp4.show();
			}
			else if(fullVersionUnlocked)
			{
				touchEnabled = false;
				popUp1.show();
			}
			else if(id == 1 || id == 2 || id == 3 || id == 4)
			{
				touchEnabled = false;
				popUp1.show();
			}
			else if(id == 5 || id == 6 || id == 7 || id == 8)
			{
				touchEnabled = false;
				if(masteredStages[0] && masteredStages[1] && masteredStages[2] && masteredStages[3])
				{
					popUp3.show();
				}
				else
				{
					popUp2.show();
				}
			}
		}
	}
	
	void backToStartScreen()
	{
		Application.LoadLevel("StartScreen");
	}
}
