// Stand-in for the Unity 4 engine (no engine can be had here): touches, time, screen, application,
// saved prefs (a plain file whose path the host sets), logging and resources.
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
        public int fingerId;
    }

    public static class Input
    {
        public static int touchCount { get { return Engine.touches.Length; } }

        public static Touch GetTouch(int index) { return Engine.touches[index]; }
    }

    public static class Time
    {
        public static float deltaTime;
        public static float time;
        public static float timeScale = 1;
    }

    public static class Screen
    {
        public static int width = 1024;
        public static int height = 768;
        public static float dpi = 132;
    }

    public enum RuntimePlatform { OSXEditor, WindowsEditor, IPhonePlayer, Android }

    public static class Application
    {
        public static RuntimePlatform platform = RuntimePlatform.Android;
        public static int targetFrameRate = 30;

        /// <summary>Loads at the end of the frame.</summary>
        public static void LoadLevel(string name) { Engine.RequestLoad(name); }

        public static void OpenURL(string url) { Engine.Report("open URL: " + url); }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, int> ints;

        /// <summary>The plain file the prefs are kept in, a "key=value" line each.</summary>
        public static string path = "playerprefs.txt";

        static Dictionary<string, int> Ints()
        {
            if (ints != null) return ints;
            ints = new Dictionary<string, int>();
            if (File.Exists(path))
                foreach (string line in File.ReadAllLines(path))
                {
                    int eq = line.LastIndexOf('=');
                    if (eq > 0) ints[line.Substring(0, eq)] = int.Parse(line.Substring(eq + 1), CultureInfo.InvariantCulture);
                }
            return ints;
        }

        /// <summary>A missing key reads 0.</summary>
        public static int GetInt(string key)
        {
            int v;
            return Ints().TryGetValue(key, out v) ? v : 0;
        }

        public static void SetInt(string key, int value)
        {
            Ints()[key] = value;
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, int> kv in ints) lines.Add(kv.Key + "=" + kv.Value.ToString(CultureInfo.InvariantCulture));
            File.WriteAllLines(path, lines);
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.Report(message == null ? "Null" : message.ToString()); }
    }

    public static class Resources
    {
        /// <summary>The asset the host registered under that name, null where none.</summary>
        public static Object Load(string name)
        {
            Object asset;
            return Engine.assets.TryGetValue(name, out asset) ? asset : null;
        }
    }
}
