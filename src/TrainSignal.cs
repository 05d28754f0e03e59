/*
 * Moves a train signal in a straight line from a start to an end point at a set speed. Each frame,
 * while inside the x window monkPos - 0.3 to monkPos + 1, it calls the stage's kick; passing
 * beyond that window on the low side while the stage still runs earns TrainSurfer instead. At the
 * end point it asks the stage to remove it.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class TrainSignal : MonoBehaviour {

	private bool stopped = true;
	
	private float speed;
	private float startTime;
	private float journeyLength;
	private Vector3 startPoint;
	private Vector3 endPoint;

	private float monkPos;
	private StageMaster parent;

	private bool achievementEarned = false;

	void Start () 
	{
	}
	
	public void init(Vector3 start, Vector3 end, float monkXPos, StageMaster parentStage, float moveSpeed){

		MasterAudio.PlaySound("trainBell");

		startPoint = start;
		endPoint = end;
		monkPos = monkXPos;
		parent = parentStage;
		speed = moveSpeed;

		startTime = Time.time;
		// Measured from the current position, so the object should already sit at start.
		journeyLength = Vector3.Distance(transform.position, endPoint);
	
		stopped = false;
	}

	public void changeSpeed(float moveSpeed)
	{
		speed = moveSpeed;

		// The start and clock are rebased so the remaining distance is covered at the new speed.
		startPoint = transform.position;

		startTime = Time.time;
		journeyLength = Vector3.Distance(transform.position, endPoint);
	}
	
	public void pause(){
		stopped = true;
	}
	
	public void resume(){
		stopped = false;

		startPoint = transform.position;

		startTime = Time.time;
		journeyLength = Vector3.Distance(transform.position, endPoint);
	}
	
	void Update () {

		if(stopped) return;

		float distCovered = (Time.time - startTime) * speed;
		float fracJourney = distCovered / journeyLength;
		// Lerp clamps the fraction at 1, so the position lands exactly on endPoint and the removal
		// check can fire.
		transform.position = Vector3.Lerp(startPoint, endPoint, fracJourney);

		if(transform.position.x < (monkPos + 1) && transform.position.x > (monkPos - 0.3f)){
			bool didKick = parent.kick();

			// achievementEarned allows at most one of ChooChoo or TrainSurfer per signal.
			if(!achievementEarned && didKick)
			{
				AchievementManager.instance.updateAchievement(AchievementManager.ChooChoo, 1);
				achievementEarned = true;
			}
		} else if(transform.position.x < monkPos && !achievementEarned && !parent.isGameOver())
		{
			AchievementManager.instance.updateAchievement(AchievementManager.TrainSurfer, 1);
			achievementEarned = true;
		}

		if(transform.position.x == endPoint.x){
			parent.removeSignal(this);
		}
	}
}
