// Job 36: the remix (stage 0), the endless mode run by StageRemix through GameCore.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class RemixTests
{
    /// <summary>The remix button on a save with the Cliff, Dojo and Volcano mastered (the Volcano opens it).</summary>
    static GameRun Open(int best)
    {
        // remixScore is set to best so each test can tell whether a round beats the stored best.
        return new GameRun(("unlockedStages", 1), ("cliffUnlocked", 1), ("dojoUnlocked", 1), ("volcanoUnlocked", 1), ("sumoUnlocked", 1),
            ("tutorialDone", 1), ("cliffMastered", 1), ("dojoMastered", 1), ("volcanoMastered", 1), ("remixScore", best)).ToStage(0);
    }

    static StageRemix Remix() { return GameRun.All<StageRemix>()[0]; }

    /// <summary>
    /// Reads StageRemix's private currStage. Reference changes of this value are how the tests spot
    /// a turn.
    /// </summary>
    static StageMaster Current() { return (StageMaster)GameRun.Field(Remix(), "currStage"); }

    /// <summary>A bird, the sword or the lava close to the monk of the stage on turn.</summary>
    static bool Danger()
    {
        StageMaster stage = Current();
        // Each stage has its own danger test. The Dojo uses the sword monk's local x above -1.2
        // and the Volcano the lava's world y above -4.5. Anything else checks for birds between
        // world x -0.9 and 1.2, not relative to the monk as Near is.
        if (stage is StageDojo) return GameRun.Object("GameCore/StageDojo/swordMonk").transform.localPosition.x > -1.2f;
        if (stage is StageVolcano) return GameRun.Object("GameCore/StageVolcano/lava").transform.position.y > -4.5f;
        return GameRun.All<Bird>().Any(b => b.transform.position.x < 1.2f && b.transform.position.x > -0.9f);
    }

    /// <summary>The balancing bot, its finger lifted each second as a player's is (a stage's steering power grows only while held).</summary>
    static void Play(GameRun run, int seconds)
    {
        // Each pass is one one-second Balance call, so Play(run, 17) covers 17 seconds of play.
        for (int i = 0; i < seconds; i++) run.Balance(1, Danger);
    }

    /// <summary>
    /// Counting up, the turns (the tilt held into the first one carries over, the last one follows a
    /// reshuffle), the belts, the best saved as it grows, the fall to the "new highscore" screen, its
    /// share and continue, a round without a new best, and the best on the map's remix button.
    /// </summary>
    [Fact]
    public void RemixTurnsTheStagesCountsUpAndKeepsTheBest()
    {
        GameRun.Fresh(() =>
        {
            // A best of 5 is low enough that this run sets a new best. The remix timer starts
            // showing 1.
            GameRun run = Open(5).Do("wait 2.8");
            Assert.Contains("text timer2: 1", run.Output);
            run.Balance(7.5f, Danger);
            float lean = 0;
            // Up to 30 short touches on the left are made until the first cross-fade. The lean is
            // recorded before each touch, and the tilt built up must exceed 10.
            for (int i = 0; i < 30 && run.Count("cross-fade") == 0; i++) { lean = GameRun.Lean(); run.Do("touch 100 384 0.03"); }
            run.Do("wait 0.07");
            Assert.True(lean > 10);
            // After the fade the lean stays within 5 of its value before the turn, so the tilt
            // carries into the next stage.
            Assert.InRange(GameRun.Lean(), lean - 5, lean + 5);
            // The line right after the timer shows 9 is the first cross-fade.
            Assert.Contains("cross-fade", run.OutputAfter("text timer2: 9").Split('\n')[1]);
            Play(run, 17);
            // YellowBelt is granted right as the timer reaches 10, and OrangeBelt at 25.
            Assert.Contains("text timer2: 10\n", run.OutputAfter("achievement " + AchievementManager.YellowBelt[0]) + "\n");
            Assert.Contains("text timer2: 25\n", run.OutputAfter("achievement " + AchievementManager.OrangeBelt[0]) + "\n");
            Assert.Contains("cross-fade StageVolcanoCamera to StageCliffCamera", run.Output);
            // The best is saved while the run goes on: 26 before the fall, then 27 once the losing
            // tick is counted.
            Assert.Equal(26, run.Saved("remixScore"));

            run.Do("wait 7");
            Assert.Equal(1, run.Count("event: Remix:Lost"));
            Assert.Equal(27, run.Saved("remixScore"));
            Assert.Contains("Google Play games: score 27 to " + AchievementManager.RemixLeaderboard, run.Output);
            Assert.Equal(1f, GameRun.Object("GameUI/label_new_highscore").GetComponent<SpriteRenderer>().color.a);
            // Share text holds the score 27 between its two parts. Continue restarts the timer at
            // 1 and raises playRemixCounter to 2.
            run.Do("tap facebook_btn\ntap stageContinue_btn\nwait 4");
            Assert.Contains(GlobalData.SHARE_TEXT_REMIX_PART1 + 27 + GlobalData.SHARE_TEXT_REMIX_PART2, run.Output);
            Assert.Contains("text timer2: 1\n", run.OutputAfter("Remix:Continue") + "\n");
            Assert.Contains("playRemixCounter: 2", run.Output);

            run.Do("wait 6");
            Assert.Equal(2, run.Count("event: Remix:Lost"));
            Assert.Contains("playRemixCounter: 3", run.Output);
            // The second round loses below 27, so only one leaderboard score is sent for the whole
            // test.
            Assert.Equal(1, run.Count("Google Play games: score"));
            run.Do("tap pause_btn\ntap stages_btn\nwait 0.1");
            // Back on the map, the remix button's text shows the kept best of 27.
            Assert.Contains("text scoreText: Score( 27 Seconds", run.OutputAfter("scene loaded: Map"));
            run.NoErrors();
        });
    }

    // The rules the remix rests on.

    [Fact]
    public void TurnsComeEvery8Then6Then5TicksAndNeverRepeatAStage()
    {
        GameRun.Fresh(() =>
        {
            GameRun run = Open(0).Do("wait 3");
            // With gameStarted cleared, the loop below drives the remix by calling timerUpdate
            // directly, so each iteration is one tick.
            GameRun.Field(GameCore.instance, "gameStarted", false);
            List<int> turns = new List<int>();
            List<StageMaster> order = new List<StageMaster> { Current() };
            for (int tick = 1; tick <= 150; tick++)
            {
                Remix().timerUpdate();
                // A turn is recorded when currStage changes. The 0.03-second wait lets the
                // cross-fade run before the next tick.
                if (Current() != order.Last()) { turns.Add(tick); order.Add(Current()); run.Do("wait 0.03"); }
            }
            // The first seven turns are 8 ticks apart up to 56, then 4 to 60, every 6 up to 96, 4
            // to 100 and every 5 after that. The 18 listed end at 115, and seven more at 120 to
            // 150 make 25.
            Assert.Equal(new[] { 8, 16, 24, 32, 40, 48, 56, 60, 66, 72, 78, 84, 90, 96, 100, 105, 110, 115 }, turns.Take(18));
            Assert.Equal(25, turns.Count);
            // Each block of three turns holds all three mastered stages. The next check also keeps
            // neighbours distinct across block borders, where a reshuffle happens.
            for (int i = 0; i + 3 <= order.Count; i += 3) Assert.Equal(3, order.Skip(i).Take(3).Distinct().Count());
            for (int i = 1; i < order.Count; i++) Assert.NotSame(order[i - 1], order[i]);
            run.NoErrors();
        });
    }

    [Fact]
    public void ASingleMasteredStageFollowsItself()
    {
        GameRun.Fresh(() =>
        {
            GameRun run = new GameRun(("unlockedStages", 1), ("tutorialDone", 1), ("volcanoUnlocked", 1), ("volcanoMastered", 1)).ToStage(0).Do("wait 3");
            GameRun.Field(GameCore.instance, "gameStarted", false);
            // With one mastered stage, the 5-second limit turns a selection loop that never
            // finishes into a test failure rather than a hang.
            Assert.True(Task.Run(() => { for (int tick = 1; tick <= 8; tick++) Remix().timerUpdate(); }).Wait(5000));
            run.Do("wait 0.6");
            Assert.Contains("cross-fade StageVolcanoCamera to StageVolcanoCamera", run.Output);
            Assert.IsType<StageVolcano>(Current());
            run.NoErrors();
        });
    }

    [Fact]
    public void EveryRemixStartCountsAcrossLoadsAndEachTenthToFiftyIsAnAchievement()
    {
        GameRun.Fresh(() =>
        {
            GameRun run = Open(99).Do("wait 3");
            // The first start plus 8 continues makes 9 starts. Reloading through the map's
            // remixButton makes the 10th, and 41 more continues reach 51.
            for (int i = 0; i < 8; i++) { GameCore.instance.tapContinue(); run.Do("wait 0.03"); }
            run.Do("tap pause_btn\ntap stages_btn\nwait 1\ntap remixButton\nwait 0.1");
            for (int i = 0; i < 41; i++) { GameCore.instance.tapContinue(); run.Do("wait 0.03"); }
            string[][] ids = { AchievementManager.TheWayOfTheMaster, AchievementManager.YoureOnARoll, AchievementManager.MaybeTakeABreak,
                AchievementManager.NeverGiveUp, AchievementManager.SeemsImpossibleUntilItsDone };
            for (int i = 0; i < 5; i++)
            {
                Assert.Equal(1, run.Count(ids[i][0]));
                // Each of the five achievements is granted once, on the line right after its
                // counter hits 10, 20, 30, 40 or 50.
                Assert.EndsWith(ids[i][0], run.OutputAfter("playRemixCounter: " + (i + 1) * 10).Split('\n')[1]);
            }
            // The 10th count follows the Game scene load, so the counter survives leaving to the
            // map and coming back.
            Assert.EndsWith("scene loaded: Game", run.Lines[run.Lines.FindIndex(l => l.EndsWith("playRemixCounter: 10")) - 1]);
            run.NoErrors();
        });
    }
}
