/// <summary>
/// Tracks whether a run is in progress, paused or over, and raises an event at each stage. Each
/// transition method sets the running and paused flags first and then raises its event, so handlers
/// already see the new state. Other managers read IsRunning to decide whether to write PlayerPrefs
/// right away or hold values in memory.
/// </summary>
public class GameStateManager : Core.Singleton<GameStateManager>
{
    public delegate void GameStages();

    public class InvalidStateException : System.Exception
    {
    }

    public event GameStages OnGameStart;

    public event GameStages OnGamePause;

    public event GameStages OnGameResume;

    public event GameStages OnGameEnd;

    public event GameStages OnScoreBoardDisplay;

    public event GameStages OnScoreBoardCloses;

    public event GameStages OnGameFirstLaunch;

    // Auto Power Up cost values
    public const int SHIELD_COST = 500;
    public const int HEAD_START_COST = 2500;

    private bool isRunning;

    private bool isPaused;

    private bool inTutorial;

    private bool inUiTutorial;

    private bool isMysteryBoxCollected;

    public bool InUiTutorial
    {
        get
        {
            return inUiTutorial;
        }
        set
        {
            inUiTutorial = value;
        }
    }

    public bool InTutorial
    {
        get
        {
            return inTutorial;
        }
    }

    public bool IsRunning
    {
        get
        {
            return isRunning;
        }
    }

    public bool IsPaused
    {
        get
        {
            return isPaused;
        }
    }

    public bool IsGameOver
    {
        get
        {
            // This is also true before the first GameStart, because both flags start out false.
            if (!isRunning && !isPaused)
            {
                return true;
            }
            return false;
        }
    }

    public bool IsMysteryBoxCollected
    {
        get
        {
            return isMysteryBoxCollected;
        }
        set
        {
            isMysteryBoxCollected = value;
        }
    }

    /// <summary>
    /// The tutorial methods only toggle the flag and raise no event.
    /// </summary>
    public void TutorialStart()
    {
        inTutorial = true;
    }

    public void TutorialEnd()
    {
        inTutorial = false;
    }

    public void GameStart()
    {
        isRunning = true;
        isPaused = false;

        // The null check skips raising the event when no handler has subscribed.
        if (OnGameStart != null) OnGameStart();
    }

    public void GamePause()
    {
        isRunning = false;
        isPaused = true;

        if (OnGamePause != null) OnGamePause();
    }

    public void GameResume()
    {
        isRunning = true;
        isPaused = false;

        if (OnGameResume != null) OnGameResume();
    }

    public void GameEnd()
    {
        isRunning = false;
        isPaused = false;

        if (OnGameEnd != null) OnGameEnd();
    }

    /// <summary>
    /// Raises its event only; the running and paused flags are left unchanged.
    /// </summary>
    public void ScoreBoardDisplay()
    {
        if (OnScoreBoardDisplay != null) OnScoreBoardDisplay();
    }

    public void ScoreBoardCloses()
    {
        if (OnScoreBoardCloses != null) OnScoreBoardCloses();
    }
}
