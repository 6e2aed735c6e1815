using UnityEngine;
using GameAnalyticsSDK;

/// <summary>
/// Records analytics when leaving the score screen; navigation itself happens elsewhere.
/// </summary>
public class ScoreBoardScreen : MonoBehaviour {

    public void OnHomeButtonClicked()
    {
        GameAnalytics.NewDesignEvent("Events:UI Flows:ScoreScreen:Flows:UI_ScoreScreen_MainScreen", 1f); 
    }
    public void OnRePlayButtonClicked()
    {
        GameAnalytics.NewDesignEvent("Events:UI Flows:ScoreScreen:Flows:UI_ScoreScreen_PlayAgain", 1f); 
    }
}
