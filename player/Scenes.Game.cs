// The scene stand-in for the Game scene (see Scenes.cs): GameCore on its object (the tutorial and the
// stages are looked up under its name, as placeholders that get their scripts), the cameras that
// GameCore and Pause find by name, all on one spot as layered cameras are, the main camera, and the
// buttons a finger presses. The stages' own needs are added in their part below.
using UnityEngine;

public static partial class Scenes
{
    static readonly string[] StageCameras = { "FinalScreenCamera", "StageCliffCamera", "StageDojoCamera", "StageVolcanoCamera",
        "StageSumoCamera", "StagePondCamera", "StageMountainCamera", "StageTrainCamera", "StageLibertyCamera" };

    static void Game()
    {
        Obj("GameCore").AddComponent<GameCore>();
        Cam("Main Camera", 0, 0, true);
        foreach (string camera in StageCameras) Cam(camera, 0, 0);
        Cam("PauseCamera", 0, 0).depth = 10;

        // pause_btn is placed by GameUI; the result buttons and the pause menu are not placed by any script.
        Transform ui = Obj("GameUI").transform;
        Button("pause_btn", 0, 0, ui);
        Button("stageContinue_btn", 0, -3f, ui);
        Button("facebook_btn", -3f, -3f, ui);
        Button("twitter_btn", 3f, -3f, ui);
        Transform pause = Obj("Pause").transform;
        Button("pauseContinue_btn", 0, 1.5f, pause);
        Button("stages_btn", 0, 0, pause);
        Button("home_btn", 0, -1.5f, pause);

        Dojo();
        Volcano();
        Sumo();
        Pond();
        Liberty();
    }

    // What each stage adds to the scene, in a file of its own.
    static partial void Dojo();
    static partial void Volcano();
    static partial void Sumo();
    static partial void Pond();
    static partial void Liberty();
}
