/*
 * Sets up a stage button from its child objects. Start finds the overlays, image, score text and
 * balancing figure, hides them and sizes the text to the screen height. init then shows the image
 * with the purchase overlay, the fader or the score, depending on purchased and unlocked, and
 * starts the figure's motion.
 */
using UnityEngine;

public class RemixButton : MonoBehaviour {
	
	public GameObject icon1;
	public GameObject icon2;
	public GameObject icon3;
	public GameObject icon4;
	public GameObject icon5;
	public GameObject icon6;
	public GameObject icon7;
	public GameObject icon8;
	
	[HideInInspector]
	public bool isReady;
	
	// Button elements
	private GameObject lockOverlay;
	private GameObject purchasedOverlay;
	private GameObject image;
	
	private GameObject monkGO;
	private GUIText scoreText;
	
	private RandomBalance monk;
	
	private bool isUnlocked;
	
	public SpriteRenderer spriteRenderer;
	public SpriteRenderer spriteRendererMonk;
	
	void Start () {
		// isReady stays true from Start until init clears it.
		isReady = true;
		
		lockOverlay = GameObject.Find(name+"/remixButton_fader");
		purchasedOverlay = GameObject.Find(name+"/remixButton_locked");
		image = GameObject.Find(name+"/remix");
		scoreText = GameObject.Find(name+"/scoreText").guiText;
		monkGO = GameObject.Find(name+"/shaolin_mini");
		monk = (RandomBalance)monkGO.GetComponent(typeof(RandomBalance));
		
		lockOverlay.SetActive(false);
		purchasedOverlay.SetActive(false);
		image.SetActive(false);
		scoreText.text = string.Empty;
		
		spriteRenderer = image.GetComponent<SpriteRenderer>();
		spriteRendererMonk = monkGO.GetComponent<SpriteRenderer>();
		
		float defTextHeight = 320;
		float scale = Screen.height/defTextHeight;
		// Font size scales from 8 at a 320-pixel screen height, so 1080 pixels gives round(8 ×
		// 3.375) = 27.
		int newSize = (int)Mathf.Round(8*scale);
		
		scoreText.fontSize = newSize;
	}
	
	public void init(bool purchased, bool unlocked, int score){
		
		isReady = false;
		isUnlocked = unlocked;
		
		// Not purchased overrides unlocked: the stage reports locked and shows the purchase
		// overlay.
		if(!purchased){
			isUnlocked = false;
			
			purchasedOverlay.SetActive(true);
			image.SetActive(true);
		} else {
			if(unlocked){
				isUnlocked = true;
				
				image.SetActive(true);
				scoreText.text = "Score( " + score + " Seconds";
			} else {
				isUnlocked = false;
				
				lockOverlay.SetActive(true);
				image.SetActive(true);
			}
		}
		monk.init();
	}
	
	public bool stageUnlocked(){
		return isUnlocked;	
	}
	
	void Update () {
		
	
	}
}
