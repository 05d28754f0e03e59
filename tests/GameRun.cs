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
