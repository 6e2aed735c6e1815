/*
 * Honors screen button handlers: one opens the leaderboard and logs an analytics design event; the
 * other opens achievements without logging.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;
using GameAnalyticsSDK;

public class HonorsScreen : MonoBehaviour
{
    public void OnLeadersClicked()
    {
        Core.Singleton<LeaderBoardManager>.Instance.ShowLeaderboard();
        GameAnalytics.NewDesignEvent("Events:UI Flows:Main:Flows:UI_MainScreen_Leaders", 1f); 
    }

    public void OnAchievementsClicked()
    {
        Core.Singleton<AchievementManager>.Instance.ShowAchievement();
    }
}
