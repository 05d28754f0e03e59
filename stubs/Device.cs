// Plain stand-ins for what the game can't have here: the Android share sheet (AndroidSocialGate),
// the iOS plug-in (iOS only), the Tapjoy ad service, the ScreenWipe renderer effect (it reports the
// cross-fade and waits its fade time), the EasySprite_Clip shader values, and the community
// ScreenPlacement extension. They keep or report what they are given.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class AndroidSocialGate
{
    public static void StartShareIntentWithSubject(string caption, string message, string subject, Texture2D texture, string packageNamePattern)
    {
        Engine.Report("share sheet: " + caption + " | " + subject + " | " + message.Replace("\n", " ")
            + " | picture " + (texture ? texture.name : "none") + (packageNamePattern == "" ? "" : " | app " + packageNamePattern));
    }
}

public class IOSSocialManager
{
    public static IOSSocialManager instance = new IOSSocialManager();

    public Dictionary<string, EventHandlerFunction> listeners = new Dictionary<string, EventHandlerFunction>();

    public void addEventListener(string eventName, EventHandlerFunction handler) { listeners[eventName] = handler; }
}

public class IOSInAppPurchaseManager
{
    public static IOSInAppPurchaseManager instance = new IOSInAppPurchaseManager();

    public void loadStore() { }
}

public static class TapjoyPlugin
{
    public static string appId;

    public static void RequestTapjoyConnect(string appID, string secretKey, Dictionary<string, object> flags)
    {
        appId = appID;
    }
}

public class ScreenWipe
{
    public static ScreenWipe use = new ScreenWipe();

    /// <summary>Nothing is drawn: it reports the cross-fade and takes its time.</summary>
    public IEnumerator CrossFadePro(Camera cam1, Camera cam2, float time)
    {
        Engine.Report("cross-fade " + cam1.name + " to " + cam2.name + " in " + time + " s");
        yield return new WaitForSeconds(time);
    }
}

public class EasySprite_Clip : MonoBehaviour
{
    public float _ClipLeft;
    public float _ClipRight;
    public float _Alpha = 1;
}

public enum ScreenPosition { UpperLeft, UpperMiddle, UpperRight, Left, Right, LowerLeft, LowerRight }

/// <summary>Stand-in for the community ScreenPlacement extension: puts a transform at a screen corner or edge, z kept.</summary>
public static class ScreenPlacementExtension
{
    /// <summary>At that corner or edge of Camera.main, moved inward by the pixel offset.</summary>
    public static void ScreenPlacement(this Transform transform, ScreenPosition position, Vector2 pixelOffset)
    {
        Place(transform, position, pixelOffset, Camera.main);
    }

    /// <summary>At that corner or edge of the given camera.</summary>
    public static void ScreenPlacement(this Transform transform, ScreenPosition position, Camera camera)
    {
        Place(transform, position, new Vector2(0, 0), camera);
    }

    static void Place(Transform transform, ScreenPosition position, Vector2 offset, Camera camera)
    {
        float x = Screen.width / 2f + offset.x;
        float y = Screen.height / 2f;
        if (position == ScreenPosition.UpperLeft || position == ScreenPosition.Left || position == ScreenPosition.LowerLeft) x = offset.x;
        if (position == ScreenPosition.UpperRight || position == ScreenPosition.Right || position == ScreenPosition.LowerRight) x = Screen.width - offset.x;
        if (position == ScreenPosition.UpperLeft || position == ScreenPosition.UpperMiddle || position == ScreenPosition.UpperRight) y = Screen.height - offset.y;
        if (position == ScreenPosition.LowerLeft || position == ScreenPosition.LowerRight) y = offset.y;
        Vector3 world = camera.ScreenToWorldPoint(new Vector3(x, y, 0));
        transform.position = new Vector3(world.x, world.y, transform.position.z);
    }
}
