/*
 * A balancing minigame on a moving train. The player holds the left or right half of the screen to
 * push the monk's tilt against drift, wind and brake impulses, and taps a second finger to jump.
 * Start caches scene objects and starts idle parallax scrolling, and startGame arms the round.
 * After that, Update runs input and then tilt physics every frame while the game is started, not
 * over and not paused. timerUpdate, called from outside once per tick, counts down, toggles the
 * train between slow and fast, and spawns signals. The round ends through monkFall, when the tilt
 * passes 90 degrees, or through kick.
 */
using UnityEngine;
using System.Collections;

public class StageTrain : StageMaster
{
    /// <summary>
    /// Power resets to powerMin whenever no side is held and grows by 0.1 per frame up to powerMax
    /// while one is held.
    /// </summary>
    private float powerMin = 20f;
    private float powerMax = 100f;
    private GameObject monk;
    private GameObject monkJumpHolder;
    private GameObject clouds1;
    private GameObject clouds2;
    private GameObject grass;
    private GameObject mountains;
    private GameObject track;
    /// <summary>
    /// Tilt in degrees, kept signed (-180..180) during handleMonk and written back to the transform
    /// as 0..360.
    /// </summary>
    private float monkRotation;
    private bool gameOver;
    private bool gameStarted;
    private bool leftPressed;
    private bool rightPressed;
    private bool gamePaused;
    private float power;
    private bool isJumping;
    private Touch touchBegan;
    private Touch touchMoved;
    private Animator monkAnimator;
    private Vector3 monkStartPos;
    /// <summary>
    /// Remaining ticks; in stage 0 timerUpdate resets it to 5 on every tick, so it never runs down
    /// there.
    /// </summary>
    private int timer;
    private int stageTimeTotal = 30;
    private bool stageReady;
    private GameObject signalPrefab;
    /// <summary>
    /// Constant lean added every frame; changeSpeed raises it after the first toggle.
    /// </summary>
    private float windForce;
    /// <summary>
    /// Impulse set by changeSpeed and decayed toward zero by 0.5 per frame in handleMonk.
    /// </summary>
    private float brakeForce;
    /// <summary>
    /// Ticks left until the next speed toggle; signalCounter below counts ticks until the next
    /// signal.
    /// </summary>
    private int changeCounter;
    /// <summary>
    /// Live TrainSignal components, paused, resumed and re-sped as a group and emptied through
    /// removeSignal.
    /// </summary>
    private ArrayList trainSignals;
    private int signalCounter;
    private ParallaxElement parallaxCloud1;
    private ParallaxElement parallaxCloud2;
    private ParallaxElement parallaxGrass;
    private ParallaxElement parallaxMountains;
    private ParallaxElement parallaxTrack;
    private float trainSpeed;
    private ParticleSystem sparksParticles1;
    private ParticleSystem sparksParticles2;
    private ParticleSystem sparksParticles3;
    private ParticleSystem sparksParticles4;
    private ParticleSystem sparksParticles5;
    private ParticleSystem sparksParticles6;
    private ParticleSystem sparksParticles7;
    private ParticleSystem sparksParticles8;
    private ParticleSystem sparksParticles9;
    private ParticleSystem sparksParticles10;
    private ParticleSystem sparksParticles11;
    private ParticleSystem sparksParticles12;

    // Use this for initialization
    void Start()
    {

        // Paths are built from this object's name, so the scene hierarchy must match; a failed
        // Find followed by GetComponent throws a NullReferenceException.
        monk = GameObject.Find(name + "/monkJumpHolder/monk");
        monkJumpHolder = GameObject.Find(name + "/monkJumpHolder");
        monkAnimator = GameObject.Find(name + "/monkJumpHolder/monk/monkAnimation").GetComponent<Animator>();
        clouds1 = GameObject.Find(name + "/clouds1");
        clouds2 = GameObject.Find(name + "/clouds2");
        grass = GameObject.Find(name + "/trainGrassHolder");
        mountains = GameObject.Find(name + "/trainMountainHolder");
        track = GameObject.Find(name + "/trainTrackHolder");
        parallaxCloud1 = clouds1.GetComponent<ParallaxElement>();
        parallaxCloud2 = clouds2.GetComponent<ParallaxElement>();
        parallaxGrass = grass.GetComponent<ParallaxElement>();
        parallaxMountains = mountains.GetComponent<ParallaxElement>();
        parallaxTrack = track.GetComponent<ParallaxElement>();

        sparksParticles1 = GameObject.Find(name + "/sparksParticleSystem1").GetComponent<ParticleSystem>();
        sparksParticles2 = GameObject.Find(name + "/sparksParticleSystem2").GetComponent<ParticleSystem>();
        sparksParticles3 = GameObject.Find(name + "/sparksParticleSystem3").GetComponent<ParticleSystem>();
        sparksParticles4 = GameObject.Find(name + "/sparksParticleSystem4").GetComponent<ParticleSystem>();
        sparksParticles5 = GameObject.Find(name + "/sparksParticleSystem5").GetComponent<ParticleSystem>();
        sparksParticles6 = GameObject.Find(name + "/sparksParticleSystem6").GetComponent<ParticleSystem>();
        sparksParticles7 = GameObject.Find(name + "/sparksParticleSystem7").GetComponent<ParticleSystem>();
        sparksParticles8 = GameObject.Find(name + "/sparksParticleSystem8").GetComponent<ParticleSystem>();
        sparksParticles9 = GameObject.Find(name + "/sparksParticleSystem9").GetComponent<ParticleSystem>();
        sparksParticles10 = GameObject.Find(name + "/sparksParticleSystem10").GetComponent<ParticleSystem>();
        sparksParticles11 = GameObject.Find(name + "/sparksParticleSystem11").GetComponent<ParticleSystem>();
        sparksParticles12 = GameObject.Find(name + "/sparksParticleSystem12").GetComponent<ParticleSystem>();

        trainSignals = new ArrayList();
        signalPrefab = (GameObject)Resources.Load("trainSignal");
        // Its y is the ground height that jumps and gameWon return to, and reset puts the holder
        // back here.
        monkStartPos = new Vector3(-0.47f, -0.485f, 0f);
        trainSpeed = 5f;
        // Idle scroll before play; startGame, reset and changeSpeed later use smaller multipliers
        // for the background layers.
        parallaxCloud1.init(-15.7f, trainSpeed * 0.3f);
        parallaxCloud2.init(-22.5f, trainSpeed * 0.1f);
        parallaxMountains.init(-46.148f, trainSpeed * 0.2f);
        parallaxGrass.init(-64.13f, trainSpeed);
        parallaxTrack.init(-17.7f, trainSpeed);

        stageReady = true;
    }

    // Update is called once per frame
    void Update()
    {
        // Nothing moves the monk until startGame sets gameStarted, and a fall or kick freezes
        // input by setting gameOver.
        if (!gameStarted || gameOver || gamePaused)
            return;
        handleUserInput();
        handleMonk();
    }

    public override void startGame()
    {
        MasterAudio.PlaySound("train");
        trainSpeed = 8f;
        windForce = 3f;
        parallaxCloud1.changeSpeed(trainSpeed * 0.05f);
        parallaxCloud2.changeSpeed(trainSpeed * 0.02f);
        parallaxMountains.changeSpeed(trainSpeed * 0.04f);
        parallaxGrass.changeSpeed(trainSpeed);
        parallaxTrack.changeSpeed(trainSpeed);

        // Stage 0 runs with a 5-tick timer. With signalCounter at 1, the first tick spawns a
        // signal, since the timer is still above 1.
        timer = (GameCore.instance.currStageId == 0) ? 5 : stageTimeTotal;
        changeCounter = 2;
        signalCounter = 5;
        brakeForce = 0f;

        if (GameCore.instance.currStageId == 0)
        {
            changeCounter = 3;
            signalCounter = 1;
        }
        if (GameCore.instance.currStageId == 0)
        {
            monk.transform.rotation = Quaternion.Euler(0f, 0f, StageRemix.monkRemixRotation);
        }
        else
        {
            // A ±0.3 degree start tilt gives the tilt-proportional drift in handleMonk a side to
            // grow toward. For example, 360 + (-0.3) = 359.7 is read back as -0.3.
            float skew;
            if (Random.Range(0, 2) == 0)
                skew = 0.3f;
            else
                skew = -0.3f;
            monk.transform.rotation = Quaternion.Euler(0f, 0f, 360f + skew);
        }
        gameStarted = true;
        gamePaused = false;
        // Clears signals left from a previous round.
        removeAllSignals();
    }

    public override void stopGame()
    {
        gameStarted = false;
        removeAllTweens();
    }

    public override void gameWon()
    {
        monkAnimator.SetInteger("Direction", 0);
        // Lowers the holder to the ground after 0.25 s, and monkLand then clears isJumping. The
        // monk is also rotated upright.
        iTween.MoveTo(monkJumpHolder, iTween.Hash("y", monkStartPos.y, "easeType", "easeInQuad", "time", 0.25, "delay", 0.25, "onComplete", "monkLand", "onCompleteTarget", gameObject));
        iTween.RotateTo(monk, iTween.Hash("z", 0, "easeType", "easeInQuad", "time", 0.5));
    }

    public override void removeAllTweens()
    {
        iTween.Stop(monkJumpHolder);
        iTween.Stop(monk);
        iTween.Stop(gameObject);
    }

    public override void pause()
    {
        // The flag stops Update; tweens, parallax layers and each signal must be paused
        // separately, and resume mirrors this list.
        gamePaused = true;
        iTween.Pause(monk);
        iTween.Pause(monkJumpHolder);
        iTween.Pause(gameObject);
        parallaxCloud1.pause();
        parallaxCloud2.pause();
        parallaxGrass.pause();
        parallaxTrack.pause();
        parallaxMountains.pause();
        for (int i = 0; i < trainSignals.Count; i++)
        {
            TrainSignal tSignal = (TrainSignal)trainSignals[i];
            tSignal.pause();
        }
    }

    public override void resume()
    {
        gamePaused = false;
        iTween.Resume(monk);
        iTween.Resume(monkJumpHolder);
        iTween.Resume(gameObject);
        parallaxCloud1.resume();
        parallaxCloud2.resume();
        parallaxGrass.resume();
        parallaxTrack.resume();
        parallaxMountains.resume();
        for (int i = 0; i < trainSignals.Count; i++)
        {
            TrainSignal tSignal = (TrainSignal)trainSignals[i];
            tSignal.resume();
        }
    }

    public override void reset()
    {
        removeAllTweens();
        gameOver = false;
        leftPressed = false;
        rightPressed = false;
        isJumping = false;
        gameStarted = false;
        monkRotation = 0f;
        removeAllSignals();
        // removeAllSignals has already emptied the list, so the fresh list only replaces an empty
        // one.
        trainSignals = new ArrayList();
        trainSpeed = 8f;
        windForce = 3f;
        parallaxCloud1.changeSpeed(trainSpeed * 0.05f);
        parallaxCloud2.changeSpeed(trainSpeed * 0.02f);
        parallaxMountains.changeSpeed(trainSpeed * 0.04f);
        parallaxGrass.changeSpeed(trainSpeed);
        parallaxTrack.changeSpeed(trainSpeed);
        monkAnimator.SetInteger("Direction", 0);
        // Set directly after removeAllTweens so no leftover tween moves the holder afterwards.
        monkJumpHolder.transform.position = monkStartPos;
        if (GameCore.instance.currStageId == 0)
        {
            monk.transform.rotation = Quaternion.Euler(0f, 0f, StageRemix.monkRemixRotation);
        }
        else
        {
            // 360 is the same orientation as 0, so this is upright with no skew, unlike startGame.
            monk.transform.rotation = Quaternion.Euler(0f, 0f, 360f);
        }
    }

    public override void timerUpdate()
    {
        // In stage 0 the decrement is undone on the next line, which keeps the timer at 5.
        timer--;
        if (GameCore.instance.currStageId == 0)
            timer = 5;
        changeCounter--;
        if (changeCounter <= 0)
        {
            // Random.Range with ints excludes the maximum, so the next toggle comes in 2 to 4
            // ticks. No toggle happens once the timer is at 1 or less.
            changeCounter = Random.Range(2, 5);
            if (timer > 1)
            {
                changeSpeed();
            }
        }
        signalCounter--;
        // Spawning speeds up as time runs out. With stageTimeTotal 30, a timer above 22 sets the
        // next signal 4–6 ticks away, 16–22 gives 4–5, 10–15 gives 3–4, and 2–9 gives 2–3.
        if (signalCounter <= 0 && timer > 1)
        {
            if (timer > stageTimeTotal - 8)
            {
                addTrainSignal();
                signalCounter = Random.Range(4, 7);
            }
            else if (timer > stageTimeTotal / 2)
            {
                addTrainSignal();
                signalCounter = Random.Range(4, 6);
            }
            else if (timer > 9)
            {
                addTrainSignal();
                signalCounter = Random.Range(3, 5);
            }
            else
            {
                addTrainSignal();
                signalCounter = Random.Range(2, 4);
            }
        }
    }

    private void addTrainSignal()
    {
        // Signals start 90 pixels past the right screen edge and end 90 pixels past the left,
        // converted to world x at a fixed track height.
        Vector3 startPos = new Vector3(Camera.main.ScreenToWorldPoint(new Vector3(Screen.width + 90, 0f, 0f)).x, -2.78f, 0f);
        Vector3 endPos = new Vector3(Camera.main.ScreenToWorldPoint(new Vector3(-90f, 0f, 0f)).x, -2.78f, 0f);
        GameObject signal = Instantiate(signalPrefab, startPos, Quaternion.Euler(new Vector3(0, 0, 0))) as GameObject;
        TrainSignal tSignal = signal.GetComponent<TrainSignal>();
        float speed;
        // The train only runs at 8 or 25 after startGame, so signals move at 8 in the slow phase
        // and 12 in the fast one, matching changeSpeed.
        if (trainSpeed < 10f)
            speed = 8f;
        else
            speed = 12f;

        // The signal receives the monk's x and a reference to this stage.
        tSignal.init(startPos, endPos, monkJumpHolder.transform.position.x, this, speed);
        trainSignals.Add(tSignal);
    }

    public override void removeSignal(TrainSignal signal)
    {
        // Removed from the list before destruction so pause, resume and changeSpeed never iterate
        // over a destroyed signal.
        trainSignals.Remove(signal);
        Destroy(signal.gameObject);
        Destroy(signal);
    }

    private void removeAllSignals()
    {
        // Removing from the end keeps the indexes valid; the loop ends when the list is empty.
        while (trainSignals.Count > 0)
        {
            removeSignal((TrainSignal)trainSignals[trainSignals.Count - 1]);
        }
    }

    public override bool kick()
    {
        // A kick is ignored while the monk is airborne, and the method returns true only when it
        // ends the game.
        if (gameOver || isJumping || !gameStarted)
            return false;
        GameCore.instance.gameFailed();
        gameOver = true;
        MasterAudio.PlaySound("land");
        iTween.Stop(monkJumpHolder);
        // A 0.3 hop over 0.15 s, then a drop off screen. Screen.height is an int, so the division
        // truncates: for a height of 1080, (1080+400)/100 = 14, giving y = -14. The x is -2 at
        // speed 8.
        iTween.MoveTo(monkJumpHolder, iTween.Hash("y", monkJumpHolder.transform.position.y + 0.3, "easeType", "easeOutQuad", "time", 0.15f));
        iTween.MoveTo(monkJumpHolder, iTween.Hash("x", -trainSpeed / 4f, "y", -((Screen.height + 400) / 100), "easeType", "easeInQuad", "time", 0.5, "delay", 0.15f));
        // After 0.75 s the shake's onStart calls rumbleAnimationPlaying.
        iTween.ShakePosition(gameObject, iTween.Hash("y", 0.2, "easeType", "linear", "time", 0.5, "delay", 0.75, "onStart", "rumbleAnimationPlaying", "onCompleteTarget", gameObject));
        return true;
    }

    private void changeSpeed()
    {
        float signalSpeed;
        // Alternates between slow (8) and fast (25). Braking sets -16, which decays by 0.5 per
        // frame over 32 frames and tips the monk negative. Accelerating sets +12, which decays
        // over 24 frames and tips him positive.
        if (trainSpeed > 10f)
        {
            MasterAudio.PlaySound("trainBrakes");
            // Sparks start on braking and are stopped only by the next acceleration.
            showSparks();
            trainSpeed = 8f;
            windForce = 6f;
            brakeForce = -16f;
            signalSpeed = 8f;
        }
        else
        {
            MasterAudio.PlaySound("trainHorn");
            hideSparks();
            trainSpeed = 25f;
            brakeForce = 12f;
            windForce = 9f;
            signalSpeed = 12f;
        }
        parallaxCloud1.changeSpeed(trainSpeed * 0.05f);
        parallaxCloud2.changeSpeed(trainSpeed * 0.02f);
        parallaxMountains.changeSpeed(trainSpeed * 0.04f);
        parallaxGrass.changeSpeed(trainSpeed);
        parallaxTrack.changeSpeed(trainSpeed);

        // The count is cached before the loop; changeSpeed itself never adds to or removes from
        // the list.
        for (int i = 0, signalsCount = trainSignals.Count; i < signalsCount; i++)
        {
            TrainSignal tSignal = (TrainSignal)trainSignals[i];
            tSignal.changeSpeed(signalSpeed);
        }
    }

    private void showSparks()
    {
        sparksParticles1.Play();
        sparksParticles2.Play();
        sparksParticles3.Play();
        sparksParticles4.Play();
        sparksParticles5.Play();
        sparksParticles6.Play();
        sparksParticles7.Play();
        sparksParticles8.Play();
        sparksParticles9.Play();
        sparksParticles10.Play();
        sparksParticles11.Play();
        sparksParticles12.Play();
    }

    private void hideSparks()
    {
        sparksParticles1.Stop();
        sparksParticles2.Stop();
        sparksParticles3.Stop();
        sparksParticles4.Stop();
        sparksParticles5.Stop();
        sparksParticles6.Stop();
        sparksParticles7.Stop();
        sparksParticles8.Stop();
        sparksParticles9.Stop();
        sparksParticles10.Stop();
        sparksParticles11.Stop();
        sparksParticles12.Stop();
    }

    private void handleUserInput()
    {
        if (Input.touchCount > 0)
        {
            // A second finger makes the monk jump, while the first finger keeps steering below.
            if (Input.touchCount > 1)
            {
                monkJump();
            }
            if (Input.GetTouch(0).phase == TouchPhase.Began
            || Input.GetTouch(0).phase == TouchPhase.Moved
            || Input.GetTouch(0).phase == TouchPhase.Stationary)
            {
                Touch touch = Input.GetTouch(0);
                // Touch x is in pixels, so the left half of the screen maps to leftPressed and the
                // rest to rightPressed.
                if (touch.position.x < Screen.width / 2)
                {
                    leftPressed = true;
                    rightPressed = false;
                }
                else
                {
                    leftPressed = false;
                    rightPressed = true;
                }
            }
            else
            {
                // Ended or Canceled phases release both sides.
                leftPressed = false;
                rightPressed = false;
            }
        }
        else
        {
            leftPressed = false;
            rightPressed = false;
        }
    }

    private void handleMonk()
    {
        if (gameOver)
            return;
        float force = 0f;
        if (leftPressed || rightPressed)
        {
            // Holding ramps the push: after 50 frames held from the floor, power is 20 + 5 = 25.
            if (power < powerMax)
            {
                power += 0.1f;
            }
        }
        else
        {
            power = powerMin;
        }
        if (leftPressed)
        {
            force = power;
        }
        else if (rightPressed)
        {
            force = -power;
        }
        if (isJumping)
        {
            // Steering is cut to a quarter while the monk is airborne.
            force /= 4;
        }
        // The engine reports z as 0..360; mapping it to -180..180 makes the sign mean the lean
        // direction.
        monkRotation = monk.transform.eulerAngles.z;
        if (monkRotation > 180f)
        {
            monkRotation -= 360f;
        }
        // Together with the sign step below, this equals tilt/2, so the drift grows with the lean
        // and pushes further the same way.
        float trainForce = Mathf.Abs(monkRotation) / 2;
        if (monkRotation > 0f)
        {
            trainForce *= 1;
        }
        else
        {
            trainForce *= -1;
        }
        // The per-frame change is (tilt/2 + force + wind + brake)/10. For example, at tilt 0 with
        // wind 3 and the right side held at power 20, the change is (0 - 20 + 3)/10 = -1.7.
        monkRotation += trainForce / 10f;
        monkRotation += force / 10f;
        monkRotation += windForce / 10f;
        monkRotation += brakeForce / 10f;
        // Both impulse start values are multiples of 0.5, so the decay lands exactly on 0.
        if (brakeForce > 0f)
        {
            brakeForce -= 0.5f;
        }
        else if (brakeForce < 0f)
        {
            brakeForce += 0.5f;
        }
        // Direction 1 is set beyond +25 degrees, 2 beyond -25, and 0 in between.
        if (monkRotation > 25f)
        {
            monkAnimator.SetInteger("Direction", 1);
        }
        else if (monkRotation < -25f)
        {
            monkAnimator.SetInteger("Direction", 2);
        }
        else
        {
            monkAnimator.SetInteger("Direction", 0);
        }
        // A fall is triggered past 90 degrees either way; monkFall's gameOver guard stops it from
        // running again.
        if (monkRotation > 90)
        {
            monkFall();
        }
        else if (monkRotation < -90)
        {
            monkFall();
        }
        // The signed tilt is converted back to 0..360 before it is applied.
        if (monkRotation < 0f)
        {
            monkRotation = 360f + monkRotation;
        }
        monk.transform.rotation = Quaternion.Euler(0f, 0f, monkRotation);
    }

    void monkJump()
    {
        if (isJumping || gameOver)
            return;
        GameCore.instance.countJump();
        MasterAudio.PlaySound("jump");
        isJumping = true;
        // Two queued tweens move the holder up 0.8 in 0.25 s and then back down, starting after
        // 0.25 s. monkLand then allows the next jump.
        iTween.MoveTo(monkJumpHolder, iTween.Hash("y", monkStartPos.y + 0.8, "easeType", "easeOutQuad", "time", 0.25));
        iTween.MoveTo(monkJumpHolder, iTween.Hash("y", monkStartPos.y, "easeType", "easeInQuad", "time", 0.25, "delay", 0.25, "onComplete", "monkLand", "onCompleteTarget", gameObject));
    }

    void monkLand()
    {
        isJumping = false;
        // The landing sound is skipped once the round has stopped.
        if (gameStarted)
            MasterAudio.PlaySound("land");
    }

    void monkFall()
    {
        if (gameOver)
            return;
        GameCore.instance.gameFailed();
        gameOver = true;
        iTween.Stop(monkJumpHolder);
        // A negative lean (z above 180) rotates to 190 and a positive one to 170, so the monk
        // keeps toppling toward the side he leaned.
        int rot = (monk.transform.eulerAngles.z > 180f) ? 190 : 170;
        // Integer division as in kick: for a height of 1080, (1080+300)/100 = 13, giving y = -13.
        iTween.MoveTo(monkJumpHolder, iTween.Hash("x", -trainSpeed / 4f, "y", -((Screen.height + 300) / 100), "easeType", "easeInQuad", "time", 0.5));
        iTween.RotateTo(monk, iTween.Hash("z", rot, "easeType", "easeInQuad", "time", 0.5));
        // This tween carries no position, so it serves only to fire rumbleAnimationPlaying after
        // 0.75 s.
        iTween.MoveTo(gameObject, iTween.Hash("easeType", "linear", "delay", 0.75, "onStart", "rumbleAnimationPlaying", "onCompleteTarget", gameObject));
    }

    void rumbleAnimationPlaying()
    {
        // Called through tween onStart callbacks in kick and monkFall; it shakes the train camera
        // and plays the game-over sound.
        GameCore.instance.stageTrainCamera.GetComponent<RumbleCam>().rumble();
        MasterAudio.PlaySound("gameover");
    }

    public override GameObject getMonk()
    {
        return monk;
    }

    public override bool isGameOver()
    {
        return gameOver;
    }

    public override bool isReady()
    {
        // Set at the end of Start, after every lookup has succeeded.
        return stageReady;
    }

    /// <summary>
    /// Left empty: this stage tracks no birds, fish or food.
    /// </summary>
    public override void removeBird(Bird bird)
    {

    }

    public override void removeFish(Fish fish)
    {

    }

    public override void removeFood(Food food)
    {

    }
}
