/*
 * Runs a balancing stage in which a monk tilts every frame under touch input, a force that pushes
 * away from upright, and wind, and the game is lost once the tilt passes 90 degrees either way or
 * a kick lands while the monk is on the ground. Update only steers once startGame has set
 * gameStarted, and stops while paused or over. timerUpdate, called from outside, counts down and
 * schedules wind shifts and storms. Each storm that ends through stormOff raises snow, flashes an
 * overlay, then spawns a bird. Timed steps are chained through iTween callbacks named by string,
 * and removeAllTweens stops them.
 */
using UnityEngine;
using System.Collections;

public class StageMountain : StageMaster
{
    private GameObject monk;
    private GameObject monkJumpHolder;

    private GameObject birdPrefab;

    private GameObject stormOverlay;

    /// <summary>
    /// Read as signed degrees within handleMonk, then written back to the transform in the 0..360
    /// range.
    /// </summary>
    private float monkRotation;
    private bool gameOver;
    private bool gameStarted;

    private bool leftPressed;
    private bool rightPressed;

    private bool gamePaused;

    /// <summary>
    /// power climbs by 0.1 per held frame from powerMin to about powerMax and drops back to
    /// powerMin on release; it starts at 0 until the first unpressed frame.
    /// </summary>
    private float powerMin = 20f;
    private float powerMax = 100f;
    private float power;
    private bool isJumping;
    private Touch touchBegan;
    private Touch touchMoved;
    private Animator monkAnimator;
    private Vector3 monkStartPos;

    /// <summary>
    /// Decremented once per timerUpdate; wind changes, storms and birds stop near its end.
    /// </summary>
    private int timer;
    private int stageTimeTotal = 30;
    private bool stageReady;

    /// <summary>
    /// One of 0, -7 or 7 from setWindForce, added as a tenth per frame to the tilt.
    /// </summary>
    private float windForce;
    /// <summary>
    /// timerUpdate ticks left before the next changeWind.
    /// </summary>
    private int windCounter;

    private ArrayList birds;

    /// <summary>
    /// 0 is still air with the normal snow emitter, 1 the left emitter with negative force, 2 the
    /// right emitter with positive force.
    /// </summary>
    private int currWindDirId;

    private ParticleSystem snowParticleSystemNormal;
    private ParticleSystem snowParticleSystemLeft;
    private ParticleSystem snowParticleSystemRight;

    /// <summary>
    /// timerUpdate ticks left before the next storm.
    /// </summary>
    private int stormCounter;

    private SpriteRenderer stormOverlayRenderer;
    /// <summary>
    /// White with alpha 0 or 1, used to hide or show the storm overlay.
    /// </summary>
    private Color invisible;
    private Color visible;

    void Start()
    {
        // Paths are built from this object's name, so the child hierarchy must match these names.
        monk = GameObject.Find(name + "/monkJumpHolder/monk");
        monkJumpHolder = GameObject.Find(name + "/monkJumpHolder");
        monkAnimator = GameObject.Find(name + "/monkJumpHolder/monk/monkAnimation").GetComponent<Animator>();
        stormOverlay = GameObject.Find(name + "/mountain_storm_overlay");

        snowParticleSystemNormal = GameObject.Find(name + "/snowParticleSystemNormal").GetComponent<ParticleSystem>();
        snowParticleSystemLeft = GameObject.Find(name + "/snowParticleSystemLeft").GetComponent<ParticleSystem>();
        snowParticleSystemRight = GameObject.Find(name + "/snowParticleSystemRight").GetComponent<ParticleSystem>();

        invisible = new Color(1f,1f,1f,0f);
        visible = new Color(1f,1f,1f,1f);
        stormOverlayRenderer = stormOverlay.GetComponent<SpriteRenderer>();

        birds = new ArrayList();

        birdPrefab = (GameObject) (Resources.Load("bird"));

        // Resting position of the jump holder; jumps, wins and reset all return to this y.
        monkStartPos = new Vector3(-0.384f, -0.255f, 0);

        stormOverlayRenderer.color = invisible;

        snowParticleSystemNormal.enableEmission = true;
        snowParticleSystemNormal.Play();
        snowParticleSystemLeft.enableEmission = false;
        snowParticleSystemRight.enableEmission = false;

        // Reported by isReady.
        stageReady = true;
    }

    void Update()
    {
        // Input and tilt run only during live, unpaused play.
        if (!gameStarted || gameOver || gamePaused)
            return;

        handleUserInput();
        handleMonk();


    }

    public override void startGame()
    {
        // Stage 0 starts at 5, and timerUpdate keeps forcing it back to 5, so its late-stage
        // cutoffs never apply.
        timer = (GameCore.instance.currStageId == 0) ? 5 : stageTimeTotal;

        windForce = 0;
        // With 1, the first timerUpdate brings this to 0 and calls changeWind; stage 0 starts at
        // 0, which reaches -1 on the first tick and also qualifies.
        windCounter = 1;
        // The first storm comes on the fifth tick, or on the second tick in stage 0.
        stormCounter = 5;

        if (GameCore.instance.currStageId == 0)
        {
            windCounter = 0;
            stormCounter = 2;
        }

        if (GameCore.instance.currStageId == 0)
        {
            monk.transform.rotation = Quaternion.Euler(0,0,StageRemix.monkRemixRotation);
        } else {
            // An exactly upright start gets no push from handleMonk's return force, so a ±0.3
            // offset picks a side. Euler 360.3 reads back as 0.3, and 359.7 reads back as -0.3.
            float startAngle = 0;
            if (Random.Range(0, 2) == 0)
                startAngle = 0.3f;
            else
                startAngle = -0.3f;

            monk.transform.rotation = Quaternion.Euler(0,0,360+startAngle);
        }

        gameStarted = true;
        gamePaused = false;

        // Clears birds left over from a previous round.
        removeAllBirds();

    }

    public override void stopGame()
    {
        gameStarted = false;
        removeAllTweens();
    }

    public override void gameWon()
    {
        // Neutral pose, then the holder drops to start y after 0.25 s. monkLand clears isJumping
        // when the drop ends, and the monk straightens to z 0.
        monkAnimator.SetInteger("Direction", 0);
        iTween.MoveTo(monkJumpHolder, iTween.Hash("y", monkStartPos.y,"easeType","easeInQuad","time",0.25,"delay", 0.25,"onComplete", "monkLand", "onCompleteTarget", gameObject));
        iTween.RotateTo(monk,iTween.Hash("z",0,"easeType","easeInQuad","time",0.5));
    }

    public override void removeAllTweens()
    {
        // gameObject carries the delay tweens that fire setWindForce and the rumble, so stopping
        // it cancels those pending callbacks.
        iTween.Stop(monkJumpHolder);
        iTween.Stop(monk);
        iTween.Stop(gameObject);
        iTween.Stop(stormOverlay);
    }

    public override void pause()
    {
        // Setting this makes Update skip input and tilt.
        gamePaused = true;
        iTween.Pause(monk);
        iTween.Pause(monkJumpHolder);
        iTween.Pause(gameObject);
        iTween.Pause(stormOverlay);

        snowParticleSystemNormal.Pause();
        snowParticleSystemLeft.Pause();
        snowParticleSystemRight.Pause();

        // Each bird is paused through its own pause method.
        for (int i = 0; i < birds.Count; i++)
        {
            Bird b = (Bird) birds[i];
            b.pause();
        }
    }

    public override void resume()
    {
        gamePaused = false;
        iTween.Resume(monk);
        iTween.Resume(monkJumpHolder);
        iTween.Resume(gameObject);
        iTween.Resume(stormOverlay);

        // All three systems resume; those with emission disabled add no new particles.
        snowParticleSystemNormal.Play();
        snowParticleSystemLeft.Play();
        snowParticleSystemRight.Play();

        for (int i = 0; i < birds.Count; i++)
        {
            Bird b = (Bird) birds[i];
            b.resume();
        }
    }

    public override void reset()
    {
        // Uses stormOffNoBird so that a reset neither spawns a bird nor awards the storm
        // achievement.
        removeAllTweens();
        stormOffNoBird();

        gameOver = false;

        leftPressed = false;
        rightPressed = false;

        isJumping = false;
        gameStarted = false;
        monkRotation = 0;

        removeAllBirds();
        // A fresh list replaces the one removeAllBirds has just emptied.
        birds = new ArrayList();

        monkAnimator.SetInteger("Direction", 0);
        monkJumpHolder.transform.position = monkStartPos;

        if (GameCore.instance.currStageId == 0)
        {
            monk.transform.rotation = Quaternion.Euler(0,0,StageRemix.monkRemixRotation);
        } else {
            // Upright; the random start offset is applied later in startGame.
            monk.transform.rotation = Quaternion.Euler(0,0,360);
        }


        // windForce is not cleared here; startGame sets it to 0.
        currWindDirId = 0;
        // 120 is the calm rate and 400 the storm rate.
        snowParticleSystemNormal.emissionRate = 120f;
        snowParticleSystemLeft.emissionRate = 120f;
        snowParticleSystemRight.emissionRate = 120f;
        snowParticleSystemNormal.enableEmission = true;
        snowParticleSystemNormal.Play();

        snowParticleSystemLeft.enableEmission = false;
        snowParticleSystemLeft.Stop();
        snowParticleSystemRight.Stop();
        snowParticleSystemRight.enableEmission = false;
        stormOverlayRenderer.color = invisible;
    }

    public override void timerUpdate()
    {
        timer--;

        // make it easy for stage 1
        if (GameCore.instance.currStageId == 0)
        {
            timer = 5;
        }

        windCounter--;
        if (windCounter <= 0)
        {
            // A holding value. setWindForce overwrites it with 1 to 3 once the wind tween
            // finishes, but when timer is 1 or less no change is scheduled, so the wind stays as
            // it is.
            windCounter = 100;
            // No new wind in the final ticks.
            if (timer > 1)
            {
                changeWind();
            }
        }

        stormCounter--;
        if (stormCounter <= 0)
        {
            if (timer > 1)
            {
                // Random.Range with ints excludes the upper bound, so storms recur every 8 to 11
                // ticks. Once timer reaches 1 or less the counter just keeps falling and no storm
                // starts.
                stormCounter = 8+Random.Range(0, 4);
                storm();
            }
        }

    }

    private void addBird()
    {
        // No birds once two or fewer ticks remain.
        if (timer <= 2)
            return;

        MasterAudio.PlaySound("bird");

        // The bird spawns 50 pixels beyond the right screen edge and ends 50 pixels past the left,
        // at a fixed y of -0.4.
        Vector3 startingPos = new Vector3(Camera.main.ScreenToWorldPoint(new Vector3(Screen.width + 50, 0, 0)).x, -0.4f, 0);
        Vector3 endingPos = new Vector3(Camera.main.ScreenToWorldPoint(new Vector3(-50, 0,0)).x, -0.4f, 0);
        GameObject go = Object.Instantiate(birdPrefab, startingPos, Quaternion.Euler(new Vector3(0,0,0))) as GameObject;

        Bird b = go.GetComponent<Bird>();
        // Receives the monk's current x and this stage.
        b.init(startingPos, endingPos, monkJumpHolder.transform.position.x,this);

        birds.Add(b);
    }

    public override void removeBird(Bird bird)
    {
        // The bird leaves the list before it is destroyed, so removeAllBirds' loop shrinks on
        // every pass.
        birds.Remove(bird);

        Object.Destroy(bird.gameObject);
        Object.Destroy(bird);
    }

    private void removeAllBirds()
    {
        // Takes the last element each time until the list is empty.
        while (birds.Count > 0)
        {
            removeBird((Bird) birds[birds.Count-1]);
        }
    }

    public override bool kick()
    {
        // Returns false, with no effect, when play is already over, the monk is mid-jump or the
        // stage has not started.
        if (gameOver || isJumping || !gameStarted)
            return false;

        GameCore.instance.gameFailed();
        gameOver = true;
        iTween.Stop(monkJumpHolder);
        // A short 0.3 hop up, then after 0.15 s a fall off screen.
        iTween.MoveTo(monkJumpHolder, iTween.Hash("y", (monkJumpHolder.transform.position.y + 0.3),"easeType","easeOutQuad","time",0.15f));
        // Integer division: for a 1080-pixel screen, (1080+400)/100 = 14, so the target y is -14.
        iTween.MoveTo(monkJumpHolder, iTween.Hash("y", -((Screen.height + 400)/100),"easeType","easeInQuad","time",0.5, "delay", 0.15f));
        // The shake starts after 0.75 s, and its onStart triggers the camera rumble and the
        // game-over sound.
        iTween.ShakePosition(gameObject ,iTween.Hash("y",0.2,"easeType","linear","time",0.5,"delay",0.75,"onStart","rumbleAnimationPlaying","onCompleteTarget",gameObject));
        return true;
    }

    private void changeWind()
    {
        // From each direction, one of the other two is chosen with equal chance.
        if (currWindDirId == 0)
        {
            if (Random.Range(0f, 1f) > 0.5f)
                currWindDirId = 1;
            else
                currWindDirId = 2;

        } else if (currWindDirId == 1)
        {
            if (Random.Range(0f, 1f) > 0.5f)
                currWindDirId = 0;
            else
                currWindDirId = 2;

        } else if (currWindDirId == 2)
        {
            if (Random.Range(0f, 1f) > 0.5f)
                currWindDirId = 1;
            else
                currWindDirId = 0;
        }


        // Exactly one snow emitter is enabled, matching the new direction.
        switch (currWindDirId)
        {
            case 0:
                snowParticleSystemNormal.enableEmission = true;
                snowParticleSystemNormal.Play();

                snowParticleSystemLeft.enableEmission = false;
                snowParticleSystemRight.enableEmission = false;
                break;
            case 1:
                snowParticleSystemNormal.enableEmission = false;
                snowParticleSystemLeft.enableEmission = true;
                snowParticleSystemLeft.Play();

                snowParticleSystemRight.enableEmission = false;

                break;
            case 2:
                snowParticleSystemNormal.enableEmission = false;
                snowParticleSystemLeft.enableEmission = false;
                snowParticleSystemRight.enableEmission = true;
                snowParticleSystemRight.Play();

                break;
        }

        // A MoveTo with no target serves as a 0.5 s timer, so the force applies only after the
        // snow has changed.
        iTween.MoveTo(gameObject, iTween.Hash("time", 0.5f,  "onComplete", "setWindForce", "onCompleteTarget", gameObject));
    }

    private void setWindForce()
    {
        // The force sign follows the direction id described on currWindDirId.
        switch (currWindDirId)
        {
            case 0:
                windForce = 0f;
                break;
            case 1:

                windForce = -7f;
                break;
            case 2:
                windForce = 7f;
                break;
        }

        // With a total of 30, a timer above 22 waits 3 ticks, above 15 waits 2, and otherwise
        // waits 1. The last two branches give the same result.
        if (timer > stageTimeTotal-8)
        {
            windCounter = 3;
        } else if (timer > stageTimeTotal/2)
        {
            windCounter = 2;
        } else if (timer > 9)
        {
            windCounter = 1;
        } else
        {
            windCounter = 1;
        }
    }



    private void storm()
    {
        MasterAudio.PlaySound("storm");

        // Storm snow at 400, up from the calm rate of 120.
        snowParticleSystemNormal.emissionRate = 400f;
        snowParticleSystemLeft.emissionRate = 400f;
        snowParticleSystemRight.emissionRate = 400f;

        // The overlay is made visible first so that FadeFrom animates alpha from 0 up to 1 over 1
        // s, after a 1 s delay.
        stormOverlayRenderer.color = visible;

        iTween.FadeFrom(stormOverlay,iTween.Hash("alpha",0f,"easeType", "linear","time",1,"delay",1,"onComplete","stormAlphaTweenOver","onCompleteTarget",gameObject ));
    }

    private void stormAlphaTweenOver()
    {
        // Fades back out after a 0.5 s hold, then stormOff finishes the storm.
        iTween.FadeTo(stormOverlay,iTween.Hash("alpha",0f,"easeType", "linear","time",1,"delay",0.5f,"onComplete","stormOff","onCompleteTarget",gameObject ));
    }

    private void stormOff()
    {
        // The storm achievement counts only if the monk is still standing.
        if (!gameOver)
            AchievementManager.instance.updateAchievement(AchievementManager.BlindedByTheLight,1);

        iTween.FadeTo(stormOverlay,iTween.Hash("alpha",1f,"easeType", "linear","time",0));
        // Alpha is restored to 1 instantly, then the colour hides the overlay again.
        stormOverlayRenderer.color = invisible;

        snowParticleSystemNormal.emissionRate = 120f;
        snowParticleSystemLeft.emissionRate = 120f;
        snowParticleSystemRight.emissionRate = 120f;

        // Every storm that ends here tries to spawn a bird, subject to addBird's timer check.
        addBird();
    }

    private void stormOffNoBird()
    {
        iTween.FadeTo(stormOverlay,iTween.Hash("alpha",1f,"easeType", "linear","time",0));
        stormOverlayRenderer.color = invisible;

        snowParticleSystemNormal.emissionRate = 120f;
        snowParticleSystemLeft.emissionRate = 120f;
        snowParticleSystemRight.emissionRate = 120f;
    }

    private void handleUserInput()
    {
        if (Input.touchCount > 0)
        {
            // A second finger triggers a jump while the first finger still steers.
            if (Input.touchCount > 1)
            {
                monkJump();
            }

            if ((Input.GetTouch(0).phase == TouchPhase.Began) ||(Input.GetTouch(0).phase == TouchPhase.Moved|| Input.GetTouch(0).phase == TouchPhase.Stationary))
            {
                Touch touch = Input.GetTouch(0);
                // The left half of the screen leans left, and the right half leans right.
                if (touch.position.x < Screen.width / 2)
                {
                    leftPressed = true;
                    rightPressed = false;
                } else {
                    leftPressed = false;
                    rightPressed = true;
                }
            } else {
                // Ended or canceled touches clear steering.
                leftPressed = false;
                rightPressed = false;
            }
        } else {
            leftPressed = false;
            rightPressed = false;
        }

    }

    private void handleMonk()
    {
        if (gameOver)
            return;

        float monkPower = 0;

        // Example: held for 100 frames from 20, power reaches 30.
        if (leftPressed || rightPressed)
        {
            if (power < powerMax)
            {
                power += 0.1f;
            }
        } else {
            power = powerMin;
        }

        if (leftPressed)
            monkPower = power;
        else if (rightPressed)
            monkPower = -power;

        // Steering is quartered while airborne.
        if (isJumping)
        {
            monkPower /= 4f;
        }

        monkRotation = monk.transform.eulerAngles.z;

        // For example, euler 350 becomes -10.
        if (monkRotation > 180)
            monkRotation = monkRotation - 360;

        // This is added with the tilt's own sign, so it grows the lean. At 10 degrees it adds 0.5
        // per frame.
        float returnForce = Mathf.Abs(monkRotation)/2f;

        if (monkRotation > 0)
        {
            returnForce *= 1f;
        } else {
            returnForce *= -1f;
        }

        monkRotation += returnForce / 10f;
        monkRotation += monkPower / 10f;

        // Wind of 7 adds 0.7 degrees per frame.
        monkRotation += windForce / 10f;


        // A lean past 25 degrees either way switches the animation direction.
        if (monkRotation > 25)
        {
            monkAnimator.SetInteger("Direction", 1);
        } else if (monkRotation < -25)
        {
            monkAnimator.SetInteger("Direction", 2);
        } else {
            monkAnimator.SetInteger("Direction", 0);
        }

        // A tilt past 90 degrees either way ends the game.
        if (monkRotation > 90)
        {
            monkFall();
        } else if (monkRotation < -90)
        {
            monkFall();
        }
        // Converted back to 0..360 before it is applied.
        if (monkRotation < 0)
            monkRotation = 360+monkRotation;

        monk.transform.rotation = Quaternion.Euler(0,0,monkRotation);

    }

    private void monkJump()
    {
        if (isJumping || gameOver)
            return;

        // Each jump is counted through GameCore.
        GameCore.instance.countJump();

        MasterAudio.PlaySound("jump");

        isJumping = true;

        // The monk rises 0.8 over 0.25 s, then falls back over the next 0.25 s, and monkLand
        // clears isJumping.
        iTween.MoveTo(monkJumpHolder, iTween.Hash("y", (monkStartPos.y + 0.8),"easeType","easeOutQuad","time",0.25));
        iTween.MoveTo(monkJumpHolder, iTween.Hash("y", (monkStartPos.y),"easeType","easeInQuad","time",0.25, "delay", 0.25, "onComplete", "monkLand", "onCompleteTarget", gameObject));
    }

    private void monkLand()
    {
        // Kicks are ignored until this runs.
        isJumping = false;

        // The landing sound plays only if the stage is still running.
        if (gameStarted)
            MasterAudio.PlaySound("land");
    }

    private void monkFall()
    {
        // Guards against reporting the failure a second time.
        if (gameOver)
            return;

        GameCore.instance.gameFailed();
        gameOver = true;

        iTween.Stop(monkJumpHolder);

        // Spin 10 degrees past the edge the monk leans towards
        int fallRotation = monk.transform.eulerAngles.z > 180.0f ? 190 : 170;

        // Integer division, as in kick, with 300 in place of 400.
        iTween.MoveTo(monkJumpHolder, iTween.Hash("y", -((Screen.height + 300)/100),"easeType","easeInQuad","time",0.5));
        iTween.RotateTo(monk, iTween.Hash("z",fallRotation,"easeType","easeInQuad","time",0.5));
        // A target-less tween used as a 0.75 s delay before the rumble.
        iTween.MoveTo(gameObject, iTween.Hash("easeType","linear","delay", 0.75,"onStart","rumbleAnimationPlaying","onCompleteTarget",gameObject));
    }

    public override GameObject getMonk()
    {
        return monk;
    }

    private void rumbleAnimationPlaying()
    {
        // Shakes the stage camera and plays the game-over sound.
        GameCore.instance.stageMountainCamera.GetComponent<RumbleCam>().rumble();
        MasterAudio.PlaySound("gameover");
    }

    public override bool isGameOver()
    {
        return gameOver;
    }

    public override bool isReady()
    {
        return stageReady;

    }

    /// <summary>
    /// No fish, signals or food exist in this stage, so these do nothing.
    /// </summary>
    public override void removeFish(Fish fish) {}
    public override void removeSignal(TrainSignal signal) {}
    public override void removeFood(Food food) {}

}
