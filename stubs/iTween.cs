// Stand-in for the iTween plug-in (not available here), written from the game's calls: each tween is
// a component on the tweened object that runs in scaled time, so it pauses with Time.timeScale and
// goes with its object. Keys are case-insensitive; onstart / onupdate / oncomplete are called by name
// on every script of their target (default: the tweened object).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class iTween : MonoBehaviour
{
    /// <summary>
    /// Only these nine of iTween's ease types exist in this stub; the plug-in also has others, such
    /// as spring and the bounce eases.
    /// </summary>
    public enum EaseType { linear, easeInQuad, easeOutQuad, easeInCubic, easeInSine, easeInBack, easeOutBack, easeInOutBack, easeOutExpo }

    enum Kind { Move, Scale, Rotate, RotateBy, Fade, Shake, Value }

    Kind kind;
    bool from;
    Dictionary<string, object> args;
    float delay;
    float duration;
    float elapsed;
    bool began;
    bool paused;
    EaseType ease;

    Vector3 start;
    Vector3 end;
    Vector3[] path;
    bool timerOnly;
    List<Component> faded;
    float[] startAlpha;
    float[] endAlpha;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable h = new Hashtable();
        // An odd last argument is dropped silently here, unlike iTween, which logs an error for an
        // odd count and returns null.
        for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
        return h;
    }

    /// <summary>Only warms the real plug-in up; nothing to do here.</summary>
    public static void Init(GameObject target) { }

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Move, false); }

    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Scale, false); }

    public static void ScaleFrom(GameObject target, Hashtable args) { Launch(target, args, Kind.Scale, true); }

    public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Rotate, false); }

    /// <summary>Adds the given amounts times 360 degrees.</summary>
    public static void RotateBy(GameObject target, Hashtable args) { Launch(target, args, Kind.RotateBy, false); }

    /// <summary>The alpha of the object's and its children's sprite and text colours.</summary>
    public static void FadeTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Fade, false); }

    public static void FadeFrom(GameObject target, Hashtable args) { Launch(target, args, Kind.Fade, true); }

    public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, args, Kind.Shake, false); }

    /// <summary>From "from" to "to", handed to onupdate every frame.</summary>
    public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Value, false); }

    public static void Stop(GameObject target)
    {
        foreach (iTween t in Tweens(target))
        {
            t.destroyed = true;
            target.components.Remove(t);
        }
    }

    public static void Pause(GameObject target)
    {
        foreach (iTween t in Tweens(target)) t.paused = true;
    }

    public static void Resume(GameObject target)
    {
        foreach (iTween t in Tweens(target)) t.paused = false;
    }

    static List<iTween> Tweens(GameObject target)
    {
        List<iTween> list = new List<iTween>();
        if (target)
            foreach (Component c in target.components)
                if (c is iTween) list.Add((iTween)c);
        return list;
    }

    static void Launch(GameObject target, Hashtable hash, Kind kind, bool from)
    {
        iTween t = target.AddComponent<iTween>();
        t.kind = kind;
        t.from = from;
        t.args = new Dictionary<string, object>();
        foreach (DictionaryEntry e in hash) t.args[e.Key.ToString().ToLowerInvariant()] = e.Value;
        // Only the keys read in this class are honoured; others that iTween takes, such as speed,
        // looptype and ignoretimescale, are ignored in this stub.
        t.duration = t.Number("time", 1);
        t.delay = t.Number("delay", 0);
        object ease = t.Arg("easetype");
        EaseType named;
        if (ease is EaseType) t.ease = (EaseType)ease;
        else if (ease != null && Enum.TryParse(ease.ToString(), true, out named)) t.ease = named;
        else t.ease = EaseType.easeOutExpo;
    }

    object Arg(string key)
    {
        object v;
        return args.TryGetValue(key, out v) ? v : null;
    }

    float Number(string key, float otherwise)
    {
        object v = Arg(key);
        return v == null ? otherwise : Convert.ToSingle(v);
    }

    bool Flag(string key)
    {
        object v = Arg(key);
        return v != null && (bool)v;
    }

    /// <summary>The given axes replace those of the current value.</summary>
    Vector3 Given(Vector3 current, float times)
    {
        return new Vector3(args.ContainsKey("x") ? Number("x", 0) * times : current.x,
                           args.ContainsKey("y") ? Number("y", 0) * times : current.y,
                           args.ContainsKey("z") ? Number("z", 0) * times : current.z);
    }

    bool HasAxes()
    {
        return args.ContainsKey("x") || args.ContainsKey("y") || args.ContainsKey("z");
    }

    void Update()
    {
        if (paused) return;
        float step = Time.deltaTime;
        if (delay > 0)
        {
            delay -= step;
            if (delay > 0) return;
            step = -delay;
        }
        if (!began)
        {
            // onstart comes first, as in iTween, so what it sets is what a From tween ends at
            Call("onstart", null);
            if (destroyed) return;
            if (Repeats()) { Stop(this); return; }
            began = true;
            Begin();
        }
        elapsed += step;
        float f = duration <= 0 ? 1 : Mathf.Clamp01(elapsed / duration);
        Apply(Ease(f), f);
        if (destroyed) return;
        Call("onupdate", kind == Kind.Value ? (object)Lerp(start.x, end.x, Ease(f)) : null);
        if (f >= 1 && !destroyed)
        {
            Stop(this);
            Call("oncomplete", null);
        }
    }

    /// <summary>As in iTween, a tween the same as one already running on the object is dropped when it would start (scripts start some every frame).</summary>
    bool Repeats()
    {
        foreach (iTween t in Tweens(gameObject))
            if (t != this && t.began && kind != Kind.Value && t.kind == kind && t.from == from && t.args.Count == args.Count
                && args.All(a => t.args.ContainsKey(a.Key) && Equals(t.args[a.Key], a.Value)))
                return true;
        return false;
    }

    static void Stop(iTween t)
    {
        t.destroyed = true;
        t.gameObject.components.Remove(t);
    }

    void Begin()
    {
        Transform tr = transform;
        bool local = Flag("islocal");
        switch (kind)
        {
            case Kind.Move:
                path = Arg("path") as Vector3[];
                start = local ? tr.localPosition : tr.position;
                end = Given(start, 1);
                timerOnly = path == null && !HasAxes();
                break;
            case Kind.Scale:
                start = tr.localScale;
                end = Given(start, 1);
                break;
            case Kind.Rotate:
                start = tr.eulerAngles;
                end = Given(start, 1);
                break;
            case Kind.RotateBy:
                start = tr.eulerAngles;
                end = start + Given(new Vector3(0, 0, 0), 360);
                timerOnly = !HasAxes();
                break;
            case Kind.Shake:
                start = local ? tr.localPosition : tr.position;
                end = Given(new Vector3(0, 0, 0), 1);
                break;
            case Kind.Value:
                start = new Vector3(Number("from", 0), 0, 0);
                end = new Vector3(Number("to", 0), 0, 0);
                break;
            case Kind.Fade:
                faded = new List<Component>();
                // Children are always faded here, whatever includechildren says, unlike iTween,
                // where that key can turn them off.
                Collect(gameObject);
                // Where nothing can be faded, this stub adds a blank SpriteRenderer to fade;
                // iTween adds no component.
                if (faded.Count == 0) faded.Add(gameObject.AddComponent<SpriteRenderer>());
                startAlpha = new float[faded.Count];
                endAlpha = new float[faded.Count];
                for (int i = 0; i < faded.Count; i++)
                {
                    startAlpha[i] = Alpha(faded[i]);
                    endAlpha[i] = Number("alpha", 0);
                }
                break;
        }
        if (from)
        {
            float[] a = startAlpha; startAlpha = endAlpha; endAlpha = a;
            Vector3 v = start; start = end; end = v;
            Apply(0, 0);
        }
    }

    void Collect(GameObject go)
    {
        foreach (Component c in go.components)
            if (c is SpriteRenderer || c is GUIText) faded.Add(c);
        foreach (Transform child in go.transform.children) Collect(child.gameObject);
    }

    static float Alpha(Component c)
    {
        SpriteRenderer s = c as SpriteRenderer;
        return s != null ? s.color.a : ((GUIText)c).color.a;
    }

    static void SetAlpha(Component c, float a)
    {
        SpriteRenderer s = c as SpriteRenderer;
        if (s != null) s.color = new Color(s.color.r, s.color.g, s.color.b, a);
        else
        {
            GUIText t = (GUIText)c;
            t.color = new Color(t.color.r, t.color.g, t.color.b, a);
        }
    }

    void Apply(float e, float f)
    {
        Transform tr = transform;
        bool local = Flag("islocal");
        switch (kind)
        {
            case Kind.Move:
                if (timerOnly) return;
                Vector3 p = path != null ? AlongPath(e) : start + (end - start) * e;
                if (local) tr.localPosition = p; else tr.position = p;
                break;
            case Kind.Scale:
                tr.localScale = start + (end - start) * e;
                break;
            case Kind.Rotate:
            case Kind.RotateBy:
                if (timerOnly) return;
                tr.rotation = Quaternion.Euler(Turn(start.x, end.x, e, kind), Turn(start.y, end.y, e, kind), Turn(start.z, end.z, e, kind));
                break;
            case Kind.Shake:
                Vector3 shake = f >= 1 ? start : start + new Vector3(end.x * Jolt(), end.y * Jolt(), end.z * Jolt()) * (1 - f);
                if (local) tr.localPosition = shake; else tr.position = shake;
                break;
            case Kind.Fade:
                for (int i = 0; i < faded.Count; i++) SetAlpha(faded[i], Lerp(startAlpha[i], endAlpha[i], e));
                break;
        }
    }

    static float Jolt()
    {
        return UnityEngine.Random.Range(-1f, 1f);
    }

    static float Lerp(float a, float b, float e)
    {
        return a + (b - a) * e;
    }

    /// <summary>RotateTo turns the short way round; RotateBy turns the whole amount.</summary>
    static float Turn(float a, float b, float e, Kind kind)
    {
        float delta = kind == Kind.RotateBy ? b - a : ((b - a) % 360 + 540) % 360 - 180;
        return a + delta * e;
    }

    /// <summary>The point at fraction e of the path's length, from its first point to its last.</summary>
    Vector3 AlongPath(float e)
    {
        // The stub goes along straight lines between the points at an even speed, unlike iTween,
        // which moves along a curve through them.
        float total = 0;
        for (int i = 1; i < path.Length; i++) total += Vector3.Distance(path[i - 1], path[i]);
        float left = e * total;
        for (int i = 1; i < path.Length; i++)
        {
            float d = Vector3.Distance(path[i - 1], path[i]);
            if (left <= d && d > 0) return path[i - 1] + (path[i] - path[i - 1]) * (left / d);
            left -= d;
        }
        return path[path.Length - 1];
    }

    void Call(string key, object value)
    {
        string method = Arg(key) as string;
        if (method == null) return;
        GameObject target = Arg(key + "target") as GameObject ?? gameObject;
        object param = Arg(key + "params");
        if (target) target.SendMessage(method, param ?? value);
    }

    static float Ease(EaseType type, float t)
    {
        const float s = 1.70158f;
        switch (type)
        {
            case EaseType.linear: return t;
            case EaseType.easeInQuad: return t * t;
            case EaseType.easeOutQuad: return -t * (t - 2);
            case EaseType.easeInCubic: return t * t * t;
            case EaseType.easeInSine: return 1 - (float)Math.Cos(t * Math.PI / 2);
            case EaseType.easeInBack: return t * t * ((s + 1) * t - s);
            case EaseType.easeOutBack: t -= 1; return t * t * ((s + 1) * t + s) + 1;
            case EaseType.easeInOutBack:
                float s2 = s * 1.525f;
                t *= 2;
                if (t < 1) return 0.5f * (t * t * ((s2 + 1) * t - s2));
                t -= 2;
                return 0.5f * (t * t * ((s2 + 1) * t + s2) + 2);
            default: return t >= 1 ? 1 : 1 - (float)Math.Pow(2, -10 * t);
        }
    }

    float Ease(float f)
    {
        return Ease(ease, f);
    }
}

/// <summary>Stand-in for the iTween path editor component: a named list of points in the scene.</summary>
public class iTweenPath : MonoBehaviour
{
    public string pathName;
    public Vector3[] nodes;

    /// <summary>The points of the path of that name that the loaded scene holds, null where none.</summary>
    public static Vector3[] GetPath(string requestedName)
    {
        foreach (GameObject go in Engine.objects)
            foreach (Component c in go.components)
            {
                iTweenPath p = c as iTweenPath;
                if (p != null && p.pathName == requestedName && !go.destroyed) return p.nodes;
            }
        return null;
    }
}
