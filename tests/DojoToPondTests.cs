// Jobs 29-32: the stages Dojo, Volcano, Sumo and Pond as GameCore runs them. Each play test loses a
// round without input (or without jumping), waits for the restart, then wins by balancing and jumping
// the danger; the rule tests pin what a fault would break.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class DojoToPondTests
{
    static readonly string[] Stages = { "cliff", "dojo", "volcano", "sumo", "pond" };

    /// <summary>A save with the stages before this one mastered and this one open; returns as the stage starts after its "get ready".</summary>
    static GameRun Play(int id, params (string, int)[] more)
    {
        (string, int)[] save = new[] { ("unlockedStages", 1), ("tutorialDone", 1) }
            .Concat(Stages.Take(id).Select(s => (s + "Unlocked", 1))).Concat(Stages.Take(id - 1).Select(s => (s + "Mastered", 1)))
            .Concat(more).ToArray();
        GameRun run = new GameRun(save).ToStage(id);
        while (!Playing()) Engine.Frame();
        return run;
    }

    static bool Playing() { return (bool)GameRun.Field(GameCore.instance, "gameStarted"); }

    /// <summary>Frames without input until this round is over and the next one has begun.</summary>
    static void NextRound()
    {
        while (Playing()) Engine.Frame();
        while (!Playing()) Engine.Frame();
    }

    static float[] Times(GameRun run, string text)
    {
        return run.Lines.Where(l => l.Contains(text)).Select(l => float.Parse(l.Substring(1, 7), CultureInfo.InvariantCulture)).ToArray();
    }

    /// <summary>The gap between the first two and between the last two times.</summary>
    static void ComesFaster(float[] times)
    {
        Assert.True(times[1] - times[0] > times[times.Length - 1] - times[times.Length - 2] + 1);
    }

    /// <summary>Won after these losses: the stage saved mastered and the next one unlocked.</summary>
    static void Won(GameRun run, string stage, int losses, string saved, string next)
    {
        Assert.Contains("analytics event: " + stage + ":Mastered", run.Output);
        Assert.Equal(losses, run.Count(stage + ":Lost"));
        Assert.Equal(1, run.Saved(saved + "Mastered"));
        Assert.Equal(1, run.Saved(next + "Unlocked"));
        run.NoErrors();
    }

    [Fact]
    public void DojoSwordFellsAStandingMonkAndIsJumped()
    {
        GameRun.Fresh(() =>
        {
            GameRun run = Play(2);
            NextRound();
            Assert.Contains(AchievementManager.Fatality[0], run.OutputAfter("sound: sword"));
            Assert.Equal(1, run.Count("Dojo:Lost"));
            Assert.Equal(2, run.Count("sound: go"));
            Transform sword = GameRun.Object("GameCore/StageDojo/swordMonk").transform;
            run.Balance(31, () => sword.localPosition.x > -1.2f);
            run.Do("wait 6");
            Assert.Contains(AchievementManager.StrikeMeNot[0], run.Output);
            ComesFaster(Times(run, "sound: sword").Skip(1).ToArray());
            Won(run, "Dojo", 1, "dojo", "volcano");
        });
    }

    [Fact]
    public void VolcanoLavaBurnsAStandingMonkAndQuakesShakeTheCamera()
    {
        GameRun.Fresh(() =>
        {
            GameRun run = Play(3);
            NextRound();
            Assert.Contains(AchievementManager.ShaolinMarshmallow[0], run.OutputAfter("sound: lava"));
            Assert.Equal(2, run.Count("sound: go"));
            Transform lava = GameRun.Object("GameCore/StageVolcano/lava").transform;
            Transform camera = GameCore.instance.stageVolcanoCamera.transform;
            bool jiggled = false;
            run.Balance(31, () =>
            {
                jiggled |= camera.position.y != 0;
                return lava.position.y > -4.5f;
            });
            run.Do("wait 6");
            Assert.True(jiggled);
            Assert.True(run.Count("sound: volcano") > 2);
            Assert.True(run.Count(AchievementManager.DontGetBurned[0]) > 5);
            ComesFaster(Times(run, "sound: lava").Skip(1).ToArray());
            Won(run, "Volcano", 1, "volcano", "sumo");
        });
    }

    [Fact]
    public void SumoStompsAndSlapsAndTheLastFreeStageLeadsToTheBuyOffer()
    {
        GameRun.Fresh(() =>
        {
            GameRun run = Play(4);
            NextRound();
            Assert.Contains("sound: sumoStomp", run.Output);
            Assert.Equal(1, run.Count("Sumo:Lost"));
            Assert.Equal(2, run.Count("sound: go"));
            Animator sumo = GameRun.Object("GameCore/StageSumo/monkSumoHolder/sumo").GetComponent<Animator>();
            Transform referee = GameRun.Object("GameCore/StageSumo/referee").transform;
            Transform camera = GameCore.instance.stageSumoCamera.transform;
            float refereeLow = 0, refereeHigh = -9;
            bool rumbled = false;
            run.Balance(31, () =>
            {
                refereeLow = Math.Min(refereeLow, referee.position.y);
                refereeHigh = Math.Max(refereeHigh, referee.position.y);
                rumbled |= camera.position.y != 0;
                return sumo.GetInteger("state") == 1;
            });
            run.Do("wait 6");
            Assert.True(run.Count("sound: sumoStomp") > 5);
            Assert.True(rumbled);
            Assert.True(refereeLow < -1.6f && refereeHigh > -1.3f);
            Assert.True(run.Count(AchievementManager.SumoStrike[0]) > 1);
            Won(run, "Sumo", 1, "sumo", "pond");
            Assert.Equal(1f, GameRun.Object("GameUI/label_CM").GetComponent<SpriteRenderer>().color.a);
            Assert.Equal(5, Map.newStageUnlockedId);
            run.Do("tap stageContinue_btn\nwait 0.1");
            Assert.True(Map.showBuyPopUpAfterGame);
            Assert.Contains("scene loaded: Map", run.OutputAfter("Sumo:Continue"));
        });
    }

    static bool FishNear()
    {
        return GameRun.All<Fish>().Any(f =>
        {
            float before = (float)GameRun.Field(f, "monkPos") - f.transform.position.x;
            return before < 0.6f && before > -0.1f;
        });
    }

    [Fact]
    public void PondBehindThePurchaseSwaysItsStemAndItsFishBiteAStandingMonk()
    {
        GameRun.Fresh(() =>
        {
            GameRun run = Play(5, ("fullVersionUnlocked", 1));
            NextRound();
            Assert.Contains(AchievementManager.BeWaterMyFriend[0], run.OutputAfter("sound: creak"));
            Assert.Equal(2, run.Count("sound: go"));
            run.Balance(5);
            Assert.Contains(AchievementManager.FishFood[0], run.OutputAfter("sound: splash"));
            Assert.Equal(2, run.Count("Lake:Lost"));
            NextRound();
            run.Balance(31, FishNear);
            run.Do("wait 6");
            Assert.Contains(AchievementManager.FoughtPiranhasAndWon[0], run.Output);
            Assert.True(run.Count("sound: creak") > 5);
            Assert.Equal(6, Map.newStageUnlockedId);
            Won(run, "Lake", 2, "pond", "mountain");
        });
    }

    // The rules.

    static Transform Monk() { return ((StageMaster)GameRun.Field(GameCore.instance, "currStage")).getMonk().transform; }

    static bool Over() { return ((StageMaster)GameRun.Field(GameCore.instance, "currStage")).isGameOver(); }

    /// <summary>One frame with fingers held on the left half, the monk set to this lean first.</summary>
    static float Frame(float lean, int fingers)
    {
        Monk().rotation = Quaternion.Euler(0, 0, lean);
        Engine.Frame(Enumerable.Range(0, fingers).Select(f => new Touch { position = new Vector2(100, 384), phase = TouchPhase.Stationary, fingerId = f }).ToArray());
        return GameRun.Lean();
    }

    /// <summary>
    /// From the start of a round: the side pushes power/10 a frame, power growing 0.1 a held frame
    /// from 20 and back to 20 when let go; in a jump the push is a quarter; past 90 degrees he falls.
    /// </summary>
    static void Steering(int id, params (string, int)[] save)
    {
        GameRun run = Play(id, save);
        Frame(0, 0);
        Assert.Equal(2.01f, Frame(0, 1), 0.001f);
        Assert.Equal(2.02f, Frame(0, 1), 0.001f);
        Assert.Equal(2.03f / 4, Frame(0, 2), 0.001f);
        Assert.Equal(89.25f, Frame(85, 0), 0.001f);
        Assert.Equal(20f, (float)GameRun.Field(GameRun.Field(GameCore.instance, "currStage"), "power"));
        Assert.False(Over());
        Engine.Frame();
        Assert.True(Over());
        Assert.Contains(":Lost", run.Lines.Last(l => l.Contains("analytics")));
    }

    [Fact]
    public void EachStageSteersWithGrowingPowerAQuarterInTheAirAndFallsPastNinetyDegrees()
    {
        GameRun.Fresh(() => Steering(2));
        GameRun.Fresh(() => Steering(3));
        GameRun.Fresh(() => Steering(4));
        GameRun.Fresh(() => Steering(5, ("fullVersionUnlocked", 1)));
    }

    /// <summary>
    /// Frames with the monk set upright before each and no steering, so that each lean is that
    /// frame's push alone; a frame where jump says so is a jump (two fingers) and reads NaN.
    /// </summary>
    static float[] Pushes(int frames, Func<bool> jump)
    {
        float[] pushes = new float[frames];
        for (int i = 0; i < frames; i++)
        {
            bool jumping = jump();
            float lean = Frame(0, jumping ? 2 : 0);
            pushes[i] = jumping ? float.NaN : lean;
        }
        return pushes;
    }

    static void All(float[] pushes, int from, int to, params float[] allowed)
    {
        float[] part = pushes.Skip(from).Take(to - from).Where(p => !float.IsNaN(p)).ToArray();
        Assert.All(part, p => Assert.Contains(p, allowed));
        Assert.Contains(allowed.Last(), part);
    }

    [Fact]
    public void AShakeStartedDuringAnotherEndsWithTheCameraAtRest()
    {
        // A quake jiggle over a running one, a stomp rumble and then a fall rumble over it (before the "go").
        GameRun.Fresh(() =>
        {
            GameRun run = new GameRun(("unlockedStages", 1), ("tutorialDone", 1), ("volcanoUnlocked", 1)).ToStage(3);
            Transform camera = GameCore.instance.stageVolcanoCamera.transform;
            float rest = camera.position.y;
            camera.GetComponent<JiggleCam>().jiggleCam(.1f, .5f);
            Engine.Frame();
            camera.GetComponent<JiggleCam>().jiggleCam(.1f, .5f);
            run.Do("wait 0.6");
            Assert.Equal(rest, camera.position.y);
            camera.GetComponent<RumbleCam>().rumbleSumo();
            Engine.Frame();
            camera.GetComponent<RumbleCam>().rumble();
            run.Do("wait 0.6");
            Assert.Equal(rest, camera.position.y);
        });
    }

    [Fact]
    public void QuakeStompAndStemPushTheMonk()
    {
        // A quake's force (7 to 12, in whole tenths: 0 or 1 a frame) pushes left in its first
        // second, right to 1.5 s, left to 2 s, right to 2.5 s, then stops.
        GameRun.Fresh(() =>
        {
            GameRun run = Play(3);
            Transform lava = GameRun.Object("GameCore/StageVolcano/lava").transform;
            Func<bool> lavaNear = () => lava.position.y > -4.5f;
            while (run.Count("sound: volcano") == 0) Pushes(1, lavaNear);
            float[] pushes = Pushes(90, lavaNear);
            All(pushes, 1, 28, 0, 1);
            All(pushes, 32, 43, 0, -1);
            All(pushes, 47, 58, 0, 1);
            All(pushes, 62, 73, 0, -1);
            Assert.All(pushes.Skip(77), p => Assert.Equal(0, p));
        });
        // A stomp pushes 1.8 a frame to its side, 0.05 less each frame.
        GameRun.Fresh(() =>
        {
            Play(4);
            Animator sumo = GameRun.Object("GameCore/StageSumo/monkSumoHolder/sumo").GetComponent<Animator>();
            float[] pushes = Pushes(90, () => sumo.GetInteger("state") == 1);
            int s = Array.FindIndex(pushes, p => p != 0 && !float.IsNaN(p));
            float side = Math.Sign(pushes[s]);
            for (int k = 0; k < 20; k++) Assert.Equal(side * (1.8f - 0.05f * k), pushes[s + k], 0.001f);
        });
        // The tilted stem pushes 0.8 a frame to its side (the monk's holder slides the other way), half in the air.
        GameRun.Fresh(() =>
        {
            Play(5, ("fullVersionUnlocked", 1));
            Transform stem = GameRun.Object("GameCore/StagePond/stemHolder").transform;
            float[] pushes = Pushes(45, () => false);
            float push = pushes.Last();
            Assert.Equal(stem.eulerAngles.z == 3 ? 0.8f : -0.8f, push, 0.001f);
            Assert.Equal(push > 0 ? -0.2f : 0.2f, GameRun.Object("GameCore/StagePond/monkPondHolder").transform.position.x, 0.001f);
            Frame(0, 2);
            Assert.Equal(push / 2, Frame(0, 0), 0.001f);
            Pushes(15, () => false);
            Assert.Equal(push, Frame(0, 0), 0.001f);
        });
    }
}
