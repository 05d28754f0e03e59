/*
 * Runs a balancing stage: a monk stands on a stem in a pond, and the player must keep his tilt
 * within 90 degrees either way. Each frame, Update reads touches into left and right flags.
 * handleMonk then combines those flags, a self-amplifying tilt term and the current stem force
 * into a new rotation, and fails the game past the limit. A separate timerUpdate tick, driven from
 * outside, counts the timer down, flies the birds, tilts the stem through changeStem and
 * setStemForce, and spawns fish. Fish stay in fishArray until removeFish or removeAllFish destroys
 * them. When GameCore's current stage id is 0 the stage runs inside the remix: the timer stays at
 * 5 and the monk starts from StageRemix.monkRemixRotation.
 */
using UnityEngine;
using System.Collections;

public class StagePond : StageMaster {
	private GameObject monk, monkJumpHolder, monkPondHolder, fishPrefab, pondBirds, waterRingRight, waterRingLeft, stem, clouds1, clouds2;
	private ParallaxElement parallaxCloud1, parallaxCloud2;
	private Animator waterRingRightAnimator, waterRingLeftAnimator;
	/// <summary>
	/// power rises from powerMin toward powerMax while a side is held and drops back to powerMin on
	/// release; monkRotation is recomputed each frame from the transform.
	/// </summary>
	private float monkRotation, power, powerMin = 20f, powerMax = 100f;
	private bool gameOver, gameStarted, leftPressed, rightPressed, gamePaused, isJumping;
	private Touch touchBegan, touchMoved;
	private Animator monkAnimator;
	private Vector3 monkStartPos;
	/// <summary>
	/// timer counts down from stageTimeTotal by one per timerUpdate call.
	/// </summary>
	private int stageTimeTotal = 30, timer;
	private bool stageReady;
	/// <summary>
	/// stemForce is +8, 0 or -8 depending on the stem's tilt and is added to the monk's rotation
	/// each frame; stemRotation is the tilt in degrees, with 360 - stemRotation as the opposite
	/// side.
	/// </summary>
	private float stemForce;
	private int stemRotation = 3, stemCounter;
	private ArrayList fishArray;
	private int fishCounter;
	
	// Decoration
	private Vector3 pondBirdsStartPos, pondBirdsEndPos;

	void Start () {
		monk = GameObject.Find(gameObject.name + "/monkPondHolder/monkJumpHolder/monk");
		
		monkJumpHolder = GameObject.Find(gameObject.name + "/monkPondHolder/monkJumpHolder");
		monkPondHolder = GameObject.Find(gameObject.name + "/monkPondHolder");
		monkAnimator = GameObject.Find(gameObject.name + "/monkPondHolder/monkJumpHolder/monk/monkAnimation").GetComponent<Animator>();
		
		pondBirds = GameObject.Find(gameObject.name + "/pond_birds");
		stem = GameObject.Find(gameObject.name + "/stemHolder");
		waterRingLeft = GameObject.Find(gameObject.name + "/waterRingLeft");
		waterRingRight = GameObject.Find(gameObject.name + "/waterRingRight");
		waterRingLeftAnimator = waterRingLeft.GetComponent<Animator>();
		waterRingRightAnimator = waterRingRight.GetComponent<Animator>();
		clouds1 = GameObject.Find(gameObject.name + "/clouds1");
		clouds2 = GameObject.Find(gameObject.name + "/clouds2");
		parallaxCloud1 = clouds1.GetComponent<ParallaxElement>();
		parallaxCloud2 = clouds2.GetComponent<ParallaxElement>();
		fishArray = new ArrayList();
		
		fishPrefab = (GameObject)Resources.Load("fish");
		monkStartPos = new Vector3(-0.37f, -0.39f, 0f);
		
		parallaxCloud1.init(-5.4f, 0.1f);
		parallaxCloud2.init(-20.68f, 0.05f);
		
		pondBirdsStartPos = new Vector3(2.7f, 1.5f, 0f);
		pondBirdsEndPos = new Vector3(-10f, 3.2f, 0f);
		
		// isReady reports this flag, so StageRemix waits for Start to finish before resetting or
		// starting this stage.
		stageReady = true;
	}
	
	void Update () {
		if (!gameStarted || gameOver || gamePaused) {
			return;
		}
		handleUserInput();
		handleMonk();
	}
	
	public override void startGame () {
		timer = (GameCore.instance.currStageId == 0) ? 5 : stageTimeTotal;
		stemForce = 0;
		stemCounter = 2;
		fishCounter = 4;
		// In the remix the counters start at 1 and 0, so a fish and a stem change both come on the
		// first tick.
		if (GameCore.instance.currStageId == 0) {
			fishCounter = 1;
			stemCounter = 0;
		}
		if (GameCore.instance.currStageId == 0) {
			monk.transform.rotation = Quaternion.Euler(0,0,StageRemix.monkRemixRotation);
		} else {
			// Outside the remix the monk starts 0.3 degrees off upright to a random side. At
			// exactly 0 the arm term in handleMonk is zero, so this offset is what makes the tilt
			// grow without input; 360 - 0.3 is stored as 359.7.
			float startAngle;
			if (Random.Range(0,2) == 0) {
				startAngle = 0.3f;
			} else {
				startAngle = -0.3f;
			}
			monk.transform.rotation = Quaternion.Euler(0,0,360 + startAngle);
		}
		gameStarted = true;
		gamePaused = false;
		// Clears fish from an earlier round before the timer can spawn new ones.
		removeAllFish();
		stem.transform.rotation = Quaternion.Euler (0,0,0);
	}
	
	public override void stopGame () {
		gameStarted = false;
		removeAllTweens();
	}
	
	public override void gameWon () {
		monkAnimator.SetInteger("Direction", 0);
		// Lowers the monk to his start height, after which monkLand clears isJumping; meanwhile he
		// is turned upright and the holder and stem are centered.
		iTween.MoveTo(monkJumpHolder, iTween.Hash("y", monkStartPos.y, "easeType", "easeInQuad", "time", 0.25f, "delay", 0.25f,"onComplete", "monkLand", "onCompleteTarget", gameObject));
		iTween.RotateTo(monk, iTween.Hash("z", 0, "easeType", "easeInQuad", "time", 0.5f));
		iTween.MoveTo(monkPondHolder, iTween.Hash("x", 0, "time", 0.25f, "easeType", "easeOutQuad"));
		iTween.RotateTo(stem, iTween.Hash("z", 0, "time", 0.25f, "easeType", "linear"));
	}
	
	/// <summary>
	/// Covers the objects this stage tweens; pause and resume handle the same list plus the clouds
	/// and each fish.
	/// </summary>
	public override void removeAllTweens () {
		iTween.Stop(monkJumpHolder);
		iTween.Stop(monk);
		iTween.Stop(gameObject);
		iTween.Stop(stem);
		iTween.Stop(pondBirds);
		iTween.Stop (monkPondHolder);
	}
	
	public override void pause () {
		gamePaused = true;
		iTween.Pause(monk);
		iTween.Pause(monkJumpHolder);
		iTween.Pause(gameObject);
		iTween.Pause(pondBirds);
		iTween.Pause(stem);
		iTween.Pause(monkPondHolder);
		parallaxCloud1.pause();
		parallaxCloud2.pause();
		for (int i = 0; i<fishArray.Count; i++) {
			Fish fish = (Fish)fishArray[i];
			fish.pause();
		}
	}
	
	public override void resume () {
		gamePaused = false;
		iTween.Resume(monk);
		iTween.Resume(monkJumpHolder);
		iTween.Resume(gameObject);
		iTween.Resume(pondBirds);
		iTween.Resume(stem);
		iTween.Resume(monkPondHolder);
		parallaxCloud1.resume();
		parallaxCloud2.resume();
		for (int i = 0; i<fishArray.Count; i++) {
			Fish fish = (Fish)fishArray[i];
			fish.resume();
		}
	}
	
	public override void reset () {
		removeAllTweens();
		gameOver = false;
		leftPressed = false;
		rightPressed = false;
		isJumping = false;
		gameStarted = false;
		monkRotation = 0;
		removeAllFish();
		// removeAllFish has already emptied the list; a fresh one is assigned after it.
		fishArray = new ArrayList();
		monkPondHolder.transform.position = new Vector3(0,0,0);
		monkAnimator.SetInteger("Direction", 0);
		monkJumpHolder.transform.position = monkStartPos;
		stem.transform.rotation = Quaternion.Euler(0,0,0);
		// In the remix the monk keeps the rotation carried over from the previous stage; otherwise
		// he is set upright and the birds go back to their start.
		if (GameCore.instance.currStageId == 0) {
			monk.transform.rotation = Quaternion.Euler(0,0,StageRemix.monkRemixRotation);
		} else {
			monk.transform.rotation = Quaternion.Euler(0,0,360);
			stem.transform.rotation = Quaternion.Euler (0,0,0);
			iTween.Stop(pondBirds);
			pondBirds.transform.position = pondBirdsStartPos;
		}
	}
	
	public override void timerUpdate () {
		timer--;
		// In the remix the timer is pinned at 5. No bird tick (25, 18, 13, 8) is ever reached, and
		// the fish branch below always takes its last case, giving a gap of 1 or 2 ticks.
		if (GameCore.instance.currStageId == 0) {
			timer = 5;
		}
		if (timer == 25) {
			birdsAnimation();
		} else if (timer == 18) {
			birdsAnimation();
		} else if (timer == 13) {
			birdsAnimation();
		} else if (timer == 8) {
			birdsAnimation();
		}
		
		stemCounter--;
		if (stemCounter <= 0) {
			// Random.Range with ints excludes the maximum, so the next stem change comes 2 to 4
			// ticks later; none starts once the timer is at 1 or below.
			stemCounter = Random.Range(2, 5);
			if (timer > 1) {
				changeStem ();
			}
		}
		
		fishCounter--;
		// Fish come more often as time runs out. With stageTimeTotal 30, a timer above 22 waits 3
		// to 5 ticks, above 15 waits 2 to 4, above 9 waits 1 to 3, and below that 1 to 2.
		if (fishCounter <= 0 && timer > 1) {
			if (timer > stageTimeTotal - 8) {
				addFish();
				fishCounter = Random.Range(3,6);
			} else if (timer > stageTimeTotal/2) {
				addFish();
				fishCounter = Random.Range(2,5);
			} else if (timer > 9) {
				addFish();
				fishCounter = Random.Range(1,4);
			} else {
				addFish();
				fishCounter = Random.Range(1,3);
			}
		}
	}
	
	private void birdsAnimation () {
		pondBirds.transform.position = pondBirdsStartPos;
		iTween.MoveTo(pondBirds, iTween.Hash("x", pondBirdsEndPos.x, "y", pondBirdsEndPos.y, "easeType", "linear", "time", 3));
	}
	
	private void addFish () {
		MasterAudio.PlaySound("splash");
		// Each fish starts at the left water ring and is given the monk's current x and this
		// stage, which it can pass back to removeFish.
		GameObject fish = Instantiate(fishPrefab, waterRingLeft.transform.position, Quaternion.Euler(new Vector3(0,0,0))) as GameObject;
		Fish fishObj = fish.GetComponent( typeof(Fish) ) as Fish;
		fishObj.init(monkJumpHolder.transform.position.x, this);
		fishArray.Add(fishObj);
		waterRingLeftAnimator.Play("play");
	}
	
	public override void removeFish (Fish fish) {
		MasterAudio.PlaySound("splash");
		// The fish leaves the list before it is destroyed, so later loops over fishArray don't
		// reach it.
		fishArray.Remove(fish);
		fish.removeTweens();
		Destroy(fish.gameObject);
		Destroy (fish);
		waterRingRightAnimator.Play("play");
	}
	
	private void removeAllFish () {
		// Takes fish from the end until none are left, stopping each one's tweens before
		// destroying its object and component.
		while (fishArray.Count > 0) {
			Fish f = (Fish)fishArray[fishArray.Count-1];
			fishArray.Remove(f);
			f.removeTweens();
			Destroy(f.gameObject);
			Destroy (f);
		}
	}

	public override bool kick () {
		// A kick only fails the game while the monk is on the stem; false means it had no effect
		// because he was jumping, already down, or the round had not started.
		if (gameOver || isJumping || !gameStarted) {
			return false;
		}
		GameCore.instance.gameFailed();
		gameOver = true;
		MasterAudio.PlaySound("land");
		iTween.Stop(monkJumpHolder);
		iTween.MoveTo(monkJumpHolder, iTween.Hash("y", monkJumpHolder.transform.position.y + 0.3f, "easeType", "easeOutQuad", "time", 0.15f));
		// Screen.height + 400 is an int divided by 100, so the result truncates: a 1080-pixel
		// screen gives 1480 / 100 = 14, so y becomes -14.
		iTween.MoveTo(monkJumpHolder, iTween.Hash("y", -((Screen.height + 400)/100), "easeType", "easeInQuad", "time", 0.5f, "delay", 0.15f));
		// The shake waits for the 0.15 s hop and 0.5 s drop plus a short pause; its onStart runs
		// the rumble, achievement and game-over sound.
		iTween.ShakePosition(gameObject, iTween.Hash("y", 0.2f, "easeType", "linear", "time", 0.5f, "delay", 0.75f, "onStart","rumbleAnimationPlaying", "onCompleteTarget", gameObject));
		return true;
	}
	
	private void changeStem () {
		MasterAudio.PlaySound("creak");
		int rotation = 0;
		// The stem moves between three tilts: 0, stemRotation and 360 - stemRotation. From one of
		// them it picks either of the other two with even odds. eulerAngles.z is compared exactly,
		// so any other value leaves rotation at 0 and the stem returns upright.
		if (stem.transform.eulerAngles.z == 0) {
			if (Random.Range(0f,1f) > 0.5f) {
				rotation = stemRotation;
			} else {
				rotation = 360 - stemRotation;
			}
		} else if (stem.transform.eulerAngles.z == stemRotation) {
			if (Random.Range(0f,1f) > 0.5f) {
				rotation = 0;
			} else {
				rotation = 360 - stemRotation;
			}
		} else if (stem.transform.eulerAngles.z == 360 - stemRotation) {
			if (Random.Range(0f,1f) > 0.5f) {
				rotation = stemRotation;
			} else {
				rotation = 0;
			}
		}
		// The holder follows the chosen tilt: 0 centers it, 3 degrees moves it to x -0.2, and 357
		// moves it to x 0.2.
		if (rotation == 0) {
			iTween.MoveTo (monkPondHolder, iTween.Hash("x", 0, "time", 0.25f, "easeType", "easeOutQuad"));
		} else if (rotation == stemRotation) {
			iTween.MoveTo (monkPondHolder, iTween.Hash("x", -0.2f, "time", 0.25f, "easeType", "easeOutQuad"));
		} else if (rotation == 360 - stemRotation) {
			iTween.MoveTo (monkPondHolder, iTween.Hash("x", 0.2f, "time", 0.25f, "easeType", "easeOutQuad"));
		}
		// stemForce changes only when this tween completes, through setStemForce with the target
		// angle.
		iTween.RotateTo(stem, iTween.Hash("z", rotation, "time", 0.25f, "easeType", "linear", "onComplete", "setStemForce", "onCompleteParams", rotation,"onCompleteTarget", gameObject));
	}
	
	/// <summary>
	/// Snaps the stem to the exact target, so the next changeStem compares against that value. It
	/// also sets the force handleMonk adds each frame: +8 at stemRotation and -8 at 360 -
	/// stemRotation.
	/// </summary>
	private void setStemForce (int stemTargetRot) {
		if (stemTargetRot == 0) {
			stemForce = 0;
			stem.transform.rotation = Quaternion.Euler(0,0,0);
		} else if (stemTargetRot == stemRotation) {
			stemForce = 8f;
			stem.transform.rotation = Quaternion.Euler(0,0,stemRotation);
		} else if (stemTargetRot == 360 - stemRotation) {
			stemForce = -8f;
			stem.transform.rotation = Quaternion.Euler(0,0,360-stemRotation);
		}
	}
	
	private void handleUserInput () {
		// A second finger jumps, and the first finger's half of the screen chooses the push. Ended
		// or cancelled touches, or no touches, clear both flags. monkJump ignores calls while
		// already jumping, so holding two fingers does not restart the jump.
		if (Input.touchCount > 0) {
			if (Input.touchCount > 1) {
				monkJump();
			}

			if (Input.GetTouch(0).phase == TouchPhase.Began || Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(0).phase == TouchPhase.Stationary) {
				Touch t = Input.GetTouch(0);
				if (t.position.x < Screen.width/2) {
					leftPressed = true;
					rightPressed = false;
				} else {
					leftPressed = false;
					rightPressed = true;
				}
			} else {
				leftPressed = false;
				rightPressed = false;
			}
		} else {
			leftPressed = false;
			rightPressed = false;
		}
	}
	
	private void handleMonk () {
		if (gameOver) {
			return;
		}
		
		float xForce = 0;
		
		// Holding a side raises power by 0.1 per frame up to 100, so after the divide by 10 the
		// push grows from 2 to 10 degrees per frame; releasing drops it back to 20.
		if (leftPressed || rightPressed) {
			if (power < powerMax) {
				power += 0.1f;
			}
		} else {
			power = powerMin;
		}
		
		if (leftPressed) {
			xForce = power;
		} else if (rightPressed) {
			xForce = -power;
		}
		
		// Mid-jump the push is quartered, and the stem force below is halved.
		if (isJumping) {
			xForce /= 4.0f;
		}
		
		// Add arm rotation
		monkRotation = monk.transform.eulerAngles.z;
		// eulerAngles.z runs 0 to 360; values above 180 become negative so the tilt is signed, for
		// example 350 becomes -10.
		if (monkRotation > 180) {
			monkRotation -= 360;
		}
		
		// The arm term adds half the tilt, keeping its sign, divided by 10, so the tilt feeds
		// itself: at -10 degrees it adds -0.5 per frame.
		float armForce = Mathf.Abs(monkRotation) / 2.0f;
		if (monkRotation > 0) {
			armForce *= 1;
		} else {
			armForce *= -1;
		}
		monkRotation += armForce/10.0f;
		// Add X
		monkRotation += xForce/10.0f;
		// Add stem place
		if (isJumping) {
			monkRotation += stemForce/2.0f/10.0f;
		} else {
			monkRotation += stemForce/10.0f;
		}
		
		// Change monk texture
		if (monkRotation > 25) {
			monkAnimator.SetInteger("Direction", 1);
		} else if (monkRotation < -25) {
			monkAnimator.SetInteger("Direction", 2);
		} else {
			monkAnimator.SetInteger("Direction", 0);
		}
		
		if (monkRotation > 90) {
			monkFall();
		} else if (monkRotation < -90) {
			monkFall();
		}
		
		// Negative tilts are stored back as 360 + tilt, so -10 becomes 350, matching how the start
		// angles are set.
		if (monkRotation < 0) {
			monkRotation = 360 + monkRotation;
		}
		monk.transform.rotation = Quaternion.Euler(0,0,monkRotation);
	}
	
	
	private void monkJump () {
		if (isJumping || gameOver) {
			return;
		}
		MasterAudio.PlaySound("jump");
		isJumping = true;
		// Both local moves are queued on monkJumpHolder: up 0.8 over 0.25 s, then back down after
		// a 0.25 s delay, with monkLand clearing isJumping at the end.
		iTween.MoveTo (monkJumpHolder, iTween.Hash("y", monkStartPos.y + 0.8f, "easeType", "easeOutQuad", "time", 0.25f, "islocal", true));
		iTween.MoveTo(monkJumpHolder, iTween.Hash("y", monkStartPos.y, "easeType", "easeInQuad", "time", 0.25f, "delay", 0.25f,"onComplete", "monkLand", "onCompleteTarget", gameObject, "islocal", true));
	}
	
	private void monkLand () {
		isJumping = false;
		if (gameStarted == true) {
			MasterAudio.PlaySound("land");
		}
	}
	
	private void monkFall () {
		if (gameOver) {
			return;
		}
		GameCore.instance.gameFailed();
		gameOver = true;
		iTween.Stop(monkJumpHolder);
		
		// The monk turns past upside down toward the side he fell: a stored tilt above 180, a
		// negative lean, goes to 190, and any other goes to 170.
		int rotation = (monk.transform.eulerAngles.z > 180) ? 190 : 170;
		// The 300 is a number to place the monk with its head on top of the water ring
		iTween.MoveTo(monkJumpHolder, iTween.Hash("y", -((Screen.height + 300)/100), "easeType", "easeInQuad", "time", 0.5f));
		iTween.RotateTo(monk, iTween.Hash("z", rotation, "easeType", "easeInQuad", "time", 0.5f));
		// This MoveTo has no target position; its delayed onStart runs rumbleAnimationPlaying 0.75
		// s later.
		iTween.MoveTo(gameObject, iTween.Hash("easeType", "linear", "delay", 0.75f, "onStart","rumbleAnimationPlaying", "onCompleteTarget", gameObject));
	}
	
	private void rumbleAnimationPlaying () {
		// Shakes the pond camera, adds one step to the BeWaterMyFriend achievement and plays the
		// game-over sound.
		GameCore.instance.stagePondCamera.GetComponent<RumbleCam>().rumble();
		AchievementManager.instance.updateAchievement(AchievementManager.BeWaterMyFriend, 1, true);
		MasterAudio.PlaySound("gameover");
	}
	
	public override GameObject getMonk () {
		return monk;
	}
	
	public override bool isGameOver () {
		return gameOver;
	}
	
	public override bool isReady () {
		return stageReady;
	}
	
	/// <summary>
	/// This stage creates no Bird, TrainSignal or Food objects, so these do nothing.
	/// </summary>
	public override void removeBird (Bird bird) {}
	public override void removeSignal (TrainSignal signal) {}
	public override void removeFood (Food food) {}
}
