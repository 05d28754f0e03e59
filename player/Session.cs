// The host's part of a run: it sets the screen, the save file and the frame loop, builds the first
// scene, and turns typed commands into touches, one fixed frame (1/30 s) at a time.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class Session
{
    const float Frame = 1f / 30;

    public Session(int width, int height, float dpi, string savePath, Action<string> output)
    {
        Screen.width = width;
        Screen.height = height;
        Screen.dpi = dpi;
        PlayerPrefs.path = savePath;
        Engine.output = output;
        Scenes.Register();
        Engine.LoadScene("Main");
    }

    /// <summary>Runs one typed command; false once the run should end.</summary>
    public bool Run(string command)
    {
        string[] w = command.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return true;
        try
        {
            switch (w[0])
            {
                case "quit": return false;
                case "wait": Wait(Number(w[1])); return true;
                case "tap": Tap(w[1]); return true;
                case "touch": Touch(Number(w[1]), Number(w[2]), Number(w[3]), w.Length > 4 ? (int)Number(w[4]) : 1); return true;
                case "drag": Drag(Number(w[1]), Number(w[2]), Number(w[3]), Number(w[4])); return true;
            }
        }
        catch (IndexOutOfRangeException)
        {
        }
        catch (FormatException)
        {
        }
        Console.Error.WriteLine("commands: tap NAME | touch X Y SECONDS [FINGERS] | drag X1 X2 Y SECONDS | wait SECONDS | quit");
        return true;
    }

    static float Number(string s)
    {
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    static int Frames(float seconds)
    {
        return Math.Max(1, (int)Math.Round(seconds / Frame));
    }

    public void Wait(float seconds)
    {
        for (int i = Frames(seconds); i > 0; i--) Engine.Frame();
    }

    /// <summary>A finger down on the named object, at its screen point through the camera that shows it, and up on the next frame.</summary>
    public void Tap(string name)
    {
        GameObject target = Engine.Existing(name);
        if (target == null)
        {
            Console.Error.WriteLine("no object " + name + " in scene " + Engine.scene);
            return;
        }
        Vector3 p = ScreenPoint(target.transform.position);
        Engine.Frame(Finger(p.x, p.y, TouchPhase.Began, 0));
        Engine.Frame(Finger(p.x, p.y, TouchPhase.Ended, 0));
    }

    /// <summary>Where the highest camera that has the point in its view shows it; Camera.main where none does.</summary>
    public static Vector3 ScreenPoint(Vector3 world)
    {
        foreach (Camera c in Engine.Cameras())
        {
            Vector3 s = c.WorldToScreenPoint(world);
            if (s.x >= 0 && s.x <= Screen.width && s.y >= 0 && s.y <= Screen.height) return s;
        }
        return Camera.main.WorldToScreenPoint(world);
    }

    /// <summary>Fingers held at a screen point for that long: down on the first frame, up on the last.</summary>
    public void Touch(float x, float y, float seconds, int fingers)
    {
        int frames = Math.Max(2, Frames(seconds));
        for (int i = 0; i < frames; i++)
        {
            TouchPhase phase = i == 0 ? TouchPhase.Began : i == frames - 1 ? TouchPhase.Ended : TouchPhase.Stationary;
            UnityEngine.Touch[] touches = new UnityEngine.Touch[fingers];
            for (int f = 0; f < fingers; f++) touches[f] = Finger(x, y, phase, f);
            Engine.Frame(touches);
        }
    }

    /// <summary>One finger moving from x1 to x2 at height y.</summary>
    public void Drag(float x1, float x2, float y, float seconds)
    {
        int frames = Math.Max(2, Frames(seconds));
        for (int i = 0; i < frames; i++)
        {
            TouchPhase phase = i == 0 ? TouchPhase.Began : i == frames - 1 ? TouchPhase.Ended : TouchPhase.Moved;
            Engine.Frame(Finger(x1 + (x2 - x1) * i / (frames - 1), y, phase, 0));
        }
    }

    static UnityEngine.Touch Finger(float x, float y, TouchPhase phase, int id)
    {
        return new UnityEngine.Touch { position = new Vector2(x, y), phase = phase, fingerId = id };
    }
}
