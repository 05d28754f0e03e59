/*
 * Bobs the object 0.15 units up and back forever with iTween; the return tween is delayed 2 s to
 * follow the rise, then restartDelay waits 1 s and repeats.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShipFloat : MonoBehaviour
{
    void Start()
    {
        startAnimation();

    }

    void startAnimation()
    {

        float endY = gameObject.transform.position.y + 0.15f;
        // Captured before moving, so each cycle returns to its starting height.
        float currentY = gameObject.transform.position.y;
        iTween.MoveTo(gameObject, iTween.Hash("y", endY, "easetype", iTween.EaseType.easeOutQuad, "time", 2f));
        iTween.MoveTo(gameObject, iTween.Hash("y",currentY, "easetype", iTween.EaseType.easeOutQuad, "time", 2f, "delay", 2f, "onComplete", "restartDelay", "onCompleteTarget", gameObject));
    }

    IEnumerator restartDelay()
    {

        yield return new WaitForSeconds(1.0f);
        restart();
    }

    void restart()
    {
        startAnimation();

    }


}
