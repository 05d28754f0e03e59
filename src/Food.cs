using UnityEngine;

public class Food : MonoBehaviour
{
	/// <summary>
	/// This is shared by every Food, so successive spawns cycle hotdog, coke, fries (0, 1, 2, then
	/// 0 again).
	/// </summary>
	public static int foodTypeId = 0; // enemies appear in sequence hotdog, coke, fries

	private GameObject hotdog;
	private GameObject coke;
	private GameObject fries;
	
	private bool stopped = true;
	private float monkPos;
	private StageMaster parent;
	private bool achievementEarned;

	private GameObject iTweenHelper;

	void Awake()
	{
		// The name is made distinct so the Find paths below reach this object's own children and
		// not those of another Food.
		name = "Food" + foodTypeId + "_" + Random.Range(0f, 10000f);
		hotdog = GameObject.Find(name + "/food_hotdog");
		coke = GameObject.Find(name + "/food_coke");
		fries = GameObject.Find(name + "/food_fries");
		hotdog.SetActive(false);
		coke.SetActive(false);
		fries.SetActive(false);
	}
	
	void Start()
	{
		if (foodTypeId == 0)
		{
			hotdog.SetActive(true);
			foodTypeId += 1;
		}
		else if (foodTypeId == 1)
		{
			coke.SetActive(true);
			foodTypeId += 1;
		}
		else if (foodTypeId == 2)
		{
			fries.SetActive(true);
			foodTypeId = 0;
		}
	}

	public void init(float monkXPos, StageMaster parentStage, string pathName)
	{
		monkPos = monkXPos;
		parent = parentStage;

		iTweenHelper = new GameObject();
		// a child, so it goes with the item
		iTweenHelper.transform.parent = transform;

		float speed = Random.Range(1.8f, 2.5f);

		transform.localScale = new Vector3(0.5f, 0.5f, 0);

		iTween.MoveTo(gameObject, iTween.Hash("path", iTweenPath.GetPath(pathName), "movetopath", false, "easetype", iTween.EaseType.linear, "time", speed, "onComplete", "removeFood", "onCompleteTarget", gameObject));
		iTween.ScaleTo(gameObject, iTween.Hash("x", 1f, "y", 1f, "easetype", iTween.EaseType.linear, "time", speed/2));
		// The delay starts the shrink when the growth ends. With speed 2, the item grows from 0.5
		// to 1 over 0 to 1s, then shrinks back by 2s, when the path ends.
		iTween.ScaleTo(gameObject, iTween.Hash("x", 0.5f, "y", 0.5f, "easetype", iTween.EaseType.linear, "time", speed/2, "delay", speed/2));

		
		stopped = false;
	}

	private void rotateFish()
	{
		transform.rotation = Quaternion.Euler(0, 0, -90);
	}
	
	public void pause()
	{
		stopped = true;
		iTween.Pause(gameObject);
		iTween.Pause(iTweenHelper);
	}

	public void resume()
	{
		stopped = false;
		iTween.Resume(gameObject);
		iTween.Resume(iTweenHelper);
	}

	public void removeTweens()
	{
		iTween.Stop(gameObject);
		iTween.Stop(iTweenHelper);
	}

	private void removeFood()
	{
		parent.removeFood(this);
	}
	
	void Update()
	{
		// This stays true until init runs, so an item does nothing before its path is set.
		if (stopped) return;

		// if the person is in front of the fish, the fish may kick
		// if less than 0.1 units apart, fish doesn't kick (so that the two sprites do not clip)
		if (transform.position.x < (monkPos + 0.8f) && transform.position.x > (monkPos - 0.1f))
		{
			bool success = parent.kick();
			// Once an item is kicked, it can no longer count as passing.
			if (!achievementEarned && success) achievementEarned = true;
		}
		
		// it passed without getting/being kicked, achievement awarded
		// don't award it if the monk is dead - triggers in 'food fight' slice
		else if (transform.position.x < monkPos && !achievementEarned && !parent.isGameOver())
		{
			AchievementManager.instance.updateAchievement(AchievementManager.FoodFight,1f,true);
			// This limits the award to one per item.
			achievementEarned = true;
		}
	}
}
