// Test helper: a run of the game through the player's Session, on a save file of its own, with the
// report lines kept. Each test runs in a load context of its own (Fresh), so that the statics of the
// game, the stand-ins and the player start as after a fresh start of the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class GameRun
{
    public readonly List<string> Lines = new List<string>();
    public readonly string SavePath = Path.Combine(Path.GetTempPath(), "balance-test-" + Guid.NewGuid() + ".save");
    Session session;

    /// <summary>A run on a save holding these keys; it does not start until Start or a command.</summary>
    public GameRun(params (string key, int value)[] save)
    {
        File.WriteAllLines(SavePath, save.Select(kv => kv.key + "=" + kv.value));
    }

    public int Width = 1024, Height = 768;
    public float Dpi = 132;

    public GameRun Start(Action beforeLaunch = null)
    {
        if (beforeLaunch != null) beforeLaunch();
        session = new Session(Width, Height, Dpi, SavePath, Lines.Add);
        return this;
    }

    /// <summary>Runs player commands, one a line.</summary>
    public GameRun Do(string commands)
    {
        if (session == null) Start();
        foreach (string line in commands.Split('\n')) session.Run(line);
        return this;
    }

    /// <summary>From the start screen through the map onto a stage's button (0: the remix button).</summary>
    public GameRun ToStage(int id)
    {
        return Do("wait 3\ntap play_btn\nwait 1\ntap " + (id == 0 ? "remixButton" : "stageButton" + id) + "\nwait 0.1");
    }

    /// <summary>A private field of a script, read or set, for the rules that have no other way in.</summary>
    public static object Field(object script, string field, object value = null)
    {
        FieldInfo f = script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
        if (value != null) f.SetValue(script, value);
        return f.GetValue(script);
    }

    public int Count(string text) { return Lines.Count(l => l.Contains(text)); }

    public string Output { get { return string.Join("\n", Lines); } }

    /// <summary>The report lines from the first one that contains the mark on.</summary>
    public string OutputAfter(string mark)
    {
        int i = Lines.FindIndex(l => l.Contains(mark));
        return i < 0 ? "" : string.Join("\n", Lines.Skip(i));
    }

    public int Saved(string key) { return PlayerPrefs.GetInt(key); }

    public static GameObject Object(string path) { return Engine.Existing(path); }

    /// <summary>One frame with a finger at the screen point where the camera shows this object.</summary>
    public void Finger(string path, TouchPhase phase)
    {
        Vector3 p = Session.ScreenPoint(Object(path).transform.position);
        Engine.Frame(new UnityEngine.Touch { position = new Vector2(p.x, p.y), phase = phase });
    }

    /// <summary>The live components of that type in the scene, without adding any.</summary>
    public static List<T> All<T>() where T : Component
    {
        return Engine.objects.Where(go => go.activeInHierarchy).Select(go => go.Find<T>()).Where(c => c != null).ToList();
    }

    /// <summary>The monk's lean, -180..180, positive to the left.</summary>
    public static float Lean()
    {
        GameCore core = GameCore.instance;
        StageMaster[] stages = { null, core.stage1, core.stage2, core.stage3, core.stage4, core.stage5, core.stage6, core.stage7, core.stage8 };
        float z = core.currStageId == 0 ? StageRemix.currMonkRotation : stages[core.currStageId].getMonk().transform.eulerAngles.z;
        return z > 180 ? z - 360 : z;
    }

    /// <summary>
    /// A player who keeps the monk up for that long: one finger on the half of the screen that
    /// leans him back, and a second finger whenever jump says so.
    /// </summary>
    public void Balance(float seconds, Func<bool> jump = null)
    {
        for (int i = 0, frames = (int)(seconds * 30); i < frames; i++)
        {
            float x = Lean() > 0 ? Screen.width * 0.75f : Screen.width * 0.25f;
            TouchPhase phase = i == 0 ? TouchPhase.Began : i == frames - 1 ? TouchPhase.Ended : TouchPhase.Moved;
            int fingers = jump != null && jump() ? 2 : 1;
            UnityEngine.Touch[] touches = new UnityEngine.Touch[fingers];
            for (int f = 0; f < fingers; f++) touches[f] = new UnityEngine.Touch { position = new Vector2(x, Screen.height / 2f), phase = phase, fingerId = f };
            Engine.Frame(touches);
        }
    }

    public void NoErrors()
    {
        Assert.DoesNotContain("Exception", Output);
    }

    /// <summary>Runs the test body with the game's assemblies loaded anew.</summary>
    public static void Fresh(Action test)
    {
        MethodInfo body = test.Method;
        FreshContext context = new FreshContext();
        Type type = context.LoadFromAssemblyPath(typeof(GameRun).Assembly.Location).GetType(body.DeclaringType.FullName);
        object target = body.IsStatic ? null : Activator.CreateInstance(type, true);
        try
        {
            type.GetMethod(body.Name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, null);
        }
        catch (TargetInvocationException e)
        {
            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
    }

    sealed class FreshContext : AssemblyLoadContext
    {
        protected override Assembly Load(AssemblyName name)
        {
            string path = Path.Combine(Path.GetDirectoryName(typeof(GameRun).Assembly.Location), name.Name + ".dll");
            return name.Name == "Game" || name.Name == "player" || name.Name == "tests" ? LoadFromAssemblyPath(path) : null;
        }
    }
}
