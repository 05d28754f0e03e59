/*
 * Drives one stage button on the map. Awake finds the child icons and hides every icon and label,
 * then Start reads the static progress on Map to show one icon and label and sometimes the shaolin
 * figure with its RandomBalance animation. The later show calls switch icons and animate the
 * figure in place, and pressButton and resetButton tint every sprite.
 */
using UnityEngine;

public class StageButtonMap : MonoBehaviour {
    /// <summary>
    /// One-based: Start reads Map.masteredStages and Map.unlockedStages at stageID-1, so stage 1
    /// uses index 0.
    /// </summary>
    public int stageID;
    /// <summary>
    /// Free stages never look up the iap child, so iconIAP stays null for them; each use of it sits
    /// behind !isFreeStage.
    /// </summary>
    public bool isFreeStage;
    public GameObject labelUnlocked;
    public GameObject labelLocked;
    public GameObject labelIAP;
    GameObject iconLocked;
    GameObject iconUnlocked;
    GameObject iconMastered;
    GameObject iconIAP;
    GameObject shaolin;
    GameObject currIcon;
    /// <summary>
    /// Last stage number. Start also compares Map.newStageUnlockedId with stageNum+1, which is 9.
    /// </summary>
    int stageNum = 8;
    bool isUnlocked;

    void Awake() {
        // GameObject.Find only returns active objects, so every child is looked up before Awake
        // hides them.
        iconLocked = GameObject.Find(this.name+"/locked");
        iconUnlocked = GameObject.Find(this.name+"/unlocked");
        iconMastered = GameObject.Find(this.name+"/mastered");
        shaolin = GameObject.Find(this.name+"/shaolin");
        
        // On phones the labels move to local y -1 and scale to 1.3, the figure scales to 1.4, and
        // stages 6 and 7 move 0.4 world units left.
        if (GlobalData.deviceIsPhone) {
            labelUnlocked.transform.localPosition = new Vector3(labelUnlocked.transform.localPosition.x, -1, labelUnlocked.transform.localPosition.z);
            labelUnlocked.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
            labelLocked.transform.localPosition = new Vector3(labelUnlocked.transform.localPosition.x, -1, labelUnlocked.transform.localPosition.z);
            labelLocked.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
            labelIAP.transform.localPosition = new Vector3(labelUnlocked.transform.localPosition.x, -1, labelUnlocked.transform.localPosition.z);
            labelIAP.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);

            shaolin.transform.localScale = new Vector3(1.4f, 1.4f, 1.4f);

            if (stageID == 6 || stageID == 7) {
                transform.position = new Vector3(transform.position.x - 0.4f, transform.position.y, transform.position.z);
            }
        }

        if (!isFreeStage) {
            iconIAP = GameObject.Find(this.name+"/iap");
            iconIAP.SetActive(false);
        }
        labelIAP.SetActive(false);
        labelUnlocked.SetActive(false);
        labelLocked.SetActive(false);
        iconLocked.SetActive(false);
        iconUnlocked.SetActive(false);
        iconMastered.SetActive(false);
        shaolin.SetActive(false);
    }

    void Start() {
        // A nonzero id marks a stage that was just unlocked. That stage keeps its locked look, and
        // the stage before it shows unlocked with the figure. A paid new stage without the full
        // version falls through to the checks below.
        if (Map.newStageUnlockedId != 0) {
            // this is the new stage unlocked
            if (Map.newStageUnlockedId == stageID) {
                if (isFreeStage || Map.fullVersionUnlocked) {
                    iconLocked.SetActive(true);
                    labelLocked.SetActive(true);
                    currIcon = iconLocked;
                    return;
                }
            }
            else if (Map.newStageUnlockedId-1 == stageID) {
                // stage before the new stage
                isUnlocked = true;
                iconUnlocked.SetActive(true);
                labelUnlocked.SetActive(true);
                currIcon = iconUnlocked;
                shaolin.SetActive(true);
                shaolin.GetComponent<RandomBalance>().init();
                return;
            }
        }
        // Checks run in this order: a paid stage without the full version gets the IAP icon
        // regardless of progress, then mastered, then unlocked, else locked.
        isUnlocked = false;
        if (!Map.fullVersionUnlocked && !isFreeStage) {
            iconIAP.SetActive(true);
            labelIAP.SetActive(true);
            currIcon = iconIAP;
        }
        else if (Map.masteredStages[stageID-1]) {
            isUnlocked = true;
            iconMastered.SetActive(true);
            labelUnlocked.SetActive(true);
            currIcon = iconMastered;

            // When stage 8 reports new id 9, the figure shows on the last button but balance is
            // not started.
            if (stageID == stageNum && Map.newStageUnlockedId == stageNum+1) {
                shaolin.SetActive(true);
            }
            else if (stageID == 4 && !Map.fullVersionUnlocked) {
                shaolin.SetActive(true);
                shaolin.GetComponent<RandomBalance>().init();
            }
            else if (stageID == stageNum && Map.masteredStages[stageNum-1]) {
                // last stage mastered, shaolin playing on last icon
                shaolin.transform.localPosition = new Vector3(4.92f, 0.58f, 0f);
                shaolin.SetActive(true);
                shaolin.GetComponent<RandomBalance>().init();
            }

        }
        else if (Map.unlockedStages[stageID-1]) {
            isUnlocked = true;
            iconUnlocked.SetActive(true);
            labelUnlocked.SetActive(true);
            currIcon = iconUnlocked;
            // With C# precedence this reads: (not last and next stage locked) or last stage or
            // (stage 4 without full version). For example, stage 3 with unlockedStages[3] false
            // shows the figure. For stage 8, the short-circuit means unlockedStages[8] is never
            // read.
            if (stageID != stageNum && !Map.unlockedStages[stageID] || 
                (stageID == stageNum || (stageID == 4 && !Map.fullVersionUnlocked))) {
                shaolin.SetActive(true);
                shaolin.GetComponent<RandomBalance>().init();
            }
        }
        else {
            iconLocked.SetActive(true);
            labelLocked.SetActive(true);
            currIcon = iconLocked;
        }
    }

    public void showMastered () {
        // A hidden figure has nothing to shrink, so the icon swaps at once. Otherwise the swap
        // waits for the tween.
        if (!shaolin.activeSelf) {
            showIconMastered();
        }
        shaolin.GetComponent<RandomBalance>().stop();
        // When the 0.5 s shrink ends, iTween calls showIconMastered by name on this object, so
        // renaming that method breaks the swap.
        iTween.ScaleTo(shaolin, iTween.Hash("x", 0f, "y", 0f, "easeType", "easeInBack", "time", 0.5f, "onComplete", "showIconMastered", "onCompleteTarget", gameObject));
    }

    public void showMasteredFullVersionUnlocked () {
        showIconMastered();
        shaolin.GetComponent<RandomBalance>().stop();
        iTween.ScaleTo(shaolin, iTween.Hash("x", 0f, "y", 0f, "easeType", "easeInBack", "time", 0.5f));
    }

    public void showMasteredLastStage () {
        showIconMastered();
        shaolin.GetComponent<RandomBalance>().stop();
        // Moves the figure along the shaolinJump path in 1 s, then calls startBalance by name to
        // restart balancing there.
        iTween.MoveTo(shaolin, iTween.Hash("path", iTweenPath.GetPath("shaolinJump"), "movetopath", false, "easetype", iTween.EaseType.linear, "time", 1f, "onComplete", "startBalance", "onCompleteTarget", gameObject));
    }

    void startBalance () {
        shaolin.GetComponent<RandomBalance>().init();
    }

    public void showIconMastered () {
        iconUnlocked.SetActive(false);
        iconMastered.SetActive(true);
    }

    /// <summary>
    /// If showShaolin is true, the figure also starts balancing and pops in from zero x/y scale
    /// with an overshooting ease.
    /// </summary>
    public void showUnlocked (bool showShaolin = true) {
        iconMastered.SetActive(false);
        isUnlocked = true;
        iconUnlocked.SetActive(true);
        labelUnlocked.SetActive(true);
        iconLocked.SetActive(false);
        labelLocked.SetActive(false);
        if (showShaolin) {
            shaolin.SetActive(true);
            shaolin.GetComponent<RandomBalance>().init();
            iTween.ScaleFrom(shaolin, iTween.Hash("x", 0f, "y", 0f, "easeType", "easeOutBack", "time", 0.5f, "islocal", true));
        }
    }

    /// <summary>
    /// Set by Start or showUnlocked. The mastered calls leave it unchanged.
    /// </summary>
    public bool stageUnlocked () {
        return isUnlocked;
    }

    /// <summary>
    /// Tints all icon and label sprites to 0.7 to show a pressed state, visible or not. resetButton
    /// sets them back to white.
    /// </summary>
    public void pressButton () {
        if (!isFreeStage) {
            iconIAP.GetComponent<SpriteRenderer>().color = new Color(.7f,.7f,.7f,1);
        }
        iconLocked.GetComponent<SpriteRenderer>().color = new Color(.7f,.7f,.7f,1);
        iconUnlocked.GetComponent<SpriteRenderer>().color = new Color(.7f,.7f,.7f,1);
        iconMastered.GetComponent<SpriteRenderer>().color = new Color(.7f,.7f,.7f,1);
        labelIAP.GetComponent<SpriteRenderer>().color = new Color(.7f,.7f,.7f,1);
        labelLocked.GetComponent<SpriteRenderer>().color = new Color(.7f,.7f,.7f,1);
        labelUnlocked.GetComponent<SpriteRenderer>().color = new Color(.7f,.7f,.7f,1);
    }

    public void resetButton () {
        if (!isFreeStage) {
            iconIAP.GetComponent<SpriteRenderer>().color = new Color(1,1,1,1);
        }
        iconLocked.GetComponent<SpriteRenderer>().color = new Color(1,1,1,1);
        iconUnlocked.GetComponent<SpriteRenderer>().color = new Color(1,1,1,1);
        iconMastered.GetComponent<SpriteRenderer>().color = new Color(1,1,1,1);
        labelIAP.GetComponent<SpriteRenderer>().color = new Color(1,1,1,1);
        labelLocked.GetComponent<SpriteRenderer>().color = new Color(1,1,1,1);
        labelUnlocked.GetComponent<SpriteRenderer>().color = new Color(1,1,1,1);
    }
}
