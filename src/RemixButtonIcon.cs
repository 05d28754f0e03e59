/*
 * Shows one stage icon in a locked or unlocked state and clips the unlocked sprite as it moves
 * outside a local x range of 0 to 2.82. Start picks the state from Map.masteredStages. Update
 * turns any overflow past either edge into an EasySprite_Clip fraction of the icon width. The fade
 * methods tween the lock graphics with iTween, while a ValueTo tween passes alpha to the unlocked
 * sprite through updateAlpha.
 */
using UnityEngine;

public class RemixButtonIcon : MonoBehaviour {
	
	public int ID;
	public GameObject iconLocked;
	public GameObject iconUnlocked;
	public GameObject lockGfx;
	
	private float iconWidth;
	
	private float currAlpha;
	
	void Start () {
		
		currAlpha = 1;
		
		iconLocked.SetActive(false);
		iconUnlocked.SetActive(false);
		lockGfx.SetActive(false);
		
		if(Map.masteredStages[ID]){
			showUnlocked();	
		} else {
			
			// An unmastered icon with ID above 2 shows neither state and stays hidden.
			if(ID <= 2){
				showLocked();
			}
		}
		// The locked sprite's width is the unit for the clipping fractions.
		iconWidth = iconLocked.renderer.bounds.size.x;
	}
	
	
	void Update () {
		if(transform.localPosition.x < 0){
			// With a width of 1, x = −0.3 clips 30% off the left.
			float clipLeftPer = Mathf.Abs((transform.localPosition.x / iconWidth));
			clipLeft(clipLeftPer);
			
		} else if(transform.localPosition.x > 2.82f){
			// With a width of 1, x = 3.32 gives (3.32 − 2.82) / 1 = 0.5, so half is clipped on the
			// right.
			float clipRightPer = Mathf.Abs(((transform.localPosition.x - 2.82f) / iconWidth));
			
			clipLeft(1);
			clipRight(clipRightPer);
		} else {
			clipLeft(0);
			clipRight(0);
		}
	}
	
	public void clipLeft(float clippingValue){
		// Values above 1 are capped; an unchanged 0 or 1 skips the write, but a fractional value
		// is written on every call.
		if(clippingValue > 1){
			clippingValue = 1;
		}
		
		if(iconUnlocked.GetComponent<EasySprite_Clip>()._ClipLeft == 1 && clippingValue == 1) return;
		if(iconUnlocked.GetComponent<EasySprite_Clip>()._ClipLeft == 0 && clippingValue == 0) return;
		
		iconUnlocked.GetComponent<EasySprite_Clip>()._ClipLeft = clippingValue;	
	}
	
	public void clipRight(float clippingValue){
		if(clippingValue > 1){
			clippingValue = 1;
		}
		
		if(iconUnlocked.GetComponent<EasySprite_Clip>()._ClipRight == 1 && clippingValue == 1) return;
		if(iconUnlocked.GetComponent<EasySprite_Clip>()._ClipRight == 0 && clippingValue == 0) return;
		
		// A full left clip is cleared before a new right clip is set.
		if(iconUnlocked.GetComponent<EasySprite_Clip>()._ClipLeft == 1){
			clipLeft(0);
		}
		
		iconUnlocked.GetComponent<EasySprite_Clip>()._ClipRight = clippingValue;
	}
	
	public void setAlpha(float value){
		iconUnlocked.GetComponent<EasySprite_Clip>()._Alpha = value;
	}
	
	public void fadeOut(float time){
		// Stops this object's running tweens so that the new ValueTo starts from currAlpha, the
		// last value updateAlpha stored.
		iTween.Stop(gameObject);
		iTween.FadeTo(iconLocked, iTween.Hash("alpha", 0f, "easeType", iTween.EaseType.linear, "time", time, "name", "fading"));
		iTween.FadeTo(lockGfx, iTween.Hash("alpha", 0f, "easeType", iTween.EaseType.linear, "time", time, "name", "fading"));
		
		iTween.ValueTo(gameObject, iTween.Hash("from", currAlpha, "to", 0f, "easeType", iTween.EaseType.linear, "time", time, "onUpdate", "updateAlpha", "onUpdateTarget", gameObject, "name", "fadeAlpha"));
	}
	
	public void fadeIn(float time){
		iTween.Stop(gameObject);
		iTween.FadeTo(iconLocked, iTween.Hash("alpha", 1f, "easeType", iTween.EaseType.linear, "time", time, "name", "fading"));
		iTween.FadeTo(lockGfx, iTween.Hash("alpha", 1f, "easeType", iTween.EaseType.linear, "time", time, "name", "fading"));
		
		iTween.ValueTo(gameObject, iTween.Hash("from", currAlpha, "to", 1f, "easeType", iTween.EaseType.linear, "time", time, "onUpdate", "updateAlpha", "onUpdateTarget", gameObject, "name", "fadeAlpha"));
	}
	
	/// <summary>
	/// Stores alpha even while the unlocked icon is inactive, so the next fade starts from the
	/// current value.
	/// </summary>
	void updateAlpha(float newValue){
		currAlpha = newValue;
		
		if(iconUnlocked.activeSelf){
			iconUnlocked.GetComponent<EasySprite_Clip>()._Alpha = newValue;
		}
	}
	
	public void showUnlockAnimation(){
		iconUnlocked.SetActive(true);
		iconLocked.SetActive(true);
		lockGfx.SetActive(true);
		
		// The lock grows to 1.4 scale while it and the locked icon fade out over 0.5 s; the
		// completion then deactivates both, leaving the unlocked icon.
		iTween.ScaleTo(lockGfx, iTween.Hash("x", 1.4f, "y", 1.4f, "easeType", iTween.EaseType.linear, "time", 0.5f, "islocal", true));
		
		iTween.FadeTo(lockGfx, iTween.Hash("alpha", 0f, "easeType", iTween.EaseType.linear, "time", 0.5f, "islocal", true));
		iTween.FadeTo(iconLocked, iTween.Hash("alpha", 0f, "easeType", iTween.EaseType.linear, "time", 0.5f, "islocal", true, "onComplete", "hideLockIcons", "onCompleteTarget", gameObject));
	}
	
	void hideLockIcons(){
		iconLocked.SetActive(false);
		lockGfx.SetActive(false);
	}
	
	public void showLocked(){
		iconLocked.SetActive(true);
		lockGfx.SetActive(true);
	}
	
	public void showUnlocked(){
		iconUnlocked.SetActive(true);
	}
}
