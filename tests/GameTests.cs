// Jobs 20-28, 37 and 38: the tutorial, the play flow through GameCore and the Cliff stage.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test runs inside GameRun.Fresh, so the GameCore statics, the Map statics and the saved keys
/// start anew. Each test drives the player's commands through a GameRun, then checks the report
/// lines, the saved keys and private fields read by reflection.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Save that skips the tutorial. The first test leaves out tutorialDone and so lands in the
    /// Tutorial object, while these tests go straight to the Cliff stage.
    /// </summary>
    static readonly (string, int)[] CliffOpen = { ("unlockedStages", 1), ("cliffUnlocked", 1), ("tutorialDone", 1) };

    /// <summary>
    /// Used as Balance's jump predicate. It is true while any active Bird has x strictly between
    /// -0.9 and 1.2, and on those frames Balance puts down a second finger.
    /// </summary>
    static bool BirdNear()
    {
        return GameRun.All<Bird>().Any(b => b.transform.position.x < 1.2f && b.transform.position.x > -0.9f);
    }

    [Fact]
    public void FirstGameTeachesTiltAndJumpThenReloadsIntoTheStage()
    {
        GameRun.Fresh(() =>
        {
            GameRun run = new GameRun(("unlockedStages", 1), ("cliffUnlocked", 1))
                .Do("wait 3\ntap play_btn\nwait 1\ntap firsttimerOverlay\nwait 2");
            Assert.True(GameRun.Object("GameCore/Tutorial").activeSelf);
            // A one-second touch on the right half, then 1.5 seconds on the left. Each tilt step
            // the tutorial accepts reports one bling, so the count goes 1 then 2.
            run.Do("touch 900 384 1");
            Assert.Equal(1, run.Count("sound: bling"));
            run.Do("touch 100 384 1.5");
            Assert.Equal(2, run.Count("sound: bling"));
            // Two fingers for the jump step finish the tutorial. The wait lets tutorialDone be
            // saved and the Game scene reload.
            run.Do("touch 500 384 0.5 2\nwait 2");
            Assert.Equal(1, run.Saved("tutorialDone"));
            // Two loads: one when the map tap entered the Game scene, one for the reload into the
            // stage after the tutorial.
            Assert.Equal(2, run.Count("scene loaded: Game"));
            Assert.True(GameRun.Object("GameCore/StageCliff").activeSelf);
            Assert.False(GameRun.Object("GameCore/Tutorial").activeSelf);
            run.NoErrors();
        });
    }

    [Fact]
    public void CliffWithoutInputFallsAndRestartsAfterGetReady()
    {
        GameRun.Fresh(() =>
        {
            // Nine seconds with no input covers one fall and the restart that follows it.
            GameRun run = new GameRun(CliffOpen).ToStage(1).Do("wait 9");
            Assert.Equal(1, run.Count("analytics event: Cliff:Lost"));
            // One go for the first start and one after the get-ready that follows the fall.
            Assert.Equal(2, run.Count("sound: go"));
            Assert.Equal(1, (int)GameRun.Field(GameCore.instance, "fallCounter"));
            run.Do("wait 9");
            Assert.Equal(2, (int)GameRun.Field(GameCore.instance, "fallCounter"));
            // After a second fall, the per-stage and the global counters agree at 2. A loss never
            // saves cliffMastered.
            Assert.Equal(2, (int)GameRun.Field(GameCore.instance, "fallCounterGlobal"));
            Assert.Equal(0, run.Saved("cliffMastered"));
        });
    }

    [Fact]
    public void CliffTiltsToTheTouchedSideAndJumpsWithASecondFinger()
    {
        GameRun.Fresh(() =>
        {
            // In these tests, wait 2.8 is the lead-in after ToStage before the first input.
            // Touching at x 100, on the left half, makes Lean positive, and Lean counts positive
            // to the left.
            GameRun run = new GameRun(CliffOpen).ToStage(1).Do("wait 2.8\ntouch 100 384 0.3");
            Assert.True(GameRun.Lean() > 5);
            run.Do("touch 900 384 0.6");
            Assert.True(GameRun.Lean() < -5);
            // The fourth argument is the finger count. With two fingers down, the stage reports a
            // jump.
            run.Do("touch 900 384 0.2 2");
            Assert.Contains("sound: jump", run.Output);
        });
    }

    [Fact]
    public void CliffWonByBalancingAndJumpingTheBirds()
    {
        GameRun.Fresh(() =>
        {
            GameRun run = new GameRun(CliffOpen).ToStage(1).Do("wait 2.8");
            // Balance(31) gives 930 frames at 30 a second, which outlasts the stage countdown (see
            // the tick test below). Jumps come only while a bird is near.
            run.Balance(31, BirdNear);
            Assert.True(run.Count("sound: bird") > 1);
            Assert.Contains("sound: wind", run.Output);
            Assert.Contains("analytics event: Cliff:Mastered", run.Output);
            Assert.DoesNotContain("Cliff:Lost", run.Output);
            // The saved keys and the final screen are checked only after six more seconds, so they
            // are asserted after that wait.
            run.Do("wait 6");
            Assert.Equal(1, run.Saved("cliffMastered"));
            Assert.Equal(1, run.Saved("dojoUnlocked"));
            // The map reads this static on its next load to animate the Dojo unlock.
            Assert.Equal(2, Map.newStageUnlockedId);
            foreach (string shown in new[] { "FinalScreen/finish_cliff", "GameUI/label_unlocked", "GameUI/stageContinue_btn", "GameUI/twitter_btn" })
                Assert.Equal(1f, GameRun.Object(shown).GetComponent<SpriteRenderer>().color.a);
            Assert.Contains("Google Play games: achievement " + AchievementManager.CrazyCliffMaster[0], run.Output);
            run.Do("tap stageContinue_btn\nwait 0.5");
            // Element 1 of OutputAfter is the line right after the Cliff:Continue event. The Map
            // load must follow it with nothing in between.
            Assert.EndsWith("scene loaded: Map", run.OutputAfter("Cliff:Continue").Split('\n')[1]);
            run.NoErrors();
        });
    }

    [Fact]
    public void PauseStopsTheClockAndItsButtonsResumeOrLeave()
    {
        GameRun.Fresh(() =>
        {
            GameRun run = new GameRun(CliffOpen).ToStage(1).Do("wait 4\ntap pause_btn");
            // The stage time read while paused. It stays equal through two seconds of pause and
            // drops after resuming, so it counts down only while the clock runs.
            float left = (float)GameRun.Field(GameCore.instance, "currStageTime");
            run.Do("wait 2");
            Assert.Equal(0f, Time.timeScale);
            Assert.True(MasterAudio.muted);
            Assert.Equal(left, (float)GameRun.Field(GameCore.instance, "currStageTime"));
            run.Do("tap pauseContinue_btn\nwait 0.5");
            Assert.False(MasterAudio.muted);
            Assert.True((float)GameRun.Field(GameCore.instance, "currStageTime") < left);
            run.Do("tap pause_btn\ntap stages_btn\nwait 0.1");
            Assert.EndsWith("scene loaded: Map", run.Lines.Last());
            // Leaving from the pause screen restores the time scale that pausing had set to 0.
            Assert.Equal(1f, Time.timeScale);
        });
        GameRun.Fresh(() =>
        {
            GameRun run = new GameRun(CliffOpen).ToStage(1).Do("wait 4\ntap pause_btn\ntap home_btn\nwait 0.1");
            Assert.EndsWith("scene loaded: StartScreen", run.Lines.Last());
            Assert.False(MasterAudio.muted);
            // Going home unmutes the audio, and the game1 music is reported again after the mute.
            Assert.Contains("sound: game1", run.OutputAfter("sound: mute everything"));
        });
    }

    [Fact]
    public void ShareFromTheResultPostsTheStageTextAndPicture()
    {
        GameRun.Fresh(() =>
        {
            GameRun run = new GameRun(CliffOpen).ToStage(1).Do("wait 2.8");
            run.Balance(31, BirdNear);
            run.Do("wait 6\ntap facebook_btn\ntap twitter_btn");
            Assert.Contains(GlobalData.SHARE_TEXT1 + " " + AndroidSocialManager.shareImageCrazyCliffUrl + " | picture none | app facebook.katana", run.Output);
            Assert.Contains(GlobalData.SHARE_TEXT1 + " " + GlobalData.APP_LINK_PLAYSTORE + " | picture ShareCrazyCliff | app twi", run.Output);
        });
    }

    [Fact]
    public void PhoneZoomsTheCamerasAndMovesTheFinalScreenCameraUp()
    {
        GameRun.Fresh(() =>
        {
            // A 1920 by 1080 screen at 400 dpi is what makes deviceIsPhone true here. The camera
            // checks compare to 3 decimal places.
            GameRun run = new GameRun(CliffOpen) { Width = 1920, Height = 1080, Dpi = 400 }.ToStage(1).Do("wait 2.8");
            Assert.True(GlobalData.deviceIsPhone);
            Assert.Equal(-0.4f, Camera.main.transform.position.y);
            Assert.Equal(-0.4f, GameCore.instance.stageCliffCamera.transform.position.y);
            run.Balance(31, BirdNear);
            run.Do("wait 6");
            Assert.Equal(0.3f, GameCore.instance.finalScreenCamera.transform.position.y, 3);
            Assert.Equal(0.3f, Camera.main.transform.position.y, 3);
        });
    }

    // The rules the flow rests on.

    [Fact]
    public void FallMilestonesAreReportedOnceAtTheirCount()
    {
        GameRun.Fresh(() =>
        {
            GameRun run = new GameRun(CliffOpen).ToStage(1).Do("wait 3");
            // Calling gameFailed directly makes 20 falls with no play. Three milestones each
            // appear exactly once, and NoRageQuitForYou is not reached at 20.
            for (int i = 0; i < 20; i++) GameCore.instance.gameFailed();
            Assert.Equal(1, run.Count(AchievementManager.AJugFillsDropByDrop[0]));
            Assert.Equal(1, run.Count(AchievementManager.YouGotHeartKid[0]));
            Assert.Equal(1, run.Count(AchievementManager.TakeABreakDrinkSomeTea[0]));
            Assert.Equal(0, run.Count(AchievementManager.NoRageQuitForYou[0]));
        });
    }

    [Fact]
    public void FirstTryWinSavesItsKeyAndAllEightGiveInvincibleMaster()
    {
        GameRun.Fresh(() =>
        {
            // The other seven stages already hold their FirstTry keys, so a first-try Cliff win
            // completes all eight.
            GameRun run = new GameRun(CliffOpen.Concat(new[] { ("DojoFirstTry", 1), ("VolcanoFirstTry", 1), ("SumoFirstTry", 1),
                ("LakeFirstTry", 1), ("MountainFirstTry", 1), ("TrainFirstTry", 1), ("LibertyFirstTry", 1) }).ToArray()).ToStage(1).Do("wait 3");
            // Setting the countdown almost to zero ends the stage before any fall, so the win
            // counts as a first try.
            GameRun.Field(GameCore.instance, "currStageTime", 0.01f);
            run.Do("wait 5");
            Assert.Equal(1, run.Saved("CliffFirstTry"));
            Assert.Contains(AchievementManager.InvincibleMaster[0], run.Output);
        });
    }

    [Fact]
    public void TheStageTicksOncePerSecond()
    {
        GameRun.Fresh(() =>
        {
            GameRun run = new GameRun(CliffOpen).ToStage(1).Do("wait 2.8");
            // Balance(5.05) gives (int)151.5 = 151 frames. Ticks land on frames 0, 30, 60, 90, 120
            // and 150, six in all, so a timer of 24 means a countdown from 30.
            run.Balance(5.05f);
            // a tick on the first frame of the countdown, then one a second
            Assert.Equal(24, (int)GameRun.Field(GameCore.instance.stage1, "timer"));
        });
    }
}
