using UnityEngine;
using System.Collections;

/// <summary>
/// Stage where touch input tilts the monk and photographers and a helicopter knock him off balance.
/// Its rotation is integrated per frame in handleMonk, and past 90 degrees either way the stage is
/// lost.
/// </summary>
public class StageLiberty : StageMaster{
	// Monk object
	private GameObject monk;
	// Holding object for bobbing up and down in water
	private GameObject monkJumpHolder;

	// The food monks can be hit with
	private GameObject foodPrefab;

	// The helicopter that comes in and pushes monk off-track
	private GameObject helicopter;

	// 3 Photographers show up on the right
	private GameObject photographer1GO;
	private GameObject photographer2GO;
	private GameObject photographer3GO;
	// Camera flash animations, both inner and surround light
	private GameObject flashSmall;
	private GameObject flashBig;

	// Wind that blows on right side of screen when helicpoter shows up
	private GameObject wind1;
	private GameObject wind2;

	// Photographer scripts
	private Photographer photographer1;
	private Photographer photographer2;
	private Photographer photographer3;

	// Wind animator references
	private Animator wind1Animator;
	private Animator wind2Animator;

	// Lens flares, added to flash to give more dynamic effect
	private Lensflare lensFlare1;
	private Lensflare lensFlare2;
	private Lensflare lensFlare3;

	// Monk's rotation in the game, used a custom target so that it could be added to it
	private float monkRotation;

	// True when game's over
	private bool gameOver;
	// True when game has started
	private bool gameStarted;

	// Check to see if iOS touch event is on the left side of the screen
	private bool leftPressed;
	// Check to see if iOS touch event is on the right side of the screen
	private bool rightPressed;
	// Used when user pauses the game
	private bool gamePaused;

	// How powerful the thrust is that monk applies to himself
	private float power;
	// Minimum/maximum the power can be
	private float powerMin = 20;
	private float powerMax = 100;

	// Check to see if monk is already jumping, so monk can't be juggled
	private bool isJumping;
	// Touch began event
	private Touch touchBegan;
	// Touch move event
	private Touch touchMoved;

	// Animator responsible for flipping monk to left jump or right jump position
	private Animator monkAnimator;

	// Monk's starting position animation
	private Vector3 monkStartPos;

	// Total stage time
	private int stageTimeTotal = 30;
	// How long the game has lasted in seconds
	private int timer;

	// When stage is finish loading
	private bool stageReady;

	// Counter for how long till next helicopter comes into the stage (when counter reaches zero, heli comes)
	private int heliCounter;
	// Counter for how long till photographers start throwing food (when counter reaches zero, food appears)
	private int foodCounter;

	// How rigid the helicopter makes monk rotate
	private float heliForce;

	// The current food active in the game (mainly for pausing/resume)
	private ArrayList foodArray;

	// Start/end positions for helicopter animation
	private Vector3 heliStartPos;
	private Vector3 heliEndPos;

	// How long monk has not been hit with food (photogs will shoot monk if he hasn't been hit for awhile)
	private int shootRowCounter;
	// How long monk has been hit with food (photographers will throw less if monk's been falling)
	private int foodRowCounter;

	// Useful in Remix to keep the acend/decent of monk consistent
	private int stemRotation = 3;
	
	//initialize values for the game
	private void Start(){
		// Store references to all game persistent objects
		monk = GameObject.Find(this.name + "/monkJumpHolder/monk");
		monkJumpHolder = GameObject.Find(this.name + "/monkJumpHolder");
		monkAnimator = GameObject.Find(this.name + "/monkJumpHolder/monk/monkAnimation").GetComponent<Animator>();
		
		flashSmall = GameObject.Find(this.name + "/flash_small");
		flashBig = GameObject.Find(this.name + "/flash_big");
		
		wind1 = GameObject.Find(this.name + "/wind1");
		wind2 = GameObject.Find(this.name + "/wind2");
		
		helicopter = GameObject.Find(this.name + "/helicopter");

		photographer1GO = GameObject.Find(this.name + "/photographer1");
		photographer2GO = GameObject.Find(this.name + "/photographer2");
		photographer3GO = GameObject.Find(this.name + "/photographer3");

		photographer1 = photographer1GO.GetComponent<Photographer>();
		photographer2 = photographer2GO.GetComponent<Photographer>();
		photographer3 = photographer3GO.GetComponent<Photographer>();
		
		wind1Animator = wind1.GetComponent<Animator>();
		wind2Animator = wind2.GetComponent<Animator>();

		// Reference 3 light flares used to flash lots of lights at end of game
		lensFlare1 = GameObject.Find("lensflare1").GetComponent<Lensflare>();
		lensFlare2 = GameObject.Find("lensflare2").GetComponent<Lensflare>();
		lensFlare3 = GameObject.Find("lensflare3").GetComponent<Lensflare>();

		// Create array to store all the food being thrown at monk
		foodArray = new ArrayList();

		// Pull food prefab into game
		foodPrefab = (GameObject)Resources.Load("food");

		// Set monk's position
		monkStartPos = new Vector3(-0.394F, 0.79F, 0);

		// Determine start/end points for helicopter animation
		heliStartPos = new Vector3(-13, helicopter.transform.position.y, helicopter.transform.position.z);
		heliEndPos = helicopter.transform.position;

		// Set defaults for flash and helicopter
		resetFlash();
		helicopter.transform.position = heliStartPos;

		// Set photographers to idle animation
		photographer1.showIdle();
		photographer2.showIdle();
		photographer3.showIdle();

		// Hide wind from helicopter by default
		wind1Animator.SetInteger("isPlaying", 0);
		wind2Animator.SetInteger("isPlaying", 0);
		wind1.SetActive(false);
		wind2.SetActive(false);

		stageReady = true;
	}
	
	private void Update(){
		if(!gameStarted || gameOver ||gamePaused){
			return;
		}
		// Check user input to see which direction monk will be rotated
		handleUserInput();	

		// Check to see if monk should be rotated or not and by how much
		handleMonk();
	}
	
	public override void startGame(){	
		// For Remix stage start at 5 seconds, else start at max time
		timer = GameCore.instance.currStageId == 0 ? 5 : stageTimeTotal;
		heliForce = 0;
		heliCounter = 2;
		foodCounter = 4;
		shootRowCounter = 10;
		foodRowCounter = 0;
		
		if(GameCore.instance.currStageId == 0){
			foodCounter = 1;
			heliCounter = 0;
		}
		
		// If Remix stage is playing, rotate monk to look same as previous stage (Remix offsets monk)
		if(GameCore.instance.currStageId == 0){
			monk.transform.rotation = Quaternion.Euler(0,0,StageRemix.monkRemixRotation);
		}
		// Else tilt him slightly to a random side (0.3 or -0.3)
		else{
			float randRotation;
			if(Random.Range(0,2) == 0){
				randRotation = 0.3f;
			}
			else{
				randRotation = -0.3f;
			}
			// A small starting tilt is needed because at exactly 0 the self-acceleration in
			// handleMonk is zero. Adding 360 gives the same angle once it passes through Euler.
			monk.transform.rotation = Quaternion.Euler(0,0,360 + randRotation);
		}
		
		// Start game
		gameStarted = true;
		gamePaused = false;
		
		// Remove all food in case restarting game
		removeAllFood();
		
		// Move helicopter back to spawn in position
		helicopter.transform.position = heliStartPos;
	}
	
	public override void stopGame(){
		gameStarted = false;
		removeAllTweens();
	}
	
	public override void gameWon(){
		// Called when game has stopped for winning monk
		
		// Stop monk animation
		monkAnimator.SetInteger("Direction", 0);
		
		// Rotate monk to straight up in valid position
		iTween.MoveTo(monkJumpHolder, iTween.Hash("y", monkStartPos.y, "easeType", "easeInQuad", "time", 0.25, "delay", 0.25, "onComplete", "monkLand", "onCompleteTarget", this.gameObject));
		iTween.RotateTo(monk, iTween.Hash("z", 0, "easeType", "easeInQuad", "time", 0.5));
	}
	
	public override void removeAllTweens(){
		iTween.Stop(monkJumpHolder);
		iTween.Stop(monk);
		iTween.Stop(gameObject);
		iTween.Stop(helicopter);
	}
	
	public override void pause(){
		gamePaused = true;
		iTween.Pause(monk);
		iTween.Pause(monkJumpHolder);
		// Tweens on this gameObject are used as timers (the flash hide, the helicopter hold, the
		// fall rumble), so they must be paused too.
		iTween.Pause(gameObject);
		iTween.Pause(helicopter);
		
		for(int x = 0; x < foodArray.Count; x++){
			Food food = (Food)foodArray[x];
			food.pause();
		}
	}
	
	public override void resume(){
		gamePaused = false;
		iTween.Resume(monk);
		iTween.Resume(monkJumpHolder);
		iTween.Resume(gameObject);
		iTween.Resume(helicopter);
		
		for(int x = 0; x < foodArray.Count; x++){
			Food food = (Food)foodArray[x];
			food.resume();
		}
	}
	
	public override void reset(){
		// When stage's exited, removed all active assets so stage can be replayed again without problems
		
		removeAllTweens();
		gameOver = false;
		leftPressed = false;
		rightPressed = false;
		isJumping = false;
		gameStarted = false;
		
		monkRotation = 0;
		
		removeAllFood();
		foodArray = new ArrayList();
		
		MasterAudio.StopBus("helicopterBus");
		
		wind1.SetActive(false);
		wind2.SetActive(false);

		wind1Animator.SetInteger("isPlaying", 0);
		wind2Animator.SetInteger("isPlaying", 0);

		// Stop lightning effects
		StopAllCoroutines();
		lensFlare1.hide();
		lensFlare2.hide();
		lensFlare3.hide();
		
		// Reposition flash and helicpoter
		resetFlash();
		helicopter.transform.position = heliStartPos;
		photographer1.showIdle();
		photographer2.showIdle();
		photographer3.showIdle();
		
		// Reset monk
		monkAnimator.SetInteger("Direction", 0);
		monkJumpHolder.transform.position = monkStartPos;
		helicopter.transform.rotation = Quaternion.Euler(0,0,0);
		
		// Monk needs to be rotated for Remix stage, or set to 0 for all others
		if(GameCore.instance.currStageId == 0){
			monk.transform.rotation = Quaternion.Euler(0,0,StageRemix.monkRemixRotation);
		}
		else{
			monk.transform.rotation = Quaternion.Euler(0,0,360);
			helicopter.transform.rotation = Quaternion.Euler(0,0,0);
			iTween.Stop(helicopter);
			helicopter.transform.position = heliStartPos;
		}
	}
	
	/// <summary>
	/// Called once per game-clock second. It drives the helicopter and photographer schedules, not
	/// the per-frame balance.
	/// </summary>
	public override void timerUpdate(){
		timer--;
		
		// For remix stage, isn't a timer so keep resetting to max for loop effect
		if(GameCore.instance.currStageId == 0){
			timer = 5;
		}
		
		// Event that happens whenever a second on the game clock kicks over
		
		// Decrease counter on when helicopter should appear
		heliCounter--;
		if(heliCounter <= 0){
			// Prevent counter from decreasing again until helicopter animation is over
			heliCounter = 100;

			// Make sure helicopter won't appear on last two seconds
			if(timer > 1){
				helicopterFly();
			}
		}
		
		// Decrease counter on when food should be thrown at monk
		foodCounter--;
		if(foodCounter <= 0 && timer > 1){
			
			// Spread out throwing pattern based on time remaining
			if(timer > stageTimeTotal - 8){
				// During the first seconds, throw less often
				foodCounter = Random.Range (1,4);
				photographerAction();
			}
			else if(timer > stageTimeTotal / 2){
				// Until halfway through, medium food and throwing
				foodCounter = Random.Range (1,3);
				photographerAction();
			}
			else if(timer > 9){
				// Until last 10 seconds, common food and throwing
				foodCounter = Random.Range (1,2);
				photographerAction();
			}
			else{
				// Last ten seconds, max food throwing
				foodCounter = 1;
				photographerAction();
			}
		}
	}
	
	private void photographerAction(){
		int actionType = Random.Range (0,2);
		
		// If photographers have shot too often in a row, have them throw food
		if(shootRowCounter >= 2){
			actionType = 0;
		}
		
		// If they are throwing too much, force them to shoot monk
		if(foodRowCounter >= 4){
			actionType = 1;
		}
		
		if(actionType == 0){
			// Throwing
			foodRowCounter++;
			shootRowCounter = 0;
			
			addFood();
		}
		else if(actionType == 1){
			// Shooting
			shootRowCounter++;
			foodRowCounter = 0;
			
			shoot();
			
			// Give extra time before the next action after a flash
			foodCounter += 3;
		}
	}
	
	private void addFood(){
		// Spawn food to appear and follow a path
		
		int spawnType = Random.Range(0, 3);
		string path = string.Empty;
		Vector3 pos = transform.position;
		
		if(spawnType == 0){
			photographer1.showThrow();
			path = "foodPath1";
			pos = new Vector3(2.160275f, -1.226566f, 0);
		}
		else if(spawnType == 1){
			photographer2.showThrow();
			path = "foodPath2";
			pos = new Vector3(2.662483f, -1.226566f, 0);
		}
		else if(spawnType == 2){
			photographer3.showThrow();
			path = "foodPath3";
			pos = new Vector3(3.023444f, -1.226566f, 0);
		}
		
		MasterAudio.PlaySound("swoosh");
		
		// Food registers itself in foodArray so pause/resume and removeAllFood can reach it. Food
		// must later call removeFood to leave the list.
		GameObject foodGO = Instantiate (foodPrefab, pos, Quaternion.Euler(new Vector3(0, 0, 0))) as GameObject;
		
		Food food = foodGO.GetComponent<Food>();
		food.init(monkJumpHolder.transform.position.x, this, path);
		
		foodArray.Add(food);
	}

	private void shoot(){
		// Photographers shoot a flash of the bulb when it wants to hit monk directly
		
		int rand = Random.Range(0, 3);
		
		if(rand == 0){
			photographer1.showShoot();
			flashSmall.transform.position = new Vector3(2.44f, -1.2f, 0);
		}
		else if(rand == 1){
			photographer2.showShoot();
			flashSmall.transform.position = new Vector3(2.8f, -1.17f, 0);
		}
		else if(rand == 2){
			photographer3.showShoot();
			flashSmall.transform.position = new Vector3(3.12f, -1.2f, 0);
		}

		iTween.FadeTo(flashSmall, iTween.Hash("alpha", 1, "easeType", "easeInSine", "time", 0));
		// The flash grows 0.5s after the shoot pose starts, and photoSound fires as the 0.25s
		// scale ends. The lens flares use the same 0.5s delay to line up.
		iTween.ScaleTo(flashSmall, iTween.Hash("x", 22, "y", 22, "easeType", iTween.EaseType.linear, "time", 0.25, "delay", 0.5f, "onComplete", "photoSound", "onCompleteTarget", this.gameObject));
		iTween.FadeTo(flashSmall, iTween.Hash("alpha", 0, "easeType", iTween.EaseType.linear, "time", 0.2, "delay", .6f));
		
		StartCoroutine(showLensFlare(0.5f));
		
		iTween.ScaleTo(flashBig, iTween.Hash("x", 1, "y", 1, "easeType", iTween.EaseType.easeOutQuad, "time", 0.15f, "delay", 0.6f));
		iTween.FadeTo(flashBig, iTween.Hash("alpha", 1, "easeType", iTween.EaseType.easeOutQuad, "time", 0.15f, "delay", 0.6f));
		
		// Delay before hiding the flash
		iTween.MoveTo(gameObject, iTween.Hash("time", 1.3f, "easeType", "linear", "onComplete", "hideFlash", "onCompleteTarget", this.gameObject));
	}
	
	private IEnumerator showLensFlare(float delay){
		yield return new WaitForSeconds(delay);
		lensFlare1.showAnimation();
		lensFlare2.showAnimation();
		lensFlare3.showAnimation();
	}
	
	private void photoSound(){
		MasterAudio.PlaySound("photoFlash");
	}
	
	private void hideFlash(){
		iTween.FadeTo(flashSmall, iTween.Hash("alpha", 0.0f, "easeType", iTween.EaseType.easeOutQuad, "time", 0.1f));
		iTween.ScaleTo(flashSmall, iTween.Hash("x", 1.4f, "y", 1.4f, "easeType", iTween.EaseType.linear, "time", 0.5f, "delay", 1f));

		iTween.FadeTo(flashBig, iTween.Hash("alpha", 0.0f, "easeType", iTween.EaseType.easeOutQuad, "time", 1.5f, "onComplete", "resetFlash", "onCompleteTarget", this.gameObject));
	}
	
	/// <summary>
	/// Zero-time tweens snap the flashes to their hidden state: the small flash at scale 0, the big
	/// flash at 0.8 and transparent.
	/// </summary>
	private void resetFlash(){
		iTween.ScaleTo(flashSmall, iTween.Hash("x", 0, "y", 0, "easeType", "easeInSine", "time", 0));
		iTween.FadeTo(flashSmall, iTween.Hash("alpha", 0, "easeType", "easeInSine", "time", 0));

		iTween.FadeTo(flashBig, iTween.Hash("alpha", 0, "easeType", "easeInSine", "time", 0));
		iTween.ScaleTo(flashBig, iTween.Hash("x", 0.8f, "y", 0.8f, "easeType", "easeInSine", "time", 0));
	}
	
	public override void removeFood(Food food){
		foodArray.Remove(food);
		
		food.removeTweens();
		Destroy(food.gameObject);
		Destroy(food);
	}
	
	private void removeAllFood(){
		// Takes from the end each time so Remove finds the item immediately and the loop ends when
		// the list is empty.
		while(foodArray.Count > 0){
			Food food = (Food)foodArray[foodArray.Count - 1];
			foodArray.Remove(food);
			
			food.removeTweens();
			Destroy(food.gameObject);
			Destroy(food);
		}
	}
	
	public override bool kick(){
		// Returning false while jumping is what lets a jump dodge a hit. Callers can tell from the
		// result whether the hit ended the game.
		if(gameOver || isJumping || !gameStarted){
			return false;
		}
		// Game over, record and stop stage
		GameCore.instance.gameFailed();
		gameOver = true;
		
		MasterAudio.PlaySound("land");

		// Bobble slightly before falling so fall has a better look
		iTween.Stop(monkJumpHolder);
		iTween.MoveTo(monkJumpHolder, iTween.Hash("y", monkJumpHolder.transform.position.y + 0.3, "easeType", "easeOutQuad", "time", 0.15f));
		// Integer division: with Screen.height 1136, (1136+400)/100 = 15, so the holder drops to y
		// = -15, well below view.
		iTween.MoveTo(monkJumpHolder, iTween.Hash("y", -((Screen.height + 400) / 100), "easeType", "easeInQuad", "time", 0.5, "delay", 0.15f));
		
		iTween.ShakePosition(gameObject, iTween.Hash("y", 0.2, "easeType", "linear", "time", 0.5, "delay", 0.75, "onStart", "rumbleAnimationPlaying", "onCompleteTarget", this.gameObject));

		return true;
	}
	
	private void helicopterFly(){
		// The bus is forced to silent and then faded to full over 1 second, so the loop fades in
		// even if the bus was left at another volume.
		MasterAudio.PlaySound("helicopterLoop", 1, null, 0f, null);
		MasterAudio.FadeBusToVolume("helicopterBus", 0, 0, null);
		MasterAudio.FadeBusToVolume("helicopterBus", 1, 1, null);

		// Tilt slightly as the helicopter flies in
		iTween.RotateTo(helicopter, iTween.Hash("z", -8, "easetype", iTween.EaseType.easeOutQuad, "time", 0.1f));
		
		// Animate in
		iTween.MoveTo(helicopter, iTween.Hash("x", heliEndPos.x, "easetype", iTween.EaseType.easeOutQuad, "time", 1, "onComplete", "startHeliWind", "onCompleteTarget", this.gameObject));
		iTween.RotateTo(helicopter, iTween.Hash("z", 0, "easetype", iTween.EaseType.easeOutBack, "time", 0.5f, "delay", 0.75f));
	}
	
	private void startHeliWind(){
		// Helicopter has arrived, start wind which will push monk
		heliForce = -9;

		wind1.SetActive(true);
		wind1Animator.SetInteger("isPlaying", 1);
		
		// A RotateBy and FadeTo with no target values are used purely as timers: wind2 starts at
		// 0.35s, and the helicopter leaves after 3s of wind.
		iTween.RotateBy(helicopter, iTween.Hash("easetype", iTween.EaseType.easeOutQuad, "time", 0.35f, "onComplete", "startWind2", "onCompleteTarget", this.gameObject));
		iTween.FadeTo(helicopter, iTween.Hash("easetype", iTween.EaseType.easeOutQuad, "time", 3f, "onComplete", "helicopterFlyAway", "onCompleteTarget", this.gameObject));
	}
	
	private void startWind2(){
		wind2.SetActive(true);
		wind2Animator.SetInteger("isPlaying", 1);
	}
	
	private void helicopterFlyAway(){
		MasterAudio.FadeBusToVolume("helicopterBus", 0, 1, null);
		
		heliForce = 0;
		
		// Hide wind scrolls
		wind1.SetActive(false);
		wind2.SetActive(false);

		wind1Animator.SetInteger("isPlaying", 0);
		wind2Animator.SetInteger("isPlaying", 0);
		
		// Animate away
		iTween.RotateTo(helicopter, iTween.Hash("z", 8, "easetype", iTween.EaseType.easeInQuad, "time", 0.1f));
		iTween.MoveTo(helicopter, iTween.Hash("x", heliStartPos.x, "easetype", iTween.EaseType.easeInQuad, "time", 1, "onComplete", "stopHeliSound", "onCompleteTarget", this.gameObject));
		heliCounter = Random.Range(3, 6);
	}
	
	private void stopHeliSound(){
		MasterAudio.StopBus("helicopterBus");
	}
	
	private void handleUserInput(){
		if(Input.touchCount > 0){

			// Runs every frame while two fingers are down. monkJump's isJumping guard keeps it to
			// one jump per landing.
			if(Input.touchCount > 1){
				// Special double clicking recognition for jumping
				monkJump();
			}

			// Handle touch movement, user holding screen for monk to fall
			if(Input.GetTouch(0).phase ==  TouchPhase.Began || Input.GetTouch(0).phase ==  TouchPhase.Moved || Input.GetTouch(0).phase ==  TouchPhase.Stationary){
				Touch touch = Input.GetTouch(0);
				// Only the first touch decides the side, even when a second finger is down.
				if(touch.position.x < Screen.width / 2){
					// Pressed on left side of screen
					leftPressed = true;
					rightPressed = false;
				}
				else{
					// Pressed on right side of screen
					leftPressed = false;
					rightPressed = true;
				}
			}
			else{
				// Touch ended or cancelled, stop controlling monk
				leftPressed = false;
				rightPressed = false;
			}
		}
		else{
			// Used for touch only/all mobile
			leftPressed = false;
			rightPressed = false;
		}
	}
	
	private void handleMonk(){
		
		if(gameOver){
			return;
		}
		
		// Determine how much monk should be rotated based on inputs
		float rotation = 0;

		if(leftPressed || rightPressed){
			// Speed monk up as long as it is left/right clicked gradually to powerMax
			if(power < powerMax){
				// Applied per frame, so the ramp speed depends on frame rate.
				power += 0.1f;
			}
		}
		else{
			// If neither left/right click, reset power level
			power = powerMin;
		}
		
		// Rotate towards direction monk is headed
		if(leftPressed){
			rotation = power;
		}
		else if(rightPressed){
			rotation = -power;
		}
		
		// Decrease movement while monk is in the air
		if(isJumping){
			// For example, at full power 100 the thrust is 10 degrees per frame on the ground and
			// 2.5 degrees while jumping.
			rotation /= 4;
		}
		
		// Raw rotation of monk in the game
		monkRotation = monk.transform.eulerAngles.z;
		
		// Determine the calculation of monk's rotation value and modify based on range chosen (360/-180 degress of rotation)
		if(monkRotation > 180){
			// eulerAngles.z is 0..360, so 350 becomes -10, making the sign mean the side of the
			// tilt.
			monkRotation = monkRotation - 360;
		}
		
		// Determine acceleration of monk based on current rotation and speed up movement the more the monk is tilted
		float acceleration = Mathf.Abs(monkRotation) / 2;
		
		if(monkRotation > 0){
			acceleration *= 1f;
		}
		else{
			acceleration *= -1f;
		}
			
		// Add total acceleration to current rotation
		monkRotation += acceleration / 10;
		
		// Add user thrust rotation to current rotation
		monkRotation += rotation / 10;
		
		// Add wind's rotation to current rotation, can't affect as much if monk is jumping
		if(isJumping){
			monkRotation += heliForce / 2 / 10;
		}
		else{
			monkRotation += heliForce / 10;
		}
		
		// Change monk's left/right appearance (see Remix)
		 
		if(monkRotation > 25){
			monkAnimator.SetInteger("Direction", 1);
		}
		else if(monkRotation < -25){
			monkAnimator.SetInteger("Direction", 2);
		}
		else{
			monkAnimator.SetInteger("Direction", 0);
		}

		// If monk has rotated outside the range of the game, fall off
		if(monkRotation > 90){
			monkFall();
		}
		else if(monkRotation < -90){
			monkFall();
		}
		
		if(monkRotation < 0){
			// Mapped back to 0..360 so the next frame's eulerAngles read stays consistent with
			// this value.
			monkRotation = 360 + monkRotation;
		}
		
		// Rotate monk in the game
		monk.transform.rotation = Quaternion.Euler(0,0,monkRotation);
	}
	
	private void monkJump(){
		// Make monk jump and replay nice looping animation

		if(isJumping || gameOver){
			return;
		}
		
		MasterAudio.PlaySound("jump");
		
		isJumping = true;
		
		// The rise and fall together last 0.5s. monkLand clears isJumping at the end, so kick
		// cannot fail the stage during that window.
		iTween.MoveTo(monkJumpHolder, iTween.Hash("y", monkStartPos.y + 0.8, "easeType", "easeOutQuad", "time", 0.25, "islocal", true));
		iTween.MoveTo(monkJumpHolder, iTween.Hash("y", monkStartPos.y, "easeType", "easeInQuad", "time", 0.25, "delay",0.25, "onComplete", "monkLand", "onCompleteTarget", this.gameObject, "islocal", true));
	}
	
	private void monkLand(){
		isJumping = false;
		
		if(gameStarted){
			MasterAudio.PlaySound("land");
		}
	}
	
	private void monkFall(){
		// User failed, fall and end game
		if(gameOver){
			return;
		}
		
		// Game over, record fail and stop stage
		GameCore.instance.gameFailed();
		gameOver = true;
		
		iTween.Stop(monkJumpHolder);
		
		// Decent based on rotation character is currenting in
		int zRotation = monk.transform.eulerAngles.z > 180 ? 190 : 170;
		
		iTween.MoveTo(monkJumpHolder, iTween.Hash("y", -((Screen.height + 300) / 100), "easeType", "easeInQuad", "time", 0.5));
		iTween.RotateTo(monk, iTween.Hash("z", zRotation, "easeType", "easeInQuad", "time", 0.5));
		
		// Another value-less MoveTo used as a 0.75s delay before the rumble, gameover sound and
		// achievement.
		iTween.MoveTo(gameObject, iTween.Hash("easeType", "linear", "delay", 0.75, "onStart", "rumbleAnimationPlaying", "onCompleteTarget", this.gameObject));
	}
	
	private void rumbleAnimationPlaying(){
		// Stage end dramatized
		GameCore.instance.stageLibertyCamera.GetComponent<RumbleCam>().rumble();
		// Achievement for falling off
		AchievementManager.instance.updateAchievement(AchievementManager.BeWaterMyFriend, 1f, true);
		
		MasterAudio.PlaySound("gameover");
	}
	
	public override GameObject getMonk(){
		return monk;
	}
	
	public override bool isGameOver(){
		return gameOver;
	}
	
	public override bool isReady(){
		return stageReady;
	}
	
	/// <summary>
	/// This stage has no birds, fish or signals, so these are no-ops.
	/// </summary>
	public override void removeBird(Bird bird){}
	
	public override void removeFish(Fish fish){}
	
	public override void removeSignal(TrainSignal signal){}
}
