// Stand-in for the Unity 4 engine (no engine can be had here): the player loop that the host
// drives. It builds scenes through the scene builders that the host registers, runs one fixed
// frame at a time on the touches that the host sets for it, calls the scripts' messages by
// reflection (Awake, Start, Update, coroutines, LateUpdate, in creation order), destroys at the
// frame's end, then loads the level asked for. What a person would see or hear is reported as a
// line prefixed with the game time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Object> toDestroy = new List<Object>();
        internal static Touch[] touches = new Touch[0];
        internal static int frameCount;
        static string levelToLoad;
        static bool loading;
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        /// <summary>The scene builders by scene name: each makes the objects that scene starts with.</summary>
        public static Dictionary<string, Action> scenes = new Dictionary<string, Action>();

        /// <summary>What Resources.Load finds, by name.</summary>
        public static Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>Where the report lines go.</summary>
        public static Action<string> output = Console.WriteLine;

        /// <summary>Seconds of game time since the start, not slowed by Time.timeScale.</summary>
        public static float clock;

        /// <summary>The scene loaded last.</summary>
        public static string scene;

        public static void Report(string text)
        {
            output(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[{0,7:0.00}] {1}", clock, text));
        }

        /// <summary>A blank prefab object that lives outside every scene, for Resources.Load.</summary>
        public static GameObject Prefab(string name)
        {
            return new GameObject(name, false);
        }

        /// <summary>Every object of the loaded scenes that is not alive across loads goes; the named scene is built and woken.</summary>
        public static void LoadScene(string name)
        {
            levelToLoad = null;
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null && !go.keepOnLoad) Remove(go);
            behaviours.RemoveAll(b => b.destroyed);
            scene = name;
            Report("scene loaded: " + name);
            loading = true;
            Action build;
            if (scenes.TryGetValue(name, out build)) build();
            loading = false;
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null) Wake(go);
        }

        /// <summary>The live object at that path, or null: unlike GameObject.Find it makes no placeholder.</summary>
        public static GameObject Existing(string path)
        {
            string[] names = path.Trim('/').Split('/');
            return GameObject.Lookup(names, names.Length);
        }

        /// <summary>The enabled cameras of active objects, the highest depth first.</summary>
        public static List<Camera> Cameras()
        {
            List<Camera> cameras = new List<Camera>();
            foreach (GameObject go in objects)
            {
                Camera c = go.Find<Camera>();
                if (c != null && c.enabled && go.activeInHierarchy && !go.destroyed) cameras.Add(c);
            }
            return cameras.OrderByDescending(c => c.depth).ToList();
        }

        internal static void RequestLoad(string name)
        {
            levelToLoad = name;
        }

        /// <summary>One frame of 1/targetFrameRate seconds with these touches held.</summary>
        public static void Frame(params Touch[] frameTouches)
        {
            touches = frameTouches;
            frameCount++;
            float step = 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30);
            clock += step;
            Time.deltaTime = step * Time.timeScale;
            Time.time += Time.deltaTime;

            for (bool again = true; again; )
            {
                again = false;
                foreach (MonoBehaviour b in behaviours.ToArray())
                    if (Runs(b) && !b.started)
                    {
                        b.started = true;
                        again = true;
                        Invoke(b, "Start", null);
                    }
            }
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (Runs(b) && b.started) Invoke(b, "Update", null);
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b.destroyed) continue;
                foreach (Coroutine co in b.coroutines.ToArray())
                    if (co.Ready()) co.Step();
                b.coroutines.RemoveAll(co => co.done);
            }
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (Runs(b) && b.started) Invoke(b, "LateUpdate", null);

            foreach (Object o in toDestroy.ToArray())
            {
                Component c = o as Component;
                if (c != null) { c.destroyed = true; c.gameObject.components.Remove(c); }
                else Remove((GameObject)o);
            }
            toDestroy.Clear();
            behaviours.RemoveAll(b => b.destroyed);
            touches = new Touch[0];
            if (levelToLoad != null) LoadScene(levelToLoad);
        }

        static bool Runs(MonoBehaviour b)
        {
            return !b.destroyed && b.awoken && b.enabled && b.gameObject.activeInHierarchy;
        }

        static void Remove(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components) c.destroyed = true;
            foreach (Transform child in go.transform.children.ToArray()) Remove(child.gameObject);
            if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
            objects.Remove(go);
        }

        internal static void Added(MonoBehaviour b)
        {
            behaviours.Add(b);
            if (!loading && b.gameObject.activeInHierarchy) Awake(b);
        }

        /// <summary>Awake for every script of this object and its children that is now active and not yet awake.</summary>
        internal static void Wake(GameObject go)
        {
            if (loading || !go.activeInHierarchy) return;
            foreach (MonoBehaviour b in go.EveryBehaviour())
                if (!b.awoken && b.gameObject.activeInHierarchy) Awake(b);
        }

        static void Awake(MonoBehaviour b)
        {
            b.awoken = true;
            Invoke(b, "Awake", null);
        }

        internal static bool Has(MonoBehaviour b, string name)
        {
            return Method(b.GetType(), name) != null;
        }

        /// <summary>Calls the named method, private or public, with the value where it takes one.</summary>
        internal static object Invoke(MonoBehaviour b, string name, object value)
        {
            MethodInfo m = Method(b.GetType(), name);
            if (m == null) return null;
            try
            {
                return m.Invoke(b, m.GetParameters().Length == 0 ? null : new object[] { value });
            }
            catch (TargetInvocationException e)
            {
                Error(e.InnerException);
                return null;
            }
        }

        internal static void Error(Exception e)
        {
            Report("Exception: " + e.GetType().Name + ": " + e.Message + " " + e.StackTrace.Split('\n')[0].Trim());
        }

        static MethodInfo Method(Type type, string name)
        {
            string key = type.FullName + "." + name;
            MethodInfo found;
            if (methods.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1) { found = m; break; }
            methods[key] = found;
            return found;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>A running coroutine: it resumes after a frame, after its seconds of scaled time, or when the coroutine it waits for ends.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        readonly IEnumerator routine;
        internal readonly string methodName;
        internal bool done;
        object waiting;
        float resumeAt;
        int frameSet;

        internal Coroutine(IEnumerator routine, string methodName)
        {
            this.routine = routine;
            this.methodName = methodName;
            done = routine == null;
        }

        internal void Step()
        {
            try
            {
                if (!routine.MoveNext()) { done = true; return; }
            }
            catch (Exception e)
            {
                Engine.Error(e);
                done = true;
                return;
            }
            waiting = routine.Current;
            frameSet = Engine.frameCount;
            WaitForSeconds wait = waiting as WaitForSeconds;
            if (wait != null) resumeAt = Time.time + wait.seconds;
        }

        internal bool Ready()
        {
            if (done) return false;
            if (waiting is WaitForSeconds) return Time.time >= resumeAt - 0.0001f;
            Coroutine other = waiting as Coroutine;
            if (other != null) return other.done;
            return frameSet < Engine.frameCount;
        }
    }
}
