/*
 * Drives one menu button that shows which stages are mastered and whether a remix score exists.
 * Awake finds the child backgrounds, icon holder and a shared score text, hides both backgrounds
 * and sizes the font, and Start then reads Map to pick the locked or unlocked look and lay out the
 * mastered stage icons. Update scrolls those icons in a loop once more than three are shown.
 * prepareUnlockAnimation must run before unlockAnimation, since only it sets the icon that
 * unlockAnimation plays. The press, reset and fade methods restyle both backgrounds together,
 * whichever one is active.
 */
using UnityEngine;
using System.Collections;

public class RemixButtonMap : MonoBehaviour {
    public GameObject icon1;
    public GameObject icon2;
    public GameObject icon3;
    public GameObject icon4;
    public GameObject icon5;
    public GameObject icon6;
    public GameObject icon7;
    public GameObject icon8;

    /// <summary>
    /// Holds the eight inspector icons in stage order, so index i matches Map.masteredStages[i].
    /// </summary>
    private GameObject[] allIcons;
    /// <summary>
    /// Only the icons of mastered stages, in stage order; Update scrolls these.
    /// </summary>
    private ArrayList iconArray;
   
    /// <summary>
    /// Horizontal spacing between icons, and the distance past zero at which Update wraps an icon
    /// around.
    /// </summary>
    private float iconWidth = 1.41f;

    private GameObject unlockedBgr;
    private GameObject lockedBgr;
    private GameObject iconHolder;
    private GUIText scoreText;
    
    private float iconAlphaValue;

    public bool isUnlocked;
    /// <summary>
    /// Icon chosen by prepareUnlockAnimation; it stays null when there is no unlock to play.
    /// </summary>
    private GameObject tempIcon;

    // Use this for initialization

    void Awake() {
        unlockedBgr = GameObject.Find( name + "/ui_button_remix_unlocked" );
        lockedBgr = GameObject.Find( name + "/ui_button_remix_locked" );
        iconHolder = GameObject.Find( name + "/iconHolder" );
        scoreText = GameObject.Find( "scoreText" ).guiText;
        
        unlockedBgr.SetActive( false );
        lockedBgr.SetActive( false );

        isUnlocked = false;

        tempIcon = null;
        scoreText.text = string.Empty;

		float guiTextStandardHeight = 367.0f;
		// Scales the font from a reference height of 367 pixels, e.g. a 734 pixel tall screen
		// gives ratio 2 and a font size of 16.
		float guiTextRatio = Screen.height / guiTextStandardHeight;
		int guiTextFontSize = (int)Mathf.Round( 8.0f * guiTextRatio );
		scoreText.fontSize = guiTextFontSize;
		
        allIcons = new GameObject[] { icon1, icon2, icon3, icon4, icon5, icon6, icon7, icon8 };
    }

    public void prepareUnlockAnimation() {
        // Stage ids 2 to 4 pick icons 0 to 2; any other id leaves tempIcon unchanged.
        switch( Map.newStageUnlockedId ) {
        case 2: 
            tempIcon = GameObject.Find( "remixButtonIcon0" );
            tempIcon.GetComponent<RemixButtonIcon>().showLocked();
            break;
        case 3: 
            tempIcon = GameObject.Find( "remixButtonIcon1" );
            tempIcon.GetComponent<RemixButtonIcon>().showLocked();
            break;
        case 4: 
            tempIcon = GameObject.Find( "remixButtonIcon2" );
            tempIcon.GetComponent<RemixButtonIcon>().showLocked();
            break;
        }
    }

    public void unlockAnimation() {
        // Clearing tempIcon after playing makes a second call do nothing until the next prepare.
        if( tempIcon != null ) {
            tempIcon.GetComponent<RemixButtonIcon>().showUnlockAnimation();
            tempIcon = null;
        }
    }

    void Start () {
        if( Map.masteredStages[2] ) {
            isUnlocked = true;
        }
        
        // The score line and the raised icon holder are shown only when stage index 2 is mastered
        // and the score is nonzero.
        if( !Map.masteredStages[2] || Map.remixScore == 0 ) {
            lockedBgr.SetActive( true );
            iconHolder.transform.localPosition = new Vector3( iconHolder.transform.localPosition.x, -0.23f, iconHolder.transform.localPosition.z );
        }
        else {
            unlockedBgr.SetActive( true );
            scoreText.text = "Score( " + Map.remixScore + " Seconds";
            iconHolder.transform.localPosition = new Vector3( iconHolder.transform.localPosition.x, 0.16f, iconHolder.transform.localPosition.z );
        }

        iconArray = new ArrayList();
        int count = 0;

        // Packs the mastered icons from x = 0 in steps of iconWidth, so gaps left by unmastered
        // stages close up.
        for( int i = 0; i < allIcons.Length; i++ ) {
            if( Map.masteredStages[i] ) {
                iconArray.Add( allIcons[i] );
                allIcons[i].transform.localPosition = new Vector3( iconWidth * count, allIcons[i].transform.localPosition.y, allIcons[i].transform.localPosition.z );
                count++;
            }
        }
    }
    
    public void pressButton() {
        unlockedBgr.GetComponent<SpriteRenderer>().color = new Color( 0.7f, 0.7f, 0.7f, 1.0f );
        lockedBgr.GetComponent<SpriteRenderer>().color = new Color( 0.7f, 0.7f, 0.7f, 1.0f );
    }
    
    public void resetButton() {
        unlockedBgr.GetComponent<SpriteRenderer>().color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
        lockedBgr.GetComponent<SpriteRenderer>().color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
    }
    
    public void fadeOut( float time ) {
        iconAlphaValue = 1.0f;
        // Every tween uses the name "fading", for both backgrounds and the score text.
        iTween.FadeTo( unlockedBgr, iTween.Hash( "alpha", 0.0f, "easeType", iTween.EaseType.linear, "time", time, "name", "fading" ) );
        iTween.FadeTo( lockedBgr, iTween.Hash( "alpha", 0.0f, "easeType", iTween.EaseType.linear, "time", time, "name", "fading" ) );
        iTween.FadeTo( scoreText.gameObject, iTween.Hash( "alpha", 0.0f, "easeType", iTween.EaseType.linear, "time", time, "name", "fading" ) );
        
        // All eight icons are faded, including those of stages not yet mastered.
        icon1.GetComponent<RemixButtonIcon>().fadeOut( time );
        icon2.GetComponent<RemixButtonIcon>().fadeOut( time );
        icon3.GetComponent<RemixButtonIcon>().fadeOut( time );
        icon4.GetComponent<RemixButtonIcon>().fadeOut( time );
        icon5.GetComponent<RemixButtonIcon>().fadeOut( time );
        icon6.GetComponent<RemixButtonIcon>().fadeOut( time );
        icon7.GetComponent<RemixButtonIcon>().fadeOut( time );
        icon8.GetComponent<RemixButtonIcon>().fadeOut( time );
    }
    
    public void fadeIn( float time ) {
        iconAlphaValue = 0.0f;
        iTween.FadeTo( unlockedBgr, iTween.Hash( "alpha", 1.0f, "easeType", iTween.EaseType.linear, "time", time, "name", "fading" ) );
        iTween.FadeTo( lockedBgr, iTween.Hash( "alpha", 1.0f, "easeType", iTween.EaseType.linear, "time", time, "name", "fading" ) );
        iTween.FadeTo( scoreText.gameObject, iTween.Hash( "alpha", 1.0f, "easeType", iTween.EaseType.linear, "time", time, "name", "fading" ) );
        
        icon1.GetComponent<RemixButtonIcon>().fadeIn( time );
        icon2.GetComponent<RemixButtonIcon>().fadeIn( time );
        icon3.GetComponent<RemixButtonIcon>().fadeIn( time );
        icon4.GetComponent<RemixButtonIcon>().fadeIn( time );
        icon5.GetComponent<RemixButtonIcon>().fadeIn( time );
        icon6.GetComponent<RemixButtonIcon>().fadeIn( time );
        icon7.GetComponent<RemixButtonIcon>().fadeIn( time );
        icon8.GetComponent<RemixButtonIcon>().fadeIn( time );
    }
    
    // Update is called once per frame
    void Update () {
        // With three or fewer icons they all fit, so nothing scrolls.
        if( iconArray.Count > 3 ) {
            float moveX = 0.01f;

            for( int i = 0; i < iconArray.Count; i++ ) {
                GameObject tempObj = (GameObject)iconArray[i];
                // An icon that would reach -iconWidth jumps to the end of the row, e.g. with 5
                // icons x = -1.40 becomes 1.41 * 4 = 5.64, then moves to 5.63 below. The y and z
                // positions are reset to zero.
                if( ( tempObj.transform.localPosition.x - moveX ) <= -iconWidth ) {
                    tempObj.transform.localPosition = new Vector3( iconWidth * ( iconArray.Count - 1 ), 0.0f, 0.0f );
                }
                tempObj.transform.localPosition = new Vector3( tempObj.transform.localPosition.x - moveX, 0.0f, 0.0f );
            }
        }
    }
}
