/*
 * Moves a fish along the iTween path "fishPath" over a random 1.4 to 2.1 seconds and reports to
 * the owning StageMaster when the fish reaches the monk or finishes its path. The fish does
 * nothing until init runs. init adds a child helper object whose tween has no destination and is
 * used only for its onComplete, which turns the fish after half the duration, while the path tween
 * calls removeFish at its end. pause, resume and removeTweens always act on both tweens together.
 */
using UnityEngine;

public class Fish : MonoBehaviour {
	private bool stopped = true;
	
	private float monkPos;
	
	private StageMaster parent;
	
	// achievement
	private bool achievementEarned = false;
	
	// iTween helper object
	private GameObject iTweenHelper;
	
    // Use this for initialization
    void Start () {
	}
	
	// ---
	
	public void init (float monkXPos, StageMaster parentStage) {
	
		monkPos = monkXPos;
		
		parent = parentStage;
		
		// helper
		iTweenHelper = new GameObject();
		// a child, so it goes with the fish
		iTweenHelper.transform.parent = transform;
		
		// predefined 
		float fishDelay = UnityEngine.Random.Range(1.4f, 2.1f);
				
		// rotate
		iTween.MoveTo(iTweenHelper, iTween.Hash("easetype", iTween.EaseType.linear, "time", fishDelay/2, "onComplete", "rotateFish", "onCompleteTarget", gameObject));
		// path
		iTween.MoveTo(gameObject, iTween.Hash("path", iTweenPath.GetPath("fishPath"), "movetopath", false, "easetype", iTween.EaseType.linear, "time", fishDelay, "onComplete", "removeFish", "onCompleteTarget", gameObject));
		
		// flag
		stopped = false;
	}
	
	// ---
	
	void rotateFish () {
		transform.rotation = Quaternion.Euler(0, 0, -90);
	}
	
	// ---
	
	public void pause () {
		// stop
		stopped = true;
		
		// pause
		iTween.Pause(gameObject);
		iTween.Pause(iTweenHelper);
	}
	
	// ---
	
	public void resume () {
		// set flag
		stopped = false;
		
		// resume
		iTween.Resume(gameObject);
		iTween.Resume(iTweenHelper);
	}
	
	// ---
	
	public void removeTweens () {
		// stop
		iTween.Stop(gameObject);
		iTween.Stop(iTweenHelper);
	}
	
	// ---
	
	void removeFish () {
		parent.removeFish(this);
	}
	
	// Update is called once per frame
	void Update () {
		
		// if stopped return
		if (stopped) {
			return;
		}
		
		// close to monk
		if(transform.position.x < monkPos + 0.1f && transform.position.x > monkPos - 0.1f) {
			// While the fish stays within 0.1 units of the monk's x on either side, kick is called
			// every frame. The achievement is granted once, and only if kick reports a hit.
			bool hit = parent.kick();
			
			// achievement
			if(!achievementEarned && hit) {
				AchievementManager.instance.updateAchievement(AchievementManager.FishFood, 1f);
				achievementEarned = true;
			}
		}
		// achievement
		else if(transform.position.x > monkPos && !achievementEarned && !parent.isGameOver()) {
			// A fish that has passed the monk's x without a hit, while the stage is still running,
			// earns this other achievement once.
			AchievementManager.instance.updateAchievement(AchievementManager.FoughtPiranhasAndWon, 1f);
			achievementEarned = true;
		}
	}
	
	
}
