/*
 * Runs a balancing stage in which the player keeps a monk upright over rising lava. Each frame,
 * Update turns touches into lean flags, and handleMonk combines them with a tipping force and any
 * earthquake force to set the monk's z rotation; a tilt past 90 degrees fails the game. After
 * startGame, each timerUpdate call counts down to lava hits and earthquakes, whose iTween
 * callbacks chain into one another and rearm those countdowns. A two-finger touch jumps, which is
 * how the monk survives a lava hit; kick and monkFall end the game, and reset restores the
 * starting layout.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class StageVolcano : StageMaster 
{
	private GameObject monk;
	private GameObject monkJumpHolder;
	private GameObject lava;
	/// <summary>
	/// Working tilt in degrees; handleMonk reads it as -180..180 and writes it back as 0..360.
	/// </summary>
	private float monkRotation = 0f;
	private bool gameOver = false;
	private bool gameStarted = false;
	private bool leftPressed = false;
	private bool rightPressed = false;

	/// <summary>
	/// Lean strength while a side is held ramps from powerMin toward powerMax and falls back on
	/// release; after the /10 in handleMonk that is 2 to 10 degrees per frame.
	/// </summary>
	private float powerMin = 20;
	private float powerMax = 100;

	private bool gamePaused = false;
	
	private float power = 0;
	
	private bool isJumping = false;
	
	private Touch touchBegan;
	private Touch touchMoved;

	private Animator monkAnimator;
	
	private Vector3 monkStartPos;

	/// <summary>
	/// Decremented once per timerUpdate call; hit and quake scheduling and setLavaTimer's pacing
	/// read it.
	/// </summary>
	private int timer;
	
	private int stageTimeTotal = 30;
	
	private bool stageReady = false;

	/// <summary>
	/// Countdowns, in timerUpdate calls, to the next lava hit and the next quake; each is parked at
	/// 100 while its event runs and rearmed by that event's completion callback.
	/// </summary>
	private int hitCounter = 0;
	private int quakeCounter = 0;
	/// <summary>
	/// quakeUpdateTime is seconds into the current quake; quakeForce is the push handleMonk adds,
	/// zero outside a quake.
	/// </summary>
	private float quakeUpdateTime = 0;
	private int quakeForce = 0;

	private ParticleSystem lavaDropPS;
	private ParticleSystem debrisPS;

	/// <summary>
	/// Children are found by path under this object's name, so the hierarchy must match these
	/// paths. Lava drops run from the start, while debris emits only during quakes.
	/// </summary>
	void Start ()
	{
		monk = GameObject.Find(name + "/monkJumpHolder/monk");
		monkJumpHolder = GameObject.Find(name + "/monkJumpHolder");
		monkAnimator = GameObject.Find(name + "/monkJumpHolder/monk/monkAnimation").GetComponent<Animator>();
		lava = GameObject.Find(name + "/lava");

		lavaDropPS = GameObject.Find(name + "/lavaDropParticleSystem").GetComponent<ParticleSystem>();
		debrisPS = GameObject.Find(name + "/debrisParticleSystem").GetComponent<ParticleSystem>();
		
		lavaDropPS.enableEmission = true;
		lavaDropPS.Play();
		debrisPS.enableEmission = false;
		
		// Rest position of the jump holder; jumps, gameWon and reset all bring it back here.
		monkStartPos = new Vector3(-0.37f, -0.254f, 0);

		stageReady = true;
	}
	
	void Update () 
	{	
		// Before the start, after a fail or while paused, input and tilt are frozen.
		if ( gameStarted == false || gameOver || gamePaused ) return;

		handleUserInput();
		handleMonk();
	}

	public override void startGame ()
	{
		// Stage id 0 starts at 5, and timerUpdate holds it there; other stages count down from
		// stageTimeTotal.
		timer = GameCore.instance.currStageId == 0 ? 5 : stageTimeTotal;

		// hitCounter 1 makes the first timerUpdate call launch a lava hit; the first quake comes
		// on the fifth call.
		hitCounter = 1;
		quakeCounter = 5;

		if(GameCore.instance.currStageId == 0)
		{
			monk.transform.rotation = Quaternion.Euler(0, 0, StageRemix.monkRemixRotation);
		}
		else
		{
			// An exactly upright monk gets no tipping force, so it starts 0.3 degrees to a random
			// side; 359.7 is read by handleMonk as -0.3.
			int rand = Random.Range(0, 2);
			float direction = rand == 0 ? 0.3f: -0.3f;
			monk.transform.rotation = Quaternion.Euler(0, 0, 360 + direction);
		}
		
		gameStarted = true;
		gamePaused = false;
	}

	public override void stopGame ()
	{
		gameStarted = false;
		removeAllTweens();
	}

	public override void gameWon ()
	{
		// Brings the monk down from any jump height and turns it upright; monkLand clears
		// isJumping when the drop ends.
		monkAnimator.SetInteger("Direction", 0);

		iTween.MoveTo(monkJumpHolder, iTween.Hash("y", monkStartPos.y, "easeType", "easeInQuad", "time", .25, "delay", .25, "onComplete", "monkLand", "onCompleteTarget", gameObject));
		iTween.RotateTo(monk, iTween.Hash("z", 0, "easeType", "easeInQuad", "time", .5));
	}

	public override void removeAllTweens()
	{
		iTween.Stop(monkJumpHolder);
		iTween.Stop(monk);
		iTween.Stop(gameObject);
		iTween.Stop(lava);
	}
	
	public override void pause ()
	{
		gamePaused = true;

		// These tweens carry the jump, fall, lava and quake shake, so pausing them along with the
		// flag freezes the stage.
		iTween.Pause(monk);
		iTween.Pause(monkJumpHolder);
		iTween.Pause(gameObject);
		iTween.Pause(lava);

		lavaDropPS.Pause();
		debrisPS.Pause();
	}
	
	public override void resume ()
	{
		gamePaused = false;

		iTween.Resume(monk);
		iTween.Resume(monkJumpHolder);
		iTween.Resume(gameObject);
		iTween.Resume(lava);

		lavaDropPS.Play();
		debrisPS.Play();
	}	

	public override void reset ()
	{	
		// Tweens stop first so a running lava, jump or quake tween cannot move objects after they
		// are repositioned below.
		removeAllTweens();

		gameOver = false;
		leftPressed = false;
		rightPressed = false;
		isJumping = false;
		gameStarted = false;
		monkRotation = 0;
		quakeForce = 0;
		
		debrisPS.enableEmission = false;
		debrisPS.Stop();

		// -5.625 is the same resting height lavaGoBack returns the lava to.
		lava.transform.position = new Vector3(lava.transform.position.x, -5.625f, lava.transform.position.z);
		// Clears any offset left by an interrupted quake shake.
		gameObject.transform.position = new Vector3(0,0,0);
		monkAnimator.SetInteger("Direction", 0);
		monkJumpHolder.transform.position = monkStartPos;

		if(GameCore.instance.currStageId == 0)
		{
			monk.transform.rotation = Quaternion.Euler(0, 0, StageRemix.monkRemixRotation);
		}
		else
		{
			monk.transform.rotation = Quaternion.Euler(0, 0, 360);
		}

		GameCore.instance.stageVolcanoCamera.GetComponent<JiggleCam>().stopJiggleCam();
	}
	
	public override void timerUpdate ()
	{
		timer--;

		// In stage 0 the timer is put back to 5 after each decrement, so timer > 1 holds and hits
		// and quakes keep coming.
		if(GameCore.instance.currStageId == 0)
		{
			timer = 5;
		}

		hitCounter--;

		// No new hit starts once the timer is down to 1; parking the counter at 100 blocks repeats
		// until setLavaTimer lowers it.
		if(hitCounter <= 0 && timer > 1)
		{
			hitCounter = 100;
			hit();
		}

		quakeCounter--;

		if(quakeCounter <= 0 && timer > 1)
		{
			// Parked until earthquakeComplete sets the next short delay.
			quakeCounter = 100;

			earthquake();
		}

	}

	/// <summary>
	/// Starts a 2.5 s quake: debris, sound, camera jiggle and a shake of the stage whose per-frame
	/// callback sets quakeForce and whose completion rearms the next quake.
	/// </summary>
	private void earthquake()
	{
		debrisPS.enableEmission = true;
		debrisPS.Play();

		MasterAudio.PlaySound("volcano");

		quakeUpdateTime = 0;

		GameCore.instance.stageVolcanoCamera.GetComponent<JiggleCam>().jiggleCam(.1f, 2.5f);
		
		iTween.ShakePosition(gameObject, iTween.Hash("easeType", "linear", "time", 2.5f, "onUpdate", "earthquakeUpdate", "onUpdateTarget", gameObject, "onComplete", "earthquakeComplete", "onCompleteTarget", gameObject));
	}

	/// <summary>
	/// Runs each frame of the shake. A fresh force of 7 to 12 is drawn each call; it stays positive
	/// for the first second, is negated from 1 to 1.5 s, positive again to 2 s and negated to 2.5
	/// s, pushing the monk one way, then the other.
	/// </summary>
	private void earthquakeUpdate()
	{
		quakeUpdateTime += Time.deltaTime;

		quakeForce = Random.Range(7, 13);

		if(quakeUpdateTime < 1){

			return;
		}
		else if (quakeUpdateTime < 1.5f)
		{
			quakeForce *= -1;
		} 
		else if (quakeUpdateTime < 2f)
		{
			return;
		}
		else if (quakeUpdateTime < 2.5f)
		{
			quakeForce *= -1;
		}

	}

	private void earthquakeComplete()
	{
		debrisPS.enableEmission = false;
		debrisPS.Stop();

		quakeForce = 0;
		// The next quake comes 2 to 4 timerUpdate calls later.
		quakeCounter = Random.Range(2, 5);

		gameObject.transform.position = new Vector3(0,0,0);
	}
	
	/// <summary>
	/// Knocks the monk off and fails the game; returns true only then, so a hit during a jump,
	/// before the start or after the game ended returns false.
	/// </summary>
	public override bool kick ()
	{
		if(gameOver || isJumping || !gameStarted) return false;
		
		GameCore.instance.gameFailed();
		gameOver = true;
		
		iTween.Stop(monkJumpHolder);
		// A short 0.3 hop, then a drop delayed until the hop ends; (Screen.height+400)/100 is
		// integer division, so a 1080-pixel screen gives y -14.
		iTween.MoveTo(monkJumpHolder, iTween.Hash("y", (monkJumpHolder.transform.position.y + .3), "easeType", "easeOutQuad", "time", .15f));
		iTween.MoveTo(monkJumpHolder, iTween.Hash("y", -((Screen.height+400)/100), "easeType", "easeInQuad", "time", .5, "delay", .15f));
		// Starts the rumble feedback 0.75 s in, once the drop has finished.
		iTween.ShakePosition(gameObject, iTween.Hash("y", .2, "easeType", "linear", "time", .5, "delay", .75, "onStart", "rumbleAnimationPlaying", "onCompleteTarget", gameObject));
		
		return true;
	}

	private void hit()
	{
		MasterAudio.PlaySound("lava");
		// Raises the lava to -2.96 over 0.75 s; hitPlayer runs when it arrives.
		iTween.MoveTo(lava, iTween.Hash("y", -2.96f, "easeType", "easeInBack", "time", .75f, "onComplete", "hitPlayer", "onCompleteTarget", gameObject));
	}

	private void hitPlayer()
	{
		// A monk in the air escapes and counts toward DontGetBurned; on the ground kick ends the
		// game.
		if(!isJumping)
		{
			kick();
		}
		else {
			AchievementManager.instance.updateAchievement(AchievementManager.DontGetBurned, 1);
		}

		// This tween gives no position; its completion after 0.15 s starts lavaGoBack.
		iTween.MoveTo(gameObject, iTween.Hash("time", 0.15f, "easeType", "linear", "onComplete", "lavaGoBack", "onCompleteTarget", gameObject));
	}
	
	private void lavaGoBack()
	{
		iTween.MoveTo(lava, iTween.Hash("y", -5.625f, "easeType", "easeOutBack", "time", 1f, "onComplete", "setLavaTimer", "onCompleteTarget", gameObject));
	}
	
	/// <summary>
	/// Spaces hits by time left, with stageTimeTotal 30: above 22 waits 4 calls, above 15 waits 3,
	/// above 9 waits 2, otherwise 1, so hits speed up near the end.
	/// </summary>
	private void setLavaTimer()
	{
		if(timer > (stageTimeTotal - 8))
		{
			hitCounter = 4;
		}
		else if (timer > stageTimeTotal / 2)
		{
			hitCounter = 3;
		}
		else if (timer > 9)
		{
			hitCounter = 2;
		}
		else 
		{
			hitCounter = 1;
		}
	}
	
	private void handleUserInput()
	{
		if(Input.touchCount > 0)
		{
			// Any second finger triggers a jump; monkJump ignores it while airborne.
			if (Input.touchCount > 1) monkJump();

			if (Input.GetTouch(0).phase == TouchPhase.Began ||
			    Input.GetTouch(0).phase == TouchPhase.Moved ||
			    Input.GetTouch(0).phase == TouchPhase.Stationary)
			{
				Touch touch = Input.GetTouch(0);

				// Only the first touch steers: the left half of the screen leans one way, the
				// right half the other.
				if (touch.position.x < Screen.width / 2)
				{
					leftPressed = true;
					rightPressed = false;
				}
				else{
					leftPressed = false;
					rightPressed = true;
				}
			}
			else {
				// Ended or canceled touches release both sides.
				leftPressed = false;
				rightPressed = false;
			}
		}
		else {
			leftPressed = false;
			rightPressed = false;
		}

	}
	
	private void handleMonk()
	{
		if(gameOver) return;
		
		float rotation = 0f;
		
		if (leftPressed || rightPressed)
		{
			// Holding ramps power by 0.1 per frame; letting go snaps it back to powerMin, so long
			// holds push harder.
			if (power < powerMax) power += 0.1f;
		}
		else power = powerMin;

		if (leftPressed) rotation = power;
		else if (rightPressed) rotation = -power;

		
		// Steering is a quarter as strong in the air.
		if(isJumping) rotation /= 4;
		
		monkRotation = monk.transform.eulerAngles.z;

		// eulerAngles.z is 0..360; values above 180 become negative, so 350 reads as -10.
		if (monkRotation > 180) monkRotation -= 360;

		// Tipping force grows with tilt and keeps its sign: at 10 degrees it adds 0.5 per frame,
		// at -40 it subtracts 2, so an untouched monk topples.
		float gravity = Mathf.Abs(monkRotation) / 2;
		
		if (monkRotation > 0) gravity *= 1;
		else gravity *= -1;

		monkRotation += (gravity / 10);
		
		monkRotation += (rotation / 10);
		// Integer division: forces 7 to 9 add nothing, 10 to 12 add 1 or -1.
		monkRotation += quakeForce / 10;

		if (monkRotation > 25)
		{
			monkAnimator.SetInteger("Direction", 1);
		}
		else if (monkRotation < -25)
		{
			monkAnimator.SetInteger("Direction", 2);
		}
		else 
		{
			monkAnimator.SetInteger("Direction", 0);
		}
		
		// Past 90 degrees either way the game is lost; monkFall ignores repeat calls.
		if (monkRotation > 90)
		{
			monkFall();
		}
		else if (monkRotation < -90)
		{
			monkFall();
		}
		
		// Back into 0..360 before it is applied.
		if(monkRotation < 0)
		{
			monkRotation = 360 + monkRotation;
		}

		monk.transform.rotation = Quaternion.Euler(0, 0, monkRotation);
	}
	
	private void monkJump()
	{
		if(isJumping || gameOver) return;
		
		GameCore.instance.countJump();
		
		MasterAudio.PlaySound("jump");
		
		isJumping = true;

		// Rises 0.8 over 0.25 s; a second tween delayed 0.25 s brings it down and calls monkLand.
		iTween.MoveTo(monkJumpHolder, iTween.Hash("y", monkStartPos.y + .8, "easeType", "easeOutQuad", "time", .25));
		iTween.MoveTo(monkJumpHolder, iTween.Hash("y", monkStartPos.y, "easeType", "easeInQuad", "time", .25, "delay", .25, "onComplete", "monkLand", "onCompleteTarget", gameObject));
	}
	
	private void monkLand()
	{
		isJumping = false;

		// No landing sound once the game has been stopped.
		if(gameStarted) MasterAudio.PlaySound("land");
	}
	
	private void monkFall()
	{		
		if(gameOver) return;
		
		GameCore.instance.gameFailed();
		gameOver = true;
		
		// Stops any jump tween so the fall takes over; monkLand then does not run, and isJumping
		// keeps its value.
		iTween.Stop(monkJumpHolder);
		
		// A tilt above 180 is a negative lean, so the monk spins on to 190; otherwise it goes to
		// 170, both nearly upside down.
		int rotate = monk.transform.eulerAngles.z > 180 ? 190 : 170;

		iTween.MoveTo(monkJumpHolder, iTween.Hash("y", -((Screen.height+300)/100), "easeType", "easeInQuad", "time", .5));
		iTween.RotateTo(monk, iTween.Hash("z", rotate, "easeType", "easeInQuad", "time", .5));
		// This tween is used for its onStart hook, which fires after the 0.75 s delay.
		iTween.MoveTo(gameObject, iTween.Hash("easeType", "linear", "delay", .75, "onStart", "rumbleAnimationPlaying", "onCompleteTarget", gameObject));
	}
	
	/// <summary>
	/// Fail feedback, started by the delayed tweens in kick and monkFall.
	/// </summary>
	private void rumbleAnimationPlaying()
	{
		GameCore.instance.stageVolcanoCamera.GetComponent<RumbleCam>().rumble();
		AchievementManager.instance.updateAchievement(AchievementManager.ShaolinMarshmallow , 1);
		MasterAudio.PlaySound("gameover");
	}

	public override GameObject getMonk ()
	{
		return monk;
	}

	public override bool isGameOver ()
	{
		return gameOver;
	}
	
	public override bool isReady ()
	{
		return stageReady;
	}
	
	public override void removeBird(Bird bird)
	{
		
	}

	public override void removeFish(Fish fish)
	{

	}

	public override void removeSignal(TrainSignal signal)
	{

	}

	public override void removeFood (Food food)
	{

	}
}
