/*
 * Runs a balance minigame in which the player keeps a monk upright on a tilting pole while a sword
 * monk strikes at set intervals. Update reads touches into left and right push flags each frame,
 * and handleMonk turns them into rotation. handleMonk also adds a pull away from upright that
 * grows with the tilt. The outside calls timerUpdate, which counts down to a strike, carried out
 * as an iTween chain: hit, swing, hitPlayer, swordIdle, setSwordTimer. The game fails if the monk
 * tips past 90 degrees or is struck while not jumping.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class StageDojo : StageMaster {

    /// <summary>
    /// Starting push per frame is powerMin, which grows by 0.1 each frame a side is held and stops
    /// growing once it reaches powerMax.
    /// </summary>
    float powerMin = 20f;
    float powerMax = 100f;
    int stageTimeTotal = 30;

    private GameObject monk;
    private GameObject monkJumpHolder;
    private GameObject clouds1;
    private GameObject clouds2;
    private GameObject swordMonk;
    private ParallaxElement parallaxCloud1;
    private ParallaxElement parallaxCloud2;
    private ParallaxElement parallaxCloud3;
    /// <summary>
    /// Signed tilt in degrees, mapped to -180..180 while handleMonk works and back to 0..360 before
    /// it is applied.
    /// </summary>
    private float monkRotation = 0;
    private bool gameOver = false;
    private bool gameStarted = false;
    private bool leftPressed = false;
    private bool rightPressed = false;
    private bool gamePaused = false;
    private float power = 0;
    private bool isJumping = false;
    private Touch touchBegan;
    private Touch touchMoved;
    private Animator monkAnimator;
    private Vector3 monkStartPos;
    private int timer;
    private bool stageReady = false;

    /// <summary>
    /// Timer ticks left until the next sword strike; 100 is used as a block while a strike is under
    /// way.
    /// </summary>
    private int hitCounter;

    private Animator swordMonkAnimator;

    // Called when game starts
    void Start() {
        // set up the gameobjects
        monk = GameObject.Find(name + "/monkJumpHolder/monk");
        monkJumpHolder = GameObject.Find(name + "/monkJumpHolder");
        monkAnimator = GameObject.Find(name + "/monkJumpHolder/monk/monkAnimation").GetComponent<Animator>();
      
        swordMonk = GameObject.Find(name + "/swordMonk");
        swordMonkAnimator = swordMonk.GetComponent<Animator>();

        // clouds background
        clouds1 = GameObject.Find(name + "/clouds1");
        clouds2 = GameObject.Find(name + "/clouds2");
        parallaxCloud1 = clouds1.GetComponent<ParallaxElement>();
        parallaxCloud2 = clouds2.GetComponent<ParallaxElement>();
        
        // set the monk's position
        monkStartPos = new Vector3(-0.454f,0.015f,0f);

        // set up the parallax effect
        parallaxCloud1.init(-15.7f, 0.1f);
        // The second cloud layer is given a different offset and rate from the first, so the two
        // layers scroll apart.
        parallaxCloud2.init(-22.5f, 0.05f);

        // cloud positions
        clouds1.transform.position = new Vector3(-1.7f, transform.position.y, transform.position.z);
        clouds2.transform.position = new Vector3(-9.6f, transform.position.y, transform.position.z);

        // stage has loaded everything it's going to load like sprites
        stageReady = true;
    }
	
    // Updates every frame - when the game is playing
    void Update() {
        if(!gameStarted || gameOver || gamePaused) return;
        // Input is read first because handleMonk uses the left and right flags set here in the
        // same frame.
        handleUserInput();
        handleMonk();
    }
	
    // OVERRIDE METHODS DO NOT DELETE!

    // This is where we start the game
    public override void startGame() {
        // Stage id 0 keeps the timer at 5 and arms the first strike after 2 ticks instead of 4.
        timer = GameCore.instance.currStageId == 0 ? 5 : stageTimeTotal;
        swordMonkAnimator.SetInteger("state", 0);

        if(GameCore.instance.currStageId == 0) {
            hitCounter = 2;
            monk.transform.rotation = Quaternion.Euler(0, 0, StageRemix.monkRemixRotation);
        }
        else {
            hitCounter = 4;
            // Starting 0.3 degrees off upright, on a random side, lets the tilt pull in handleMonk
            // take hold. At exactly 0 that pull has nothing to grow from.
            float offRotation = (Random.Range(0, 2) == 0 ? 0.3f : -0.3f);
            monk.transform.rotation = Quaternion.Euler(0, 0, 360 + offRotation);
        }

        gameStarted = true;
        gamePaused = false;
    }

    // Stop the game
    public override void stopGame() {
        gameStarted = false;
        removeAllTweens();
    }

    // When the stage is complete
    public override void gameWon() {
        swordMonkAnimator.SetInteger("state", 0);
        monkAnimator.SetInteger("Direction", 0);
        // Brings the holder back to its start height after 0.25 s, then calls monkLand. The monk
        // is turned upright at the same time.
        iTween.MoveTo(monkJumpHolder, iTween.Hash("y", monkStartPos.y, "easeType", "easeInQuad", "time", 0.25, "delay", 0.25, "onComplete", "monkLand", "onCompleteTarget", this.gameObject));
        iTween.RotateTo(monk, iTween.Hash("z", 0, "easeType", "easeInQuad", "time", 0.5));
    }

    // Remove all the tweens
    public override void removeAllTweens() {
        iTween.Stop(monkJumpHolder);
        iTween.Stop(monk);
        iTween.Stop(gameObject);
        iTween.Stop(swordMonk);
    }

    // Pause all tweens
    public override void pause() {
        // Setting this flag makes Update return early, so input and balancing stop along with the
        // paused tweens and clouds.
        gamePaused = true;
        iTween.Pause(monk);
        iTween.Pause(monkJumpHolder);
        iTween.Pause(gameObject);
        iTween.Pause(swordMonk);
        parallaxCloud1.pause();
        parallaxCloud2.pause();
    }

    // Resume all tweens
    public override void resume() {
        gamePaused = false;
        iTween.Resume(monk);
        iTween.Resume(monkJumpHolder);
        iTween.Resume(gameObject);
        iTween.Resume(swordMonk);
        parallaxCloud1.resume();
        parallaxCloud2.resume();
    }

    // Reset the stage
    public override void reset() {
        removeAllTweens();
        gameOver = false;
        leftPressed = false;
        rightPressed = false;
        isJumping = false;
        gameStarted = false;
        monkRotation = 0f;

        // Puts the sword monk back at x -1.275, the same x that swordIdle tweens it to when it
        // rests.
        swordMonk.transform.position = new Vector3(-1.275f, -0.045f, swordMonk.transform.position.z);

        monkAnimator.SetInteger("Direction", 0);
        swordMonkAnimator.SetInteger("state", 0);
      
        monkJumpHolder.transform.position = monkStartPos;

        if(GameCore.instance.currStageId == 0)
            monk.transform.rotation = Quaternion.Euler(0, 0, StageRemix.monkRemixRotation);
        else
            monk.transform.rotation = Quaternion.Euler(0, 0, 360);
    }

    // Update the timer
    public override void timerUpdate() {
        timer--;
        if(GameCore.instance.currStageId == 0) 
            timer = 5;
        hitCounter--;
        // Setting 100 holds off any further strike until setSwordTimer, at the end of the chain,
        // sets a new short count. No strike starts once the timer is 1 or less.
        if(hitCounter <= 0 && timer > 1) {
            hitCounter = 100;
            hit();
        }
    }

    // OVERRIDE METHODS DO NOT DELETE!
    // Executed when the player fails the main stage
    public override bool kick() {
        // A strike during a jump, after the game ends, or before it starts does nothing and
        // returns false.
        if(gameOver || isJumping || !gameStarted)
            return false;
        
        GameCore.instance.gameFailed();
        gameOver = true;
        iTween.Stop(monkJumpHolder);
        iTween.MoveTo(monkJumpHolder, iTween.Hash("y", monkJumpHolder.transform.position.y + 0.3, "easeType", "easeOutQuad", "time", 0.15f));
        // The fall target uses integer division. For a screen height of 1920, (1920 + 400) / 100 =
        // 23, so the holder drops to y -23.
        iTween.MoveTo(monkJumpHolder, iTween.Hash("y", -((Screen.height + 400) / 100), "easeType", "easeInQuad",   "time", 0.5, "delay", 0.15f));
        // The shake starts after 0.75 s, once the fall has finished, and calls
        // rumbleAnimationPlaying when it starts.
        iTween.ShakePosition(gameObject, iTween.Hash("y", 0.2, "easeType", "linear", "time", 0.5, "delay", 0.75, "onStart", "rumbleAnimationPlaying", "onCompleteTarget", this.gameObject));
        return true;
    }

    private void hit() {
        swordMonkAnimator.SetInteger("state", 1);

        // A MoveTo with no target position works here only as a 0.5 s delay before swing is
        // called.
        iTween.MoveTo(gameObject, iTween.Hash("time", 0.5f, "easeType", "linear", "onComplete", "swing", "onCompleteTarget", this.gameObject));
    }

    void swing() {
        MasterAudio.PlaySound("sword");

        // Moves the sword monk in local space to its strike x. The hit is judged only when this
        // move finishes.
        iTween.MoveTo(swordMonk, iTween.Hash("x", -0.7695, "easeType", "easeInQuad", "time", 0.25f, "onComplete", "hitPlayer", "onCompleteTarget", this.gameObject, "islocal", true));
    }

    void hitPlayer() {
        swordMonkAnimator.SetInteger("state", 2);
        // Whether the monk is jumping is read only at the moment the blade arrives, so a jump must
        // cover this instant.
        if(!isJumping) {
            AchievementManager.instance.updateAchievement(AchievementManager.Fatality, 1f, true);
            kick();
        }
        else {
            AchievementManager.instance.updateAchievement(AchievementManager.StrikeMeNot, 1f, true);
        }

        // A 0.25 s delay, again a MoveTo with no target, keeps the strike pose before the sword
        // monk goes back.
        iTween.MoveTo(gameObject, iTween.Hash("time", 0.25f, "easeType", "linear", "onComplete", "swordIdle", "onCompleteTarget", this.gameObject));
    }

    void swordIdle() {
        swordMonkAnimator.SetInteger("state", 0);

        iTween.MoveTo(swordMonk, iTween.Hash("x", -1.275, "easeType", "easeOutQuad", "time", 0.25f, "onComplete", "setSwordTimer", "onCompleteTarget", this.gameObject, "islocal", true));
    }

    void setSwordTimer() {
        // Strikes come more often as the timer runs down. With stageTimeTotal 30, the gap is 4
        // ticks while timer > 22, 3 while > 15, 2 while > 9, and 1 after that.
        if(timer > stageTimeTotal - 8)
            hitCounter = 4;
        else if(timer > stageTimeTotal / 2)
            hitCounter = 3;
        else if(timer > 9)
            hitCounter = 2;
        else
            hitCounter = 1;
    }

    private void handleUserInput() {
        if(Input.touchCount > 0) {

            // With two fingers down this is called every frame; monkJump ignores calls while a
            // jump is running.
            if(Input.touchCount > 1) {
                // if 2 fingers are pressed monk jumps
                monkJump();
            }

            if(Input.GetTouch(0).phase == TouchPhase.Moved ||
               Input.GetTouch(0).phase == TouchPhase.Stationary ||
               Input.GetTouch(0).phase == TouchPhase.Began) {
                // track phases for both taps on same side and movements.
                Touch touch = Input.GetTouch(0);

                // Only the first touch sets the side: the left half of the screen pushes one way
                // and the right half the other. An ended or cancelled touch clears both flags.
                if(touch.position.x < Screen.width / 2) {
                    leftPressed = true;
                    rightPressed = false;
                }
                else {
                    leftPressed = false;
                    rightPressed = true;
                }
            }
            else {
                leftPressed = false;
                rightPressed = false;
            }
        }
        else {
            leftPressed = false;
            rightPressed = false;
        }
    }

    // handle everything about the monk: simulate weight, rotation speed, push to side for user input, etc.
    private void handleMonk() {
        if(gameOver)
            return;

        float amtSidePush = 0;
        if(leftPressed || rightPressed) {
            // Power climbs 0.1 per held frame, so going from 20 to 100 takes about 800 frames.
            // Letting go drops it straight back to powerMin.
            if(power < powerMax)
                power += 0.1f;
        }
        else
            power = powerMin;
		
        if(leftPressed) {
            amtSidePush = power;
        }
        else if(rightPressed) {
            amtSidePush = -power;
        }

        if(isJumping)
            amtSidePush /= 4;

        monkRotation = monk.transform.eulerAngles.z;
        // eulerAngles.z comes back as 0..360, so 350 is mapped to -10 to give a signed tilt.
        if(monkRotation > 180)
            monkRotation = monkRotation - 360;

        // With the sign put back, this comes to rotation / 2. Each frame then adds a twentieth of
        // the tilt in the same direction: at 10 degrees that is +0.5. A larger lean falls faster.
        float amtWeight = Mathf.Abs(monkRotation) / 2;

        if(monkRotation > 0)
            amtWeight *= 1;
        else
            amtWeight *= -1;

        monkRotation += amtWeight / 10;
        monkRotation += amtSidePush / 10;

        // Past 25 degrees either way the monk animator is told the lean direction, as 1 or 2;
        // inside that band it is 0.
        if(monkRotation > 25) {
            monkAnimator.SetInteger("Direction", 1);
        }
        else if(monkRotation < -25) {
            monkAnimator.SetInteger("Direction", 2);
        }
        else {
            monkAnimator.SetInteger("Direction", 0);
        }

        // Tipping past 90 degrees either way ends the game. The rotation below is still applied
        // for this frame.
        if(monkRotation > 90) {
            monkFall();
        }
        else if(monkRotation < -90) {
            monkFall();
        }
        if(monkRotation < 0) {
            // Turned back to 0..360 so the next frame reads eulerAngles the same way.
            monkRotation = 360 + monkRotation;
        }

        monk.transform.rotation = Quaternion.Euler(0, 0, monkRotation);
    }

    // can't jump while you're jumping
    private void monkJump() {
        if(isJumping || gameOver)
            return;

        GameCore.instance.countJump();
        MasterAudio.PlaySound("jump");

        isJumping = true;

        // Two tweens on the holder: up 0.8 over 0.25 s, then down after a 0.25 s delay. They join
        // into one arc, and monkLand ends it.
        iTween.MoveTo(monkJumpHolder, iTween.Hash("y", monkStartPos.y + 0.8, "easeType", "easeOutQuad", "time", 0.25));
        iTween.MoveTo(monkJumpHolder, iTween.Hash("y", monkStartPos.y, "easeType", "easeInQuad", "time", 0.25, "delay", 0.25, "onComplete", "monkLand", "onCompleteTarget", this.gameObject));
    }

    private void monkLand() {
        isJumping = false;

        // The landing sound is skipped once the game is not started, for example when gameWon's
        // landing finishes.
        if(gameStarted)
            MasterAudio.PlaySound("land");
    }

    private void monkFall() {
        if(gameOver)
            return;

        GameCore.instance.gameFailed();
        gameOver = true;
        iTween.Stop(monkJumpHolder);
        // The monk finishes at 170 or 190 degrees, so it falls toward the side it was already
        // leaning.
        int fallRotation = monk.transform.eulerAngles.z > 180 ? 190 : 170;
        iTween.MoveTo(monkJumpHolder, iTween.Hash("y", -((Screen.height + 300) / 100), "easeType", "easeInQuad", "time", 0.5));
        iTween.RotateTo(monk, iTween.Hash("z", fallRotation, "easeType", "easeInQuad", "time", 0.5));

        // A MoveTo with no target is used as a 0.75 s delay, so the rumble and game-over sound
        // start after the fall.
        iTween.MoveTo(gameObject, iTween.Hash("easeType", "linear", "delay", 0.75, "onStart", "rumbleAnimationPlaying", "onCompleteTarget", this.gameObject));
    }

    private void rumbleAnimationPlaying() {
        // Shakes the camera held by GameCore for this stage.
        GameCore.instance.stageDojoCamera.GetComponent<RumbleCam>().rumble();
        MasterAudio.PlaySound("gameover");
    }

    // METHODS --------------------->

    public override GameObject getMonk() {
        return monk;
    }
	
    public override bool isGameOver() {
        return gameOver;
    }

    // Is the stage ready?
    public override bool isReady() {
        return stageReady;
    }
	
    // Not used methods of StageMaster

    public override void removeBird(Bird bird) { }

    /// <summary>
    /// Empty overrides of StageMaster members this stage has no use for.
    /// </summary>
    public override void removeFish(Fish fish) { }

    public override void removeSignal(TrainSignal signal) { }

    public override void removeFood(Food food) { }
}
