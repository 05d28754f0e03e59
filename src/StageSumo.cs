/*
 * A Unity balance minigame in which the monk stands on a holder shared with the sumo and must be
 * kept upright. Start caches the scene objects, and startGame arms the round. After that, Update
 * reads touches and rotates the monk each frame, but only while the round is started, not over and
 * not paused. An external timerUpdate tick counts down hitCounter and triggers sumo slaps or
 * stomps. Callback chains of iTween MoveTo calls with no target position serve as timers, and
 * stopping or pausing the tweens on these objects freezes those chains.
 */
using UnityEngine;

public class StageSumo : StageMaster {
	/// <summary>
	/// While a side is held, handleMonk raises power by 0.1 per frame from powerMin toward
	/// powerMax. On release, power drops straight back to powerMin.
	/// </summary>
	private float powerMin = 20;
	private float powerMax = 100;
	private GameObject monk;
	private GameObject monkJumpHolder;
	private GameObject sumo;
	private GameObject monkSumoHolder;
	private GameObject referee;
	/// <summary>
	/// Holds the monk's tilt as a signed angle (-180..180) during handleMonk. It is written back to
	/// the transform as 0..360.
	/// </summary>
	private float monkRotation;
	private int stageTimeTotal = 30;
	private bool gameOver;
	private bool gameStarted;
	private bool leftPressed;
	private bool rightPressed;
	private bool gamePaused;
	private float power;
	private bool isJumping;
	private Touch touchBegan, touchMoved;
	private Animator monkAnimator;
	private Vector3 monkStartPos;
	/// <summary>
	/// Ticks left in the round, decremented by timerUpdate. It also selects the sumo's pacing in
	/// sumoIdle and setSwordTimer.
	/// </summary>
	private int timer;
	private bool stageReady;
	/// <summary>
	/// Ticks until the next sumo action. It is parked at 100 while an action plays, so timerUpdate
	/// cannot start another. sumoIdle or setSwordTimer then assigns a fresh small value.
	/// </summary>
	private int hitCounter;
	private Animator sumoAnimator;
	private Animator refereeAnimator;
	/// <summary>
	/// Extra tilt pushed into the monk by a stomp, decaying by 0.5 per frame. For example, from 18
	/// it reaches zero after 36 frames, adding 1.8 degrees on the first of them.
	/// </summary>
	private float stompForce;
	/// <summary>
	/// Consecutive stomps and slaps, used by sumoAction to stop either move repeating too long.
	/// </summary>
	private int stompRowCounter;
	private int slapRowCounter;

	// Use this for initialization
	void Start () {
		// Paths are built from this object's own name, so the child hierarchy must match these
		// strings exactly.
		monk = GameObject.Find(name + "/monkSumoHolder/monkJumpHolder/monk");
		monkJumpHolder = GameObject.Find(name + "/monkSumoHolder/monkJumpHolder");
		monkAnimator = GameObject.Find (name + "/monkSumoHolder/monkJumpHolder/monk/monkAnimation").GetComponent<Animator>();
		sumo = GameObject.Find (name + "/monkSumoHolder/sumo");
		sumoAnimator = sumo.GetComponent<Animator>();
		referee = GameObject.Find(name + "/referee");
		refereeAnimator = referee.GetComponent<Animator>();
		monkSumoHolder = GameObject.Find (name + "/monkSumoHolder");
		// Local resting position of the jump holder; jumps and landings return to its y.
		monkStartPos = new Vector3 (-0.315f, 0.92f, 0);

		stageReady = true;


	}//Start

	// Update is called once per frame
	void Update () {
		if ( !gameStarted || gameOver || gamePaused ) return;
		handleUserInput();
		handleMonk();
	}//update
	
	// public methods =========================================================================================
	public override void startGame(){
		// Stage id 0 gets a 5-tick timer, which timerUpdate keeps resetting to 5, so it never runs
		// down there.
		timer = (GameCore.instance.currStageId == 0 ) ? 5 : stageTimeTotal;
		stompForce = 0;
		stompRowCounter = 0;
		slapRowCounter = 0;
		sumoAnimator.SetInteger("state", 0);
		monkSumoHolder.transform.position = new Vector3(0, 0, 0);
		referee.transform.position = new Vector3(-2.38f, -1.45f, 0);
		// The first sumo action comes after two ticks on stage 0 and after one tick elsewhere.
		if ( GameCore.instance.currStageId == 0 ){
			hitCounter = 2;
			monk.transform.rotation = Quaternion.Euler(0,0, StageRemix.monkRemixRotation);
		}
		else {
			hitCounter = 1;
			// Starts the monk 0.3 degrees off vertical to a random side, e.g. 359.7, so the player
			// has to correct from the first frame.
			float rotation = (Random.Range (0, 2) == 0 ) ? 0.3f : -0.3f;			
			monk.transform.rotation = Quaternion.Euler(0,0, 360 + rotation);
		}
		gameStarted = true;
		gamePaused = false;
		// Starts the referee's endless move-and-wait loop.
		refereeAction();
	}//startGame

	public override void stopGame(){
		gameStarted = false;
		removeAllTweens();
	}//stopGame

	public override void gameWon(){
		sumoAnimator.SetInteger("state", 0);
		monkAnimator.SetInteger("Direction", 0);
		// Drops the jump holder back to its start height. monkLand then clears isJumping.
		iTween.MoveTo(monkJumpHolder, iTween.Hash("y", monkStartPos.y, "easeType", "easeInQuad", "time", 0.25f, "delay", 0.25f, "onComplete", "monkLand", "onCompleteTarget", gameObject, "islocal", true));
		iTween.RotateTo(monk, iTween.Hash("z", 0, "easeType", "easeInQuad", "time", 0.5f));
	}//gameWon

	/// <summary>
	/// Stopping tweens on gameObject cancels pending sumo and fall delay chains. Stopping referee
	/// ends its loop.
	/// </summary>
	public override void removeAllTweens(){
		iTween.Stop(monkJumpHolder);
		iTween.Stop(monk);
		iTween.Stop(gameObject);
		iTween.Stop(referee);
		iTween.Stop(monkSumoHolder);
	}//removeAllTweens

	public override void pause(){
		gamePaused = true;
		iTween.Pause(monk);
		iTween.Pause(monkJumpHolder);
		iTween.Pause(gameObject);
		iTween.Pause(referee);
		iTween.Pause(monkSumoHolder);
	}//pause
	
	public override void resume(){
		gamePaused = false;
		iTween.Resume(monk);
		iTween.Resume(monkJumpHolder);
		iTween.Resume(gameObject);
		iTween.Resume(referee);
		iTween.Resume(monkSumoHolder);
	}//resume
	
	/// <summary>
	/// Returns every flag, animator state and transform to its pre-round value. gameStarted stays
	/// false until startGame is called.
	/// </summary>
	public override void reset(){
		removeAllTweens();
		gameOver = false;
		leftPressed = false;
		rightPressed = false;
		isJumping = false;
		gameStarted = false;
		monkRotation = 0;
		monkSumoHolder.transform.position = new Vector3(0, 0, 0);
		referee.transform.position = new Vector3(-2.38f, -1.45f, 0);
		monkAnimator.SetInteger("Direction", 0);
		sumoAnimator.SetInteger("state", 0);
		refereeAnimator.SetInteger("state", 0);
		monkJumpHolder.transform.position = monkStartPos;
		// A rotation of 360 degrees is the same upright pose as 0.
		if ( GameCore.instance.currStageId == 0 ) monk.transform.rotation = Quaternion.Euler (0,0, StageRemix.monkRemixRotation);
		else monk.transform.rotation = Quaternion.Euler(0,0, 360);
	}//reset

	public override void timerUpdate(){
		timer--;
		
		if ( GameCore.instance.currStageId == 0 ) timer = 5;
		
		// Example: with hitCounter at 1, the first tick brings it to 0 and runs sumoAction. No
		// action starts when one tick or less remains.
		hitCounter--;
		if ( hitCounter <= 0 && timer > 1 ) {
			hitCounter = 100;
			sumoAction();
		}
		
	}//timerUpdate

	/// <summary>
	/// The loop runs up or down, then back to -1.45, then a 2 s wait, then repeats. Only
	/// iTween.Stop on referee breaks it.
	/// </summary>
	private void refereeAction(){
		int rand = Random.Range (0, 2);
		
		if ( rand == 0 ) refereeGoUp();
		else if ( rand == 1 ) refereeGoDown();
	}//refereeAction

	private void refereeGoUp(){
		refereeAnimator.SetInteger("state", 1);
		iTween.MoveTo(referee, iTween.Hash("y", -1.24f, "time", 1f, "easeType", iTween.EaseType.easeOutQuad, "onComplete", "refereeGoBack", "onCompleteTarget", gameObject));	
	}//refereeGoUp

	private void refereeGoDown(){
		refereeAnimator.SetInteger("state", 1);
		iTween.MoveTo(referee, iTween.Hash("y", -1.63f, "time", 1f, "easeType", iTween.EaseType.easeOutQuad, "onComplete", "refereeGoBack", "onCompleteTarget", gameObject));
	}//refereeGoDown

	private void refereeGoBack(){
		refereeAnimator.SetInteger("state", 1);
		iTween.MoveTo(referee, iTween.Hash("y", -1.45f, "time", 1f, "easeType", iTween.EaseType.easeOutQuad,  "onComplete", "refereeActionTimeout", "onCompleteTarget", gameObject));
	}//refereeGoBack

	private void refereeActionTimeout(){
		refereeAnimator.SetInteger("state", 0);
		// A MoveTo with no position acts purely as a 2 s timer before the next referee move.
		iTween.MoveTo(referee, iTween.Hash("time", 2f, "easeType", iTween.EaseType.easeOutQuad, "onComplete", "refereeAction", "onCompleteTarget", gameObject));
	}//refereeActionTimeout

	/// <summary>
	/// 0 is a slap, 1 a left stomp and 2 a right stomp. After two slaps in a row only stomps can
	/// follow, and after four stomps a slap is forced. Each branch zeroes the other counter, so
	/// both limits never apply together.
	/// </summary>
	private void sumoAction(){
		int sumoRand = Random.Range(0, 3);
		if ( slapRowCounter >= 2 ) sumoRand = Random.Range(1, 3);
		if ( stompRowCounter >= 4 ) sumoRand = 0;
		
		if ( sumoRand == 0 ){
			hit ();
			slapRowCounter++;
			stompRowCounter = 0;
		}
		else if ( sumoRand == 1 ){
			stompLeft();
			stompRowCounter++;
			slapRowCounter = 0;
		}
		else if ( sumoRand == 2 ){
			stompRight();
			stompRowCounter++;
			slapRowCounter = 0;
		}
		
	}//sumoAction

	private void stompLeft(){
		sumoAnimator.SetInteger("state", 3);
		// A 0.35 s wind-up delay, then the push in stompForceLeft.
		iTween.MoveTo(gameObject, iTween.Hash("time", 0.35f, "easeType", "linear", "onComplete", "stompForceLeft", "onCompleteTarget", gameObject));
	}//stompLeft

	private void stompForceLeft(){
		// A positive force tilts the monk toward the positive-angle side. The holder shifts -0.15
		// with a sound and camera rumble, and sumoIdle follows after 0.5 s.
		stompForce = 18f;
		iTween.MoveTo(gameObject, iTween.Hash("time", 0.5f, "easeType", "linear", "onComplete", "sumoIdle", "onCompleteTarget", gameObject));
		iTween.MoveTo(monkSumoHolder, iTween.Hash("x", -0.15f, "time", 0.25f, "easeType", iTween.EaseType.easeOutQuad, "onStart", "rumbleSumo", "onStartTarget", gameObject, "islocal", true));
	}//stompForceLeft

	private void stompRight(){
		sumoAnimator.SetInteger("state", 2);
		iTween.MoveTo(gameObject, iTween.Hash("time", 0.35f, "easeType", "linear", "onComplete", "stompForceRight", "onCompleteTarget", gameObject));
	}//stompRight

	private void stompForceRight(){
		// Mirror of stompForceLeft: a negative force and a +0.15 holder shift.
		stompForce = -18f;
		iTween.MoveTo(gameObject, iTween.Hash("time", 0.5f, "easeType", "linear", "onComplete", "sumoIdle", "onCompleteTarget", gameObject));
		iTween.MoveTo(monkSumoHolder, iTween.Hash("x", 0.15f, "time", 0.25f, "easeType", iTween.EaseType.easeOutQuad, "onStart", "rumbleSumo", "onStartTarget", gameObject, "islocal", true));
	}//stompForceRight

	private void rumbleSumo(){
		MasterAudio.PlaySound("sumoStomp");
		GameCore.instance.stageSumoCamera.GetComponent<RumbleCam>().rumbleSumo();
	}//rumbleSumo

	/// <summary>
	/// Recenters the holder and picks the next gap. Random.Range(1,3) on ints yields 1 or 2. With
	/// 30 total ticks, a timer above 22 or above 15 gives 1–2 ticks, and anything lower gives 1.
	/// </summary>
	private void sumoIdle(){
		sumoAnimator.SetInteger("state", 0);
		iTween.MoveTo(monkSumoHolder, iTween.Hash("x", 0, "time", 0.25f, "easeType", iTween.EaseType.easeOutQuad, "islocal", true));
		
		if ( timer > stageTimeTotal - 8 ){
			hitCounter = Random.Range(1,3);
			
		}
		else if ( timer > (stageTimeTotal / 2) ) {
			hitCounter = Random.Range(1,3);
		}
		else if ( timer > 9) {
			hitCounter = 1;
		}
		else {
			hitCounter = 1;
		}
	}//sumoIdle

	private void hit(){
		sumoAnimator.SetInteger("state", 1);
		// The slap lands 0.9 s after the animation starts, in hitPlayer.
		iTween.MoveTo(gameObject, iTween.Hash("time", 0.9f, "easeType", "linear", "onComplete", "hitPlayer", "onCompleteTarget", gameObject));
	}//hit

	private void hitPlayer(){
		// A monk on the ground is knocked out through kick. A monk in mid-jump dodges, which
		// counts toward the achievement.
		if ( !isJumping ) {
			kick ();
		}//if
		else {
			AchievementManager.instance.updateAchievement(AchievementManager.SumoStrike, 1);
		}
		iTween.MoveTo(gameObject, iTween.Hash("time", 0.45f, "easeType", "linear", "onComplete", "swordIdle", "onCompleteTarget", gameObject));
		MasterAudio.PlaySound("sumoSlap");
	}//hitPlayer

	private void swordIdle(){
		sumoAnimator.SetInteger("state", 0);
		// A zero-distance MoveTo on sumo used as a 0.25 s delay before setSwordTimer.
		iTween.MoveTo(sumo, iTween.Hash("easeType", "easeOutQuad", "time", 0.25f, "onComplete", "setSwordTimer", "onCompleteTarget", gameObject, "islocal", true));
	}//swordIdle

	private void setSwordTimer(){
		// After a slap, a timer above 22 allows gaps of 1–3 ticks, above 9 allows 1–2, and
		// otherwise the gap is 1.
		if ( timer > stageTimeTotal - 8 ){
			hitCounter = Random.Range(1,4);
			
		}
		else if ( timer > (stageTimeTotal / 2) ) {
			hitCounter = Random.Range(1,3);
		}
		else if ( timer > 9) {
			hitCounter = Random.Range(1,3);
		}
		else {
			hitCounter = 1;
		}
	}//setSwordTimer

	/// <summary>
	/// Returns false and does nothing if the round is over, not started, or the monk is mid-jump.
	/// Otherwise it fails the stage and throws the monk up, then off-screen.
	/// </summary>
	public override bool kick(){
		if ( gameOver ) return false;
		if ( isJumping ) return false;
		if ( !gameStarted ) return false;
		iTween.Stop(referee);
		refereeAnimator.SetInteger("state", 2);
		GameCore.instance.gameFailed();
		gameOver = true;
		iTween.Stop( monkJumpHolder );
			
		iTween.MoveTo(monkJumpHolder, iTween.Hash("y", monkJumpHolder.transform.position.y + 0.8, "easeType", "easeOutQuad", "time", 0.15f, "islocal", true));
		// The fall waits 0.15 s for the upward move to finish. Integer division gives the depth,
		// e.g. a 1080-pixel-high screen gives -14.
		iTween.MoveTo(monkJumpHolder, iTween.Hash("y", -((Screen.height + 400)/100), "easeType", "easeInQuad", "time", 0.5f, "delay", 0.15f, "islocal", true));
		// The shake starts after the throw finishes at 0.75 s, and its onStart plays the rumble
		// and game-over sound.
		iTween.ShakePosition(gameObject, iTween.Hash("y", 0.2f, "easeType", "linear", "time", 0.5f, "delay", 0.75f, "onStart", "rumbleAnimationPlaying", "onCompleteTarget", gameObject));

		return true;
	}//kick

	// local methods =====================================================================================

	private void handleUserInput(){
		
		// A second finger triggers a jump. The first touch's x against half the screen width picks
		// the side, and an ended or canceled first touch releases both sides.
		if ( Input.touchCount > 0 ) {
			if ( Input.touchCount > 1 ) monkJump();
			if ( Input.GetTouch(0).phase == TouchPhase.Began || Input.GetTouch(0).phase == TouchPhase.Stationary || Input.GetTouch(0).phase == TouchPhase.Moved ) {
				Touch touch = Input.GetTouch(0);
				if ( touch.position.x < Screen.width / 2 ){
					leftPressed = true;
					rightPressed = false;
				}//if
				else {
					leftPressed = false;
					rightPressed = true;
				}//else
			}//if
			else {
				leftPressed = false;
				rightPressed = false;
			}//else
			
		}
		else {
			leftPressed = false;
			rightPressed = false;
		}//else
		
	}//handleUserInput
	
	private void handleMonk(){
		if ( gameOver ) return;
	    
	    float dir = 0;
		if ( leftPressed || rightPressed )
		{
			if (power < powerMax)
			{
				power += 0.1f;
			}
		}
		else
		{
			power = powerMin;
		}
	    if (leftPressed) dir = power;
	    else if (rightPressed) dir = -power;
		if ( isJumping ) dir /= 4;
	
		// Unity reports 0..360, so an angle of 350 becomes -10 here.
		monkRotation = monk.transform.eulerAngles.z;
		if (monkRotation > 180) monkRotation = monkRotation - 360;
		
		// The monk falls further the more it leans: each frame adds 1/20 of the tilt in its own
		// direction, e.g. 10 becomes 10.5.
		float accel = Mathf.Abs(monkRotation) / 2;
		if (monkRotation > 0) accel *= 1;
		else accel *= -1;
		monkRotation += accel / 10;	
		
		//moving logic
		monkRotation += dir / 10;
		monkRotation += stompForce / 10;
		if ( stompForce > 0 ) stompForce -= 0.5f;
		else if ( stompForce < 0 ) stompForce += 0.5f;
		if (monkRotation > 25) {
			monkAnimator.SetInteger("Direction", 1);
		}//if
		else if (monkRotation < -25){
			monkAnimator.SetInteger("Direction", 2);
		}//else if
		else {
			monkAnimator.SetInteger("Direction", 0);
		}//else
		// Leaning past 90 degrees either way ends the round.
		if (monkRotation > 90)
		{
			monkFall();
		}
		else if (monkRotation < -90)
		{
			monkFall();
		}
		
		// Negative angles are mapped back to 0..360, e.g. -10 becomes 350, before being applied.
		if (monkRotation < 0) monkRotation = 360 + monkRotation;
		monk.transform.rotation = Quaternion.Euler(0,0,monkRotation);
			
	}//handleMonk

	/// <summary>
	/// Ignored while already airborne or after game over. The holder rises 0.8 over 0.25 s and
	/// descends over the next 0.25 s, and monkLand re-enables jumping.
	/// </summary>
	private void monkJump(){
		if ( isJumping ) return;
		if ( gameOver ) return;
		GameCore.instance.countJump();
		MasterAudio.PlaySound("jump");
		isJumping = true;
		iTween.MoveTo(monkJumpHolder, iTween.Hash("y", monkStartPos.y + 0.8, "easeType", "easeOutQuad", "time", 0.25f, "islocal", true));
		iTween.MoveTo(monkJumpHolder, iTween.Hash("y", monkStartPos.y, "easeType", "easeInQuad", "time", 0.25f, "delay", 0.25f, "onComplete", "monkLand", "onCompleteTarget", gameObject, "islocal", true));
	}//monkJump

	private void monkLand(){
		isJumping = false;
		if ( gameStarted ) MasterAudio.PlaySound("land");
	}//monkLand

	private void monkFall(){
		if ( gameOver ) return;
		iTween.Stop (monkSumoHolder);
		iTween.Stop(referee);
		refereeAnimator.SetInteger("state", 2);
		GameCore.instance.gameFailed();
		gameOver = true;
		iTween.Stop( monkJumpHolder );
		// Rolls the monk toward the side it was leaning: 190 if the angle read past 180, otherwise
		// 170.
		int rot = ( monk.transform.eulerAngles.z > 180 ) ? 190 : 170;
		iTween.MoveTo(monkJumpHolder, iTween.Hash("y", -((Screen.height + 300)/100), "easeType", "easeInQuad", "time", 0.5f, "islocal", true));
		iTween.RotateTo(monk, iTween.Hash("z", rot, "easeType", "easeInQuad", "time", 0.5f, "islocal", true));
		// A targetless MoveTo that fires rumbleAnimationPlaying through onStart after a 0.75 s
		// delay.
		iTween.MoveTo(gameObject, iTween.Hash("easeType", "linear", "delay", 0.75f, "onStart", "rumbleAnimationPlaying", "onCompleteTarget", gameObject));

	}//monkFall

	private void rumbleAnimationPlaying(){
		GameCore.instance.stageSumoCamera.GetComponent<RumbleCam>().rumble();
		MasterAudio.PlaySound ("gameover");
	}

	public override GameObject getMonk(){
		return monk;
	}//getMonk
	
	public override bool isGameOver(){
		return gameOver;
	}//isGameOver

	public override bool isReady(){
		return stageReady;
	}//isReady
	
	// dummy methods =====================================================================================
	public override void removeBird(Bird bird){
	}//removeBird
	public override void removeFish(Fish fish){
	}//removeFish
	public override void removeSignal(TrainSignal signal){
	}//removeSignal
	public override void removeFood(Food food){
	}//removeFood
}//end of class
