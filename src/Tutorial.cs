/*
 * Runs the tutorial stage as a StageMaster. The player holds the right side of the screen to tilt
 * the monk to -24 degrees, then holds the left side to tilt him to +24, then touches with a second
 * finger to jump. Start looks up the scene objects, resets, marks the stage ready and schedules
 * showPhase1 half a second later through a tween on this object that has only a duration and an
 * onComplete. Update does nothing until startGame is called. After that, handleMonk turns touches
 * into rotation and advances phaseID from 1 to 2 to 3. Landing the jump sets phase 4, and the last
 * text fade hands over to GameCore.
 */
using UnityEngine;

public class Tutorial : StageMaster {

	private GameObject monk;
	private GameObject monkJumpHolder;

	private GameObject tapAnimationRight;
	private GameObject tapAnimationLeft;
	private GameObject text1Right;
	private GameObject text1Left;
	private GameObject text2;

	private GameObject clouds1;
	private GameObject clouds2;
	private ParallaxElement parallaxCloud1;
	private ParallaxElement parallaxCloud2;
	
	private float powerMin = 20f;
	private float powerMax = 100f;
	
	private float monkRotation;
	
	private bool gameOver;
	private bool gameStarted;
	
	private bool leftPressed;
	private bool rightPressed;
	
	private bool gamePaused;
	
	private float power = 0f;
	private bool isJumping;
	
	private Touch touchMoved;
	
	private Animator monkAnimator;
	
	private Vector3 monkStartPos;
	
	// timer
	private int timer;
	private int stageTimeTotal = 30;
	
	private bool stageReady = false;
	
	// current stage
	private int phaseID = 0;		// 0 - nothing , 1 - phase1, 2 - phase2, 3 - phase3, 4 - finished
	

	void Start () {
		
		// objects and components
		monk = GameObject.Find(name+"/monkJumpHolder/monk");
		monkJumpHolder = GameObject.Find(name+"/monkJumpHolder");
		monkAnimator = GameObject.Find(name+"/monkJumpHolder/monk/monkAnimation").GetComponent<Animator>();
		
		tapAnimationRight = GameObject.Find(name+"/tapAnimationRight");
		tapAnimationLeft = GameObject.Find(name+"/tapAnimationLeft");
		text1Right = GameObject.Find(name+"/instr_text1_right");
		text1Left = GameObject.Find(name+"/instr_text1_left");
		text2 = GameObject.Find(name+"/instr_text2");
		
		// clouds
		clouds1 = GameObject.Find(name+"/clouds1");
		clouds2 = GameObject.Find(name+"/clouds2");
		
		// add parallax effect element to clouds
		parallaxCloud1 = clouds1.GetComponent<ParallaxElement>();
		parallaxCloud2 = clouds2.GetComponent<ParallaxElement>();

        // Ground position of the jump holder: reset puts it here, and the jump and landing tweens
        // use its y.
        monkStartPos = new Vector3(-0.505f, 0.03f, 0);
        
		// set positions
		tapAnimationRight.transform.ScreenPlacement(ScreenPosition.Right, new Vector2(170 * GlobalData.scaleRatio.x, 0));
		tapAnimationLeft.transform.ScreenPlacement(ScreenPosition.Left, new Vector2(170 * GlobalData.scaleRatio.x, 0));
		text1Right.transform.ScreenPlacement(ScreenPosition.UpperRight, new Vector2(250 * GlobalData.scaleRatio.x, 150 * GlobalData.scaleRatio.y));
		text1Left.transform.ScreenPlacement(ScreenPosition.UpperLeft, new Vector2(250 * GlobalData.scaleRatio.x, 150 * GlobalData.scaleRatio.y));
		
		tapAnimationRight.SetActive(false);
		tapAnimationLeft.SetActive(false);
		text1Right.SetActive(false);
		text1Left.SetActive(false);
		text2.SetActive(false);
		
		// set parallax clouds, 2d
		parallaxCloud1.init(-10.2f, 0.25f);
		parallaxCloud2.init(-18.15f, 0.10f);

		// reset
		reset();
		
		// ready
		stageReady = true;
		
		// show phase 1
		iTween.MoveTo(gameObject, iTween.Hash("time", 0.5f, "easeType", "linear", "onComplete", "showPhase1", "onCompleteTarget", gameObject));
	}
	
	// ---
	
	void showPhase1 () {
		
		// In phase 1, handleMonk applies torque only while the right side is held.
		phaseID = 1;
		
		tapAnimationRight.SetActive(true);
		
		text1Right.SetActive(true);
		iTween.FadeFrom(text1Right, iTween.Hash("alpha", 0.0, "easeType", "linear", "time", 0.5));
		iTween.ScaleFrom(text1Right, iTween.Hash("x", 0.5, "y", 0.5, "easeType", "easeOutQuad", "time", 0.5));
	}
	
	// ---
	
	void showPhase2 () {
		
		MasterAudio.PlaySound("bling");
		
		// handleMonk enters phase 2 once the monk is tilted to -24 degrees. The right-side hint
		// fades and grows out, and the left-side hint appears after a half-second delay.
		phaseID = 2;
		
		tapAnimationRight.SetActive(false);
		
		iTween.FadeTo(text1Right, iTween.Hash("alpha", 0.0, "easeType", "linear", "time", 0.25));
		iTween.ScaleTo(text1Right, iTween.Hash("x", 1.3f, "y", 1.3f, "easeType", "easeInQuad", "time", 0.25));
		
		tapAnimationLeft.SetActive(true);
		
		text1Left.SetActive(true);
		iTween.FadeFrom(text1Left, iTween.Hash("alpha", 0.0, "easeType", "linaer", "time", 0.5, "delay", 0.5f));
		iTween.ScaleFrom(text1Left, iTween.Hash("x", 0.5, "y", 0.5, "easeType", "easeOutQuad", "time", 0.5, "delay", 0.5f));
	}
	
	// ---
	
	void showPhase3 () {
		
		MasterAudio.PlaySound("bling");
		
		// Phase 3 is entered at +24 degrees. Neither side applies torque in this phase, so the
		// tween back to 0 sets the monk upright, and only a second touch, handled as a jump, moves
		// the tutorial on.
		phaseID = 3;
		
		tapAnimationLeft.SetActive(false);
		
		iTween.FadeTo(text1Left, iTween.Hash("alpha", 0.0, "easeType", "linear", "time", 0.25));
		iTween.ScaleTo(text1Left, iTween.Hash("x", 1.3f, "y", 1.3f, "easeType", "easeInQuad", "time", 0.25));

		iTween.RotateTo(monk, iTween.Hash("z", 0, "easeType", "easeInQuad", "time", 0.5));
		
		tapAnimationLeft.SetActive(true);
		tapAnimationRight.SetActive(true);
		
		text2.SetActive(true);
		iTween.FadeFrom(text2, iTween.Hash("alpha", 0.0, "easeType", "linaer", "time", 0.5, "delay", 0.5f));
		iTween.ScaleFrom(text2, iTween.Hash("x", 0.5, "y", 0.5, "easeType", "easeOutQuad", "time", 0.5, "delay", 0.5f));
	}
	
	// ---
	
	void tutorialFinished () {

		MasterAudio.PlaySound("bling");
		
		// In phase 4 neither torque nor jumps apply. The text fade's onComplete ends the tutorial
		// through stopTutorial.
		phaseID = 4;
		
		tapAnimationLeft.SetActive(false);
		tapAnimationRight.SetActive(false);
		
		iTween.FadeTo(text2, iTween.Hash("alpha", 0.0, "easeType", "linear", "time", 0.25, "onComplete", "stopTutorial", "onCompleteTarget", gameObject));
		iTween.ScaleTo(text2, iTween.Hash("x", 1.3f, "y", 1.3f, "easeType", "easeInQuad", "time", 0.25));
	}
	
	// ---
	
	void stopTutorial () {
		GameCore.instance.startAfterTutorial();
	}
	
	// ---
	
	public override void gameWon () {
		
	}
	
	// ---
	
	public override void removeAllTweens () {
		iTween.Stop(text1Left);
		iTween.Stop(text1Right);
		iTween.Stop(text2);
	}

	// ---
	
	void Update () {
	
		// Input and rotation are frozen until startGame sets gameStarted, and again after a kick
		// or a pause.
		if(!gameStarted || gameOver || gamePaused) {
			return;
		}
		
		handleUserInput();
		
		handleMonk();
	}
	
	// ---
	
	public override void startGame () {
		
		// set timer
		timer = stageTimeTotal;
		
		// starting position
		float offset;
		// Random.Range with int bounds excludes the upper bound, so this picks 0 or 1. The monk
		// starts tilted by 0.3 degrees either way: for example, 359.7, which handleMonk reads as
		// -0.3.
		if(UnityEngine.Random.Range(0, 2) == 0) {
			offset = 0.3f;
		} else {
			offset = -0.3f;
		}
		
		monk.transform.rotation = Quaternion.Euler(0, 0, 360 + offset);
		
		gameStarted = true;
		gamePaused = false;
	}
	
	// ---
	
	public override void stopGame () {
		gameStarted = false;
		
		// Any jump or rotation still running is cut off before the monk is lowered and set
		// upright. The landing tween's onComplete reaches monkLand, which also runs
		// tutorialFinished.
		iTween.Stop(monkJumpHolder);
		iTween.Stop(monk);
		
		monkAnimator.SetInteger("Direction", 0);
		
		iTween.MoveTo(monkJumpHolder, iTween.Hash("y", monkStartPos.y, "easeType", "easeInQuad", "time", 0.25, "delay", 0.25, "onComplete", "monkLand", "onCompleteTarget", gameObject));
		iTween.RotateTo(monk, iTween.Hash("z", 0, "easeType", "easeInQuad", "time", 0.5));
	}
	
	// ---
	
	public override void pause () {
		gamePaused = true;
		iTween.Pause(monk);
		iTween.Pause(monkJumpHolder);
		// Pausing this object also holds the Start delay tween and the shake, because both run on
		// gameObject.
		iTween.Pause(gameObject);
		parallaxCloud1.pause();
		parallaxCloud2.pause();
	}
	
	// ---
	
	public override void resume () {
		gamePaused = false;
		iTween.Resume(monk);
		iTween.Resume(monkJumpHolder);
		iTween.Resume(gameObject);
		parallaxCloud1.resume();
		parallaxCloud2.resume();
	}
	
	// ---
	
	public override void reset () {
		gameOver = false;
		leftPressed = false;
		rightPressed = false;
		isJumping = false;
		gameStarted = false;
		monkRotation = 0;
		
		// reset monk animator
		monkAnimator.SetInteger("Direction", 0);
		
		// position - rotation
		monk.transform.rotation = Quaternion.Euler(0, 0, 360);
		monkJumpHolder.transform.position = monkStartPos;
	}
	
	// ---
	
	public override void timerUpdate () {
		timer--;
	}
	
	// ---
	
	public override bool kick () {
		
		// A kick while one is already handled, or while the monk is in the air, returns false and
		// counts as no hit. Otherwise the monk hops 0.3 up for 0.15 seconds and then falls to a y
		// worked out in integers before the division: a 1080-pixel screen gives -((1080+400)/100)
		// = -14. The shake waits 0.75 seconds, which is after the 0.65-second hop and fall, and
		// its onStart plays the game-over sound.
		if(gameOver || isJumping) {
			return false;
		}
		
		// report fail
		GameCore.instance.gameFailed();
		
		// game over
		gameOver = true;
		// play fight noise
		MasterAudio.PlaySound("land");
		// stop falling
		iTween.Stop(monkJumpHolder);
		// create small jump
		iTween.MoveTo(monkJumpHolder, iTween.Hash("y", monkJumpHolder.transform.position.y + 0.3, "easeType", "easeOutQuad", "time", 0.15f));
		// die
		iTween.MoveTo(monkJumpHolder, iTween.Hash("y", -((Screen.height+400)/100), "easeType", "easeInQuad", "time", 0.5, "delay", 0.15f));
		// shake camera
		iTween.ShakePosition(gameObject, iTween.Hash("y", 0.2, "easeType", "linear", "time", 0.5, "delay", 0.75, "onStart", "rumbleAnimationPlaying", "onCompleteTarget", gameObject));
		
		return true;
	}
	
	// ---	
	
	void handleUserInput () {
		if(Input.touchCount > 0) {
			
			// if second touch - force jump
			if(Input.touchCount > 1) {
				// Any second finger calls monkJump, which acts only in phase 3 and only while the
				// monk is not already jumping.
				monkJump();
			}
		
			// else ignore the rest
			if(Input.GetTouch(0).phase == TouchPhase.Began || Input.GetTouch(0).phase == TouchPhase.Moved|| Input.GetTouch(0).phase == TouchPhase.Stationary) {
				// moved
				Touch touchMoved = Input.GetTouch(0);
                // Only the first touch steers: an x on the left half of the screen sets
                // leftPressed, and any other x sets rightPressed. A first touch that has ended or
                // been canceled clears both.
                if(touchMoved.position.x < Screen.width/2){
					leftPressed = true;
					rightPressed = false;
				} else {
					leftPressed = false;
					rightPressed = true;
				}
			}
			else {
				leftPressed = false;
				rightPressed = false;
			}
		} else {
			leftPressed = false;
			rightPressed = false;
		}
	}
	
	// ---
	
	private void handleMonk() {
		
		// check if pressed
		float torque = 0f;
		
		// monk resisting force
		if(leftPressed || rightPressed) {
			// While either side is held, power grows by 0.1 per frame until it reaches powerMax;
			// releasing resets it to powerMin. At power 20 the monk turns 2 degrees per frame, so
			// about 12 frames of holding reach the 24-degree threshold. While jumping, torque is
			// quartered.
			if(power < powerMax) power += 0.1f;
		} else {
			power = powerMin;
		}
		
		if(leftPressed && phaseID == 2) {
			torque = power;
		}
		else if(rightPressed && phaseID == 1) {
			torque = -power;
		}
		
		if(isJumping) torque /= 4;
		
		monkRotation = monk.transform.eulerAngles.z;
		
		// rotation
		if(monkRotation > 180){
			// eulerAngles.z is reported from 0 to 360, so angles above 180 become negative to make
			// the tilts symmetric around 0: for example, 350 becomes -10. Later, negative angles
			// are put back into the 0 to 360 range before being applied.
			monkRotation = monkRotation - 360;
		}
		
		float force = Mathf.Abs(monkRotation)/2;
		
		if(monkRotation > 0) {
			force = force * 1;
		} else {
			force = force * -1;
		}
		
		// set rotation
		monkRotation += torque/10;
		
		// check if next phase
		if(monkRotation >= 24 && phaseID == 2) {
			showPhase3();
		} else if(monkRotation <= -24 && phaseID == 1) {
			showPhase2();
		}
		
		// rotate monk
		if(monkRotation < 0) {
			monkRotation = 360 + monkRotation;
		}
		
		// rotation
		monk.transform.rotation = Quaternion.Euler(0, 0, monkRotation);
	}
	
	// ---
	
	private void monkJump () {
		
		// A jump is allowed only in phase 3. The two tweens lift the holder 0.8 above the start y
		// in 0.25 seconds and bring it back down over another 0.25, after which monkLand runs.
		if(isJumping || gameOver || phaseID != 3) {
			return;
		}
		
		// play jump sound
		MasterAudio.PlaySound("jump");
				
		// jump
		isJumping = true;
	
		// jump tween
		iTween.MoveTo(monkJumpHolder, iTween.Hash("y", monkStartPos.y + 0.8, "easeType", "easeOutQuad", "time", 0.25));
		// fall tween
		iTween.MoveTo(monkJumpHolder, iTween.Hash("y", monkStartPos.y, "easeType", "easeInQuad", "time", 0.25, "delay", 0.25, "onComplete", "monkLand", "onCompleteTarget", gameObject));
	}
	
	// ---
	
	private void monkLand () {
		isJumping = false;
		
		// land
		if(gameStarted) {
			MasterAudio.PlaySound("land");
		}
		
		// Landing from any tween, including the one queued by stopGame, moves the tutorial to
		// phase 4.
		tutorialFinished();
	}
	
	// ---
	
	private void monkFall () {
		
		if(gameOver) {
			return;
		}
		
		// report fail
		GameCore.instance.gameFailed();
		
		// game failed
		gameOver = true;
		
		// stop jump tween
		iTween.Stop(monkJumpHolder);
		// fall
		int fallRotation = monk.transform.eulerAngles.z > 180 ? 190 : 170;
		iTween.MoveTo(monkJumpHolder, iTween.Hash("y", -((Screen.height+300)/100), "easeType", "easeInQuad", "time", 0.5));
		// rotate
		iTween.RotateTo(monk, iTween.Hash("z", fallRotation, "easeType", "easeInQuad", "time", 0.5));
		// shake camera
		iTween.ShakePosition(gameObject, iTween.Hash("y", 0.2, "easeType", "linear", "time", 0.5, "delay", 0.75, "onStart", "rumbleAnimationPlaying", "onCompleteTarget", gameObject));
	}
	
	// ---
	
	private void rumbleAnimationPlaying() {
		MasterAudio.PlaySound("gameover");
	}
	
	// ---

	#region getters & setters
	
	public override GameObject getMonk () {
		return monk;
	}
	
	public override bool isGameOver () {
		return gameOver;
	}
	
	public override bool isReady () {
		return stageReady;
	}
	
	public override void removeBird(Bird bird) {
		
	}
	
	public override void removeFish(Fish fish) {
		
	}
	
	public override void removeSignal(TrainSignal signal) {
		
	}
	
	public override void removeFood(Food food) {
		
	}
	
	#endregion
}
