/*
 * Runs a balancing stage in which a monk on a pivot tilts under his own lean, the player's touch,
 * gusts of wind and passing birds. Start caches child objects and calls reset. startGame arms the
 * stage, each timerUpdate call counts down and schedules wind and birds, and Update reads touches
 * and rotates the monk every frame. Tilting past 90 degrees or a successful kick ends the game
 * through GameCore.gameFailed, followed by a delayed camera rumble.
 */
using UnityEngine;
using System.Collections;

/** 
 * Stage that handles the spinning monk and birds.
 */ 
public class StageCliff : StageMaster {
	// vars
    private GameObject monk;
    private GameObject monkJumpHolder;
    private GameObject wind1;
    private GameObject wind2;
    private GameObject wind3;
    private GameObject wind4;
    private GameObject wind5;
    private GameObject wind6;
    private GameObject wind7;
    private GameObject wind8;
    private GameObject birdPrefab;
    private GameObject clouds1;
    private GameObject clouds2;
    private ParallaxElement parallaxCloud1;
    private ParallaxElement parallaxCloud2;
    private Animator wind1Animator;
    private Animator wind2Animator;
    private Animator wind3Animator;
    private Animator wind4Animator;
    private Animator wind5Animator;
    private Animator wind6Animator;
    private Animator wind7Animator;
    private Animator wind8Animator;
    
    private float monkRotation;
    private bool gameOver;
    private bool gameStarted;
    private bool leftPressed;
    private bool rightPressed;
    private bool gamePaused;
    
    /// <summary>
    /// Holding a side grows power by 0.1 per frame from powerMin up to powerMax; releasing both
    /// sides drops it back to powerMin.
    /// </summary>
    private float powerMin = 20f;
    private float powerMax = 25f;
    private float power;
    private bool isJumping;
    private Touch touchBegan;
    private Touch touchMoved;
    
    private Animator monkAnimator;
    private Vector3 monkStartPos;
    private int timer;
    /// <summary>
    /// timerUpdate compares the countdown against this total to shorten the gaps between birds as
    /// the stage goes on.
    /// </summary>
    private int stageTimeTotal = 30;
    private bool stageReady;
    
    private int windPower;
    private float windForce;
    private int windCounter;
    
    private ArrayList birds;
    private int birdCounter;

	void Start () {
		monk = GameObject.Find(name+"/monkJumpHolder/monk");
		monkJumpHolder = GameObject.Find(name+"/monkJumpHolder");
		monkAnimator = GameObject.Find(name+"/monkJumpHolder/monk/monkAnimation").GetComponent<Animator>();

		wind1 = GameObject.Find (name + "/wind1");
		wind2 = GameObject.Find(name + "/wind2");
		wind3 = GameObject.Find(name + "/wind3");
		wind4 = GameObject.Find(name + "/wind4");
		wind5 = GameObject.Find (name + "/wind5");
		wind6 = GameObject.Find(name + "/wind6");
		wind7 = GameObject.Find(name + "/wind7");
		wind8 = GameObject.Find(name + "/wind8");
		clouds1 = GameObject.Find(name + "/clouds1");
		clouds2 = GameObject.Find(name + "/clouds2");
		parallaxCloud1 = clouds1.GetComponent<ParallaxElement>();
		parallaxCloud2 = clouds2.GetComponent<ParallaxElement>();

		// Wind animator
		wind1Animator = wind1.GetComponent<Animator>();
		wind2Animator = wind2.GetComponent<Animator>();
        wind3Animator = wind3.GetComponent<Animator>();
        wind4Animator = wind4.GetComponent<Animator>();
        wind5Animator = wind5.GetComponent<Animator>();
        wind6Animator = wind6.GetComponent<Animator>();
        wind7Animator = wind7.GetComponent<Animator>();
        wind8Animator = wind8.GetComponent<Animator>();
		// Wind Animator Int Values: 0 - Disabled, 1 - Playing Anim
		wind1Animator.SetInteger("isPlaying", 0);
		wind2Animator.SetInteger("isPlaying", 0);
		wind3Animator.SetInteger("isPlaying", 0);
		wind4Animator.SetInteger("isPlaying", 0);
		wind5Animator.SetInteger("isPlaying", 1);
		wind6Animator.SetInteger("isPlaying", 0);
		wind7Animator.SetInteger("isPlaying", 0);
		wind8Animator.SetInteger("isPlaying", 0);

		wind1.SetActive (false);
		wind2.SetActive (false);
		wind3.SetActive (false);
		wind4.SetActive (false);
		wind5.SetActive (false);
		wind6.SetActive (false);
		wind7.SetActive (false);
		wind8.SetActive (false);

		birds = new ArrayList();
		birdPrefab = (GameObject)Resources.Load("bird");
		
		monkStartPos = new Vector3(-0.505f, 0.03f, 0);

		// The second cloud layer moves at half the speed of the first, which gives the parallax
		// depth.
		parallaxCloud1.init(-5.49f, 0.1f);
		parallaxCloud2.init(-18.15f, 0.05f);

		reset();
		stageReady = true;
	}
	
	void Update () {
		// Check if game started, and the gamer isn't loosing
		if(!gameStarted || gameOver || gamePaused) {
			return;
		}
		
		handleUserInput();
		handleMonk();
	}

	/* 
	 * The timer handles events such as adding birds and adding wind.
	 */ 
	public override void startGame() {
		// On stage 0 the timer is pinned at 5 by timerUpdate; on other stages it counts down from
		// 30.
		timer = GameCore.instance.currStageId == 0 ? 5 : stageTimeTotal;
		windForce = 0;
		windCounter = 4;
		// Normal stages get the first wind on the fourth tick and the first bird on the sixth; the
		// stage 0 values make both appear on the first tick.
		birdCounter = 6;

		// Handle wind generation time
		if(GameCore.instance.currStageId == 0) {
			windCounter = 1;
			birdCounter = 0;
		}

		// Handle the initial rotation
		if(GameCore.instance.currStageId == 0) {
			monk.transform.rotation = Quaternion.Euler(0, 0, StageRemix.monkRemixRotation);
		}
		else { // setup random rotation if not remix stage
			float startAngle;
			// Random.Range with ints excludes the maximum, so this is a coin toss. A nonzero start
			// tilt is needed because the resistance in handleMonk scales with the tilt and is zero
			// at exactly 0 degrees.
			if(Random.Range(0,2) == 0) {
				startAngle = 0.3f;
			}
			else {
				startAngle = -0.3f;
			}
			// Adding 360 keeps the angle positive; -0.3 becomes 359.7, which handleMonk maps back
			// to -0.3.
			monk.transform.rotation = Quaternion.Euler(0, 0, 360 + startAngle);
		}
		gameStarted = true;
		gamePaused = false;
		removeAllBirds();
	}

	public override void stopGame() {
		gameStarted = false;
		removeAllTweens();

		// Hide the wind
		wind1.SetActive (false);
		wind2.SetActive (false);
		wind3.SetActive (false);
		wind4.SetActive (false);
		wind5.SetActive (false);
		wind6.SetActive (false);
		wind7.SetActive (false);
		wind8.SetActive (false);
	}

	public override void gameWon() {
		monkAnimator.SetInteger("Direction", 0);
		// monkLand clears isJumping when the holder reaches the start height again.
		iTween.MoveTo(monkJumpHolder, iTween.Hash("y", monkStartPos.y, "easeType", "easeInQuad", "time", 0.25, "delay", 0.25, "onComplete", "monkLand", "onCompleteTarget", gameObject));
		iTween.RotateTo(monk, iTween.Hash("z", 0, "easeType", "easeInQuad", "time", 0.5));
	}

	public override void removeAllTweens() {
		// Stop tweens
		iTween.Stop(monkJumpHolder);
		iTween.Stop(monk);
		iTween.Stop(gameObject);
	}

	public override void pause() {
		gamePaused = true;
		// Pause tweens
		iTween.Pause(monk);
		iTween.Pause(monkJumpHolder);
		iTween.Pause(gameObject);

		parallaxCloud1.pause();
		parallaxCloud2.pause();
		// Pause birds
		for(int i = 0; i < birds.Count; i++) {
			Bird newBird = (Bird)birds[i]; 
			newBird.pause();
		}
	}
	
	public override void resume() {
		gamePaused = false;
		// Resume tweens
		iTween.Resume(monk);
		iTween.Resume(monkJumpHolder);
		iTween.Resume(gameObject);

		parallaxCloud1.resume();
		parallaxCloud2.resume();
		// Resume birds
		for(int i = 0; i < birds.Count; i++) {
			Bird newBird = (Bird)birds[i]; 
			newBird.resume();
		}
	}
	
	/*
	 * Resets the stage
	 */ 
	public override void reset() {
		removeAllTweens();
		gameOver = false;
		leftPressed = false;
		rightPressed = false;
		isJumping = false;
		gameStarted = false;
		monkRotation = 0;
		removeAllBirds();
		birds = new ArrayList();

		// Init monk
		monkAnimator.SetInteger("Direction", 0);
		monkJumpHolder.transform.position = monkStartPos;

		// Stage 0 takes its starting tilt from StageRemix.monkRemixRotation; other stages start
		// upright at 360, the same as 0.
		if(GameCore.instance.currStageId == 0) {
			monk.transform.rotation = Quaternion.Euler(0, 0, StageRemix.monkRemixRotation);
		} else {
			monk.transform.rotation = Quaternion.Euler(0, 0, 360);
		}

		// Init stuff for wind
		wind1.SetActive (false);
		wind2.SetActive (false);
		wind3.SetActive (false);
		wind4.SetActive (false);
		wind5.SetActive (false);
		wind6.SetActive (false);
		wind7.SetActive (false);
		wind8.SetActive (false);
	}

	public override void timerUpdate() {
		// Each call advances the countdown by one and decrements the wind and bird counters; a
		// counter reaching zero spawns its event and draws a new random interval.
		timer--;

		if(GameCore.instance.currStageId == 0) {
			timer = 5;
		}

		// Check for add wind
		windCounter--;
		if(windCounter <= 0) {
			windCounter = Random.Range(3, 6);
			if(timer > 1) {
				addWind();
			}
		}
		
		// Check for add birds
		birdCounter--;
		if(birdCounter <= 0 && timer > 1) {
			// With a total of 30, the next-bird gap is 5 to 12 ticks while the timer is above 22,
			// 5 to 9 above 15, 4 to 8 above 9, and 2 to 6 after that.
			if(timer > stageTimeTotal - 8) {
				addBird();
				birdCounter = Random.Range(5, 13);
			}
			else if(timer > stageTimeTotal/2) {
				addBird();
				birdCounter = Random.Range(5, 10);
			}
			else if(timer > 9) {
				addBird();
				birdCounter = Random.Range(4, 9);
			}
			else {
				addBird();
				birdCounter = Random.Range(2, 7);
			}
			
			// Set max birds for remix stage
			if(GameCore.instance.currStageId == 0) {
				// This pushes the next stage 0 bird 100 ticks away.
				birdCounter = 100;
			}
		}
	}
	
	private void addBird() {
		MasterAudio.PlaySound("bird", 1f);
		// Birds start 50 pixels past the right edge and end 50 pixels past the left edge of the
		// main camera's view, at a fixed height of -0.15.
		Vector3 startingPos = new Vector3(Camera.main.ScreenToWorldPoint(new Vector3(Screen.width+50, 0, 0)).x, -0.15f, 0);
		Vector3 endingPos = new Vector3(Camera.main.ScreenToWorldPoint(new Vector3(-50, 0, 0)).x, -0.15f, 0);
		
		GameObject holder = (GameObject)Instantiate(birdPrefab, startingPos, Quaternion.Euler(new Vector3(0, 0, 0)));
		Bird newBird = holder.GetComponent<Bird>();
		newBird.init(startingPos, endingPos, monkJumpHolder.transform.position.x, this);
		birds.Add(newBird);
	}
	
	// removes bird index
	public override void removeBird(Bird bird) {
		// Removing the bird from the list shrinks birds.Count, which is what ends the loop in
		// removeAllBirds.
		birds.Remove(bird);
		Destroy(bird.gameObject);
		Destroy(bird);
	}
	
	// removes all birds
	private void removeAllBirds() {
		while(birds.Count > 0) {
			removeBird((Bird)birds[birds.Count-1]);
		}	
	}
	
	public override bool kick() {
		// Returns false when the kick has no effect: the game is already over, not started, or the
		// monk is mid-jump, which is how jumping dodges it.
		if(gameOver || isJumping || !gameStarted) {
			return false;
		}
		else {
			GameCore.instance.gameFailed();
			gameOver = true;
			MasterAudio.PlaySound("land", 1f);
			
			iTween.Stop(monkJumpHolder);
			// The holder pops up 0.3 over 0.15 seconds, then falls off screen. Screen.height is an
			// int, so the fall target uses integer division: 1080 gives -(1480/100) = -14.
			iTween.MoveTo(monkJumpHolder, iTween.Hash("y", monkJumpHolder.transform.position.y + .3, "easeType", "easeOutQuad", "time", 0.15f));
			iTween.MoveTo(monkJumpHolder, iTween.Hash("y", -((Screen.height + (400))/100), "easeType", "easeInQuad", "time", 0.5, "delay", 0.15f));
			// The shake starts 0.75 seconds in, and its onStart triggers the camera rumble and the
			// game-over sound.
			iTween.ShakePosition(gameObject, iTween.Hash("y", 0.2, "easeType", "linear", "time", 0.5, "delay", 0.75, "onStart", "rumbleAnimationPlaying", "onCompleteTarget", gameObject));
			return true;
		}
	}

	private void addWind() {
		MasterAudio.PlaySound("wind", 1f);
		// Each gust is plus or minus 24 with equal chance; negative gusts show wind1 to wind4 and
		// positive ones wind5 to wind8.
		windPower = Random.Range(0,2);
		if(windPower == 1) {
			windPower = 24;
		}
		else {
			windPower = -24;
		}
		wind1.SetActive(false);
		wind2.SetActive(false);
		wind3.SetActive(false);
		wind4.SetActive(false);
		wind5.SetActive(false);
		wind6.SetActive(false);
		wind7.SetActive(false);
		wind8.SetActive(false);
		if(windPower < 0) {
			wind1.SetActive(true);
			wind2.SetActive(true);
			wind3.SetActive(true);
			wind4.SetActive(true);
			wind1Animator.SetInteger("isPlaying", 1);
			wind2Animator.SetInteger("isPlaying", 1);
			wind3Animator.SetInteger("isPlaying", 1);
			wind4Animator.SetInteger("isPlaying", 1);
		} else {
			wind5.SetActive(true);
			wind6.SetActive(true);
			wind7.SetActive(true);
			wind8.SetActive(true);
			wind5Animator.SetInteger("isPlaying", 1);
			wind6Animator.SetInteger("isPlaying", 1);
			wind7Animator.SetInteger("isPlaying", 1);
			wind8Animator.SetInteger("isPlaying", 1);
		}

		// A MoveTo with no target serves as a 0.25-second timer, so the force arrives just after
		// the wind visuals appear.
		iTween.MoveTo(gameObject, iTween.Hash("time", 0.25f, "easeType", "linear", "onComplete", "setWindForce", "onCompleteTarget", gameObject));
	}
	
	private void setWindForce() {
		windForce = windPower;
	}

	private void handleUserInput() {
		if(Input.touchCount > 0) {
			// A second finger triggers a jump, while the first finger's side of the screen picks
			// the lean direction; an ended or cancelled first touch clears both.
			if(Input.touchCount > 1) {
				monkJump();
			}
			if(Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(0).phase == TouchPhase.Stationary || Input.GetTouch(0).phase == TouchPhase.Began) {
				Touch t = Input.GetTouch(0);
				if(t.position.x < Screen.width/2) {
					leftPressed = true;
					rightPressed = false;
				}
				else {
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
	
	private void handleMonk() {
		if(gameOver) {
			return;
		}

		// Each frame the tilt grows by a tenth of three terms: resistance, player push and wind.
		// Example: at 10 degrees with left held and power 20, the tilt becomes 10 + 0.5 + 2 =
		// 12.5.
		float newRotation = 0f;
		
		if(leftPressed || rightPressed) {
			if(power < powerMax) {
				power += 0.1f;	
			}
		}
		else {
			power = powerMin;
		}
		
		if(leftPressed) {
			newRotation = power;
		}
		else if(rightPressed) {
			newRotation = -power;
		}
		
		if(isJumping) {
			newRotation = newRotation/4;
		}
		
		// Translate from euler angles to value in game, -180 to 180
		monkRotation = monk.transform.eulerAngles.z;
		if(monkRotation > 180) {
			monkRotation = monkRotation - 360;
		}
		
		// Add the monk's rotation
		float resistance = Mathf.Abs(monkRotation)/2;
		if(monkRotation > 0) {
			resistance *= 1;
		}
		else {
			resistance *= -1;
		}
		monkRotation += resistance/10f;
		monkRotation += newRotation/10f;
		monkRotation += windForce/10f;
		// A gust of 24 adds 2.4, then 2.2, and so on down to 0.2 over 12 frames, 15.6 degrees in
		// all, before windForce reaches exactly 0.
		if(windForce > 0) {
			windForce -= 2;
		}
		else if(windForce < 0) {
			windForce += 2;
		}
		
		// update monk jumping animation direction
		if(monkRotation > 25) {
			monkAnimator.SetInteger("Direction", 1);
		}
		else if(monkRotation < -25) {
			monkAnimator.SetInteger("Direction", 2);
		}
		else {
			monkAnimator.SetInteger("Direction", 0);
		}
		
		// Past 90 degrees either way the monk falls, and gameOver then makes later frames return
		// early.
		if(monkRotation > 90 || monkRotation < -90) {
			monkFall();
		}
		
		// Translate from value -180 to 180 to euler angles 0 to 360
		if(monkRotation < 0) {
			monkRotation = 360 + monkRotation;
		}
		
		monk.transform.rotation = Quaternion.Euler(0, 0, monkRotation);
	}

	private void monkJump() {
		if(isJumping || gameOver) {
			return;
		}
		GameCore.instance.countJump();
		MasterAudio.PlaySound("jump", 1f);
		isJumping = true;
		// The holder rises 0.8 over 0.25 seconds, then drops back over the next 0.25; only the
		// landing tween's onComplete clears isJumping.
		iTween.MoveTo(monkJumpHolder, iTween.Hash("y", monkStartPos.y + 0.8, "easeType", "easeOutQuad", "time", 0.25));
		iTween.MoveTo(monkJumpHolder, iTween.Hash("y", monkStartPos.y, "easeType", "easeInQuad", "time", 0.25, "delay", 0.25, "onComplete", "monkLand", "onCompleteTarget", gameObject));
	}

	private void monkLand() {
		isJumping = false;
		if(gameStarted) {
			MasterAudio.PlaySound("land", 1f);
		}
	}

	private void monkFall() {
		if(gameOver) {
			return;
		}
		GameCore.instance.gameFailed();
		gameOver = true;
		
		iTween.Stop(monkJumpHolder);
		
		// Make sure the monk looks like he's falling forward
		int fallRotation = 190;
		// An angle above 180 is a negative lean, which ends at 190; a positive lean ends at 170.
		if(monk.transform.eulerAngles.z > 180) {
			fallRotation = 190;
		}
		else {
			fallRotation = 170;
		}
		
		// With Screen.height 1080, integer division gives a target y of -(1380/100) = -13.
		iTween.MoveTo(monkJumpHolder, iTween.Hash("y", -((Screen.height + (300))/100), "easeType", "easeInQuad", "time", 0.5));
		iTween.RotateTo(monk, iTween.Hash("z", fallRotation, "easeType", "easeInQuad", "time", 0.5));
		iTween.MoveTo(gameObject, iTween.Hash( "easeType", "linear", "delay", 0.75, "onStart", "rumbleAnimationPlaying", "onCompleteTarget", gameObject));
	}

	// Rumbles the camera, updates the achievement and plays the game over sound.
	private void rumbleAnimationPlaying() {
		GameCore.instance.stageCliffCamera.GetComponent<RumbleCam>().rumble();
		AchievementManager.instance.updateAchievement(AchievementManager.BeWaterMyFriend, 1f);
		MasterAudio.PlaySound("gameover", 1f);
    }

	// GETTERS
	public override GameObject getMonk() {
		return monk;
	}

	public override bool isReady() {
		return stageReady;
	}

	// External call to see if monk is dead or not
	public override bool isGameOver() {
		return gameOver;
	}

	/* 
	 * Null functions below.
	 */ 
	public override void removeFish(Fish fish) {
	}
	
	public override void removeSignal(TrainSignal signal) {
	}
	
	public override void removeFood(Food food) {
	}
}
