/*
 * Signs the player in to the Google Play Games platform, then every frame checks gameplay counters
 * against fixed thresholds and reports each of seven achievements as complete the first time its
 * threshold is reached. Each achievementN field is a one-way flag: 0 means not yet reported and 1
 * means reported. The flag is saved to PlayerPrefs under the same name so Start can reload it on
 * the next launch. The counter fields are only read here: ReportAchievement compares them, and the
 * current mission id from MissionManager, against their thresholds, and Reported logs how each
 * submission went.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;

public class AchievementManager : Core.Singleton<AchievementManager> {
    
    /// <summary>
    /// Compared with 3500 for the first achievement and with 5000 for the fifth, so this one
    /// counter can complete two achievements.
    /// </summary>
    public long achievementScore;

    public int achievementHeartsUsed;

    public long achievementJump;

    public long achievementHelmetsUse;

    public long achievementCoin;

    public int achievement1;

    public int achievement2;

    public int achievement3;

    public int achievement4;

    public int achievement5;

    public int achievement6;

    public int achievement7;

    public void Awake()
    {
        
        // Activate makes Play Games the active Social implementation, so configuring and
        // activating must come before Social.localUser.Authenticate and every later Social call.
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
            .Build();
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.DebugLogEnabled = true;
        PlayGamesPlatform.Activate();
        
        Social.localUser.Authenticate((bool success) =>
        {
            if(success)
                Debug.Log("You've successfully logged in");
            else
                Debug.Log("Login failed for some reason");
        });

    }
    
    void Start()
    {
        // Game Center call that lets iOS show its own banner when an achievement is completed.
        GameCenterPlatform.ShowDefaultAchievementCompletionBanner(true);
        
        // A missing key reads as 0, so on a fresh install every achievement is still open and can
        // be reported.
        achievement1 = PlayerPrefs.GetInt("achievement1", 0);
        achievement2 = PlayerPrefs.GetInt("achievement2", 0);
        achievement3 = PlayerPrefs.GetInt("achievement3", 0);
        achievement4 = PlayerPrefs.GetInt("achievement4", 0);
        achievement5 = PlayerPrefs.GetInt("achievement5", 0);
        achievement6 = PlayerPrefs.GetInt("achievement6", 0);
        achievement7 = PlayerPrefs.GetInt("achievement7", 0);

    }


    void Update()
    {
        // Running every frame reacts to counter changes at once; flags already at 1 skip their
        // threshold checks, so a finished achievement costs only one comparison per frame.
        ReportAchievement();
    }

    void ProcessAuthentication(bool success) {
        if (success) {
            Debug.Log("Authentication successful");
            Social.CreateAchievement();
        }
        else {
            Debug.Log("Failed to authenticate");
        }
    }

    public void ShowAchievement() {
        
        PlayGamesPlatform.Instance.ShowAchievementsUI();
        Social.CreateAchievement().id = "YOUR_ACHIEVEMENT_ID_1";
        Social.CreateAchievement().id = "YOUR_ACHIEVEMENT_ID_2";
        Social.CreateAchievement().id = "YOUR_ACHIEVEMENT_ID_3";
        Social.CreateAchievement().id = "YOUR_ACHIEVEMENT_ID_4";
        Social.CreateAchievement().id = "YOUR_ACHIEVEMENT_ID_5";
        Social.CreateAchievement().id = "YOUR_ACHIEVEMENT_ID_6";
        Social.CreateAchievement().id = "YOUR_ACHIEVEMENT_ID_7";
    }

    public void ReportAchievement() {
        if (achievement1 != 1) {
            if (achievementScore >= 3500L) {
                // Progress 100.0 marks the achievement complete in a single report. The flag is
                // set straight away without waiting for Reported, so each achievement is submitted
                // once while its stored flag stays 1. Example: achievementScore 3600 reports this
                // one, and reaching 5000 later reports the fifth.
                Social.ReportProgress("YOUR_ACHIEVEMENT_ID_1", 100.0, Reported);
                achievement1 = 1;
                PlayerPrefs.SetInt("achievement1", 1);
            }
        }

        if (achievement2 != 1) {
            if (achievementJump >= 20L) {
                Social.ReportProgress("YOUR_ACHIEVEMENT_ID_2", 100.0, Reported);
                achievement2 = 1;
                PlayerPrefs.SetInt("achievement2", 1);
            }
        }

        if (achievement3 != 1) {
            if (achievementHeartsUsed >= 5) {
                Social.ReportProgress("YOUR_ACHIEVEMENT_ID_3", 100.0, Reported);
                achievement3 = 1;
                PlayerPrefs.SetInt("achievement3", 1);
            }
        }
        
        if (achievement4 != 1) {
            if (achievementCoin >= 1000L) {
                Social.ReportProgress("YOUR_ACHIEVEMENT_ID_4", 100.0, Reported);
                achievement4 = 1;
                PlayerPrefs.SetInt("achievement4", 1);
            }
        }
        
        if (achievement5 != 1) {
            if (achievementScore >= 5000L) {
                Social.ReportProgress("YOUR_ACHIEVEMENT_ID_5", 100.0, Reported);
                achievement5 = 1;
                PlayerPrefs.SetInt("achievement5", 1);
            }
        }
        
        if (achievement6 != 1) {
            if (achievementHelmetsUse >= 5L) {
                Social.ReportProgress("YOUR_ACHIEVEMENT_ID_6", 100.0, Reported);
                achievement6 = 1;
                PlayerPrefs.SetInt("achievement6", 1);
            }
        }
        
        if (achievement7 != 1) {
            // The null check comes first because no mission may be active; an id of 24 or higher
            // completes the seventh achievement.
            if (MissionManager.Instance.CurrentMission != null) {
                if (MissionManager.Instance.CurrentMission.id >= 24) {
                    Social.ReportProgress("YOUR_ACHIEVEMENT_ID_7", 100.0, Reported);
                    achievement7 = 1;
                    PlayerPrefs.SetInt("achievement7", 1);
                }
            }
        }

    }

    /// <summary>
    /// Callback for every ReportProgress call; result is the platform's success flag and only
    /// decides which message is logged.
    /// </summary>
    private void Reported(bool result) {
        if (result) {
            Debug.Log("Report submission successful");
        }
        else {
            Debug.Log("Report submission failed");
        }
    
    }

}
