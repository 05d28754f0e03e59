/*
 * Finds a set of end-of-stage sprites, looked up as named children by hierarchy path, and fades in
 * the one group matching a stage id together with a shared background. init has to run before
 * show, pause, resume or hide, because it fills every field with GameObject.Find and then calls
 * hide, leaving all sprites fully transparent. show first makes the chosen sprites and the
 * background opaque and then has iTween.FadeFrom animate them up from alpha 0 over half a second.
 * pause and resume act on the tweens of every sprite, whichever stage was last shown.
 */
using UnityEngine;

public class FinalScreen : MonoBehaviour {
	
	// final screen objects - stages
	private GameObject stage1Final;
	/// <summary>
	/// Stages drawn from several sprites keep one field per part, and show, pause, resume and hide
	/// each name every part explicitly, so a new part has to be added to all four.
	/// </summary>
	private GameObject stage2Final_part1;
	private GameObject stage2Final_part2;
	private GameObject stage3Final_part1;
	private GameObject stage3Final_part2;
	private GameObject stage4Final_part1;
	private GameObject stage4Final_part2;
	private GameObject stage4Final_part3;
	private GameObject stage5Final_part1;
	private GameObject stage5Final_part2;
	private GameObject stage6Final_part1;
	private GameObject stage6Final_part2;
	private GameObject stage7Final_part1;
	private GameObject stage7Final_part2;
	private GameObject stage8Final;
	private GameObject bgr;
	
	// temporary color objects
	private Color invisible;
	/// <summary>
	/// Both colors are white tints, which leave a sprite's own colors unchanged; they differ only
	/// in alpha, visible being fully opaque and invisible fully transparent.
	/// </summary>
	private Color visible;

    // Use this for initialization
    void Start () {
	
	}
	
	// --- 
	
	public void init () {
	
		// temp colors
		invisible = new Color(1,1,1,0);
		visible = new Color(1,1,1,1);
	
		// connect to screens
		stage1Final = GameObject.Find(name+"/finish_cliff");
		
		// A path with a slash makes GameObject.Find walk the hierarchy from an object with this
		// object's name. A child that is not found leaves its field null, and the hide call at the
		// end of init then throws on it.
		stage2Final_part1 = GameObject.Find(name+"/finish_dojo_part1");
		stage2Final_part2 = GameObject.Find(name+"/finish_dojo_part2");
		
		stage3Final_part1 = GameObject.Find(name+"/finish_volcano_part1");
		stage3Final_part2 = GameObject.Find(name+"/finish_volcano_part2");
		
		stage4Final_part1 = GameObject.Find(name+"/finish_sumo_part1");
		stage4Final_part2 = GameObject.Find(name+"/finish_sumo_part2");
		stage4Final_part3 = GameObject.Find(name+"/finish_sumo_part3");
		
		stage5Final_part1 = GameObject.Find(name+"/finish_pond_part1");
		stage5Final_part2 = GameObject.Find(name+"/finish_pond_part2");
		
		stage6Final_part1 = GameObject.Find(name+"/finish_mountain_part1");
		stage6Final_part2 = GameObject.Find(name+"/finish_mountain_part2");
		
		stage7Final_part1 = GameObject.Find(name+"/finish_train_part1");
		stage7Final_part2 = GameObject.Find(name+"/finish_train_part2");
		
		stage8Final = GameObject.Find(name+"/finish_liberty");
		
		// The background is shared by all stages, and show fades it in for every id.
		bgr = GameObject.Find(name+"/finish_bgr");
		
		// hide all
		hide();
	}
	
	// --- 
	
	public void show(int id) {
		// Ids 1 to 8 each select one stage's sprites. Any other id matches no case, yet the
		// background below is still faded in. For example, show(4) makes the three sumo parts and
		// the background opaque and starts four fades.
		switch (id) {
		
			// stage 1
			case 1:
				// set opacity to 1
				stage1Final.GetComponent<SpriteRenderer>().color = visible;
				// fade animation
				iTween.FadeFrom(stage1Final, iTween.Hash("alpha", 0.0, "easeType", "linear", "time", 0.5));
				break;
				
			// stage 2
			case 2:	
				// set opacity to 1
				stage2Final_part1.GetComponent<SpriteRenderer>().color = visible;
				stage2Final_part2.GetComponent<SpriteRenderer>().color = visible;
				// fade animation
				iTween.FadeFrom(stage2Final_part1, iTween.Hash("alpha", 0.0, "easeType", "linear", "time", 0.5));
				iTween.FadeFrom(stage2Final_part2, iTween.Hash("alpha", 0.0, "easeType", "linear", "time", 0.5));
				break;
				
			// stage 3
			case 3:	
				// set opacity to 1
				stage3Final_part1.GetComponent<SpriteRenderer>().color = visible;
				stage3Final_part2.GetComponent<SpriteRenderer>().color = visible;
				// fade animation
				iTween.FadeFrom(stage3Final_part1, iTween.Hash("alpha", 0.0, "easeType", "linear", "time", 0.5));
				iTween.FadeFrom(stage3Final_part2, iTween.Hash("alpha", 0.0, "easeType", "linear", "time", 0.5));
				break;
				
			// stage 4
			case 4:	
				// set opacity to 1
				stage4Final_part1.GetComponent<SpriteRenderer>().color = visible;
				stage4Final_part2.GetComponent<SpriteRenderer>().color = visible;
				stage4Final_part3.GetComponent<SpriteRenderer>().color = visible;
				// fade animation
				iTween.FadeFrom(stage4Final_part1, iTween.Hash("alpha", 0.0, "easeType", "linear", "time", 0.5));
				iTween.FadeFrom(stage4Final_part2, iTween.Hash("alpha", 0.0, "easeType", "linear", "time", 0.5));
				iTween.FadeFrom(stage4Final_part3, iTween.Hash("alpha", 0.0, "easeType", "linear", "time", 0.5));
				break;
				
			// stage 5
			case 5:	
				// set opacity to 1
				stage5Final_part1.GetComponent<SpriteRenderer>().color = visible;
				stage5Final_part2.GetComponent<SpriteRenderer>().color = visible;
				// fade animation
				iTween.FadeFrom(stage5Final_part1, iTween.Hash("alpha", 0.0, "easeType", "linear", "time", 0.5));
				iTween.FadeFrom(stage5Final_part2, iTween.Hash("alpha", 0.0, "easeType", "linear", "time", 0.5));
				break;
				
			// stage 6
			case 6:	
				// set opacity to 1
				stage6Final_part1.GetComponent<SpriteRenderer>().color = visible;
				stage6Final_part2.GetComponent<SpriteRenderer>().color = visible;
				// fade animation
				iTween.FadeFrom(stage6Final_part1, iTween.Hash("alpha", 0.0, "easeType", "linear", "time", 0.5));
				iTween.FadeFrom(stage6Final_part2, iTween.Hash("alpha", 0.0, "easeType", "linear", "time", 0.5));
				break;
				
			// stage 7
			case 7:	
				// set opacity to 1
				stage7Final_part1.GetComponent<SpriteRenderer>().color = visible;
				stage7Final_part2.GetComponent<SpriteRenderer>().color = visible;
				// fade animation
				iTween.FadeFrom(stage7Final_part1, iTween.Hash("alpha", 0.0, "easeType", "linear", "time", 0.5));
				iTween.FadeFrom(stage7Final_part2, iTween.Hash("alpha", 0.0, "easeType", "linear", "time", 0.5));
				break;
				
			// stage 8
			case 8:	
				// set opacity to 1
				stage8Final.GetComponent<SpriteRenderer>().color = visible;
				// fade animation
				iTween.FadeFrom(stage8Final, iTween.Hash("alpha", 0.0, "easeType", "linear", "time", 0.5));
				break;
		}
		
		// bgr fade in
		bgr.GetComponent<SpriteRenderer>().color = visible;
		// Alpha is set to 1 before FadeFrom because FadeFrom animates from the given alpha 0 back
		// to the sprite's current alpha. Starting from the invisible color that hide leaves
		// behind, the fade would run from 0 to 0 and the sprite would stay hidden.
		iTween.FadeFrom(bgr, iTween.Hash("alpha", 0.0, "easeType", "linear", "time", 0.5));
		
	}
	
	// --- 
	
	public void pause () {
		// Every sprite's tweens are paused, not only those of the stage last shown, so a caller
		// needs no record of which id went to show.
		iTween.Pause(stage1Final);
		
		iTween.Pause(stage2Final_part1);
		iTween.Pause(stage2Final_part2);
		
		iTween.Pause(stage3Final_part1);
		iTween.Pause(stage3Final_part2);
		
		iTween.Pause(stage4Final_part1);
		iTween.Pause(stage4Final_part2);
		iTween.Pause(stage4Final_part3);
		
		iTween.Pause(stage5Final_part1);
		iTween.Pause(stage5Final_part2);
		
		iTween.Pause(stage6Final_part1);
		iTween.Pause(stage6Final_part2);
		
		iTween.Pause(stage7Final_part1);
		iTween.Pause(stage7Final_part2);
		
		iTween.Pause(stage8Final);
		
		iTween.Pause(bgr);
	}
	
	/// <summary>
	/// Mirrors pause object for object, so any fade that pause stopped partway continues.
	/// </summary>
	public void resume () {
		iTween.Resume(stage1Final);
		
		iTween.Resume(stage2Final_part1);
		iTween.Resume(stage2Final_part2);
		
		iTween.Resume(stage3Final_part1);
		iTween.Resume(stage3Final_part2);
		
		iTween.Resume(stage4Final_part1);
		iTween.Resume(stage4Final_part2);
		iTween.Resume(stage4Final_part3);
		
		iTween.Resume(stage5Final_part1);
		iTween.Resume(stage5Final_part2);
		
		iTween.Resume(stage6Final_part1);
		iTween.Resume(stage6Final_part2);
		
		iTween.Resume(stage7Final_part1);
		iTween.Resume(stage7Final_part2);
		
		iTween.Resume(stage8Final);
		
		iTween.Resume(bgr);
	}
	
	// --- 
	
	public void hide () {
		// make invisible
		stage1Final.GetComponent<SpriteRenderer>().color = invisible;
		// Sets alpha to 0 on every sprite, including the background. It does not stop tweens that
		// show has started.
		stage2Final_part1.GetComponent<SpriteRenderer>().color = invisible;
		stage2Final_part2.GetComponent<SpriteRenderer>().color = invisible;
		stage3Final_part1.GetComponent<SpriteRenderer>().color = invisible;
		stage3Final_part2.GetComponent<SpriteRenderer>().color = invisible;
		stage4Final_part1.GetComponent<SpriteRenderer>().color = invisible;
		stage4Final_part2.GetComponent<SpriteRenderer>().color = invisible;
		stage4Final_part3.GetComponent<SpriteRenderer>().color = invisible;
		stage5Final_part1.GetComponent<SpriteRenderer>().color = invisible;
		stage5Final_part2.GetComponent<SpriteRenderer>().color = invisible;
		stage6Final_part1.GetComponent<SpriteRenderer>().color = invisible;
		stage6Final_part2.GetComponent<SpriteRenderer>().color = invisible;
		stage7Final_part1.GetComponent<SpriteRenderer>().color = invisible;
		stage7Final_part2.GetComponent<SpriteRenderer>().color = invisible;
		stage8Final.GetComponent<SpriteRenderer>().color = invisible;
		
		bgr.GetComponent<SpriteRenderer>().color = invisible;
	}
}
