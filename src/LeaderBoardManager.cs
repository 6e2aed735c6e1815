using GooglePlayGames;
using UnityEngine;

/// <summary>
/// Shows the Play Games leaderboard, the counterpart of AchievementManager.ShowAchievement.
/// </summary>
public class LeaderBoardManager : Core.Singleton<LeaderBoardManager> {

    public void ShowLeaderboard() {
        PlayGamesPlatform.Instance.ShowLeaderboardUI();
    }
}
