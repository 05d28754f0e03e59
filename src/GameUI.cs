/*
 * Drives the in-game overlay: the get-ready/go intro, the countdown text with three crossfaded
 * music loops, the end-of-stage banners with their continue and share buttons, and touch handling
 * for those buttons and the pause button. init must run before any other public method, because it
 * looks up every scene object, hides the sprites and sizes the fonts the rest of the class relies
 * on. The intro and end-screen sequences are chains of iTween tweens whose onStart and onComplete
 * callbacks name private methods here, so sprites become visible and buttonsEnabled turns on as
 * those tweens start and finish. Update passes the first touch to checkTouch, which fires a button
 * only when the touch both begins and ends on that same object.
 */
using UnityEngine;

/// <summary>
/// Game user interface script.
/// </summary>
public class GameUI : MonoBehaviour {
	
	private GameObject goLabel;
	private GameObject readyLabel;
	
	private SpriteRenderer readyLabelRenderer;
	private SpriteRenderer goLabelRenderer;
	
	/// <summary>
	/// Four text slots for the countdown, from smallest to largest font; updateTimer writes the
	/// number into exactly one slot and clears the other three, so the text size grows as time runs
	/// low.
	/// </summary>
	private GUIText timer1;
	private GUIText timer2;
	private GUIText timer3;
	private GUIText timer4;
	private GUIText remixScore1;
	private GUIText remixScore2;
	
	private GameObject masteredLabel;
	private GameObject unlockedLabel;
	private GameObject newHighscoreLabel;
	private GameObject unlockAnimation;
	private Animator unlockAnimator;
	
	private GameObject continueButton;
	private GameObject facebookButton;
	private GameObject twitterButton;
	
	private GameObject fader;
	
	private GameObject pauseButton;
	
	private bool touchEnabled;
	private bool buttonsEnabled;
	
	/// <summary>
	/// Record which music bus has been faded up, so a crossfade starts once when the countdown
	/// enters a new range, not again on every later timer update.
	/// </summary>
	private bool loop1Playing;
	private bool loop2Playing;
	private bool loop3Playing;
	
	private SpriteRenderer masteredLabelRenderer;
	private SpriteRenderer unlockedLabelRenderer;
	private SpriteRenderer newHighscoreLabelRenderer;
	private SpriteRenderer lock1Renderer;
	
	
	private SpriteRenderer continueButtonRenderer;
	private SpriteRenderer facebookButtonRenderer;
	private SpriteRenderer twitterButtonRenderer;
	
	/// <summary>
	/// Both are white tints, so applying them to a sprite changes only its opacity and leaves its
	/// own colours as drawn; they are assigned in init.
	/// </summary>
	private Color invisible;
	private Color visible;
	
	private string[] shareTextArray = {
		GlobalData.SHARE_TEXT_REMIX,
		GlobalData.SHARE_TEXT1,
		GlobalData.SHARE_TEXT2,
		GlobalData.SHARE_TEXT3,
		GlobalData.SHARE_TEXT4,
		GlobalData.SHARE_TEXT5,
		GlobalData.SHARE_TEXT6,
		GlobalData.SHARE_TEXT7,
		GlobalData.SHARE_TEXT8
	};
	
	/// <summary>
	/// Name of the object under the finger when the touch began; a release fires a button only if
	/// it lands on the object with this same name.
	/// </summary>
	private string touchedButton;
	
	/// <summary>
	/// Initializes a new instance of the <see cref="GameUI"/> class.
	/// </summary>
	public GameUI() {}
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start () {}
	
	/// <summary>
	/// Init this instance.
	/// </summary>
	public void init() {
		
		// Clearing the loop flags makes the first updateTimer or updateTimerRemix call start its
		// music from the beginning.
		loop1Playing = false;
		loop2Playing = false;
		loop3Playing = false;
		
		touchEnabled = true;
		// Stays false until an end-screen sequence finishes fading in the continue button, which
		// keeps taps from reaching invisible buttons.
		buttonsEnabled = false;
		touchedButton = string.Empty;
		
		goLabel = GameObject.Find("label_go");
		readyLabel = GameObject.Find("label_getReady");
		
		// Paths built from this object's name find children of this UI object, while the two
		// labels above are looked up by bare name.
		timer1 = GameObject.Find(name + "/timer1").guiText;
		timer2 = GameObject.Find(name + "/timer2").guiText;
		timer3 = GameObject.Find(name + "/timer3").guiText;
		timer4 = GameObject.Find(name + "/timer4").guiText;
		
		remixScore1 = GameObject.Find(name + "/remixScore1").guiText;
		remixScore2 = GameObject.Find(name + "/remixScore2").guiText;
		
		masteredLabel = GameObject.Find(name + "/label_CM");
		unlockedLabel = GameObject.Find(name + "/label_unlocked");
		newHighscoreLabel = GameObject.Find(name + "/label_new_highscore");
		unlockAnimation = GameObject.Find(name + "/unlockAnimation");
		
		continueButton = GameObject.Find(name + "/stageContinue_btn");
		facebookButton = GameObject.Find(name + "/facebook_btn");
		twitterButton = GameObject.Find(name + "/twitter_btn");
		
		fader = GameObject.Find(name + "/fader");
		
		pauseButton = GameObject.Find(name + "/pause_btn");
		
		unlockAnimator = unlockAnimation.GetComponent<Animator>();
		readyLabelRenderer = readyLabel.GetComponent<SpriteRenderer>();
		goLabelRenderer = goLabel.GetComponent<SpriteRenderer>();
		
		masteredLabelRenderer = masteredLabel.GetComponent<SpriteRenderer>();
		unlockedLabelRenderer = unlockedLabel.GetComponent<SpriteRenderer>();
		newHighscoreLabelRenderer = newHighscoreLabel.GetComponent<SpriteRenderer>();
		lock1Renderer = unlockAnimation.GetComponent<SpriteRenderer>();
		
		continueButtonRenderer = continueButton.GetComponent<SpriteRenderer>();
		facebookButtonRenderer = facebookButton.GetComponent<SpriteRenderer>();
		twitterButtonRenderer = twitterButton.GetComponent<SpriteRenderer>();
		
		// Every end-screen sprite starts hidden; the show methods make each one visible just
		// before or as its tween begins.
		invisible = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		visible = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		
		readyLabelRenderer.color = invisible;
		goLabelRenderer.color = invisible;
		masteredLabelRenderer.color = invisible;
		unlockedLabelRenderer.color = invisible;
		newHighscoreLabelRenderer.color = invisible;
		lock1Renderer.color = invisible;
		
		continueButtonRenderer.color = invisible;
		facebookButtonRenderer.color = invisible;
		twitterButtonRenderer.color = invisible;
		
		iTween.Init(readyLabel);
		iTween.Init(goLabel);
		iTween.Init(fader);
		
		timer1.text = string.Empty;
		timer2.text = string.Empty;
		timer3.text = string.Empty;
		timer4.text = string.Empty;
		
		remixScore1.text = string.Empty;
		remixScore2.text = string.Empty;
		
		float height = 320;
		// Fonts are sized for a 320-pixel-high screen and scaled from there: on a 640-pixel-high
		// screen the ratio is 2, so timer1 gets 70 and timer4 gets 160.
		float ratio = Screen.height / height;
		
		timer1.fontSize = (int) (35 * ratio);
		timer2.fontSize = (int) (50 * ratio);
		timer3.fontSize = (int) (60 * ratio);
		timer4.fontSize = (int) (80 * ratio);
		
		// Both offsets use the y scale, so they grow with screen height alone; the second is
		// mirrored horizontally.
		remixScore1.pixelOffset = new Vector2(5.0f * GlobalData.scaleRatio.y, -10.0f * GlobalData.scaleRatio.y);
		remixScore2.pixelOffset = new Vector2(-5.0f * GlobalData.scaleRatio.y, -10.0f * GlobalData.scaleRatio.y);
		
		updateButtonPos();
		
		if(GlobalData.deviceIsPhone) {
			remixScore1.fontSize = (int) (20 * ratio);
			remixScore2.fontSize = (int) (20 * ratio);
			// On phones the remix score is set in a larger font and the unlock animation is placed
			// 255 scaled units below the top centre instead of 210.
			unlockAnimation.transform.ScreenPlacement(ScreenPosition.UpperMiddle, new Vector2(10.0f * GlobalData.scaleRatio.x, 255.0f * GlobalData.scaleRatio.y));
		}
		else {
			remixScore1.fontSize = (int) (15 * ratio);
			remixScore2.fontSize = (int) (15 * ratio);
			unlockAnimation.transform.ScreenPlacement(ScreenPosition.UpperMiddle, new Vector2(10.0f * GlobalData.scaleRatio.x, 210.0f * GlobalData.scaleRatio.y));
		}
		
		// Fades the full-screen fader from its current alpha to transparent over half a second,
		// revealing the scene; fadeOut runs the reverse.
		iTween.FadeTo(fader, iTween.Hash("alpha", 0.0f, "easeType", "linear", "time", 0.5f));
		
		IOSSocialManager.instance.addEventListener("facebook_post_success", new EventHandlerFunction(OnPostSuccess));
		IOSSocialManager.instance.addEventListener("twitter_post_success", new EventHandlerFunction(OnPostSuccess));
		IOSSocialManager.instance.addEventListener("facebook_post_failed", new EventHandlerFunction(OnPostFailed));
		IOSSocialManager.instance.addEventListener("twitter_post_failed", new EventHandlerFunction(OnPostFailed));
	}
	
	/// <summary>
	/// Fades out.
	/// </summary>
	public void fadeOut() {
		iTween.FadeTo(fader, iTween.Hash("alpha", 1.0f, "easeType", "linear", "time", 0.5f));
	}
	
	private void OnPostFailed() {}

    private void OnPostSuccess() {}
	
	
	/// <summary>
	/// Updates the button position.
	/// </summary>
	public void updateButtonPos() {
		// Pins the pause button 20 scaled units in from the upper-right corner; init calls this,
		// and it can be called again to re-place the button.
		pauseButton.transform.ScreenPlacement(ScreenPosition.UpperRight, new Vector2(20.0f * GlobalData.scaleRatio.y, 20.0f * GlobalData.scaleRatio.y));
	}
	
	/// <summary>
	/// Pause this instance.
	/// </summary>
	public void pause() {
		// Freezes the tweens on all banner, button and lock objects and blocks touch input; the
		// fader is not paused. resume undoes both.
		iTween.Pause(readyLabel);
		iTween.Pause(goLabel);
		iTween.Pause(masteredLabel);
		iTween.Pause(continueButton);
		iTween.Pause(facebookButton);
		iTween.Pause(twitterButton);
		iTween.Pause(unlockedLabel);
		iTween.Pause(unlockAnimation);
		iTween.Pause(newHighscoreLabel);
		
		touchEnabled = false;
	}
	
	/// <summary>
	/// Resume this instance.
	/// </summary>
	public void resume() {
		iTween.Resume(readyLabel);
		iTween.Resume(goLabel);
		iTween.Resume(masteredLabel);
		iTween.Resume(continueButton);
		iTween.Resume(facebookButton);
		iTween.Resume(twitterButton);
		iTween.Resume(unlockedLabel);
		iTween.Resume(unlockAnimation);
		iTween.Resume(newHighscoreLabel);
		
		touchEnabled = true;
	}
	
	/// <summary>
	/// Shows the remix score.
	/// </summary>
	public void showRemixScore() {
		remixScore1.text = "HIGH";
		// The leading spaces in the second text line it up after "HIGH" in the first text.
		remixScore2.text = "     SCORE: " + PlayerPrefs.GetInt("remixScore");
	}
	
	/// <summary>
	/// Updates the timer remix.
	/// </summary>
	/// <param name='time'>
	/// Time.
	/// </param>
	public void updateTimerRemix(int time) {
		
		// Achievements are sent only on the exact milestone values, so a call that skips a value,
		// say from 24 straight to 26, sends nothing for 25.
		if(time == 10) {
			AchievementManager.instance.updateAchievement(AchievementManager.YellowBelt, time, false);
		}
		else if(time == 25) {
			AchievementManager.instance.updateAchievement(AchievementManager.OrangeBelt, time, false);
		}
		else if(time == 50) {
			AchievementManager.instance.updateAchievement(AchievementManager.GreenBelt, time, false);
		}
		else if(time == 100) {
			AchievementManager.instance.updateAchievement(AchievementManager.BlueBelt, time, false);
		}
		else if(time == 250) {
			AchievementManager.instance.updateAchievement(AchievementManager.PurpleBelt, time, false);
		}
		else if(time == 500) {
			AchievementManager.instance.updateAchievement(AchievementManager.BrownBelt, time, false);
		}
		else if(time == 1000) {
			AchievementManager.instance.updateAchievement(AchievementManager.BlackBelt, time, false);
		}
		
		// PlayerPrefs.GetInt returns 0 for a missing key, so on a first run any positive time
		// becomes the stored high score and sets GameCore's new-highscore flag.
		if(time > PlayerPrefs.GetInt("remixScore")) {
			PlayerPrefs.SetInt("remixScore", time);
			remixScore1.text = "HIGH";
			remixScore2.text = "     SCORE: " + PlayerPrefs.GetInt("remixScore");
			
			GameCore.userHasNewHighscore = true;
		}
		
		timer1.text = string.Empty;
		timer2.text = string.Empty + time;
		timer3.text = string.Empty;
		timer4.text = string.Empty;
		
		// Remix mode uses only the third loop: it starts the sound, drops its bus to silence at
		// once, then fades it up to 0.6 over one second.
		if(!loop3Playing) {
			MasterAudio.PlaySound("game3");
			MasterAudio.FadeBusToVolume("loop3", 0.0f, 0.0f);
			MasterAudio.FadeBusToVolume("loop3", 0.6f, 1.0f);
			loop1Playing = false;
			loop2Playing = false;
			loop3Playing = true;
		}
	}
	
	/// <summary>
	/// Updates the timer.
	/// </summary>
	/// <param name='time'>
	/// Time.
	/// </param>
	/// <param name='maxTime'>
	/// Max time.
	/// </param>
	public void updateTimer(int time, int maxTime) {
		// Picks the text slot by remaining time. With maxTime 30, times 25 to 30 show the "BALANCE
		// FOR" prompt, 20 to 24 use timer2, 10 to 19 use timer3 and 0 to 9 use timer4; the first
		// test wins, so with a short maxTime such as 20 the prompt covers 15 to 20.
		if(time > maxTime - 6) {
			timer1.text = "BALANCE FOR\n" + time + " SECONDS";
			timer2.text = string.Empty;
			timer3.text = string.Empty;
			timer4.text = string.Empty;
			
			// All three loops are started together and muted, so the later branches only need to
			// crossfade between buses that are already playing in step.
			if(!loop1Playing) {
				MasterAudio.PlaySound("game1");
				MasterAudio.PlaySound("game2");
				MasterAudio.PlaySound("game3");
				MasterAudio.FadeBusToVolume("loop1", 0.0f, 0.0f);
				MasterAudio.FadeBusToVolume("loop2", 0.0f, 0.0f);
				MasterAudio.FadeBusToVolume("loop3", 0.0f, 0.0f);
				MasterAudio.FadeBusToVolume("loop1", 0.6f, 1.0f);
				loop1Playing = true;
				loop2Playing = false;
				loop3Playing = false;
			}
		}
		else if(time > 19) {
			timer1.text = string.Empty;
			timer2.text = string.Empty + time;
			timer3.text = string.Empty;
			timer4.text = string.Empty;
			
			if(!loop2Playing) {
				// Crossfades from the first loop to the second over one second.
				MasterAudio.FadeBusToVolume("loop1", 0.0f, 1.0f);
				MasterAudio.FadeBusToVolume("loop2", 0.6f, 1.0f);
				loop1Playing = false;
				loop2Playing = true;
				loop3Playing = false;
			}
		}
		else if(time > 9) {
			timer1.text = string.Empty;
			timer2.text = string.Empty;
			timer3.text = string.Empty + time;
			timer4.text = string.Empty;
			
			if(!loop3Playing) {
				MasterAudio.FadeBusToVolume("loop2", 0.0f, 1.0f);
				MasterAudio.FadeBusToVolume("loop3", 0.6f, 1.0f);
				loop1Playing = false;
				loop2Playing = false;
				loop3Playing = true;
			}
		}
		else {
			timer1.text = string.Empty;
			timer2.text = string.Empty;
			timer3.text = string.Empty;
			timer4.text = string.Empty + time;
			
			// Repeats the crossfade from the 10 to 19 range, so a countdown that jumps straight
			// below 10 still ends on the third loop.
			if(!loop3Playing) {
				MasterAudio.FadeBusToVolume("loop2", 0.0f, 1.0f);
				MasterAudio.FadeBusToVolume("loop3", 0.6f, 1.0f);
				loop1Playing = false;
				loop2Playing = false;
				loop3Playing = true;
			}
		}
	}
	
	/// <summary>
	/// Hides the timer.
	/// </summary>
	public void hideTimer() {
		timer1.text = string.Empty;
		timer2.text = string.Empty;
		timer3.text = string.Empty;
		timer4.text = string.Empty;
	}
	
	/// <summary>
	/// Shows the start.
	/// </summary>
	public void showStart() {
		// Stopping all audio and clearing the loop flags lets the next timer update restart the
		// music from the top.
		MasterAudio.StopEverything();
		MasterAudio.PlaySound("go");
		
		loop1Playing = false;
		loop2Playing = false;
		loop3Playing = false;
		
		// Buttons stay disabled until the next end-screen sequence finishes.
		buttonsEnabled = false;
		
		masteredLabelRenderer.color = invisible;
		unlockedLabelRenderer.color = invisible;
		lock1Renderer.color = invisible;
		
		continueButtonRenderer.color = invisible;
		facebookButtonRenderer.color = invisible;
		twitterButtonRenderer.color = invisible;
		
		newHighscoreLabelRenderer.color = invisible;
		
		timer1.text = string.Empty;
		timer2.text = string.Empty;
		timer3.text = string.Empty;
		timer4.text = string.Empty;
		
		readyLabelRenderer.color = visible;
		
		// The label pops in by fading and scaling up from half size over 0.5 seconds; after a
		// further one-second hold it fades out, and that fade's completion calls showGo.
		iTween.FadeFrom(readyLabel, iTween.Hash("alpha", 0.0f, "easeType", "easeInCubic", "time", 0.5f));
		iTween.ScaleFrom(readyLabel, iTween.Hash("x", 0.5f, "y", 0.5f, "easeType", "easeInCubic", "time", 0.5f));
		
		// iTween calls the named callbacks on gameObject by method name, so renaming showGo or
		// resetReadyGo would silently break this chain.
		iTween.FadeTo(readyLabel, iTween.Hash("alpha", 0.0f, "easeType", "linear", "time", 0.25f, "delay", 1, "onComplete", "showGo", "onCompleteTarget", gameObject));
	}
	
	private void showGo() {
		
		goLabelRenderer.color = visible;
		
		iTween.FadeFrom(goLabel, iTween.Hash("alpha", 0.0f, "easeType", "easeInCubic", "time", 0.5f));
		iTween.ScaleFrom(goLabel, iTween.Hash("x", 0.5f, "y", 0.5f, "easeType", "easeInCubic", "time", 0.5f));
		
		// Go stays on screen 1.25 seconds before fading, and resetReadyGo then runs once both
		// labels are gone.
		iTween.FadeTo(goLabel, iTween.Hash("alpha", 0.0f, "easeType", "linear", "time", 0.25f, "delay", 1.25f, "onComplete", "resetReadyGo", "onCompleteTarget", gameObject));
	}
	
	/// <summary>
	/// Hides both labels and, through zero-length fades, restores their tweened alpha to 1, the
	/// value the next FadeFrom in showStart and showGo animates towards.
	/// </summary>
	private void resetReadyGo() {
		readyLabelRenderer.color = invisible;
		goLabelRenderer.color = invisible;
		
		iTween.FadeTo(readyLabel, iTween.Hash("alpha", 1, "easeType", "easeInSine", "time", 0f));
		iTween.FadeTo(goLabel, iTween.Hash("alpha", 1, "easeType", "easeInSine", "time", 0f));
	}
	
	/// <summary>
	/// Shows the mastered.
	/// </summary>
	public void showMastered() {
		// The banner starts at world height 3.24, pops in over 0.5 seconds, and after a two-second
		// hold rises to 4.1 while the three buttons fade in beneath it.
		masteredLabel.transform.position = new Vector3(0.0f, 3.24f, 0.0f);
		masteredLabelRenderer.color = visible;
		
		iTween.FadeFrom(masteredLabel, iTween.Hash("alpha", 0.0f, "easeType", "easeOutQuad", "time", 0.5f));
		iTween.ScaleFrom(masteredLabel, iTween.Hash("x", 0.5f, "y", 0.5f, "easeType", "easeOutQuad", "time", 0.5f));
		iTween.MoveTo(masteredLabel, iTween.Hash("y", 4.1f, "easeType", "easeOutQuad", "time", 0.5f, "delay", 2));
		
		// Each button is made visible by its onStart callback when its delayed fade begins; only
		// the continue button's onComplete sets buttonsEnabled, so input opens once its 0.5-second
		// fade ends, at 2.5 seconds.
		iTween.FadeFrom(continueButton, iTween.Hash("alpha", 0.0f, "easeType", "linear", "time", 0.5f, "delay", 2, "onStart", "showContinueButton", "onStartTarget", gameObject, "onComplete", "masteredAnimFinished", "onCompleteTarget", gameObject));
		iTween.FadeFrom(facebookButton, iTween.Hash("alpha", 0.0f, "easeType", "linear", "time", 0.5f, "delay", 2, "onStart", "showFacebookButton", "onStartTarget", gameObject));
		iTween.FadeFrom(twitterButton, iTween.Hash("alpha", 0.0f, "easeType", "linear", "time", 0.5f, "delay", 2, "onStart", "showTwitterButton", "onStartTarget", gameObject));
	}
	
	/// <summary>
	/// Shows the new highscore.
	/// </summary>
	public void showNewHighscore() {
		// Clears the countdown so the number does not remain under the high-score banner.
		hideTimer();
		
		newHighscoreLabel.transform.position = new Vector3(0.0f, 3.24f, 0.0f);
		newHighscoreLabelRenderer.color = visible;
		
		iTween.FadeFrom(newHighscoreLabel, iTween.Hash("alpha", 0.0f, "easeType", "easeOutQuad", "time", 0.5f));
		iTween.ScaleFrom(newHighscoreLabel, iTween.Hash("x", 0.5f, "y", 0.5f, "easeType", "easeOutQuad", "time", 0.5f));
		iTween.MoveTo(newHighscoreLabel, iTween.Hash("y", 4.1f, "easeType", "easeOutQuad", "time", 0.5f, "delay", 2));
		
		iTween.FadeFrom(continueButton, iTween.Hash("alpha", 0.0f, "easeType", "linear", "time", 0.5f, "delay", 2, "onStart", "showContinueButton", "onStartTarget", gameObject, "onComplete", "masteredAnimFinished", "onCompleteTarget", gameObject));
		iTween.FadeFrom(facebookButton, iTween.Hash("alpha", 0.0f, "easeType", "linear", "time", 0.5f, "delay", 2, "onStart", "showFacebookButton", "onStartTarget", gameObject));
		iTween.FadeFrom(twitterButton, iTween.Hash("alpha", 0.0f, "easeType", "linear", "time", 0.5f, "delay", 2, "onStart", "showTwitterButton", "onStartTarget", gameObject));
	}
	
	/// <summary>
	/// Shows the unlocked.
	/// </summary>
	public void showUnlocked() {
		// Timeline: the mastered banner shows for two seconds, then fades and grows to 1.3 while
		// the unlocked label and the lock appear; the lock switches state at 2.5 seconds, fades
		// out from 3.5, and the buttons fade in at 4 and are enabled at 4.5.
		masteredLabel.transform.position = new Vector3(0.0f, 3.24f, 0.0f);
		masteredLabelRenderer.color = visible;
		
		iTween.FadeFrom(masteredLabel, iTween.Hash("alpha", 0.0f, "easeType", "easeOutQuad", "time", 0.5f));
		iTween.ScaleFrom(masteredLabel, iTween.Hash("x", 0.5f, "y", 0.5f, "easeType", "easeOutQuad", "time", 0.5f));
		iTween.FadeTo(masteredLabel, iTween.Hash("alpha", 0.0f, "easeType", "easeInQuad", "time", 0.5f, "delay", 2));
		// resetMastered hides the banner and restores its alpha and scale once this shrink-out
		// completes.
		iTween.ScaleTo(masteredLabel, iTween.Hash("x", 1.3f, "y", 1.3f, "easeType", "easeInQuad", "time", 0.5f, "delay", 2, "onComplete", "resetMastered", "onCompleteTarget", gameObject));
		
		iTween.FadeFrom(unlockedLabel, iTween.Hash("alpha", 0.0f, "easeType", "easeOutQuad", "time", 0.5f, "delay", 2, "onStart", "showUnlockedLabel", "onStartTarget", gameObject));
		iTween.ScaleFrom(unlockedLabel, iTween.Hash("x", 0.5f, "y", 0.5f, "easeType", "easeOutQuad", "time", 0.5f));
		
		iTween.FadeFrom(unlockAnimation, iTween.Hash("alpha", 0.0f, "easeType", "easeOutQuad", "time", 0.5f, "delay", 2, "onStart", "showLock1", "onStartTarget", gameObject));
		// When the lock finishes scaling in, switchLocks sets the animator state to 1 and plays
		// the unlock sound.
		iTween.ScaleFrom(unlockAnimation, iTween.Hash("x", 0.5f, "y", 0.5f, "easeType", "easeOutQuad", "time", 0.5f, "delay", 2, "onComplete", "switchLocks", "onCompleteTarget", gameObject));
		iTween.FadeTo(unlockAnimation, iTween.Hash("alpha", 0.0f, "easeType", "linear", "time", 0.5f, "delay", 3.5f, "onComplete", "resetLock", "onCompleteTarget", gameObject));
		
		iTween.FadeFrom(continueButton, iTween.Hash("alpha", 0.0f, "easeType", "linear", "time", 0.5f, "delay", 4f, "onStart", "showContinueButton", "onStartTarget", gameObject, "onComplete", "masteredAnimFinished", "onCompleteTarget", gameObject));
		iTween.FadeFrom(facebookButton, iTween.Hash("alpha", 0.0f, "easeType", "linear", "time", 0.5f, "delay", 4, "onStart", "showFacebookButton", "onStartTarget", gameObject));
		iTween.FadeFrom(twitterButton, iTween.Hash("alpha", 0.0f, "easeType", "linear", "time", 0.5f, "delay", 4, "onStart", "showTwitterButton", "onStartTarget", gameObject));
	}
	
	/// <summary>
	/// Only on phones is the camera moved up, at the moment the continue button starts to appear.
	/// </summary>
	private void moveCamera() {
		if(GlobalData.deviceIsPhone) {
			GameCore.instance.moveCameraUp();
		}
	}
	
	private void resetMastered() {
		masteredLabelRenderer.color = invisible;
		
		// Zero-length tweens restore alpha 1 and scale 1, so a later FadeFrom and ScaleFrom on
		// this banner animate back to full size and opacity.
		iTween.FadeTo(masteredLabel, iTween.Hash("alpha", 1, "easeType", "easeInSine", "time", 0f));
		iTween.ScaleTo(masteredLabel, iTween.Hash("x", 1, "y", 1, "easeType", "easeInQuad", "time", 0f));
	}
	
	private void resetLock() {
		lock1Renderer.color = invisible;
		
		iTween.FadeTo(unlockAnimation, iTween.Hash("alpha", 1, "easeType", "easeInSine", "time", 0f));
		// Returning the animator to state 0 leaves the lock in its starting pose for the next
		// unlock sequence.
		unlockAnimator.SetInteger("state", 0);
	}
	
	private void masteredAnimFinished() {
		buttonsEnabled = true;
	}
	
	private void switchLocks() {
		unlockAnimator.SetInteger("state", 1);
		MasterAudio.PlaySound("unlock");
	}
	
	private void showContinueButton() {
		continueButtonRenderer.color = visible;
		moveCamera();
	}
	
	private void showFacebookButton() {
		facebookButtonRenderer.color = visible;
	}
	
	private void showTwitterButton() {
		twitterButtonRenderer.color = visible;
	}
	
	private void showLock1() {
		lock1Renderer.color = visible;
	}
	
	private void hideLock1() {
		lock1Renderer.color = invisible;
	}
	
	private void showUnlockedLabel() {
		unlockedLabelRenderer.color = visible;
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update() {
		// Touch is read only on iPhone and Android players; in the macOS editor this branch does
		// nothing.
		if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
			
			if(Input.touchCount > 0) {
				// Only the first touch is followed, and only its Began and Ended phases; Moved and
				// Stationary frames are ignored, so a drag is judged by where it starts and where
				// it lifts.
				if(Input.GetTouch(0).phase == TouchPhase.Began) {
					checkTouch(Input.GetTouch(0).position, Input.GetTouch(0).phase);
				}
				else if(Input.GetTouch(0).phase == TouchPhase.Ended) {
					checkTouch(Input.GetTouch(0).position, Input.GetTouch(0).phase);
				}
			}
		}
		else if(Application.platform == RuntimePlatform.OSXEditor) {
			
		}
	}
	
	/// <summary>
	/// Two passes over the same hit: the first handles the pause button, which works even while the
	/// end-screen buttons are disabled, and clears the tints for any other object; the second,
	/// gated by buttonsEnabled, tints and fires the continue and share buttons.
	/// </summary>
	private void checkTouch(Vector2 pos, TouchPhase phase) {
		
		if(!touchEnabled)
			return;
		
		// The screen point becomes a world point, and only its x and y are used to test 2D
		// colliders at that spot.
		Vector3 wp = Camera.main.ScreenToWorldPoint(pos);
		Vector2 touchPos = new Vector2(wp.x, wp.y);
		
		Collider2D hit = Physics2D.OverlapPoint (touchPos);
		
		// Lifting or pressing over empty space clears every pressed tint.
		if(!hit)
			resetButtons();
		// a touch that begins on nothing presses no button
		if(!hit && phase == TouchPhase.Began)
			touchedButton = string.Empty;
		
		if(hit) {
			if(phase == TouchPhase.Began) {
				touchedButton = hit.transform.gameObject.name;
			}
			
			// A release over a different object from the one first pressed clears the tints
			// without firing anything.
			if(phase == TouchPhase.Ended && touchedButton != hit.transform.gameObject.name) {
				resetButtons();
			}
			
			switch(hit.transform.gameObject.name) {
			case "pause_btn":
				if(phase == TouchPhase.Began) {
					// The tint goes on the holder child sprite, not on the collider object, and is
					// darkened to 70 percent while pressed.
					GameObject.Find(name + "/pause_btn/pause_btn_holder").GetComponent<SpriteRenderer>().color = new Color(0.7f, 0.7f, 0.7f, 1.0f);
				}
				else if(phase == TouchPhase.Ended) {
					GameObject.Find(name + "/pause_btn/pause_btn_holder").GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
					// Pausing fires only when the press began on the pause button too.
					if(touchedButton == hit.transform.gameObject.name) {
						pauseGame();
					}
				}
				break;
			default:
				// This also clears the continue and share tints, and the second pass then
				// reapplies the pressed tint to whichever of them was hit.
				resetButtons();
				break;
			}
		}
		
		if(hit && buttonsEnabled) {
			if(phase == TouchPhase.Began) {
				// Records the name again so a press on an end-screen button is tracked even when
				// it began in this pass.
				touchedButton = hit.transform.gameObject.name;
			}
			
			switch(hit.transform.gameObject.name) {
			case "stageContinue_btn":
				if(phase == TouchPhase.Began) {
					hit.transform.gameObject.GetComponent<SpriteRenderer>().color = new Color(0.7f, 0.7f, 0.7f, 1.0f);
				}
				else if(phase == TouchPhase.Ended) {
					hit.transform.gameObject.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
					if(touchedButton == hit.transform.gameObject.name) {
						// Hands off to GameCore, which decides what continuing does.
						GameCore.instance.tapContinue();
					}
				}
				break;
			case "facebook_btn":
				if(phase == TouchPhase.Began) {
					hit.transform.gameObject.GetComponent<SpriteRenderer>().color = new Color(0.7f, 0.7f, 0.7f, 1.0f);
				}
				else if(phase == TouchPhase.Ended) {
					hit.transform.gameObject.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
					if(touchedButton == hit.transform.gameObject.name) {
						shareFacebook();
					}
				}
				break;
			case "twitter_btn":
				if(phase == TouchPhase.Began) {
					hit.transform.gameObject.GetComponent<SpriteRenderer>().color = new Color(0.7f, 0.7f, 0.7f, 1.0f);
				}
				else if(phase == TouchPhase.Ended) {
					hit.transform.gameObject.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
					if(touchedButton == hit.transform.gameObject.name) {
						shareTwitter();
					}
				}
				break;
			// The pause button is tinted by the first block alone.
			case "pause_btn":
				break;
			default:
				resetButtons();
				break;
			}
		}
	}
	
	private void resetButtons() {
		
		// The end-screen buttons are reset only once enabled; while hidden, their invisible tint
		// is left untouched.
		if(buttonsEnabled) {
			continueButton.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			facebookButton.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			twitterButton.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		}
		
		GameObject.Find(name + "/pause_btn/pause_btn_holder").GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	}
	
	/// <summary>
	/// Shares the facebook.
	/// </summary>
	private void shareFacebook() {
		// Logs one analytics event per stage id from 0 to 8, with 0 being the remix mode; other
		// ids log nothing but still share.
		switch(GameCore.instance.currStageId) {
		case 0:
			GA.API.Design.NewEvent("Remix:FB");
			break;
		case 1:
			GA.API.Design.NewEvent("Cliff:FB");
			break;
		case 2:
			GA.API.Design.NewEvent("Dojo:FB");
			break;
		case 3:
			GA.API.Design.NewEvent("Volcano:FB");
			break;
		case 4:
			GA.API.Design.NewEvent("Sumo:FB");
			break;
		case 5:
			GA.API.Design.NewEvent("Lake:FB");
			break;
		case 6:
			GA.API.Design.NewEvent("Mountain:FB");
			break;
		case 7:
			GA.API.Design.NewEvent("Train:FB");
			break;
		case 8:
			GA.API.Design.NewEvent("Liberty:FB");
			break;
		default: break;
		}
		
		// Facebook gets text without the store link and an image URL, while Twitter gets the
		// linked text and a texture.
		AndroidSocialManager.instance.FacebookPost(getShareTextNoLink(), getAndroidImageUrl());
	}
	
	/// <summary>
	/// Maps the stage id to the image URL stored on AndroidSocialManager; any id outside 0 to 8
	/// returns the empty string.
	/// </summary>
	private string getAndroidImageUrl() {
		string url = string.Empty;
		
		switch(GameCore.instance.currStageId) {
		case 0:
			url = AndroidSocialManager.shareImageAppUrl;
			break;
		case 1:
			url = AndroidSocialManager.shareImageCrazyCliffUrl;
			break;
		case 2:
			url = AndroidSocialManager.shareImageDangerousDojoUrl;
			break;
		case 3:
			url = AndroidSocialManager.shareImageVenomousVolcanoUrl;
			break;
		case 4:
			url = AndroidSocialManager.shareImageSmashingSumoUrl;
			break;
		case 5:
			url = AndroidSocialManager.shareImagePiranhaPondUrl;
			break;
		case 6:
			url = AndroidSocialManager.shareImageMegaMountainUrl;
			break;
		case 7:
			url = AndroidSocialManager.shareImageTreacherousTrainUrl;
			break;
		case 8:
			url = AndroidSocialManager.shareImageLadyLibertyUrl;
			break;
		}
		
		return url;
	}
	
	/// <summary>
	/// Shares the twitter.
	/// </summary>
	private void shareTwitter() {
		switch(GameCore.instance.currStageId) {
		case 0:
			GA.API.Design.NewEvent("Remix:Twitter");
			break;
		case 1:
			GA.API.Design.NewEvent("Cliff:Twitter");
			break;
		case 2:
			GA.API.Design.NewEvent("Dojo:Twitter");
			break;
		case 3:
			GA.API.Design.NewEvent("Volcano:Twitter");
			break;
		case 4:
			GA.API.Design.NewEvent("Sumo:Twitter");
			break;
		case 5:
			GA.API.Design.NewEvent("Lake:Twitter");
			break;
		case 6:
			GA.API.Design.NewEvent("Mountain:Twitter");
			break;
		case 7:
			GA.API.Design.NewEvent("Train:Twitter");
			break;
		case 8:
			GA.API.Design.NewEvent("Liberty:Twitter");
			break;
		default: break;
		}
		
		AndroidSocialManager.instance.TwitterPost(getShareText(), getShareImage(), GameCore.instance.currStageId);
	}
	
	private Texture2D getShareImage() {
		// Defaults to the app-wide image, so an unknown stage id still yields a texture.
		Texture2D texture = SharePicLoader.ShareApp;
		
		switch(GameCore.instance.currStageId) {
		case 0:
			texture = SharePicLoader.ShareApp;
			break;
		case 1:
			texture = SharePicLoader.ShareCrazyCliff;
			break;
		case 2:
			texture = SharePicLoader.ShareDangerousDojo;
			break;
		case 3:
			texture = SharePicLoader.ShareVenomousVolcano;
			break;
		case 4:
			texture = SharePicLoader.ShareSmashingSumo;
			break;
		case 5:
			texture = SharePicLoader.SharePiranhaPond;
			break;
		case 6:
			texture = SharePicLoader.ShareMegaMountain;
			break;
		case 7:
			texture = SharePicLoader.ShareTreacherousTrain;
			break;
		case 8:
			texture = SharePicLoader.ShareLadyLiberty;
			break;
		default: break;
		}
		
		return texture;
	}
	
	private string getShareText() {
		// The store link follows the platform, iOS or Android.
		string appLink = GlobalData.platformIsIOS ? GlobalData.APP_LINK_IOS : GlobalData.APP_LINK_ANDROID;
		
		string shareText;
		
		// Remix text embeds the stored best time, so sharing right after a new high score quotes
		// that new value; for ids above 0 the array lookup uses the id directly, and an id past 8
		// throws IndexOutOfRangeException.
		if(GameCore.instance.currStageId == 0) {
			shareText = GlobalData.SHARE_TEXT_REMIX_PART1 + PlayerPrefs.GetInt("remixScore") + GlobalData.SHARE_TEXT_REMIX_PART2 + "\n" + appLink;
		}
		else {
			shareText = shareTextArray[GameCore.instance.currStageId] + "\n" + appLink;
		}
		
		return shareText;
	}
	
	/// <summary>
	/// Builds the same text as getShareText without the newline and store link.
	/// </summary>
	private string getShareTextNoLink() {
		string shareText;
		
		if(GameCore.instance.currStageId == 0) {
			shareText = GlobalData.SHARE_TEXT_REMIX_PART1 + PlayerPrefs.GetInt("remixScore") + GlobalData.SHARE_TEXT_REMIX_PART2;
		}
		else {
			shareText = shareTextArray[GameCore.instance.currStageId];
		}
		
		return shareText;
	}
	
	/// <summary>
	/// Pauses the game.
	/// </summary>
	private void pauseGame() {
		// Pausing itself belongs to GameCore; this class only detects the tap.
		GameCore.instance.pauseGame();
	}
}
