/*
 * Drives one stage-selection button's visuals. Start finds the child objects by path under this
 * object's name, caches the monk's RandomBalance and both sprite renderers, and hides every child.
 * init then picks one of four display states from the purchase, mastery and unlock flags, shows
 * the matching overlay along with the monk, stage image and frame, and calls the monk's init.
 * stageUnlocked reports the state chosen there. init must run after Start because it uses the
 * cached children.
 */
using UnityEngine;

public class StageButton : MonoBehaviour {

    private GameObject lockOverlay;
    private GameObject purchasedOverlay;
    private GameObject masteredLabel;
    private GameObject monkGO;
    private GameObject stageImage;
    private GameObject frame;
    private RandomBalance monk;
    public bool isReady;

    public SpriteRenderer spriteRenderer;
    public SpriteRenderer spriteRendererMonk;

    private bool isUnlocked;

    private bool isMastered;

	// Use this for initialization
	void Start () {
        isReady = true;
        // The paths are built from this object's name, so the children must sit directly under an
        // object with that name; a missing child leaves its field null.
        lockOverlay = GameObject.Find(this.name+"/stageButton_fader");
        purchasedOverlay = GameObject.Find(this.name+"/stageButton_locked");
        masteredLabel = GameObject.Find(this.name + "/mastered_label");
        monkGO = GameObject.Find(this.name +"/shaolin_mini");
        stageImage = GameObject.Find(this.name +"/stage");
        frame = GameObject.Find(this.name + "/frame");
        monk = (RandomBalance) monkGO.GetComponent(typeof(RandomBalance));
        spriteRenderer = stageImage.GetComponent<SpriteRenderer>();
        spriteRendererMonk = monkGO.GetComponent<SpriteRenderer>();

        lockOverlay.SetActive(false);
        purchasedOverlay.SetActive(false);
        masteredLabel.SetActive(false);
        monkGO.SetActive(false);
        stageImage.SetActive(false);
        frame.SetActive(false);
	}

    public void init(bool purchased,bool unlocked,bool mastered)
    {
        isMastered = mastered;
        isReady = false;
        // Not purchased wins over the other flags: for example, purchased=false with mastered=true
        // shows the purchase overlay and leaves the stage locked.
        if(!purchased)
        {
            isUnlocked = false;
            purchasedOverlay.SetActive(true);
            monkGO.SetActive(true);
            stageImage.SetActive(true);
            frame.SetActive(true);

        }
        else if(isMastered)
        {
            isUnlocked = true;
            masteredLabel.SetActive(true);
            monkGO.SetActive(true);
            stageImage.SetActive(true);
            frame.SetActive(true);
        }
        else if(unlocked)
        {
            isUnlocked = true;
            monkGO.SetActive(true);
            stageImage.SetActive(true);
            frame.SetActive(true);
        }
        else
        {
            // Purchased but neither mastered nor unlocked, so the fader overlay marks it as
            // locked.
            isUnlocked = false; 
            lockOverlay.SetActive(true);
            monkGO.SetActive(true);
            stageImage.SetActive(true);
            frame.SetActive(true);
        }

        monk.init();
    }

    public bool stageUnlocked()
    {
        return isUnlocked;
    }
	
	// Update is called once per frame
	void Update () {
	}
		
}
