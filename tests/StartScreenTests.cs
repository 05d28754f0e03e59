// Jobs 1-7: the launch and the start screen, through the player's scenes.
using UnityEngine;
using Xunit;

public class StartScreenTests
{
    /// <summary>
    /// Split on spaces, these names form the save-key prefixes for the Unlocked and Mastered flags.
    /// </summary>
    const string Stages = "cliff dojo volcano sumo pond mountain train liberty";

    [Fact]
    public void LaunchOnNewSaveWritesTheSaveAndStartsMusicAndTouch()
    {
        GameRun.Fresh(() =>
        {
            // No save values gives a new save. Three seconds lets the intro finish, and the play
            // tap then loads the Map.
            GameRun run = new GameRun().Do("wait 3\ntap play_btn");
            // A new save unlocks only the Cliff and leaves the tutorial unfinished.
            Assert.Equal(1, run.Saved("unlockedStages"));
            Assert.Equal(1, run.Saved("cliffUnlocked"));
            Assert.Equal(0, run.Saved("dojoUnlocked"));
            Assert.Equal(0, run.Saved("tutorialDone"));
            Assert.True(GlobalData.deviceIsTablet);
            Assert.Contains("analytics keys: PLAY_GAME_KEY_PLACEHOLDER", run.Output);
            Assert.Contains("sound: game1", run.Output);
            Assert.Contains("scene loaded: Map", run.Output);
            run.NoErrors();
        });
    }

    [Fact]
    public void OldSaveIsConvertedAndAStartedSaveIsKept()
    {
        GameRun.Fresh(() =>
        {
            // This older save has no per-stage flags. With these values the Cliff, Dojo, Volcano
            // and Sumo come out unlocked, the last four stay locked, and only the Cliff is
            // mastered.
            GameRun old = new GameRun(("unlockedStages", 3), ("masteredStages", 1)).Do("wait 1");
            foreach (string stage in Stages.Split(' '))
            {
                Assert.Equal(stage == "pond" || stage == "mountain" || stage == "train" || stage == "liberty" ? 0 : 1, old.Saved(stage + "Unlocked"));
                Assert.Equal(stage == "cliff" ? 1 : 0, old.Saved(stage + "Mastered"));
            }
        });
        GameRun.Fresh(() =>
        {
            // A save that already has per-stage flags keeps them as they are, including
            // dojoUnlocked and a remix best of 7.
            GameRun again = new GameRun(("unlockedStages", 1), ("cliffUnlocked", 1), ("dojoUnlocked", 1), ("remixScore", 7)).Do("wait 1");
            Assert.Equal(1, again.Saved("dojoUnlocked"));
            Assert.Equal(7, again.Saved("remixScore"));
        });
    }

    [Fact]
    public void TapBeforeTheIntroEndsIsIgnored()
    {
        GameRun.Fresh(() =>
        {
            // A tap at 1 second, during the intro, is dropped. The same tap after another second
            // loads the Map.
            GameRun run = new GameRun().Do("wait 1\ntap play_btn\nwait 1");
            Assert.DoesNotContain("scene loaded: Map", run.Output);
            run.Do("tap play_btn");
            Assert.Contains("scene loaded: Map", run.Output);
        });
    }

    [Fact]
    public void RateOpensTheStoreDeepLink()
    {
        GameRun.Fresh(() =>
        {
            GameRun run = new GameRun().Do("wait 3\ntap rate_btn");
            Assert.Contains("open URL: " + GlobalData.STORE_DEEPLINK_PLAY, run.Output);
        });
    }

    [Fact]
    public void SoundOffMutesAndSoundOnRestartsTheMusic()
    {
        GameRun.Fresh(() =>
        {
            // Tapping soundOn_btn mutes the game and swaps which of the two sound buttons is
            // shown.
            GameRun run = new GameRun(("unlockedStages", 1), ("cliffUnlocked", 1), ("tutorialDone", 1)).Do("wait 3\ntap soundOn_btn");
            Assert.True(MasterAudio.muted);
            Assert.True(GameRun.Object("soundOff_btn").activeSelf);
            Assert.False(GameRun.Object("soundOn_btn").activeSelf);

            // After a trip to the Map and back, soundOff_btn is still shown, so the muted state
            // outlives the scene change.
            run.Do("tap play_btn\nwait 1\ntap ui_button_back\nwait 1");
            Assert.True(GameRun.Object("soundOff_btn").activeSelf);

            run.Do("tap soundOff_btn");
            Assert.False(MasterAudio.muted);
            // Unmuting sends "unmute everything" more than once, and the game1 music starts again
            // after "stop everything".
            Assert.Contains("sound: unmute everything", run.OutputAfter("sound: unmute everything"));
            Assert.Contains("sound: game1", run.OutputAfter("sound: stop everything"));
            Assert.True(GameRun.Object("soundOn_btn").activeSelf);
        });
    }

    [Fact]
    public void ShareStartsTheShareSheetWithTheAppTextLinkAndPicture()
    {
        GameRun.Fresh(() =>
        {
            GameRun run = new GameRun().Do("wait 3\ntap share_btn");
            // The share-sheet log puts everything on one line, so newlines in the app text and
            // link come out as spaces.
            Assert.Contains("share sheet: Share | " + GlobalData.APP_SHARE_MAIL_SUBJECT + " | " + (GlobalData.APP_SHARE_TEXT + GlobalData.APP_LINK_PLAYSTORE).Replace("\n", " ")
                + " | picture ShareApp", run.Output);
        });
    }

    [Fact]
    public void AchievementsAndLeaderboardAskGooglePlayGames()
    {
        GameRun.Fresh(() =>
        {
            GameRun run = new GameRun().Do("wait 3\ntap achievements_btn\ntap leaderboard_button");
            Assert.Contains("Google Play games: achievements screen", run.Output);
            Assert.Contains("Google Play games: leaderboard screen " + AchievementManager.RemixLeaderboard, run.Output);
        });
    }

    [Fact]
    public void TapStartingOnOneButtonAndEndingOnAnotherOnlyRestoresTints()
    {
        GameRun.Fresh(() =>
        {
            GameRun run = new GameRun().Do("wait 3");
            run.Finger("play_btn", TouchPhase.Began);
            // A press tints the button by dropping its red channel to 0.7.
            Assert.Equal(0.7f, GameRun.Object("play_btn").GetComponent<SpriteRenderer>().color.r);
            // When the finger lifts on a different button, the press tint is undone after 0.5
            // seconds, and neither button acts: no Map load and no URL.
            run.Finger("rate_btn", TouchPhase.Ended);
            run.Do("wait 0.5");
            Assert.Equal(1f, GameRun.Object("play_btn").GetComponent<SpriteRenderer>().color.r);
            Assert.DoesNotContain("scene loaded: Map", run.Output);
            Assert.DoesNotContain("open URL", run.Output);
        });
    }
}
