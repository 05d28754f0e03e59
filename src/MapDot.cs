using UnityEngine;

public class MapDot : MonoBehaviour
{
	static public float animationDelay = 0.4f;
	
	public int pathID; // 0 - red map, 1 - green map, etc.
	public int dotNum;
	
    void Awake()
    {
        hide();
		
	#if UNITY_ANDROID || UNITY_IOS
		if(GlobalData.deviceIsPhone == true){
			if(pathID == 4){
				transform.position = new Vector3(transform.position.x - 0.32f, transform.position.y, transform.position.z);
			} else if(pathID == 5){
				transform.position = new Vector3(transform.position.x - 0.4f, transform.position.y, transform.position.z);
			}
		}
	#endif
    }
	
	void Start(){
		if(Map.masteredStages[pathID] || Map.masteredStages[pathID + 1] || Map.unlockedStages[pathID + 1]){
			if(pathID >= 3 && !Map.fullVersionUnlocked){
				hide ();
			} else if(Map.newStageUnlockedId == pathID + 2 && !Map.masteredStages[pathID+1]){
				hide();
			} else {
				show();	
			}
		} else {
			hide();	
		}
	}
	
    public void show()
    {
		gameObject.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
    }

    public void hide()
    {
		gameObject.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
    }

	
	public void showAnimation(int id){
		
		if(id != pathID) return;
		
		gameObject.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
		
		iTween.ScaleFrom(gameObject, 
						 iTween.Hash("x", 0f, "y", 0f, "easeType", "easeOutQuad", "time", 0.5f, "delay", animationDelay*dotNum));
	}
}
