// The scene stand-in: Unity scenes are not written, so each scene the scripts load is built here,
// as plain C#, with only what the scripts cannot do without - the objects that carry scripts no line
// looks up, the inspector values of public fields, the cameras, the colliders and positions of what
// a finger presses where no script places it, and the blank assets Resources.Load is asked for.
// Everything else is a blank placeholder that GameObject.Find makes when a script looks it up.
using UnityEngine;

public static partial class Scenes
{
    static readonly string[] SharePictures = { "ShareApp", "ShareCrazyCliff", "ShareDangerousDojo", "ShareVenomousVolcano", "ShareSmashingSumo",
        "SharePiranhaPond", "ShareMegaMountain", "ShareTreacherousTrain", "ShareLadyLiberty" };

    public static void Register()
    {
        Engine.scenes["Main"] = FirstScene;
        Engine.scenes["StartScreen"] = StartScreen;
        Engine.scenes["Map"] = Map;
        Engine.scenes["Game"] = Game;
        foreach (string picture in SharePictures) Engine.assets[picture] = new Texture2D { name = picture };
        foreach (string prefab in new[] { "bird", "fish", "food", "trainSignal" }) Engine.assets[prefab] = Engine.Prefab(prefab);
    }

    static GameObject Obj(string name, float x = 0, float y = 0, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    /// <summary>Something a finger presses: a 1 x 1 collider box at its position.</summary>
    static GameObject Button(string name, float x = 0, float y = 0, Transform parent = null)
    {
        GameObject go = Obj(name, x, y, parent);
        go.AddComponent<BoxCollider2D>();
        return go;
    }

    static Camera Cam(string name, float x, float y, bool main = false)
    {
        GameObject go = Obj(name, x, y);
        go.transform.position = new Vector3(x, y, -10);
        if (main) go.tag = "MainCamera";
        return go.AddComponent<Camera>();
    }

    /// <summary>The first scene: Main, and SharePicLoader, which loads the share pictures and which nothing else creates.</summary>
    static void FirstScene()
    {
        Obj("Main").AddComponent<Main>();
        Obj("SharePicLoader").AddComponent<SharePicLoader>();
    }

    static void StartScreen()
    {
        Obj("StartScreen").AddComponent<StartScreen>();
        Cam("Main Camera", 0, 0, true);
        Button("play_btn", 0, -1.2f);
        Button("rate_btn", 0, -2.8f);
        foreach (string placed in new[] { "soundOn_btn", "soundOff_btn", "share_btn", "achievements_btn", "leaderboard_button" })
            Button(placed);
    }
}
