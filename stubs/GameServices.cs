// Stand-ins for the sign-in services, not rebuilt here: Google Play games and Amazon GameCircle.
// Nobody is signed in. Play games records the achievements and scores it is given and reports when
// its screens are asked for; GameCircle's service is never ready, so the game asks for its sign-in
// page.
using System.Collections.Generic;
using UnityEngine;

public class GooglePlayManager
{
    public static GooglePlayManager instance = new GooglePlayManager();

    public List<string> achievements = new List<string>();
    public Dictionary<string, long> scores = new Dictionary<string, long>();

    public void reportAchievement(string achievementId)
    {
        achievements.Add(achievementId);
        Engine.Report("Google Play games: achievement " + achievementId);
    }

    public void incrementAchievement(string achievementId, int numsteps)
    {
        achievements.Add(achievementId);
        Engine.Report("Google Play games: achievement " + achievementId + " +" + numsteps);
    }

    public void submitScore(string leaderboardId, long score)
    {
        scores[leaderboardId] = score;
        Engine.Report("Google Play games: score " + score + " to " + leaderboardId);
    }

    public void showAchievementsUI()
    {
        Engine.Report("Google Play games: achievements screen");
    }

    public void showLeaderBoardById(string leaderboardId)
    {
        Engine.Report("Google Play games: leaderboard screen " + leaderboardId);
    }
}

public static class AGSClient
{
    public static bool IsServiceReady() { return false; }

    public static void ShowSignInPage() { Engine.Report("GameCircle: sign-in page"); }
}

public static class AGSAchievementsClient
{
    public static List<string> achievements = new List<string>();

    public static void UpdateAchievementProgress(string achievementId, float progress)
    {
        achievements.Add(achievementId);
        Engine.Report("GameCircle: achievement " + achievementId + " " + progress);
    }

    public static void ShowAchievementsOverlay() { Engine.Report("GameCircle: achievements overlay"); }
}

public static class AGSLeaderboardsClient
{
    public static Dictionary<string, long> scores = new Dictionary<string, long>();

    public static void SubmitScore(string leaderboardId, long score)
    {
        scores[leaderboardId] = score;
        Engine.Report("GameCircle: score " + score + " to " + leaderboardId);
    }

    public static void ShowLeaderboardsOverlay() { Engine.Report("GameCircle: leaderboards overlay"); }
}
