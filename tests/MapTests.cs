// Jobs 8-19: the map screen, through the player's scenes, then the rules they rest on.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Map tests drive the map through taps and drags on a save built by OnMap. They then check which
/// child objects are active, the x positions, the popups, and whether Map takes touches again.
/// </summary>
public class MapTests
{
    /// <summary>
    /// Index i names stage id i + 1. Save keys are this name plus "Unlocked" or "Mastered", so
    /// their order must stay in step with the stage buttons.
    /// </summary>
    static readonly string[] Stages = "cliff dojo volcano sumo pond mountain train liberty".Split(' ');

    /// <summary>From the start screen onto the map, on a save with the first stages mastered and unlocked.</summary>
    static GameRun OnMap(int mastered, int unlocked, Action beforeLaunch = null, params (string, int)[] more)
    {
        // Every save gets these two keys, so the map opens without the first-visit overlay.
        // FirstVisitOnlyTheOverlayTakesTapsAndStartsStage1 passes ("tutorialDone", 0) in more,
        // which goes after them, and expects the overlay.
        var save = new List<(string, int)> { ("unlockedStages", 1), ("tutorialDone", 1) };
        // Example: OnMap(3, 4) writes cliff, dojo, volcano and sumo Unlocked, then cliff, dojo and
        // volcano Mastered.
        for (int i = 0; i < unlocked; i++) save.Add((Stages[i] + "Unlocked", 1));
        for (int i = 0; i < mastered; i++) save.Add((Stages[i] + "Mastered", 1));
        // beforeLaunch runs before the Session is built. Statics set there, such as
        // Map.newStageUnlockedId or the store flag, are already in place when the game starts.
        // Three seconds on the start screen and two after play land on the map.
        return new GameRun(save.Concat(more).ToArray()).Start(beforeLaunch).Do("wait 3\ntap play_btn\nwait 2");
    }

    /// <summary>
    /// Uses activeInHierarchy, so a child under an inactive parent reads as off.
    /// </summary>
    static bool On(string path) { return GameRun.Object(path).activeInHierarchy; }

    static float X(string path) { return GameRun.Object(path).transform.position.x; }

    /// <summary>
    /// Puts the full-version purchase into the billing inventory without a store dialog. A later
    /// purchase tap or restore finds it there.
    /// </summary>
    static void Buy() { AndroidInAppPurchaseManager.instance.inventory.addPurchase(PaymentManager.FULL_VERSION); }

    static void Amazon() { GlobalData.isAmazonStore = true; }

    [Fact]
    public void MapShowsTheSave()
    {
        GameRun.Fresh(() =>
        {
            // With three mastered and four unlocked, buttons 1 to 3 show mastered, 4 shows
            // unlocked with the shaolin marker, and 5 to 8 show the paid state.
            GameRun run = OnMap(3, 4, null, ("remixScore", 42));
            for (int i = 1; i <= 8; i++)
                Assert.True(On("stageButton" + i + (i <= 3 ? "/mastered" : i == 4 ? "/unlocked" : "/iap")));
            Assert.True(On("stageButton5/label_iap"));
            Assert.True(On("stageButton4/shaolin"));
            Assert.False(On("stageButton3/shaolin"));
            Assert.Equal(4, X("DragCamera"));
            Assert.True(On("remixButton/ui_button_remix_unlocked"));
            Assert.Equal("Score( 42 Seconds", GameRun.Object("scoreText").guiText.text);
            Assert.True(On("remixButtonIcon2/iconUnlocked"));
            Assert.False(On("remixButtonIcon3/iconUnlocked"));
            Assert.True(On("share_facebook_btn") && On("share_twitter_btn") && On("ui_button_unlock_android"));
            run.NoErrors();
        });
    }

    [Fact]
    public void DragScrollsTheMapBetweenItsEndsAndIsNoTap()
    {
        GameRun.Fresh(() =>
        {
            GameRun run = OnMap(0, 4);
            float clouds = X("clouds");
            // Dragging 500 pixels leftward moves the camera right by 500 * 10 / 768 ≈ 6.51 units,
            // from 4 to about 10.51. The clouds move the same way, and releasing after a drag
            // loads no stage.
            run.Do("drag 512 12 461 1"); // starts and ends on stage 4
            Assert.DoesNotContain("scene loaded: Game", run.Output);
            Assert.Equal(4 + 500 * 10 / 768f, X("DragCamera"), 3);
            Assert.True(X("clouds") > clouds);

            // Two long drags overshoot, and the camera stops at its right end, 31. There the menu
            // sits at 35, fully shown.
            run.Do("drag 1000 0 400 1\ndrag 1000 0 400 1\nwait 1");
            Assert.Equal(31, X("DragCamera"));
            Assert.Equal(13, X("clouds"), 3);
            Assert.Equal(35, X("menu"), 1);
            Assert.Equal(1, GameRun.Object("menu").GetComponent<SpriteRenderer>().color.a, 2);

            // Dragging back to the left end puts the menu at 40. A plain tap afterwards still
            // loads the stage.
            run.Do("drag 0 1000 400 1\ndrag 0 1000 400 1\nwait 1");
            Assert.Equal(40, X("menu"), 2);
            run.Do("tap stageButton4");
            Assert.Contains("scene loaded: Game", run.Output);
            run.NoErrors();
        });
    }

    [Fact]
    public void StagesLoadTheGameOrOpenPopUpsWhoseButtonsGiveTouchBack()
    {
        GameRun.Fresh(() =>
        {
            // Stage 3 is locked on this save, so its tap opens PopUp1. While a popup is up, a tap
            // on the unlocked stage 2 loads nothing.
            GameRun run = OnMap(0, 2).Do("tap stageButton3");
            Assert.True(On("stageButton3/locked") && On("PopUp1"));
            run.Do("tap stageButton2");
            Assert.DoesNotContain("scene loaded: Game", run.Output);
            run.Do("tap PopUp1/popup_button_ok");
            Assert.False(On("PopUp1"));
            Assert.True(Map.instance.touchEnabled);

            run.Do("tap remixButton");
            Assert.True(On("PopUp4"));
            // With nothing mastered, the remix opens PopUp4. A drag right reaches stage 5, whose
            // tap opens PopUp2.
            run.Do("tap PopUp4/popup_button_ok\ndrag 1000 0 400 1\ntap stageButton5");
            Assert.False(On("PopUp4"));
            Assert.True(On("PopUp2"));
            run.Do("tap PopUp2/popup_button_notnow");
            Assert.False(On("PopUp2"));
            Assert.True(Map.instance.touchEnabled);
            run.Do("tap stageButton5\ntap PopUp2/popup_button_continue");
            Assert.False(On("PopUp2"));
            // The purchase request must come after the not-now event. The second opening of PopUp2
            // is the one whose continue button asks for it.
            Assert.Contains("billing: purchase asked", run.OutputAfter("Stages:FullVersionNotNow"));
            Assert.True(Map.instance.touchEnabled);

            run.Do("drag 0 1000 400 1\ntap stageButton2");
            Assert.Contains("analytics event: Stages:Dojo", run.Output);
            Assert.Contains("scene loaded: Game", run.Output);
            Assert.Equal(2, Map.selectedStageId);
            run.NoErrors();
        });
    }

    [Fact]
    public void BuyingUnpaidUnlocksNothingPaidOpensStages5To8AndRestoreNeedsAPurchase()
    {
        GameRun.Fresh(() =>
        {
            // With no purchase in the inventory, the unlock button reports a failed purchase, and
            // a restore saves nothing.
            GameRun run = OnMap(4, 5).Do("tap ui_button_unlock_android");
            Assert.Contains("billing: purchase failed", run.Output);
            Assert.True(Map.instance.touchEnabled);
            PaymentManager.restore();
            run.Do("wait 0.5");
            Assert.Equal(0, run.Saved("fullVersionUnlocked"));
            Assert.True(On("stageButton5/iap"));

            Buy();
            // After Buy, the purchase button saves the key and reloads the map within seven
            // seconds. Stage 5 then opens while stage 6 stays locked, and both buy buttons hide.
            run.Do("tap ui_button_purchase\nwait 7");
            Assert.Equal(1, run.Saved("fullVersionUnlocked"));
            Assert.Contains("scene loaded: Map", run.OutputAfter("purchaseFullVersion"));
            Assert.True(On("stageButton5/unlocked") && On("stageButton5/shaolin") && On("stageButton6/locked"));
            Assert.False(On("ui_button_unlock_android") || On("ui_button_purchase"));
            Assert.Equal(9.5f, X("DragCamera"), 2);
            Assert.True(Map.instance.touchEnabled);
            run.NoErrors();
        });
        GameRun.Fresh(() =>
        {
            GameRun run = OnMap(4, 5);
            Buy();
            // A restore with the purchase present also saves the key. It reloads the map too,
            // which makes the second Map load.
            PaymentManager.restore();
            run.Do("wait 0.5");
            Assert.Equal(1, run.Saved("fullVersionUnlocked"));
            Assert.Equal(2, run.Lines.Count(l => l.Contains("scene loaded: Map")));
        });
        GameRun.Fresh(() =>
        {
            // The Amazon flag, set before launch, sends the purchase to the Amazon billing path,
            // whose failure saves nothing and gives touch back.
            GameRun run = OnMap(4, 5, Amazon).Do("tap ui_button_unlock_android");
            Assert.Contains("Amazon billing: purchase asked", run.Output);
            Assert.Contains("purchaseFailedEvent: Failed", run.Output);
            Assert.Equal(0, run.Saved("fullVersionUnlocked"));
            Assert.True(Map.instance.touchEnabled);
        });
    }

    [Fact]
    public void SharesTheRemixScoreAsksTheSignInServicesAndGoesBack()
    {
        GameRun.Fresh(() =>
        {
            GameRun run = OnMap(3, 4, null, ("remixScore", 42));
            run.Do("tap share_facebook_btn\ntap share_twitter_btn\ntap ui_button_achievements\ntap ui_button_leaderboard\ntap ui_button_back");
            // The Facebook share carries the URL placeholder and no picture. The Twitter share
            // carries the Play Store link and the app picture.
            Assert.Contains("I balanced for 42 seconds. How long can you endure? SHARE_IMAGE_APP_URL_PLACEHOLDER | picture none | app facebook.katana", run.Output);
            Assert.Contains("I balanced for 42 seconds. How long can you endure? " + GlobalData.APP_LINK_PLAYSTORE + " | picture ShareApp | app twi", run.Output);
            Assert.Contains("Google Play games: achievements screen", run.Output);
            Assert.Contains("Google Play games: leaderboard screen " + AchievementManager.RemixLeaderboard, run.Output);
            Assert.Contains("scene loaded: StartScreen", run.OutputAfter("scene loaded: Map"));
        });
        GameRun.Fresh(() =>
        {
            // On the Amazon store, both the achievements and the leaderboard buttons report the
            // GameCircle sign-in page.
            GameRun run = OnMap(0, 1, Amazon).Do("tap ui_button_achievements\ntap ui_button_leaderboard");
            Assert.Equal(2, run.Lines.Count(l => l.Contains("GameCircle: sign-in page")));
        });
    }

    [Fact]
    public void FirstVisitOnlyTheOverlayTakesTapsAndStartsStage1()
    {
        GameRun.Fresh(() =>
        {
            // The later tutorialDone 0 leaves the first visit on. UICamera stays off, and stage
            // and back taps do nothing until the overlay is tapped, which starts stage 1.
            GameRun run = OnMap(0, 2, null, ("tutorialDone", 0));
            Assert.False(On("UICamera"));
            run.Do("tap stageButton2\ntap ui_button_back\nwait 0.5");
            Assert.DoesNotContain("scene loaded: Game", run.Output);
            Assert.DoesNotContain("scene loaded: StartScreen", run.OutputAfter("scene loaded: Map"));
            run.Do("tap firsttimerOverlay");
            Assert.Contains("scene loaded: Game", run.Output);
            Assert.Equal(1, Map.selectedStageId);
        });
        GameRun.Fresh(() =>
        {
            // on a phone Map moves the overlay to the map's left end, still in view
            new GameRun(("unlockedStages", 1), ("cliffUnlocked", 1)) { Width = 1920, Height = 1080, Dpi = 400 }.Do("wait 3\ntap play_btn\nwait 2");
            Assert.InRange(Camera.main.WorldToScreenPoint(GameRun.Object("firsttimerOverlay").transform.position).x, 0, 1920);
        });
    }

    [Fact]
    public void AfterAWinTheMapAnimatesTheUnlockThenTakesTapsAgain()
    {
        GameRun.Fresh(() =>
        {
            // The static is set before launch. The map opens with touch off, stage 3 still locked
            // and the camera at -7, then animates the unlock over the eight-second wait.
            GameRun run = OnMap(2, 3, () => Map.newStageUnlockedId = 3);
            Assert.False(Map.instance.touchEnabled);
            Assert.True(On("stageButton3/locked"));
            Assert.Equal(-7, X("DragCamera"));
            run.Do("wait 8");
            Assert.True(On("stageButton2/mastered") && On("stageButton3/unlocked") && On("stageButton3/shaolin"));
            // Going by the asserts here and in the dots test, path p ends at stage p + 2, so path
            // 1 is the one to stage 3.
            Assert.True(Dots(1).All(a => a == 1));
            Assert.Equal(-1.5f, X("DragCamera"), 2);
            Assert.Equal(X("remixButton"), X("RemixUnlockIcon"), 2);
            Assert.True(On("remixButtonIcon1/iconUnlocked") && !On("remixButtonIcon1/lockGfx"));
            // The map clears the static after the animation, so the next map visit does not replay
            // it.
            Assert.Equal(0, Map.newStageUnlockedId);
            run.Do("tap stageButton3");
            Assert.Equal(3, Map.selectedStageId);
            run.NoErrors();
        });
        GameRun.Fresh(() =>
        {
            // the first win of the last free stage, as GameCore leaves it without the full version
            GameRun run = OnMap(4, 5, () => { Map.newStageUnlockedId = 5; Map.showBuyPopUpAfterGame = true; }).Do("wait 5");
            Assert.True(On("PopUp3"));
            Assert.False(Map.showBuyPopUpAfterGame || Map.instance.touchEnabled);
            run.Do("tap PopUp3/popup_button_notnow");
            Assert.True(Map.instance.touchEnabled);
        });
        GameRun.Fresh(() =>
        {
            // a later game of it
            GameRun run = OnMap(4, 5, () => Map.showBuyPopUpAfterGame = true);
            Assert.True(On("PopUp3"));
            Assert.False(Map.showBuyPopUpAfterGame || Map.instance.touchEnabled);
        });
    }

    [Fact]
    public void DecorationsMove()
    {
        GameRun.Fresh(() =>
        {
            GameRun run = OnMap(0, 1);
            // Fourteen samples half a second apart, seven seconds in all. Each decoration must
            // show more than three distinct positions, and the bird and fish2 must stay within
            // their x ranges.
            string[] names = { "bird", "fish1", "fish2", "helicopter", "train", "ship" };
            var seen = names.ToDictionary(n => n, n => new HashSet<Vector3>());
            for (int i = 0; i < 14; i++)
            {
                run.Do("wait 0.5");
                foreach (string n in names) seen[n].Add(GameRun.Object(n).transform.position);
            }
            Assert.All(names, n => Assert.True(seen[n].Count > 3, n));
            Assert.All(seen["bird"], p => Assert.InRange(p.x, -17, -7));
            Assert.All(seen["fish2"], p => Assert.InRange(p.x, 10.5f, 12.1f));
            run.NoErrors();
        });
    }

    [Fact]
    public void PopUpRuleFollowsTheStageAndTheSave()
    {
        GameRun.Fresh(() =>
        {
            // With four stages mastered, the tap on stage 5 opens PopUp3. On the OnMap(0, 2) save,
            // the same tap opened PopUp2.
            OnMap(4, 5).Do("tap stageButton5");
            Assert.True(On("PopUp3") && !On("PopUp2"));
        });
        GameRun.Fresh(() =>
        {
            // with the full version a locked paid stage is a plain locked one; the remix with no
            // score yet looks locked but plays
            GameRun run = OnMap(3, 4, null, ("fullVersionUnlocked", 1)).Do("tap stageButton5");
            Assert.True(On("PopUp1") && !On("PopUp2") && !On("PopUp3"));
            Assert.True(On("remixButton/ui_button_remix_locked"));
            // The remix tap loads the Game scene with stage id 0 even though its button shows the
            // locked art.
            run.Do("tap PopUp1/popup_button_ok\ntap remixButton");
            Assert.Contains("scene loaded: Game", run.Output);
            Assert.Equal(0, Map.selectedStageId);
        });
    }

    [Fact]
    public void DragCameraKeepsWithinItsEndsAndGivesItsPlaceBetweenThem()
    {
        GameRun.Fresh(() =>
        {
            GameRun run = OnMap(0, 1);
            DragCamera camera = GameRun.Object("DragCamera").GetComponent<DragCamera>();
            // Positions are clamped to the ends, -12.8 and 31. getPrecPosition maps them onto 0 to
            // 1, so 9.1 gives (9.1 + 12.8) / 43.8 = 0.5.
            camera.setXPos(-100);
            Assert.Equal(-12.8f, X("DragCamera"));
            Assert.Equal(0, camera.getPrecPosition());
            camera.setXPos(100);
            Assert.Equal(1, camera.getPrecPosition());
            camera.setXPos(9.1f);
            Assert.Equal(0.5f, camera.getPrecPosition(), 3);
            // A drag that starts on the back button leaves the camera at 9.1.
            run.Do("drag 61 561 706 1"); // from the back button: no scroll
            Assert.Equal(9.1f, X("DragCamera"));
            // moveTo also clamps, and it ends at -12.8 once its one-second move is over.
            camera.moveTo(-100, 1);
            run.Do("wait 1.1");
            Assert.Equal(-12.8f, X("DragCamera"), 3);
        });
    }

    /// <summary>The alpha of each dot of that path.</summary>
    static IEnumerable<float> Dots(int path)
    {
        return GameObject.FindGameObjectsWithTag("MapDot").Where(d => d.GetComponent<MapDot>().pathID == path)
            .Select(d => d.GetComponent<SpriteRenderer>().color.a);
    }

    static int[] ShownPaths()
    {
        // Counts paths 0 to 6 whose dots all have alpha 1. Enumerable.All is true on an empty
        // sequence, so a path with no tagged dots would count as shown.
        return Enumerable.Range(0, 7).Where(p => Dots(p).All(a => a == 1)).ToArray();
    }

    [Fact]
    public void DotsShowOnlyOnReachedPathsBeyondStage4OnlyWithTheFullVersion()
    {
        GameRun.Fresh(() =>
        {
            // Four mastered but no full version: path 3, the one to stage 5, stays hidden.
            OnMap(4, 5);
            Assert.Equal(new[] { 0, 1, 2 }, ShownPaths());
        });
        GameRun.Fresh(() =>
        {
            // the path to a stage just unlocked waits for its animation
            OnMap(5, 6, () => Map.newStageUnlockedId = 6, ("fullVersionUnlocked", 1));
            Assert.Equal(new[] { 0, 1, 2, 3 }, ShownPaths());
        });
    }
}
