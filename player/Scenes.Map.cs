// The scene stand-in for the Map scene (see Scenes.cs). The map lies along x around y 0, seen by
// the DragCamera (main) between its ends; the UI camera looks at y 100 with the UI buttons as its
// children, the overlay camera at y 200 with the pop-ups. Stage button boxes stay within y -2..2,
// so on screen they never share a point with the UI buttons at the top and bottom edges.
using UnityEngine;

public static partial class Scenes
{
    static readonly Vector3[] StagePlaces = { new Vector3(-11, -1), new Vector3(-7, 1.5f), new Vector3(-1.5f, -1.5f),
        new Vector3(4, 1), new Vector3(9.5f, -1), new Vector3(15, 1.5f), new Vector3(20.5f, -1.5f), new Vector3(26, 0.5f) };

    /// <summary>The dots of each path (pathID 0: stage 1 to 2), as many as Map times the camera pan by.</summary>
    static readonly int[] PathDots = { 4, 5, 6, 5, 5, 4, 7 };

    static void Map()
    {
        Obj("Map").AddComponent<Map>();
        Camera mapCamera = Cam("DragCamera", 0, 0, true);
        DragCamera drag = mapCamera.gameObject.AddComponent<DragCamera>();
        drag.minX = -12.8f;
        drag.maxX = 31;
        Camera uiCamera = Cam("UICamera", 0, 100);
        uiCamera.depth = 1;
        Cam("OverlayCamera", 0, 200).depth = 2;

        for (int i = 0; i < 8; i++)
        {
            GameObject button = Button("stageButton" + (i + 1), StagePlaces[i].x, StagePlaces[i].y);
            StageButtonMap stage = button.AddComponent<StageButtonMap>();
            stage.stageID = i + 1;
            stage.isFreeStage = i < 4;
            stage.labelUnlocked = Obj("label_unlocked", 0, -0.8f, button.transform);
            stage.labelLocked = Obj("label_locked", 0, -0.8f, button.transform);
            stage.labelIAP = Obj("label_iap", 0, -0.8f, button.transform);
        }
        for (int p = 0; p < PathDots.Length; p++)
            for (int d = 0; d < PathDots[p]; d++)
            {
                Vector3 at = StagePlaces[p] + (StagePlaces[p + 1] - StagePlaces[p]) * ((d + 1f) / (PathDots[p] + 1));
                GameObject dot = Obj("mapDot", at.x, at.y);
                dot.tag = "MapDot";
                MapDot mapDot = dot.AddComponent<MapDot>();
                mapDot.pathID = p;
                mapDot.dotNum = d;
            }
        // Where Map puts it on phones, beside stage 1 at the map's left end.
        Button("firsttimerOverlay", -12.8f, 0);

        // UI buttons: Map.setupPositions places them at the UI camera's screen edges.
        Transform ui = uiCamera.transform;
        foreach (string name in new[] { "ui_button_back", "ui_button_achievements", "ui_button_leaderboard", "ui_button_purchase",
            "ui_button_restore", "share_facebook_btn", "share_twitter_btn" })
            Button(name, 0, 0, ui);
        Button("ui_button_unlock_android", 0, 0, Obj("ui_button_unlock_android_holder", 0, 0, ui).transform);
        GameObject remix = Button("remixButton", 0, 0, ui);
        Transform iconHolder = Obj("iconHolder", 0, 0, remix.transform).transform;
        GameObject[] icons = new GameObject[8];
        for (int i = 0; i < 8; i++)
        {
            icons[i] = Obj("remixButtonIcon" + i, 0, 0, iconHolder);
            RemixButtonIcon icon = icons[i].AddComponent<RemixButtonIcon>();
            icon.ID = i;
            icon.iconLocked = Obj("iconLocked", 0, 0, icons[i].transform);
            icon.iconUnlocked = Obj("iconUnlocked", 0, 0, icons[i].transform);
            icon.lockGfx = Obj("lockGfx", 0, 0, icons[i].transform);
        }
        RemixButtonMap remixButton = remix.AddComponent<RemixButtonMap>();
        remixButton.icon1 = icons[0]; remixButton.icon2 = icons[1]; remixButton.icon3 = icons[2]; remixButton.icon4 = icons[3];
        remixButton.icon5 = icons[4]; remixButton.icon6 = icons[5]; remixButton.icon7 = icons[6]; remixButton.icon8 = icons[7];

        GameObject flying = Obj("RemixUnlockIcon", 0, 0, ui);
        RemixUnlockIcon unlockIcon = flying.AddComponent<RemixUnlockIcon>();
        unlockIcon.icon1 = Obj("icon1", 0, 0, flying.transform); unlockIcon.icon2 = Obj("icon2", 0, 0, flying.transform);
        unlockIcon.icon3 = Obj("icon3", 0, 0, flying.transform); unlockIcon.icon4 = Obj("icon4", 0, 0, flying.transform);
        unlockIcon.icon5 = Obj("icon5", 0, 0, flying.transform); unlockIcon.icon6 = Obj("icon6", 0, 0, flying.transform);
        unlockIcon.icon7 = Obj("icon7", 0, 0, flying.transform); unlockIcon.icon8 = Obj("icon8", 0, 0, flying.transform);
        unlockIcon.frame = Obj("frame", 0, 0, flying.transform);

        // The pop-ups, seen by the overlay camera.
        Transform popUp = Obj("PopUp1", 0, 200).transform;
        popUp.gameObject.AddComponent<StagesPopUp1>();
        Button("popup_button_ok", 0, -1, popUp);
        popUp = Obj("PopUp2", 0, 200).transform;
        popUp.gameObject.AddComponent<StagesPopUp2>();
        Button("popup_button_continue", -1.5f, -1, popUp);
        Button("popup_button_notnow", 1.5f, -1, popUp);
        popUp = Obj("PopUp3", 0, 200).transform;
        popUp.gameObject.AddComponent<StagesPopUp3>();
        Button("popup_button_continue", -1.5f, -1, popUp);
        Button("popup_button_notnow", 1.5f, -1, popUp);
        popUp = Obj("PopUp4", 0, 200).transform;
        popUp.gameObject.AddComponent<StagesPopUp4>();
        Button("popup_button_ok", 0, -1, popUp);

        // The named paths and the decorations.
        Path("birdPath", new Vector3(-17, 3), new Vector3(-12, 4.5f), new Vector3(-7, 3.5f));
        Path("fishPath1", new Vector3(8, -3), new Vector3(8.8f, -2), new Vector3(9.6f, -3));
        Path("fishPath2", new Vector3(10.5f, -3), new Vector3(11.3f, -2), new Vector3(12.1f, -3));
        Path("shaolinJump", StagePlaces[7], StagePlaces[7] + new Vector3(2.5f, 2), StagePlaces[7] + new Vector3(4.92f, 0.58f));
        MapBirdAnimation birds = Obj("birdAnimation").AddComponent<MapBirdAnimation>();
        birds.bird = Obj("bird", -17, 3);
        birds.cliff = Obj("cliff", -14, -2);
        MapFishAnimation fishes = Obj("fishAnimation").AddComponent<MapFishAnimation>();
        fishes.fish1 = Obj("fish1", 8, -3);
        fishes.fish2 = Obj("fish2", 10.5f, -3);
        Obj("helicopter", 28, 3).AddComponent<MapHeliAnimation>();
        MapTrain train = Obj("train", 22.5f, -6).AddComponent<MapTrain>();
        train.startPosY = -6;
        train.endPosY = 6;
        Obj("ship", 24, -3.5f).AddComponent<ShipFloat>();
        MapParallax clouds = Obj("clouds", 9, 4).AddComponent<MapParallax>();
        clouds.moveSpeed = 8;
        clouds.mapCamera = mapCamera;
        MapFading menu = Obj("menu").AddComponent<MapFading>();
        menu.startXPos = 40;
        menu.endXPos = 35;
        menu.camera = mapCamera.gameObject;
        Obj("waterHighlight", 10, -2.5f).AddComponent<WaterHighlight>();
        Obj("windowLight", 27, 1.5f).AddComponent<WindowLight>();
        Obj("popUpsSeen").AddComponent<PopUpsSeen>();
    }

    static void Path(string name, params Vector3[] nodes)
    {
        iTweenPath path = Obj(name).AddComponent<iTweenPath>();
        path.pathName = name;
        path.nodes = nodes;
    }
}

/// <summary>What a person sees of the pop-ups, which nothing else reports: a line when one comes up or goes.</summary>
class PopUpsSeen : MonoBehaviour
{
    readonly bool[] up = new bool[4];

    void LateUpdate()
    {
        for (int i = 0; i < up.Length; i++)
        {
            GameObject popUp = Engine.Existing("PopUp" + (i + 1));
            if (popUp.activeSelf == up[i]) continue;
            up[i] = popUp.activeSelf;
            Engine.Report((up[i] ? "pop-up shown: " : "pop-up closed: ") + popUp.name);
        }
    }
}
