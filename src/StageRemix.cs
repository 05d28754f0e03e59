/*
 * Runs a remix that cycles through the stages the player has mastered, swapping the active
 * sub-stage every few timer ticks. reset builds stageOrder from Map.masteredStages as shuffled
 * stage ids, where index i becomes id i+1. An id minus one indexes both the stages and cameras
 * arrays, which share the same order. On a switch, timerUpdate calls changeStage, which tears down
 * the old stage, crossfades cameras and sets tryToStartGame; Update then resets and starts the new
 * stage once it reports isReady. The monk's tilt is carried across switches through the static
 * monkRemixRotation.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class StageRemix : StageMaster {
	/// <summary>
	/// monkRemixRotation is the tilt a sub-stage starts from in the remix; currMonkRotation mirrors
	/// the current stage monk's rotation each frame.
	/// </summary>
	public static float monkRemixRotation;
	public static float currMonkRotation;
	private ArrayList stageOrder;
	private bool gameOver, gameStarted, gamePaused;
	private int timer;
	private StageMaster currStage, oldStage;
	/// <summary>
	/// currStageId is a position in stageOrder, not a stage id; changeSpeed is the number of ticks
	/// between switches.
	/// </summary>
	private int currStageId, changeSpeed;
	
	// The contents of the build version
	private StageCliff stage1;
	private StageDojo stage2;
	private StageVolcano stage3;
	private StageSumo stage4;
	private StagePond stage5;
	private StageMountain stage6;
	private StageTrain stage7;
	private StageLiberty stage8;
	private StageMaster [] stages;
	
	// Cameras
    private Camera[] cameras;
    private Camera oldStageCamera;
    private Camera currStageCamera;
	
	private bool tryToStartGame;
	
	void Start () {
		stage1 = 		GameCore.instance.stage1;
		stage2 = 		GameCore.instance.stage2;
		stage3 = 		GameCore.instance.stage3;
		stage4 = 		GameCore.instance.stage4;
		stage5 = 		GameCore.instance.stage5;
		stage6 = 		GameCore.instance.stage6;
		stage7 = 		GameCore.instance.stage7;
		stage8 = 		GameCore.instance.stage8;
		
		stages = new StageMaster[]{stage1, stage2, stage3, stage4, stage5, stage6, stage7, stage8};
        cameras = new Camera[]{ 
			GameCore.instance.stageCliffCamera,
			GameCore.instance.stageDojoCamera,
			GameCore.instance.stageVolcanoCamera,
			GameCore.instance.stageSumoCamera,
			GameCore.instance.stagePondCamera,
			GameCore.instance.stageMountainCamera,
			GameCore.instance.stageTrainCamera,
			GameCore.instance.stageLibertyCamera
		};
		
		stageOrder = new ArrayList();
		
		tryToStartGame = false;
		
		reset();
	}
	
	void Update () {
		if (!gameStarted || gameOver || gamePaused) {
			return;
		}
		// Any exception while reading the monk's rotation is swallowed, and the previous value is
		// kept.
		try {
			currMonkRotation = currStage.getMonk().transform.eulerAngles.z;
		} catch (System.Exception) {}
		// Starting waits until the stage reports isReady, meaning its own Start has run.
		if (tryToStartGame && currStage.isReady()) {
			tryToStartGame = false;
			currStage.reset();
			currStage.startGame();
		}
	}
	
	public override void startGame () {
		gameStarted = true;
		gamePaused = false;
		timer = 0;
		tryToStartGame = true;
	}
	
	public override void stopGame () {
		gameStarted = false;
		currStage.stopGame();
	}
	
	public override void removeAllTweens () {
		iTween.Stop(gameObject);
		currStage.removeAllTweens();
	}
	
	public override void pause () {
		gamePaused = true;
		iTween.Pause(gameObject);
		currStage.pause();
	}
	
	public override void resume () {
		gamePaused = false;
		iTween.Resume(gameObject);
		currStage.resume();
	}
	
	public override void reset () {
		gameOver = false;
		gameStarted = false;
		currStageId = 0;
		timer = 0;
		changeSpeed = 8;
		// 359.7 is a -0.3 degree tilt, so the first stage starts slightly off upright.
		monkRemixRotation = 359.7f;
		stageOrder.Clear();
		currMonkRotation = 0;
		GameCore.instance.showRemixScore();
		
		// At least one stage must be mastered: with none, stageOrder stays empty and indexing it
		// below throws.
		for (int i = 0; i < Map.masteredStages.Length; i++) {
			if (Map.masteredStages[i]) {
				stageOrder.Add(i+1);
			}
		}
		shuffleArrayList(stageOrder);
		
		if (currStage != null) {
			oldStage = currStage;
			deactivateOldStage();
		}
		for (int i=0; i<cameras.Length; i++) {
			cameras[i].gameObject.SetActive(false);
		}
		
		currStage = stages[(int)stageOrder[currStageId]-1];
		if (!currStage.gameObject.activeSelf) {
			currStage.gameObject.SetActive(true);
		}
		GameCore.instance.moveCameraToTop(cameras[(int)stageOrder[currStageId]-1]);
		cameras[(int)stageOrder[currStageId]-1].gameObject.SetActive(true);
		tryToStartGame = true;
		// A stage whose Start has not run yet is not reset here; tryToStartGame lets Update reset
		// it later.
		if (currStage.isReady()) {
			currStage.reset();
		}
		
		if (GlobalData.deviceIsPhone) {
			GameCore.instance.zoomInForPhone();
		}
	}
	
	private void changeStage () {
		oldStage = currStage;
		currStage = null;
		// The old monk's angle is saved before teardown, so the next stage starts at the same
		// tilt.
		monkRemixRotation = oldStage.getMonk().transform.eulerAngles.z;
		deactivateOldStage();
		
		currStageCamera = cameras[(int)stageOrder[currStageId]-1];
		currStageCamera.gameObject.SetActive(true);
		// The incoming camera gets depth 2 over the outgoing one at 1, with every other stage
		// camera at 0, for the 0.5 s crossfade.
		setDepthOfFadingCameras(oldStageCamera, currStageCamera);
		StartCoroutine(DoFade());
		MasterAudio.StopBus("GameSFX");
		currStage = stages[(int)stageOrder[currStageId]-1];
		if (!currStage.gameObject.activeSelf) {
			currStage.gameObject.SetActive(true);
		}
		
		tryToStartGame = true;
	}
    
	IEnumerator DoFade () {
        yield return StartCoroutine(ScreenWipe.use.CrossFadePro(oldStageCamera, currStageCamera, 0.5F));
    }
    void setDepthOfFadingCameras (Camera fadeFromCam, Camera fadeToCam) {
        GameCore.instance.stageCliffCamera.depth = 0f;
        GameCore.instance.stageDojoCamera.depth = 0f;
        GameCore.instance.stageVolcanoCamera.depth = 0f;
        GameCore.instance.stagePondCamera.depth = 0f;
        GameCore.instance.stageMountainCamera.depth = 0f;
        GameCore.instance.stageTrainCamera.depth = 0f;
		GameCore.instance.stageSumoCamera.depth = 0f;
		GameCore.instance.stageLibertyCamera.depth = 0f;
        fadeFromCam.depth = 1f;
        fadeToCam.depth = 2f;
    }
	
	private void deactivateOldStage () {
		oldStage.removeAllTweens();
		oldStage.stopGame();
		oldStage.reset();
	}
	
	public override void timerUpdate () {
		timer++;
		if (currStage != null) {
			currStage.timerUpdate();
		}
		// Switches speed up over time: they come at ticks 8, 16 … 56, then 60 (changeSpeed is set
		// to 6 first), 66 … 96, then 100, 105 and every 5 ticks after.
		if (timer == 60) {
			changeSpeed = 6;
		}
		if (timer == 100) {
			changeSpeed = 5;
		}
		if (timer%changeSpeed == 0) {
			// oldStageCamera is taken before currStageId advances, so it is the camera being left.
			oldStageCamera = cameras[(int)stageOrder[currStageId]-1];
			currStageId++;
			if (currStageId == stageOrder.Count) {
				int prevId = (int)stageOrder[currStageId-1];
				currStageId = 0;
				// just to make sure it wont be the same stage twice in a row
				shuffleArrayList(stageOrder);
				// Reshuffles until the new first stage differs from the last one played; a single
				// mastered stage follows itself.
				while (stageOrder.Count > 1 && prevId == (int)stageOrder[0]) {
					shuffleArrayList(stageOrder);
				}
			}
			changeStage();
		}
	}
	
	/// <summary>
	/// Moves items in random order from a copy back into the list. Each draw picks evenly from what
	/// remains, since Random.Range excludes the maximum, so every order is equally likely.
	/// </summary>
	private void shuffleArrayList (ArrayList list) {
		ArrayList tmp = new ArrayList();
		tmp.AddRange(list);
		list.Clear();
		int randomId = 0;
		while (tmp.Count > 0) {
			randomId = Random.Range(0, tmp.Count);
			list.Add(tmp[randomId]);
			tmp.RemoveAt(randomId);
		}
	}
	
	// There are publics because we implement StageMaster, all of these won't be use in this stage
	// except isGameOver!!!
	public override bool isGameOver () { return gameOver; }
	public override void gameWon () {}
	public override void removeBird (Bird bird) {}
	public override void removeFish (Fish fish) {}
	public override void removeSignal (TrainSignal signal) {}
	public override GameObject getMonk () { return null; }
	public override bool kick () { return false; }
	public override bool isReady () { return true; }
	public override void removeFood (Food food) {}
}
