using UnityEngine;

/// <summary>
/// Bird: flies in a straight line at a fixed speed and kicks the stage when it passes close to the
/// monk.
/// </summary>
public class Bird : MonoBehaviour {
	
	private float speed = 5f;
	
	private bool stopped = true;
	
	private float startTime;
	
	private float journeyLength;
	
	private Vector3 startPoint;
	private Vector3 endPoint;
	
	private float monkPos;
	
	private StageMaster parent;
	
	// achievement
	private bool achievementEarned = false;
	
    // Use this for initialization
    void Start () {
	}
	
	public void init (Vector3 start, Vector3 end, float monkXPos, StageMaster parentStage) {
	
		// assign
			startPoint = start;
			endPoint = end;
			monkPos = monkXPos;
			
			parent = parentStage;
		
		// timer
		startTime = Time.time;
		
		// distance
		journeyLength = Vector3.Distance(transform.position, endPoint);
		
		// set flag
		stopped = false;
	}
	
	// ---
	
	public void pause () {
		// stop
		stopped = true;
	}
	
	// ---
	
	public void resume () {
		// set flag
		stopped = false;
		
		// set new start position - this is important because of introduced breaking
		startPoint = transform.position;
		
		// timer
		startTime = Time.time;
		
		// distance
		journeyLength = Vector3.Distance(transform.position, endPoint);
	}
	
	// Update is called once per frame
	void Update () {
		
		// if stopped return
		if (stopped) {
			return;
		}
		
		// Distance moved = time * speed.
		float distCovered = (Time.time - startTime) * speed;

		// Fraction of journey completed = current distance divided by total distance.
		float fractionOfJourney = distCovered / journeyLength;

		// Set our position as a fraction of the distance between the markers.
		transform.position = Vector3.Lerp(startPoint, endPoint, fractionOfJourney);
	
	
		// calculate distance from positions
		
		// close to monk
		if(transform.position.x < monkPos + 1f && transform.position.x > monkPos - 0.3f) {
			bool hit = parent.kick();
			
			// achievement
			if(!achievementEarned && hit) {
				AchievementManager.instance.updateAchievement(AchievementManager.BirdSighting, 1f);
				achievementEarned = true;
			}
		}
		
		// achievement hawk eye
		else if(transform.position.x < monkPos && !achievementEarned && !parent.isGameOver()) {
			AchievementManager.instance.updateAchievement(AchievementManager.HawkEye, 1f);
			achievementEarned = true;
		}
		
		// if reached end
		if(transform.position.x == endPoint.x) {
			parent.removeBird(this);
		}
		
	}
}
