// Stand-in for the MasterAudio plug-in (no sound device here): it keeps what plays, the bus
// volumes and the mute state, and reports each call.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio { }

public static class MasterAudio
{
    public static List<string> playing = new List<string>();
    public static Dictionary<string, float> busVolumes = new Dictionary<string, float>();
    public static bool muted;

    public static void PlaySound(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null)
    {
        playing.Add(sType);
        Engine.Report("sound: " + sType + (muted ? " (muted)" : ""));
    }

    public static void StopBus(string busName)
    {
        Engine.Report("sound: stop bus " + busName);
    }

    public static void FadeBusToVolume(string busName, float newVolume, float fadeTime, Action completionCallback = null)
    {
        // The new volume and the callback take effect at once; MasterAudio itself fades over
        // fadeTime and calls the callback when the fade ends.
        busVolumes[busName] = newVolume;
        Engine.Report("sound: bus " + busName + " to volume " + newVolume + " in " + fadeTime + " s");
        if (completionCallback != null) completionCallback();
    }

    public static void MuteEverything()
    {
        muted = true;
        Engine.Report("sound: mute everything");
    }

    public static void UnmuteEverything()
    {
        muted = false;
        Engine.Report("sound: unmute everything");
    }

    public static void StopEverything()
    {
        playing.Clear();
        Engine.Report("sound: stop everything");
    }
}
