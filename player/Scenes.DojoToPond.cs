// The Game scene's part for the stages Dojo, Volcano, Sumo and Pond (see Scenes.Game.cs). Their
// scripts place the monk's jump holder, the sword monk and the lava only on a restart, so the scene
// holds them at those spots for the first round; the Pond adds the fish's path and its start ring.
using UnityEngine;

public static partial class Scenes
{
    /// <summary>A stage's object at its local point, under the stage that GameCore finds under its own name.</summary>
    static void PlaceInGameCore(string path, float x, float y)
    {
        GameObject.Find("GameCore/" + path).transform.localPosition = new Vector3(x, y, 0);
    }

    static partial void Dojo()
    {
        PlaceInGameCore("StageDojo/monkJumpHolder", -0.454f, 0.015f);
        PlaceInGameCore("StageDojo/swordMonk", -1.275f, -0.045f);
    }

    static partial void Volcano()
    {
        PlaceInGameCore("StageVolcano/monkJumpHolder", -0.37f, -0.254f);
        PlaceInGameCore("StageVolcano/lava", 0, -5.625f);
    }

    static partial void Sumo()
    {
        PlaceInGameCore("StageSumo/monkSumoHolder/monkJumpHolder", -0.315f, 0.92f);
    }

    /// <summary>A fish leaves the left water ring, arcs over the monk and dives into the water on his right.</summary>
    static partial void Pond()
    {
        PlaceInGameCore("StagePond/monkPondHolder/monkJumpHolder", -0.37f, -0.39f);
        PlaceInGameCore("StagePond/waterRingLeft", -2.2f, -1.6f);
        iTweenPath fishPath = Obj("fishPath").AddComponent<iTweenPath>();
        fishPath.pathName = "fishPath";
        fishPath.nodes = new[] { new Vector3(-2.2f, -1.6f, 0), new Vector3(-0.37f, 0.4f, 0), new Vector3(1.5f, -1.6f, 0) };
    }
}
