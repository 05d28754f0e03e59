/*
 * Plays a one-shot effect that pops up an icon with a frame, flies it to a target point, then
 * bursts particles as it grows and fades out. Awake stops the particle system and hides every icon
 * and the frame, so nothing shows until showUnlockAnimation turns one icon on. iTween calls the
 * two private callbacks by name at fixed points in that sequence.
 */
using UnityEngine;

public class RemixUnlockIcon : MonoBehaviour {
    public GameObject icon1;
    public GameObject icon2;
    public GameObject icon3;
    public GameObject icon4;
    public GameObject icon5;
    public GameObject icon6;
    public GameObject icon7;
    public GameObject icon8;
    public GameObject frame;

    private GameObject[] icons;

    // Use this for initialization
    void Awake() {
        GetComponent<ParticleSystem>().Stop();

        icon1.SetActive( false );
        icon2.SetActive( false );
        icon3.SetActive( false );
        icon4.SetActive( false );
        icon5.SetActive( false );
        icon6.SetActive( false );
        icon7.SetActive( false );
        icon8.SetActive( false );
        frame.SetActive( false );

        // Sorting order 10 draws the particles above sprites with lower orders.
        GetComponent<ParticleSystem>().renderer.sortingOrder = 10;
        icons = new GameObject[] { icon1, icon2, icon3, icon4, icon5, icon6, icon7, icon8 };
    }

    public void showUnlockAnimation( int id, Vector3 startPosition, Vector3 endPosition ) {
        // The id is 1-based, e.g. id 3 shows icons[2]; the tweens below only ever set alpha back
        // to zero.
        icons[id-1].SetActive( true );
        frame.SetActive( true );
        gameObject.transform.position = startPosition;

        // For the first 0.5 seconds the effect grows from zero size and rises 1.4 units above
        // startPosition.
        iTween.ScaleFrom( gameObject, iTween.Hash( "x", 0.0f, "y", 0.0f, "easeType", iTween.EaseType.easeOutBack, "time", 0.5f ) );
        iTween.MoveTo( gameObject, iTween.Hash( "y", startPosition.y + 1.4f, "easeType", iTween.EaseType.easeOutBack, "time", 0.5f ) );

        // After a one second delay it flies to endPosition over 0.75 seconds; at 1.7 seconds, just
        // before landing, it grows to 1.5 times size while the frame and icon fade out.
        iTween.MoveTo( gameObject, iTween.Hash( "x", endPosition.x, "y", endPosition.y, "easeType", iTween.EaseType.easeInBack, "time", 0.75f, "delay", 1.0f ) );
        iTween.ScaleTo( gameObject, iTween.Hash( "x", 1.5f, "y", 1.5f, "easeType", iTween.EaseType.easeOutQuad, "time", 0.25f, "delay", 1.7f, "onStart", "showParticles", "onStartTarget", gameObject ) );
        iTween.FadeTo( frame, iTween.Hash( "alpha", 0.0f, "easeType", iTween.EaseType.easeOutQuad, "time", 0.25f, "delay", 1.7f ) );
        iTween.FadeTo( icons[id-1], iTween.Hash( "alpha", 0.0f, "easeType", iTween.EaseType.easeOutQuad, "time", 0.25f, "delay", 1.7f,
                                                            "onComplete", "animationEnd", "onCompleteTarget", gameObject ) );
    }

    private void showParticles() {
        GetComponent<ParticleSystem>().Play();
    }

    /// <summary>
    /// Runs when the icon fade ends, about 1.95 seconds after the call, and stops the particles
    /// started at 1.7 seconds.
    /// </summary>
    private void animationEnd() {
        GetComponent<ParticleSystem>().Stop();
    }
}
