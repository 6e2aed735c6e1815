/*
 * Keeps lifetime play statistics and per-run counters, stored in PlayerPrefs as strings. OnEnable
 * loads the values. Most setters write straight to PlayerPrefs only when no run is in progress;
 * during a run the values stay in memory until WriteToPlayerPrefs runs on pause, game end, quit or
 * destroy. Start subscribes to GameStateManager's events, and OnGameStart zeroes the single-run
 * counters. A higher score notifies MissionManager and raises OnHighScore, while a lower or equal
 * score throws.
 */
using UnityEngine;
using System;

public class Metrics : Core.Singleton<Metrics>
{
    /// <summary>
    /// The HighScore setter throws this when the new value is not above the stored one.
    /// </summary>
    public class NotHighScoreException : Exception
    { }

    public delegate void GenericEvent();

    /// <summary>
    /// This event is fired when new HighScore is achieved
    /// </summary>
    public event GenericEvent OnHighScore;

    private const long INITIAL_COINS_COLLECTED = 0;
    private const ulong INITIAL_HIGH_SCORE = 0;

    /// <summary>
    /// Raising this number makes Awake treat existing installs as a first launch again, which
    /// resets coins collected and the high score.
    /// </summary>
    private int version = 1;

    /// <summary>
    /// These are kept as strings because PlayerPrefs holds only int, float and string values, and
    /// these fields are long, ulong or double.
    /// </summary>
    private long coinsCollected;
    private long coinsPlaced;
    private long coinsPicked;
    private double runTime;
    private ulong highScore;

    private long totalRuns;

    private long helmetsBought;
    private long helmetsUsed;

    private DateTime lastCashPurchaseAt;
    private string iapsBought = string.Empty;

    // Single Run Metrics
    private long oneTimeCoinsCollected;
    /// <summary>
    /// The single-run counters are never written to PlayerPrefs, and OnGameStart resets them at the
    /// start of each run.
    /// </summary>
    private long oneTimeHeartsCollected;
    private long oneTimeMagnetsCollected;
    private long oneTimeFlyOversTaken;

    private class PlayerPrefsStrings
    {
        public const string COINS_COLLECTED = "Metrics.CoinsCollected";
        public const string COINS_PLACED = "Metrics.CoinsPlaced";
        public const string COINS_PICKED="Metrics.CoinsPicked";
        public const string RUN_TIME = "Metrics.RunTime";
        public const string HIGH_SCORE = "Metrics.HighScore";

        public const string TOTAL_RUNS = "Metrics.TotalRuns";

        public const string HELMETS_BOUGHT = "Metrics.HelmetsBought";
        public const string HELMETS_USED = "Metrics.HelmetsUsed";

        public const string LAST_CASH_PURCHASE_AT = "Metrics.LastCashPurchaseAt";
        public const string IAPS_BOUGHT = "Metrics.IAPSBought";
    }

    private void Awake()
    {
        // A missing key reads as 0, which is below version 1, so a fresh install runs
        // OnGameFirstLaunch once.
        if (PlayerPrefs.GetInt("Metrics.Installed", 0) < version)
        {
            OnGameFirstLaunch();
            PlayerPrefs.SetInt("Metrics.Installed", version);
        }
    }

    private void OnEnable()
    {
        // Unity calls OnEnable after Awake on the same object, so these reads see the values
        // OnGameFirstLaunch has just written.
        coinsCollected = Convert.ToInt64(PlayerPrefs.GetString(PlayerPrefsStrings.COINS_COLLECTED, "0"));
        coinsPlaced = Convert.ToInt64(PlayerPrefs.GetString(PlayerPrefsStrings.COINS_PLACED, "0"));
        coinsPicked = Convert.ToInt64(PlayerPrefs.GetString(PlayerPrefsStrings.COINS_PICKED, "0"));
        runTime = Convert.ToDouble(PlayerPrefs.GetString(PlayerPrefsStrings.RUN_TIME, "0.0"));
        highScore = Convert.ToUInt64(PlayerPrefs.GetString(PlayerPrefsStrings.HIGH_SCORE, "0"));
        totalRuns = Convert.ToInt64(PlayerPrefs.GetString(PlayerPrefsStrings.TOTAL_RUNS, "0"));
        helmetsBought = Convert.ToInt64(PlayerPrefs.GetString(PlayerPrefsStrings.HELMETS_BOUGHT, "0"));
        helmetsUsed = Convert.ToInt64(PlayerPrefs.GetString(PlayerPrefsStrings.HELMETS_USED, "0"));
        // With no stored time this starts at the current UTC time, read as ticks in the same form
        // WriteToPlayerPrefs uses.
        lastCashPurchaseAt = new DateTime(Convert.ToInt64(PlayerPrefs.GetString(PlayerPrefsStrings.LAST_CASH_PURCHASE_AT, DateTime.UtcNow.Ticks.ToString())));
        // No default is given, so a missing key reads as an empty string.
        iapsBought = PlayerPrefs.GetString(PlayerPrefsStrings.IAPS_BOUGHT);
    }

    private void Start()
    {
        // Run events drive saving: pause and end write every stored value, and start clears the
        // single-run counters.
        GameStateManager.Instance.OnGameStart += OnGameStart;
        GameStateManager.Instance.OnGamePause += OnGamePause;
        GameStateManager.Instance.OnGameResume += OnGameResume;
        GameStateManager.Instance.OnGameEnd += OnGameEnd;
    }

    private void OnDestroy()
    {
        // Writing again on destroy covers values changed after the last pause or game end.
        WriteToPlayerPrefs();
    }

    private void WriteToPlayerPrefs()
    {
        // These calls only set the keys; nothing here calls PlayerPrefs.Save.
        PlayerPrefs.SetString(PlayerPrefsStrings.COINS_COLLECTED, coinsCollected.ToString());
        PlayerPrefs.SetString(PlayerPrefsStrings.COINS_PLACED, coinsPlaced.ToString());
        PlayerPrefs.SetString(PlayerPrefsStrings.COINS_PICKED, coinsPicked.ToString());
        PlayerPrefs.SetString(PlayerPrefsStrings.RUN_TIME, runTime.ToString());
        PlayerPrefs.SetString(PlayerPrefsStrings.HIGH_SCORE, highScore.ToString());
        PlayerPrefs.SetString(PlayerPrefsStrings.TOTAL_RUNS, totalRuns.ToString());
        PlayerPrefs.SetString(PlayerPrefsStrings.HELMETS_BOUGHT, helmetsBought.ToString());
        PlayerPrefs.SetString(PlayerPrefsStrings.HELMETS_USED, helmetsUsed.ToString());
        // The time is saved as ticks so that OnEnable can rebuild the DateTime.
        PlayerPrefs.SetString(PlayerPrefsStrings.LAST_CASH_PURCHASE_AT, lastCashPurchaseAt.Ticks.ToString());
        PlayerPrefs.SetString(PlayerPrefsStrings.IAPS_BOUGHT, iapsBought);
    }

    //===============================================
    //=================Life Time Metrics=============
    //===============================================
    /// <summary>
    /// Records Life Time Coins Collected
    /// </summary>
    public long CoinsCollected
    {
        get
        {
            return coinsCollected;
        }
        set
        {
            coinsCollected = value;

            // While a run is active the new total stays in memory; for example, coins added
            // mid-run are written by OnGamePause or OnGameEnd.
            if (!GameStateManager.Instance.IsRunning)
            {
                PlayerPrefs.SetString(PlayerPrefsStrings.COINS_COLLECTED, coinsCollected.ToString());
            }
        }
    }

    /// <summary>
    /// Coins count placed for player to collect
    /// </summary>
    public long CoinsPlaced
    {
        get
        {
            return coinsPlaced;
        }
        set
        {
            coinsPlaced = value;
            if (!GameStateManager.Instance.IsRunning)
            {
                PlayerPrefs.SetString(PlayerPrefsStrings.COINS_PLACED, coinsPlaced.ToString());
            }
        }
    }

    /// <summary>
    /// Coins count picked by players
    /// </summary>
    public long CoinsPicked
    {
        get
        {
            return coinsPicked;
        }
        set
        {
            coinsPicked = value;
            if(!GameStateManager.Instance.IsRunning)
            {
                PlayerPrefs.SetString(PlayerPrefsStrings.COINS_PICKED, coinsPicked.ToString());
            }
        }
    }

    /// <summary>
    /// Records Life Time Run Time Seconds
    /// </summary>
    public double RunTime
    {
        get
        {
            return runTime;
        }
        set
        {
            runTime = value;

            if (!GameStateManager.Instance.IsRunning)
            {
                PlayerPrefs.SetString(PlayerPrefsStrings.RUN_TIME, runTime.ToString());
            }
        }
    }

    /// <summary>
    /// Records Life Time HighScore
    /// </summary>
    public ulong HighScore
    {
        get
        {
            return highScore;
        }
        set
        {
            // Only a strictly greater score is accepted, and an equal score also throws, so
            // callers must compare first or catch NotHighScoreException.
            if (value > highScore)
            {
                // MissionManager is told first, then the new value is stored and OnHighScore is
                // raised.
                MissionManager.Instance.TrackNewHighScore(1);
                highScore = value;
                if (OnHighScore != null)
                {
                    OnHighScore();
                }
            }
            else
            {
                throw new NotHighScoreException();
            }

            // This line is reached only when the score was accepted, because the else branch
            // throws.
            if (!GameStateManager.Instance.IsRunning)
            {
                PlayerPrefs.SetString(PlayerPrefsStrings.HIGH_SCORE, highScore.ToString());
            }
        }
    }

    public long TotalRuns
    {
        get
        {
            return totalRuns;
        }
        set
        {
            totalRuns = value;
            if (!GameStateManager.Instance.IsRunning)
            {
                PlayerPrefs.SetString(PlayerPrefsStrings.TOTAL_RUNS, totalRuns.ToString());
            }
        }
    }

    /// <summary>
    /// HelmetManager.BuyHelmet adds one to this count for each purchase.
    /// </summary>
    public long HelmetsBought
    {
        get
        {
            return helmetsBought;
        }
        set
        {
            helmetsBought = value;
            if(!GameStateManager.Instance.IsRunning)
            {
                PlayerPrefs.SetString(PlayerPrefsStrings.HELMETS_BOUGHT, helmetsBought.ToString());
            }
        }
    }

    public long HelmetsUsed
    {
        get
        {
            return helmetsUsed;
        }
        set
        {
            helmetsUsed = value;
            if(!GameStateManager.Instance.IsRunning)
            {
                PlayerPrefs.SetString(PlayerPrefsStrings.HELMETS_USED, helmetsUsed.ToString());
            }
        }
    }

    /// <summary>
    /// This is read-only from outside; only UpdateCashPurchase changes it.
    /// </summary>
    public DateTime LastCashPurchaseAt
    {
        get
        {
            return lastCashPurchaseAt;
        }
    }

    public string IAPSBought
    {
        get
        {
            return iapsBought;
        }
    }

    /// <summary>
    /// Appends the product name with a trailing comma and records the time; for example, "a,"
    /// followed by "b" gives "a,b,". Neither value is written until WriteToPlayerPrefs runs.
    /// </summary>
    public void UpdateCashPurchase(string iapBought)
    {
        iapsBought += (iapBought + ",");
        lastCashPurchaseAt = DateTime.UtcNow;
    }

    // Single Run Metrics
    public long OneTimeCoinsCollected
    {
        get
        {
            return oneTimeCoinsCollected;
        }
        set
        {
            oneTimeCoinsCollected = value;
        }
    }

    public long OneTimeHeartsCollected
    {
        get
        {
            return oneTimeHeartsCollected;
        }
        set
        {
            oneTimeHeartsCollected = value;
        }
    }

    public long OneTimeMagnetsCollected
    {
        get
        {
            return oneTimeMagnetsCollected;
        }
        set
        {
            oneTimeMagnetsCollected = value;
        }
    }
    
    public long OneTimeFlyOversTaken
    {
        get
        {
            return oneTimeFlyOversTaken;
        }
        set
        {
            oneTimeFlyOversTaken = value;
        }
    }

    //====================GAME EVENTS================

    void OnGameStart()
    {
        // Only the four single-run counters are reset, and lifetime totals carry on across runs.
        oneTimeCoinsCollected = 0;
        oneTimeHeartsCollected = 0;
        oneTimeMagnetsCollected = 0;
        oneTimeFlyOversTaken = 0;
    }

    /// <summary>
    /// GamePause has already cleared IsRunning when this runs, and the write covers the values held
    /// in memory during the run.
    /// </summary>
    void OnGamePause()
    {
        WriteToPlayerPrefs();
    }

    /// <summary>
    /// Nothing needs to happen here; setters go back to holding values in memory because IsRunning
    /// is true again.
    /// </summary>
    void OnGameResume()
    {
    }

    void OnGameEnd()
    {
        WriteToPlayerPrefs();
    }

    void OnApplicationQuit()
    {
        WriteToPlayerPrefs();
    }

    /// <summary>
    /// This method is public and can be called later. It resets only coins collected and the high
    /// score, both in PlayerPrefs and in memory, and leaves the other statistics untouched.
    /// </summary>
    public void OnGameFirstLaunch()
    {
        PlayerPrefs.SetString(PlayerPrefsStrings.COINS_COLLECTED, INITIAL_COINS_COLLECTED.ToString());
        coinsCollected = INITIAL_COINS_COLLECTED;

        PlayerPrefs.SetString(PlayerPrefsStrings.HIGH_SCORE, INITIAL_HIGH_SCORE.ToString());
        highScore = INITIAL_HIGH_SCORE;
    }
}
