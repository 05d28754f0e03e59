/*
 * Runs one play session of a balancing game in the "Game" scene. Start calls init, which looks up
 * the stage, camera and UI objects, hides every stage, and calls startGame with
 * Map.selectedStageId. startGame either shows the tutorial or activates one stage, then calls
 * startCurrStage after a delay. Update then drives the timer and the monk-rotation achievement
 * checks. Falls reported through gameFailed lead to restartCurrStage. A countdown reaching zero
 * leads to win, showFinalScreen, showMastered and saveProgress. Delays use iTween.MoveTo on this
 * object as a timer whose onComplete names the next method, and the static counters keep their
 * values across scene reloads.
 */
using System.Collections;
using UnityEngine;

public class GameCore : MonoBehaviour {
  /// <summary>
  /// Set in Start to this component.
  /// </summary>
  public static GameCore instance = null;
  private const int sceneID = 2;
	/// <summary>
	/// Cleared in init and in restartCurrStage. When restartCurrStage finds it true, it takes the
	/// leaderboard path instead of restarting the stage.
	/// </summary>
	public static bool userHasNewHighscore;
	
	/// <summary>
	/// 0 means remix and 1 to 8 are the regular stages. showMastered also uses this value as an
	/// index into the Map arrays.
	/// </summary>
	public int currStageId;
	
	// Gameobjects
	private GameObject tutorialGO;
	private GameObject stage1GO;
	private GameObject stage2GO;
	private GameObject stage3GO;
	private GameObject stage4GO;
	private GameObject stage5GO;
	private GameObject stage6GO;
	private GameObject stage7GO;
	private GameObject stage8GO;
	private GameObject stageRemixGO;
	
	private GameObject gameUIGO;
	private GameObject finalScreenGO;
	
	// Classes
	private Tutorial tutorial;
	/// <summary>
	/// These public stage and camera fields are overwritten in init by scene lookups, so any values
	/// set in the Inspector are replaced.
	/// </summary>
	public StageCliff stage1;
	public StageDojo stage2;
	public StageVolcano stage3;
	public StageSumo stage4;
	public StagePond stage5;
	public StageMountain stage6;
	public StageTrain stage7;
	public StageLiberty stage8;
	private StageRemix stageRemix;
	
	public Camera finalScreenCamera;
	public Camera stageCliffCamera;
	public Camera stageDojoCamera;
	public Camera stageVolcanoCamera;
	public Camera stagePondCamera;
	public Camera stageMountainCamera;
	public Camera stageTrainCamera;
	public Camera stageSumoCamera;
	public Camera stageLibertyCamera;

	private GameUI gameUI;
	private FinalScreen finalScreen;
	private Pause pause;
	
	private bool gamePaused;
	/// <summary>
	/// The running stage: the tutorial, the remix stage or one of the eight stages. Every stage
	/// call in this class goes through this field.
	/// </summary>
	private StageMaster currStage;
	/// <summary>
	/// Counts down from 30 on regular stages and up from 0 in remix. Update compares its ceiling
	/// against whole seconds.
	/// </summary>
	private float currStageTime;
	private float pauseStageTime;
	private bool gameStarted;
	/// <summary>
	/// Last whole-second value seen by Update, so currStage.timerUpdate fires once per change of
	/// the ceiling rather than every frame.
	/// </summary>
	private int timeChangeHelper;

	/// <summary>
	/// Phone zoom values. Sumo and Liberty cameras get their own y offsets, and cameraPosMastered
	/// is the target of moveCameraUp.
	/// </summary>
	private float cameraSizeZoom = 5;
	private Vector3 cameraPosZoom = new Vector3(0, -0.4f, -10);
	private Vector3 cameraPosMastered = new Vector3(0, 0.3f, -10);
	private Vector3 cameraPosZoomSumo = new Vector3(0, 0.13f, -10);
	private Vector3 cameraPosZoomLiberty = new Vector3(0, 0.1f, -10);

  /// <summary>
  /// State for the eased camera move. moveCameraUp sets these fields and zoomingCameraIn reads them
  /// each frame.
  /// </summary>
  private bool zoomCameraIn;
  private float cameraStartTime;
  private float cameraJourneyLength;
  /// <summary>
  /// Set once the monk tilts 60 degrees or more. Cleared by startGame, gameFailed and
  /// restartCurrStage.
  /// </summary>
  private bool nearFall;
  /// <summary>
  /// fallCounter counts falls in this stage session and drives the first-try flags in win.
  /// fallCounterGlobal is static, survives scene reloads, and is zeroed only by win.
  /// </summary>
  private int fallCounter;
  private static int fallCounterGlobal;
  private float perfectBalancedCounter;
  private float unbalancedCounter;
  public int jumpCounter;
  /// <summary>
  /// Static, so remix plays keep counting across scene reloads until the process ends.
  /// </summary>
  private static int playRemixCounter;

  private void Start() {
    // GetComponent on this object's GameCore returns this component here, giving other code a
    // static handle to it.
    instance = (GameCore)gameObject.GetComponent(typeof(GameCore));
    init();
  }

  private void OnLevelWasLoaded(int level) {
  }

	/// <summary>
	/// Every lookup must happen before the SetActive(false) calls below, because GameObject.Find
	/// only returns active objects. Stages are found as children of this object by path, while the
	/// remix stage, cameras and UI are found by name alone.
	/// </summary>
	private void init() {
		gameStarted = false;
		gamePaused = false;

		tutorialGO = GameObject.Find(name + "/Tutorial");
		tutorial = (Tutorial)tutorialGO.GetComponent(typeof(Tutorial));

		stage1GO = GameObject.Find(name + "/StageCliff");
		stage1 = (StageCliff)stage1GO.GetComponent(typeof(StageCliff));

		stage2GO = GameObject.Find(name + "/StageDojo");
		stage2 = (StageDojo)stage2GO.GetComponent(typeof(StageDojo));

		stage3GO = GameObject.Find(name + "/StageVolcano");
		stage3 = (StageVolcano)stage3GO.GetComponent(typeof(StageVolcano));

		stage4GO = GameObject.Find(name + "/StageSumo");
		stage4 = (StageSumo)stage4GO.GetComponent(typeof(StageSumo));

		stage5GO = GameObject.Find(name + "/StagePond");
		stage5 = (StagePond)stage5GO.GetComponent(typeof(StagePond));

		stage6GO = GameObject.Find(name + "/StageMountain");
		stage6 = (StageMountain)stage6GO.GetComponent(typeof(StageMountain));

		stage7GO = GameObject.Find(name + "/StageTrain");
		stage7 = (StageTrain)stage7GO.GetComponent(typeof(StageTrain));
		
		stage8GO = GameObject.Find(name + "/StageLiberty");
		stage8 = (StageLiberty)stage8GO.GetComponent(typeof(StageLiberty));
		
		stageRemixGO = GameObject.Find("StageRemix");
		stageRemix = (StageRemix)stageRemixGO.GetComponent(typeof(StageRemix));

		finalScreenCamera = GameObject.Find("FinalScreenCamera").GetComponent<Camera>();
		stageCliffCamera = GameObject.Find("StageCliffCamera").GetComponent<Camera>();
		stageDojoCamera = GameObject.Find("StageDojoCamera").GetComponent<Camera>();
		stageVolcanoCamera = GameObject.Find("StageVolcanoCamera").GetComponent<Camera>();
		stagePondCamera = GameObject.Find("StagePondCamera").GetComponent<Camera>();
		stageMountainCamera = GameObject.Find("StageMountainCamera").GetComponent<Camera>();
		stageTrainCamera = GameObject.Find("StageTrainCamera").GetComponent<Camera>();
		stageSumoCamera = GameObject.Find("StageSumoCamera").GetComponent<Camera>();
		stageLibertyCamera = GameObject.Find("StageLibertyCamera").GetComponent<Camera>();
		
		gameUIGO = GameObject.Find("GameUI");
		gameUI = (GameUI)gameUIGO.GetComponent(typeof(GameUI));

		finalScreenGO = GameObject.Find("FinalScreen");
		finalScreen = (FinalScreen)finalScreenGO.GetComponent(typeof(FinalScreen));
		// finalScreen and gameUI are initialised here, once per scene load, before startGame calls
		// finalScreen.hide and gameUI.showStart.
		finalScreen.init();

		pause = (Pause)GameObject.Find("Pause").GetComponent(typeof(Pause));

		gameUI.init();

		// Disable all stages
    tutorialGO.SetActive(false);
    stage1GO.SetActive(false);
    stage2GO.SetActive(false);
    stage3GO.SetActive(false);
    stage4GO.SetActive(false);
    stage5GO.SetActive(false);
    stage6GO.SetActive(false);
    stage7GO.SetActive(false);
    stage8GO.SetActive(false);
    stageRemixGO.SetActive(false);

		userHasNewHighscore = false;

		// Map.selectedStageId picks the stage, so the Map scene must set it before loading this
		// scene.
		startGame(Map.selectedStageId);
	}

	/// <summary>
	/// Moves every camera to the zoomed position and size. Sumo and Liberty use their own y
	/// offsets. The UI buttons are then repositioned to match.
	/// </summary>
	public void zoomInForPhone() {
		Camera.main.transform.position = cameraPosZoom;
		Camera.main.orthographicSize = cameraSizeZoom;

		finalScreenCamera.transform.position = cameraPosZoom;
		finalScreenCamera.orthographicSize = cameraSizeZoom;

		stageCliffCamera.transform.position = cameraPosZoom;
		stageCliffCamera.orthographicSize = cameraSizeZoom;

		stageDojoCamera.transform.position = cameraPosZoom;
		stageDojoCamera.orthographicSize = cameraSizeZoom;

		stageVolcanoCamera.transform.position = cameraPosZoom;
		stageVolcanoCamera.orthographicSize = cameraSizeZoom;

		stagePondCamera.transform.position = cameraPosZoom;
		stagePondCamera.orthographicSize = cameraSizeZoom;

		stageMountainCamera.transform.position = cameraPosZoom;
		stageMountainCamera.orthographicSize = cameraSizeZoom;

		stageTrainCamera.transform.position = cameraPosZoom;
		stageTrainCamera.orthographicSize = cameraSizeZoom;

		stageSumoCamera.transform.position = cameraPosZoomSumo;
		stageSumoCamera.orthographicSize = cameraSizeZoom;

		stageLibertyCamera.transform.position = cameraPosZoomLiberty;
		stageLibertyCamera.orthographicSize = cameraSizeZoom;

		gameUI.updateButtonPos();
	}

	/// <summary>
	/// Disabling this component and the stage components stops their Update calls. gamePaused also
	/// makes Update return early, and currStage, iTween, gameUI and finalScreen each get their own
	/// pause.
	/// </summary>
	public void pauseGame() {
		pause.show();
		gamePaused = true;
		currStage.pause();
		iTween.Pause(gameObject);
		iTween.Pause(gameUIGO);
		gameUI.pause();
		finalScreen.pause();

		// Disable
		enabled = false;
		stage1.enabled = false;
		stage2.enabled = false;
		stage3.enabled = false;
		stage4.enabled = false;
		stage5.enabled = false;
		stage6.enabled = false;
		stage7.enabled = false;
		stage8.enabled = false;
		stageRemix.enabled = false;
	}
	
	/// <summary>
	/// Mirrors pauseGame step for step, so anything added to one should be added to the other.
	/// </summary>
	public void resumeGame() {
		pause.hide();
		gamePaused = false;
		currStage.resume();
		iTween.Resume(gameObject);
		iTween.Resume(gameUIGO);
		gameUI.resume();
		finalScreen.resume();
		
		// Enable
		enabled = true;
		stage1.enabled = true;
		stage2.enabled = true;
		stage3.enabled = true;
		stage4.enabled = true;
		stage5.enabled = true;
		stage6.enabled = true;
		stage7.enabled = true;
		stage8.enabled = true;
		stageRemix.enabled = true;
	}

  public void showRemixScore() {
    gameUI.showRemixScore();
  }
	
	/// <summary>
	/// Makes the tutorial the current stage. It only starts when startTutorial runs after
	/// startGame's one-second delay.
	/// </summary>
	private void showTutorial() {
		tutorialGO.SetActive(true);
		currStage = tutorial;
	}
	
	private void startTutorial() {
		currStage.startGame();
	}
	
	/// <summary>
	/// Storing tutorialDone = 1 makes the next startGame skip the tutorial. After the 0.5 s fade,
	/// the Game scene reloads and init runs again from scratch.
	/// </summary>
	public void startAfterTutorial() {
		PlayerPrefs.SetInt("tutorialDone", 1);
		
		gameUI.fadeOut();
		iTween.MoveTo(gameObject, iTween.Hash("time", 0.5f, "easeType", "linear", "onComplete", "reloadGame", "onCompleteTarget", gameObject));
	}
	
	private void reloadGame() {
		Application.LoadLevel("Game");
	}
	
	/// <summary>
	/// Resets the per-session counters and hides every stage before activating exactly one. Remix
	/// counts a play each time it is entered here. Ids outside 0 to 8 match no switch case.
	/// </summary>
	private void startGame(int id) {
		currStageId = id;
		nearFall = false;
		fallCounter = 0;
		perfectBalancedCounter = 0;
    unbalancedCounter = 0;
    jumpCounter = 0;

    if (currStageId == 0) {
      countPlayRemix();
    }

		tutorialGO.SetActive(false);
		stage1GO.SetActive(false);
		stage2GO.SetActive(false);
		stage3GO.SetActive(false);
		stage4GO.SetActive(false);
		stage5GO.SetActive(false);
		stage6GO.SetActive(false);
		stage7GO.SetActive(false);
		stage8GO.SetActive(false);
		stageRemixGO.SetActive(false);
		
		// Zooming happens before any stage camera is raised, so the chosen camera starts from the
		// phone position.
		if (GlobalData.deviceIsPhone) {
			zoomInForPhone();
		}
		
		finalScreen.hide();

		// PlayerPrefs.GetInt returns 0 for a missing key. On a fresh install the tutorial
		// therefore runs and the switch below is skipped.
		if (PlayerPrefs.GetInt("tutorialDone") == 0) {
			showTutorial();
			iTween.MoveTo(gameObject, iTween.Hash("time", 1f, "easeType", "linear", "onComplete", "startTutorial", "onCompleteTarget", gameObject));
			return;
		}

		switch(currStageId) {
			// Remix does not call moveCameraToTop, so the stage camera depths are left as they
			// were.
			case 0: // Remix
				stageRemixGO.SetActive(true);
				currStage = stageRemix;
				break;
			case 1:
				stage1GO.SetActive(true);
				currStage = stage1;
				moveCameraToTop(stageCliffCamera);
				break;
			case 2:
				stage2GO.SetActive(true);
				currStage = stage2;
				moveCameraToTop(stageDojoCamera);
				break;
			case 3:
				stage3GO.SetActive(true);
				currStage = stage3;
				moveCameraToTop(stageVolcanoCamera);
				break;
			case 4:
				stage4GO.SetActive(true);
				currStage = stage4;
				moveCameraToTop(stageSumoCamera);
				break;
			case 5:
				stage5GO.SetActive(true);
				currStage = stage5;
				moveCameraToTop(stagePondCamera);
				break;
			case 6:
				stage6GO.SetActive(true);
				currStage = stage6;
				moveCameraToTop(stageMountainCamera);
				break;
			case 7:
				stage7GO.SetActive(true);
				currStage = stage7;
				moveCameraToTop(stageTrainCamera);
				break;
			case 8:
				stage8GO.SetActive(true);
				currStage = stage8;
				moveCameraToTop(stageLibertyCamera);
				break;
		}

		gameUI.showStart();
		
		// 2.75 s lets the start message play before the timer begins in startCurrStage.
		iTween.MoveTo(gameObject, iTween.Hash("time", 2.75f, "easeType", "linear", "onComplete", "startCurrStage", "onCompleteTarget", gameObject));
	}

	/// <summary>
	/// A camera with a higher depth renders later, so depth 1 puts the chosen stage camera over all
	/// others at depth 0. The final screen camera is not changed.
	/// </summary>
	public void moveCameraToTop(Camera topCamera) {
		stageCliffCamera.depth = 0;
		stageDojoCamera.depth = 0;
		stageVolcanoCamera.depth = 0;
		stagePondCamera.depth = 0;
		stageMountainCamera.depth = 0;
		stageTrainCamera.depth = 0;
		stageSumoCamera.depth = 0;
		stageLibertyCamera.depth = 0;
		
		topCamera.depth = 1;
	}
	
	/// <summary>
	/// Setting timeChangeHelper one above the start value means the countdown fires timerUpdate on
	/// the first frame. For example, 30 gives a helper of 31, and ceil(30 - dt) = 30 differs from
	/// it. In remix, 0 gives a helper of 1, ceil(dt) = 1 matches it, and the first call comes when
	/// the time passes 1.
	/// </summary>
	private void startCurrStage() {

		if (currStageId == 0) { // Remix
			currStageTime = 0;
		} else {
			currStageTime = 30;
		}
		timeChangeHelper = (int)currStageTime + 1;
		currStage.startGame();
		gameStarted = true;
	}
	
	/// <summary>
	/// Called when the monk falls. Falls are counted only on regular stages: 10 in this session, or
	/// 10 to 50 in steps of 10 across sessions, trigger achievements.
	/// </summary>
	public void gameFailed() {
		perfectBalancedCounter = 0;
		unbalancedCounter = 0;
		nearFall = false;
		
		if (currStageId != 0) {
			fallCounter++;
			if (fallCounter == 10)
				AchievementManager.instance.updateAchievement(AchievementManager.AJugFillsDropByDrop, 1, true);
			
			fallCounterGlobal++;
			
			if (fallCounterGlobal == 10)
				AchievementManager.instance.updateAchievement(AchievementManager.YouGotHeartKid, 1, true);
			else if (fallCounterGlobal == 20)
				AchievementManager.instance.updateAchievement(AchievementManager.TakeABreakDrinkSomeTea, 1, true);
			
			if (fallCounterGlobal == 30)
				AchievementManager.instance.updateAchievement(AchievementManager.NoRageQuitForYou, 1, true);
			
			if (fallCounterGlobal == 40)
				AchievementManager.instance.updateAchievement(AchievementManager.OkayNowWereImpressed, 1, true);
			
			if (fallCounterGlobal == 50)
				AchievementManager.instance.updateAchievement(AchievementManager.TooSoonToQuit, 1, true);
			
			// currStageTime here is the remaining countdown. A ceiling below 5 means 4 or fewer
			// seconds were left, and a ceiling of 1 means the fall came in the last second.
			if (Mathf.Ceil(currStageTime) < 5)
				AchievementManager.instance.updateAchievement(AchievementManager.FallSevenTimesStandUpEight, 1, true);
			
			if (Mathf.Ceil(currStageTime) == 1)
				AchievementManager.instance.updateAchievement(AchievementManager.AndThenThereWasOne, 1, true);
		}

    // Stage 5 reports as "Lake" in these events, the same name used for its first-try key in win.
    switch(currStageId) {
      case 0: // Remix
        GA.API.Design.NewEvent("Remix:Lost");
        break;
      case 1:
        GA.API.Design.NewEvent("Cliff:Lost");
        break;
      case 2:
        GA.API.Design.NewEvent("Dojo:Lost");
        break;
      case 3:
        GA.API.Design.NewEvent("Volcano:Lost");
        break;
      case 4:
        GA.API.Design.NewEvent("Sumo:Lost");
        break;
      case 5:
        GA.API.Design.NewEvent("Lake:Lost");
        break;
      case 6:
        GA.API.Design.NewEvent("Mountain:Lost");
        break;
      case 7:
        GA.API.Design.NewEvent("Train:Lost");
        break;
      case 8:
        GA.API.Design.NewEvent("Liberty:Lost");
        break;
    }

		// Only remix is stopped here. Regular stages are reset later in restartCurrStage through
		// currStage.reset.
		if (currStageId == 0) { // Is it remix?
			currStage.stopGame();
		}

		MasterAudio.StopEverything();
		MasterAudio.PlaySound("slam");
		MasterAudio.FadeBusToVolume("loop1", 0, 0f);
		MasterAudio.FadeBusToVolume("loop2", 0, 0f);
		MasterAudio.FadeBusToVolume("loop3", 0, 0f);

		// Clearing gameStarted freezes the timer and rotation checks in Update during the
		// one-second delay before restartCurrStage.
		gameStarted = false;
    iTween.MoveTo(gameObject, iTween.Hash("delay", 1, "easeType", "linear", "onComplete", "restartCurrStage", "onCompleteTarget", gameObject));
  }

  /// <summary>
  /// After a remix new highscore, this stops on the highscore screen without scheduling
  /// startCurrStage. tapContinue then calls it again with the flag cleared, which takes the normal
  /// restart path.
  /// </summary>
  private void restartCurrStage() {
  	currStage.removeAllTweens();
		perfectBalancedCounter = 0;
		unbalancedCounter = 0;
		nearFall = false;

    if (userHasNewHighscore) {
      // The stored remix score is passed as progress to each belt achievement, with false as the
      // last argument instead of the true used for one-shot unlocks.
      float userNewScore = PlayerPrefs.GetInt("remixScore");
      AchievementManager.instance.updateLeaderboard(AchievementManager.RemixLeaderboard, PlayerPrefs.GetInt("remixScore"));
      if (GlobalData.isAmazonStore) {
        AchievementManager.instance.updateAchievement(AchievementManager.YellowBelt, userNewScore, false);
        AchievementManager.instance.updateAchievement(AchievementManager.OrangeBelt, userNewScore, false);
        AchievementManager.instance.updateAchievement(AchievementManager.GreenBelt, userNewScore, false);
        AchievementManager.instance.updateAchievement(AchievementManager.BlueBelt, userNewScore, false);
        AchievementManager.instance.updateAchievement(AchievementManager.PurpleBelt, userNewScore, false);
        AchievementManager.instance.updateAchievement(AchievementManager.BrownBelt, userNewScore, false);
        AchievementManager.instance.updateAchievement(AchievementManager.BlackBelt, userNewScore, false);
      }

      GA.API.Design.NewEvent("Remix:HighScore", userNewScore);
      // ForceSubmit sends the queued analytics events right away rather than waiting for the
      // queue.
      GA_Queue.ForceSubmit();
			MasterAudio.StopEverything();
			MasterAudio.PlaySound("epiphany");
			MasterAudio.PlaySound("game1");
			MasterAudio.FadeBusToVolume("loop1", 0.6f, 0.5f);
      userHasNewHighscore = false;
      gameUI.showNewHighscore();

    } else {
			// Each remix restart counts as another play, just as entering remix does in startGame.
			if (currStageId == 0) { // Is it remix?
				countPlayRemix();
			}

      currStage.reset();
      gameUI.showStart();
      // Same start message as startGame, but with a 2.5 s delay before startCurrStage.
      iTween.MoveTo(gameObject, iTween.Hash("delay", 2.5, "easeType", "linear", "onComplete", "startCurrStage", "onCompleteTarget", gameObject));
    }
  }

  /// <summary>
  /// The thresholds 10 through 50 each match once as the static counter rises. For example, the
  /// 20th remix play triggers the second achievement.
  /// </summary>
  private void countPlayRemix() {
    playRemixCounter++;
    Debug.Log("playRemixCounter: " + playRemixCounter);
    if (playRemixCounter == 10)
      AchievementManager.instance.updateAchievement(AchievementManager.TheWayOfTheMaster, 1, true);
    else if (playRemixCounter == 20)
      AchievementManager.instance.updateAchievement(AchievementManager.YoureOnARoll, 1, true);
    
    if (playRemixCounter == 30)
      AchievementManager.instance.updateAchievement(AchievementManager.MaybeTakeABreak, 1, true);
    
    if (playRemixCounter == 40)
      AchievementManager.instance.updateAchievement(AchievementManager.NeverGiveUp, 1, true);
    
    if (playRemixCounter == 50)
      AchievementManager.instance.updateAchievement(AchievementManager.SeemsImpossibleUntilItsDone, 1, true);
  }

	/// <summary>
	/// Only reached from Update when a regular stage's countdown reaches zero, so remix never wins.
	/// Clearing fallCounterGlobal restarts the cross-session fall milestones.
	/// </summary>
	private void win() {
		fallCounterGlobal = 0;
    switch(currStageId) {
      case 1:
        GA.API.Design.NewEvent("Cliff:Mastered");
        StartCoroutine(updateMasteredAchievementDelay(AchievementManager.CrazyCliffMaster));
        // A win with fallCounter at 0 means no fall in this session, and the flag is stored
        // permanently.
        if (fallCounter == 0)
          PlayerPrefs.SetInt("CliffFirstTry", 1);
        break;
      case 2:
        GA.API.Design.NewEvent("Dojo:Mastered");
        StartCoroutine(updateMasteredAchievementDelay(AchievementManager.DangerousDojoMaster));
        if (fallCounter == 0)
          PlayerPrefs.SetInt("DojoFirstTry", 1);
        break;
      case 3:
        GA.API.Design.NewEvent("Volcano:Mastered");
        StartCoroutine(updateMasteredAchievementDelay(AchievementManager.VenomousVolcanoMaster));
        if (fallCounter == 0)
          PlayerPrefs.SetInt("VolcanoFirstTry", 1);
        break;
      case 4:
        GA.API.Design.NewEvent("Sumo:Mastered");
        StartCoroutine(updateMasteredAchievementDelay(AchievementManager.SmashingSumoMaster));
        if (fallCounter == 0)
          PlayerPrefs.SetInt("SumoFirstTry", 1);
        break;
      case 5:
        GA.API.Design.NewEvent("Lake:Mastered");
        StartCoroutine(updateMasteredAchievementDelay(AchievementManager.PiranhaPondMaster));
        if (fallCounter == 0)
          PlayerPrefs.SetInt("LakeFirstTry", 1);
        break;
      case 6:
        GA.API.Design.NewEvent("Mountain:Mastered");
        StartCoroutine(updateMasteredAchievementDelay(AchievementManager.MegaMountainMaster));
        if (fallCounter == 0)
          PlayerPrefs.SetInt("MountainFirstTry", 1);
        break;
      case 7:
        GA.API.Design.NewEvent("Train:Mastered");
        StartCoroutine(updateMasteredAchievementDelay(AchievementManager.TreacherousTrainMaster));
        if (fallCounter == 0)
          PlayerPrefs.SetInt("TrainFirstTry", 1);
        break;
      case 8:
        GA.API.Design.NewEvent("Liberty:Mastered");
        StartCoroutine(updateMasteredAchievementDelay(AchievementManager.LadyLibertyMaster));
        if (fallCounter == 0)
          PlayerPrefs.SetInt("LibertyFirstTry", 1);
        break;
    }

		// This all-eight check runs on every win. Once every first-try key is 1, each later win
		// requests the achievement again.
		if (PlayerPrefs.GetInt("CliffFirstTry") == 1 &&
				PlayerPrefs.GetInt("DojoFirstTry") == 1 &&
				PlayerPrefs.GetInt("VolcanoFirstTry") == 1 &&
				PlayerPrefs.GetInt("LakeFirstTry") == 1 &&
				PlayerPrefs.GetInt("MountainFirstTry") == 1 &&
				PlayerPrefs.GetInt("TrainFirstTry") == 1 &&
				PlayerPrefs.GetInt("SumoFirstTry") == 1 &&
				PlayerPrefs.GetInt("LibertyFirstTry") == 1) {
			StartCoroutine(updateMasteredAchievementDelay(AchievementManager.InvincibleMaster));
		}

		// The stage is stopped before gameWon is called, and the final screen appears one second
		// later.
		gameStarted = false;
		currStage.stopGame();
		currStage.gameWon();
		iTween.MoveTo(gameObject, iTween.Hash("delay", 1, "easeType", "linear", "onComplete", "showFinalScreen", "onCompleteTarget", gameObject));
	}

	/// <summary>
	/// Waits 4 seconds before the update. The coroutine runs on this component, so if the scene is
	/// left within those 4 seconds the update does not happen.
	/// </summary>
	private IEnumerator updateMasteredAchievementDelay(string[] id) {
		yield return new WaitForSeconds(4);
		AchievementManager.instance.updateAchievement(id, 1, true);
	}
	
	/// <summary>
	/// Restarts the music, hides the timer, and on phones places the final screen camera at the
	/// zoom position matching the stage's camera.
	/// </summary>
	private void showFinalScreen() {
		MasterAudio.StopEverything();
		MasterAudio.PlaySound("epiphany");
		MasterAudio.PlaySound("game1");
		MasterAudio.FadeBusToVolume("loop1", 0.6f, 0.5f);

		gameUI.hideTimer();

		if (currStageId == 8 && GlobalData.deviceIsPhone) {
			finalScreenCamera.transform.position = cameraPosZoomLiberty;
		} else if (currStageId == 4 && GlobalData.deviceIsPhone) {
			finalScreenCamera.transform.position = cameraPosZoomSumo;
		} else if (GlobalData.deviceIsPhone) {
			finalScreenCamera.transform.position = cameraPosZoom;
		}

		finalScreen.show(currStageId);
		showMastered();
	}
	
	/// <summary>
	/// masteredStages is read at currStageId - 1 and unlockedStages at currStageId. For stage 3
	/// these are masteredStages[2] and unlockedStages[3]. The new-stage ids are set only on the
	/// first clear, as judged by Map's arrays. saveProgress runs after these reads, and this method
	/// does not change Map's arrays.
	/// </summary>
	private void showMastered() {
		if (currStageId == 8) {
			gameUI.showMastered();
			if (!Map.masteredStages[currStageId - 1]) {
				Map.newStageUnlockedId = 9;
			}
		} else if (currStageId == 4 && !Map.fullVersionUnlocked) {
			gameUI.showMastered();
			if (!Map.masteredStages[currStageId - 1]) {
				Map.newStageUnlockedId = currStageId + 1;
			}
		} else if (!Map.unlockedStages[currStageId]) {
			gameUI.showUnlocked();
			Map.newStageUnlockedId = currStageId + 1;
		} else {
			gameUI.showMastered();
			if (!Map.masteredStages[currStageId - 1]) {
  			Map.newStageMasteredId = currStageId;
  		}
		}
		
		saveProgress(currStageId);
	}
	
	/// <summary>
	/// Writes the mastered key for the stage and the unlocked key for the next one. Stage 8 has no
	/// next stage, and id 0 writes nothing.
	/// </summary>
	private void saveProgress(int id) {
		switch(id) {
			case 1:
				PlayerPrefs.SetInt("cliffMastered", 1);
				PlayerPrefs.SetInt("dojoUnlocked", 1);
				break;
			case 2:
				PlayerPrefs.SetInt("dojoMastered", 1);
				PlayerPrefs.SetInt("volcanoUnlocked", 1);
				break;
			case 3:
				PlayerPrefs.SetInt("volcanoMastered", 1);
				PlayerPrefs.SetInt("sumoUnlocked", 1);
				break;
			case 4:
				PlayerPrefs.SetInt("sumoMastered", 1);
				PlayerPrefs.SetInt("pondUnlocked", 1);
				break;
			case 5:
				PlayerPrefs.SetInt("pondMastered", 1);
				PlayerPrefs.SetInt("mountainUnlocked", 1);
				break;
			case 6:
				PlayerPrefs.SetInt("mountainMastered", 1);
				PlayerPrefs.SetInt("trainUnlocked", 1);
				break;
			case 7:
				PlayerPrefs.SetInt("trainMastered", 1);
				PlayerPrefs.SetInt("libertyUnlocked", 1);
				break;
			case 8:
				PlayerPrefs.SetInt("libertyMastered", 1);
				break;
		}
	}
	
	/// <summary>
	/// The distance from (0, -0.4) to (0, 0.3) is 0.7. Update runs zoomingCameraIn each frame while
	/// zoomCameraIn is set.
	/// </summary>
	public void moveCameraUp() {
		cameraStartTime = Time.time;
		cameraJourneyLength = Vector3.Distance(cameraPosZoom, cameraPosMastered);
		zoomCameraIn = true;
	}
	
	/// <summary>
	/// At 1.5 units per second the fraction is elapsed * 1.5 / 0.7, reaching 1 after about 0.47 s.
	/// Mathf.SmoothStep clamps the fraction and eases both ends. Once the main camera's y reaches
	/// 0.3, the next call snaps every camera to the target and clears the flag. Each camera is
	/// lerped from its own zoom position, not from where it currently is.
	/// </summary>
	private void zoomingCameraIn() {
		if (Camera.main.transform.position.y < cameraPosMastered.y) {
			float distCovered = (Time.time - cameraStartTime) * 1.5f;
			float fracJourney = distCovered / cameraJourneyLength;
			Camera.main.transform.position = Vector3.Lerp(cameraPosZoom, cameraPosMastered, Mathf.SmoothStep(0, 1, fracJourney));
			
			if (currStageId == 8) {
				finalScreenCamera.transform.position = Vector3.Lerp(cameraPosZoomLiberty, cameraPosMastered, Mathf.SmoothStep(0, 1, fracJourney));
			} else if (currStageId == 4) {
				finalScreenCamera.transform.position = Vector3.Lerp(cameraPosZoomSumo, cameraPosMastered, Mathf.SmoothStep(0, 1, fracJourney));
			} else {
				finalScreenCamera.transform.position = Vector3.Lerp(cameraPosZoom, cameraPosMastered, Mathf.SmoothStep(0, 1, fracJourney));
			}
			
			stageCliffCamera.transform.position = Vector3.Lerp(cameraPosZoom, cameraPosMastered, Mathf.SmoothStep(0, 1, fracJourney));
			stageDojoCamera.transform.position = Vector3.Lerp(cameraPosZoom, cameraPosMastered, Mathf.SmoothStep(0, 1, fracJourney));
			stageVolcanoCamera.transform.position = Vector3.Lerp(cameraPosZoom, cameraPosMastered, Mathf.SmoothStep(0, 1, fracJourney));
			stagePondCamera.transform.position = Vector3.Lerp(cameraPosZoom, cameraPosMastered, Mathf.SmoothStep(0, 1, fracJourney));
			stageMountainCamera.transform.position = Vector3.Lerp(cameraPosZoom, cameraPosMastered, Mathf.SmoothStep(0, 1, fracJourney));
			stageTrainCamera.transform.position = Vector3.Lerp(cameraPosZoom, cameraPosMastered, Mathf.SmoothStep(0, 1, fracJourney));
			stageSumoCamera.transform.position = Vector3.Lerp(cameraPosZoomSumo, cameraPosMastered, Mathf.SmoothStep(0, 1, fracJourney));
			stageLibertyCamera.transform.position = Vector3.Lerp(cameraPosZoomLiberty, cameraPosMastered, Mathf.SmoothStep(0, 1, fracJourney));
		} else {
			Camera.main.transform.position = cameraPosMastered;
			finalScreenCamera.transform.position = cameraPosMastered;
			stageCliffCamera.transform.position = cameraPosMastered;
			stageDojoCamera.transform.position = cameraPosMastered;
			stageVolcanoCamera.transform.position = cameraPosMastered;
			stagePondCamera.transform.position = cameraPosMastered;
			stageMountainCamera.transform.position = cameraPosMastered;
			stageTrainCamera.transform.position = cameraPosMastered;
			stageSumoCamera.transform.position = cameraPosMastered;
			stageLibertyCamera.transform.position = cameraPosMastered;
			
			zoomCameraIn = false;
		}
		// Called every frame of the move, so the buttons follow the cameras.
		gameUI.updateButtonPos();
	}
	
	/// <summary>
	/// The camera move runs even when no stage is active, such as on the final screen. Timer and
	/// balance checks run only after startCurrStage sets gameStarted.
	/// </summary>
	private void Update() {
		if (gamePaused)
			return;
		
		if (zoomCameraIn)
			zoomingCameraIn();
		
		if (!gameStarted)
			return;
		
    if (currStageId == 0) { // Is it remix?
		  currStageTime += Time.deltaTime;
      gameUI.updateTimerRemix((int)Mathf.Ceil(currStageTime));
    } else {
      currStageTime -= Time.deltaTime;
		  gameUI.updateTimer((int)Mathf.Ceil(currStageTime), 30);
    }

		// Fires timerUpdate once each time the whole-second ceiling changes.
		if (timeChangeHelper != (int)Mathf.Ceil(currStageTime)) {
			timeChangeHelper = (int)Mathf.Ceil(currStageTime);
			currStage.timerUpdate();
		}

		// Remix doesn't has 30 seconds
		if (Mathf.Ceil(currStageTime) <= 0 && currStageId != 0) {
			win();
		}

    // Remix reads the static StageRemix.currMonkRotation. Other stages read the monk's z Euler
    // angle, which lies in 0 to 360.
    float monkRotation;
    if (currStageId == 0) { // Is it remix?
      monkRotation = StageRemix.currMonkRotation;
    } else {
      monkRotation = currStage.getMonk().transform.eulerAngles.z;
    }
		// Maps the angle to -180 to 180, so 350 becomes -10 and the absolute value measures tilt
		// either way.
		if (monkRotation > 180)
			monkRotation -= 360;
		
		if (Mathf.Abs(monkRotation) >= 60)
			nearFall = true;
		
		// nearFall is not cleared here. The call repeats every frame while the tilt stays under 25
		// after a near fall.
		if (nearFall && Mathf.Abs(monkRotation) < 25)
			AchievementManager.instance.updateAchievement(AchievementManager.PhewThatWasClose, 1, true);
		
		// Both counters need the condition to hold without a break, since any frame outside it
		// zeroes them. At exactly 10 degrees neither counter grows, and both reset.
		if (Mathf.Abs(monkRotation) < 10) {
			perfectBalancedCounter += Time.deltaTime;
			if (perfectBalancedCounter >= 10)
				AchievementManager.instance.updateAchievement(AchievementManager.Perfect10, 1, true);
		} else {
			perfectBalancedCounter = 0;
		}
		
		if (Mathf.Abs(monkRotation) > 10) {
			unbalancedCounter += Time.deltaTime;
			if (unbalancedCounter >= 10)
				AchievementManager.instance.updateAchievement(AchievementManager.SirHaveYouBeenDrinking, 1, true);
		} else {
			unbalancedCounter = 0;
		}
	}

  /// <summary>
  /// jumpCounter is reset only in startGame, so jumps add up across restarts within the same stage
  /// session.
  /// </summary>
  public void countJump() {
    jumpCounter++;
    if (jumpCounter == 30)
      AchievementManager.instance.updateAchievement(AchievementManager.HumanPogoStick, 1, true);
  }

  /// <summary>
  /// Logs the continue event for the stage. Without the full version, stage 4 asks the Map scene to
  /// show the buy popup. Remix restarts in place, and every other stage returns to the Map scene.
  /// </summary>
  public void tapContinue() {
    switch(currStageId) {
      case 0: // Remix
        GA.API.Design.NewEvent("Remix:Continue");
        break;
      case 1:
        GA.API.Design.NewEvent("Cliff:Continue");
        break;
      case 2:
        GA.API.Design.NewEvent("Dojo:Continue");
        break;
      case 3:
        GA.API.Design.NewEvent("Volcano:Continue");
        break;
      case 4:
        GA.API.Design.NewEvent("Sumo:Continue");
        break;
      case 5:
        GA.API.Design.NewEvent("Lake:Continue");
        break;
      case 6:
        GA.API.Design.NewEvent("Mountain:Continue");
        break;
      case 7:
        GA.API.Design.NewEvent("Train:Continue");
        break;
      case 8:
        GA.API.Design.NewEvent("Liberty:Continue");
        break;
    }

		if (currStageId == 4 && !Map.fullVersionUnlocked) {
			Map.showBuyPopUpAfterGame = true;
		}

    if (currStageId == 0) { // Is it remix?
      restartCurrStage();
    } else {
      Application.LoadLevel("Map");
    }
  }
}
