/*
 * Holds the tuning for a run: global coin, heart and mystery box settings, plus parallel per-level
 * lists (speed, distance, combo range, power-up and pickup chances and counts), all persisted in
 * PlayerPrefs. On Start it loads from PlayerPrefs and subscribes to game start and end, and on a
 * new install it writes seven built-in levels. During a run, MoveToNextLevel fires the end and
 * start events around a zero-based level index that stops at the last level, and a game start
 * resets that index. Remote config enters through UpdateLevelDetails, which parses '/'-separated
 * "TAG:value" strings straight into PlayerPrefs. The in-memory lists see those values only after
 * OnScoreBoardDisplay reloads them, which RideIndiaConfig.ApplyUpdate calls last.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Core;
using Parse;

public class LevelManager : Singleton<LevelManager>
{
    /// <summary>
    /// Key names for persisted tuning values. Per-level keys are built as "Level" + number +
    /// suffix, for example "Level3Speed".
    /// </summary>
    private class PlayerPrefsStrings
    {
        /// <summary>
        /// A global key with no level prefix: UpdateLevelDetails and WriteToPlayerPrefs write it,
        /// and LoadFromPlayerPrefs reads it to decide how many entries each per-level list gets.
        /// </summary>
        public const string LEVEL_COUNT = "LevelCount";

        /// <summary>
        /// These coin keys are global; the suffixes below are per-level and take effect only once
        /// prefixed with "Level" plus a number.
        /// </summary>
        public const string COIN_FACTOR = "CoinFactor";
        public const string COIN_PROBABILITY_BETWEEN_OBSTACLES = "CoinProbabilityBetweenObstacles";
        public const string COIN_PROBABILITY_OBSTACLES = "CoinProbabilityObstacles";
        public const string COIN_SPACING = "CoinSpacing";

        public const string SPEED = "Speed";
        public const string DISTANCE = "Distance";
        public const string COMBO_SUBSET_START = "ComboSubsetStart";
        public const string COMBO_SUBSET_END = "ComboSubsetEnd";
        public const string SKYDRIVE_PROBABILITY = "SkyDriveProbability";
        public const string MAGNET_PROBABILITY = "MagnetProbability";
        public const string POWERUP_COUNT = "PowerUPCount";
        public const string SKYDRIVE_COUNT = "SkyDriveCount";

        public const string HEART_PROBABILITY = "HeartProbability";
        public const string HEART_COUNT = "HeartCount";

        public const string MYSTERYBOX_PROBABILITY = "MysteryBoxProbability";
        public const string MYSTERYBOX_COUNT = "MysteryBoxCount";
    }

    /// <summary>
    /// OnLevelEnd fires before the index advances and OnLevelStart fires after it.
    /// </summary>
    public delegate void LevelStages();
    /// <summary>
    /// Besides MoveToNextLevel, OnGameStart also raises this for level 0, without a preceding
    /// OnLevelEnd.
    /// </summary>
    public event LevelStages OnLevelStart;
    public event LevelStages OnLevelEnd;

    /// <summary>
    /// A zero-based index into every per-level list. MoveToNextLevel keeps it below levels, and
    /// game start, game end and first launch reset it to 0.
    /// </summary>
    int currentLevelIndex;
    /// <summary>
    /// The number of levels. LoadFromPlayerPrefs rebuilds each per-level list with this many
    /// entries, and WriteToPlayerPrefs writes this many.
    /// </summary>
    int levels;
    double time;

    /// <summary>
    /// These initialisers hold only until Start, where LoadFromPlayerPrefs overwrites every one of
    /// them from PlayerPrefs.
    /// </summary>
    float coinProbabilityBetweenObstacles = 1, coinProbabilityObstacles = 1;
    int coinFactor = 5, coinSpacing = 10, heartCount = 1, mysteryBoxCount = 1;

    /// <summary>
    /// The per-level lists are parallel and indexed by currentLevelIndex. They are cleared and
    /// refilled in place, never replaced, so a reference obtained from a getter keeps seeing the
    /// reloaded data.
    /// </summary>
    List<float> speed = new List<float>();
    List<float> distance = new List<float>();
    List<int> comboSubsetStart = new List<int>();
    List<int> comboSubsetEnd = new List<int>();
    List<float> skyDriveProbability = new List<float>();
    List<float> magnetProbability = new List<float>();
    List<int> powerUpCount = new List<int>();
    List<int> skyDriveCount = new List<int>();
    List<float> heartProbability = new List<float>();
    List<float> mysteryBoxProbability = new List<float>();

    void Awake()
    {
        // Awake runs before Start, so the index and time are at zero before any level data is
        // loaded.
        currentLevelIndex = 0;
        time = 0;
    }

    // Use this for initialization
    void Start()
    {
        // This runs before the first-launch check. On a new install it reads empty prefs, with a
        // level count of 0, and the defaults are then set by OnGameFirstLaunch.
        LoadFromPlayerPrefs();

        // This needs the GameStateManager instance to exist by the time this Start runs. The
        // handlers reset the level index for each game.
        Singleton<GameStateManager>.Instance.OnGameStart += OnGameStart;
        Singleton<GameStateManager>.Instance.OnGameEnd += OnGameEnd;

        if (PlayerPrefs.GetInt("LevelManager.Installed", 0) == 0)
        {
            // This replaces whatever LoadFromPlayerPrefs just read (all zeros and empty lists on a
            // new install) with the defaults and persists them.
            OnGameFirstLaunch();
            PlayerPrefs.SetInt("LevelManager.Installed", 1);
        }
    }

    /// <summary>
    /// Each tuning setter always updates the in-memory value, but writes to PlayerPrefs only when
    /// no game is running, so a change made during a run is not persisted.
    /// </summary>
    public float CoinProbabilityBetweenObstacles
    {
        get { return coinProbabilityBetweenObstacles; }
        set
        {
            coinProbabilityBetweenObstacles = value;
            if (!Singleton<GameStateManager>.Instance.IsRunning)
            {
                PlayerPrefs.SetFloat(PlayerPrefsStrings.COIN_PROBABILITY_BETWEEN_OBSTACLES, value);
            }
        }
    }

    public float CoinProbabilityObstacles
    {
        get { return coinProbabilityObstacles; }
        set
        {
            coinProbabilityObstacles = value;
            if (!Singleton<GameStateManager>.Instance.IsRunning)
            {
                PlayerPrefs.SetFloat(PlayerPrefsStrings.COIN_PROBABILITY_OBSTACLES, value);
            }

        }
    }

    public int CoinFactor
    {
        get { return coinFactor; }
        set
        {
            coinFactor = value;
            if (!Singleton<GameStateManager>.Instance.IsRunning)
            {
                PlayerPrefs.SetInt(PlayerPrefsStrings.COIN_FACTOR, value);
            }
        }
    }

    public int CoinSpacing
    {
        get { return coinSpacing; }
        set
        {
            coinSpacing = value;
            if (!Singleton<GameStateManager>.Instance.IsRunning)
            {
                PlayerPrefs.SetInt(PlayerPrefsStrings.COIN_SPACING, value);
            }
        }
    }

    public int HeartCount
    {
        get { return heartCount; }
        set
        {
            heartCount = value;
            if (!Singleton<GameStateManager>.Instance.IsRunning)
            {
                PlayerPrefs.SetInt(PlayerPrefsStrings.HEART_COUNT, value);
            }
        }
    }

    public int MysteryBoxCount
    {
        get { return mysteryBoxCount; }
        set
        {
            mysteryBoxCount = value;
            if (!Singleton<GameStateManager>.Instance.IsRunning)
            {
                PlayerPrefs.SetInt(PlayerPrefsStrings.MYSTERYBOX_COUNT, value);
            }
        }
    }

    public float Level1Speed
    {
        // This reads the first entry directly, so it throws while the speed list is empty, for
        // example when the stored level count is 0.
        get { return speed[0]; }
    }

    public int Levels
    {
        get { return levels; }
    }

    public int CurrentLevelIndex
    {
        get { return currentLevelIndex; }
    }

    public List<int> PowerUpCount
    {
        get { return powerUpCount; }
    }

    public List<int> SkyDriveCount
    {
        get { return skyDriveCount; }
    }

    public List<float> SkyDriveProbability
    {
        get { return skyDriveProbability; }
    }

    public List<float> MagnetProbability
    {
        get { return magnetProbability; }
    }

    public List<float> Speed
    {
        get { return speed; }
    }

    public List<float> Distance
    {
        get { return distance; }
    }

    public double Time
    {
        // The value is recomputed from the current level on every read, so it changes when
        // MoveToNextLevel advances the index.
        get { return CalculateLevelTime(); }
    }

    public List<int> ComboSubsetStart
    {
        get { return comboSubsetStart; }
    }

    public List<int> ComboSubsetEnd
    {
        get { return comboSubsetEnd; }
    }

    public List<float> HeartProbability
    {
        get { return heartProbability; }
    }

    public List<float> MysteryBoxProbability
    {
        get { return mysteryBoxProbability; }
    }

    public void MoveToNextLevel() //stepper function
    {
        if (OnLevelEnd != null)
        {
            OnLevelEnd();
        }

        // The index stops at levels - 1, so after the last level the same level starts again.
        if (currentLevelIndex + 1 < levels)
        {
            currentLevelIndex++;
        }

        if (OnLevelStart != null)
        {
            OnLevelStart();
        }
    }

    public void OnScoreBoardDisplay()
    {
        // Reloads all tuning from PlayerPrefs. This is how values that UpdateLevelDetails and the
        // setters wrote reach the in-memory lists and fields.
        LoadFromPlayerPrefs();
    }

    /// <summary>
    /// This writes the built-in seven-level defaults. WriteToPlayerPrefs stores only the first
    /// `levels` entries of each list.
    /// </summary>
    public void OnGameFirstLaunch()
    {
        // Heart and mystery box counts are not set here, so they keep what LoadFromPlayerPrefs
        // gave them, which is 1 on a new install.
        currentLevelIndex = 0;

        levels = 7;
        coinFactor = 5;

        coinProbabilityBetweenObstacles = 1;
        coinProbabilityObstacles = 1;

        coinSpacing = 10;

        // Entry i is the value for level i + 1, so level 1 runs at 2.1 and level 7 at 3.5.
        speed.Clear();
        speed.Add(2.1f);
        speed.Add(2.1f);
        speed.Add(2.4f);
        speed.Add(2.7f);
        speed.Add(3);
        speed.Add(3.3f);
        speed.Add(3.5f);

        distance.Clear();
        distance.Add(20);
        distance.Add(30);
        distance.Add(100);
        distance.Add(100);
        distance.Add(100);
        distance.Add(100);
        distance.Add(100);

        // Each start and end pair bounds the combo range for a level, for example 1 to 9 for level
        // 1 and 11 to 30 for level 2.
        comboSubsetStart.Clear();
        comboSubsetStart.Add(1);
        comboSubsetStart.Add(11);
        comboSubsetStart.Add(11);
        comboSubsetStart.Add(11);
        comboSubsetStart.Add(1);
        comboSubsetStart.Add(11);
        comboSubsetStart.Add(11);

        comboSubsetEnd.Clear();
        comboSubsetEnd.Add(9);
        comboSubsetEnd.Add(30);
        comboSubsetEnd.Add(30);
        comboSubsetEnd.Add(30);
        comboSubsetEnd.Add(30);
        comboSubsetEnd.Add(30);
        comboSubsetEnd.Add(30);
        comboSubsetEnd.Add(30);

        skyDriveCount.Clear();
        skyDriveCount.Add(2);
        skyDriveCount.Add(2);
        skyDriveCount.Add(2);
        skyDriveCount.Add(2);
        skyDriveCount.Add(2);
        skyDriveCount.Add(2);
        skyDriveCount.Add(2);
        skyDriveCount.Add(2);

        powerUpCount.Clear();
        powerUpCount.Add(1);
        powerUpCount.Add(3);
        powerUpCount.Add(2);
        powerUpCount.Add(4);
        powerUpCount.Add(3);
        powerUpCount.Add(4);
        powerUpCount.Add(5);

        skyDriveProbability.Clear();
        skyDriveProbability.Add(0);
        skyDriveProbability.Add(0);
        skyDriveProbability.Add(0);
        skyDriveProbability.Add(0);
        skyDriveProbability.Add(0);
        skyDriveProbability.Add(0);
        skyDriveProbability.Add(0);
        skyDriveProbability.Add(0);

        magnetProbability.Clear();
        magnetProbability.Add(0.8f);
        magnetProbability.Add(0.8f);
        magnetProbability.Add(0.8f);
        magnetProbability.Add(0.8f);
        magnetProbability.Add(0.8f);
        magnetProbability.Add(0.8f);
        magnetProbability.Add(0.8f);
        magnetProbability.Add(0.8f);

        heartProbability.Clear();
        heartProbability.Add(0.1f);
        heartProbability.Add(0.1f);
        heartProbability.Add(0.1f);
        heartProbability.Add(0.1f);
        heartProbability.Add(0.1f);
        heartProbability.Add(0.1f);
        heartProbability.Add(0.1f);
        heartProbability.Add(0.1f);

        mysteryBoxProbability.Clear();
        mysteryBoxProbability.Add(0.1f);
        mysteryBoxProbability.Add(0.1f);
        mysteryBoxProbability.Add(0.1f);
        mysteryBoxProbability.Add(0.1f);
        mysteryBoxProbability.Add(0.1f);
        mysteryBoxProbability.Add(0.1f);
        mysteryBoxProbability.Add(0.1f);
        mysteryBoxProbability.Add(0.1f);

        // This writes the defaults along with LEVEL_COUNT = 7 and saves, so the next
        // LoadFromPlayerPrefs rebuilds the same seven levels.
        WriteToPlayerPrefs();
        PlayerPrefs.SetInt("LevelDataInitialised", 1);
    }

    private void OnGameStart()
    {
        // The index restarts at level 0 on each new game, before listeners are told the level has
        // started.
        currentLevelIndex = 0;
        time = 0;

        if (OnLevelStart != null)
        {
            OnLevelStart();
        }
    }

    private void OnGameEnd()
    {
        // Only the index is reset here, and no level event fires when a game ends.
        currentLevelIndex = 0;
    }

    /// <summary>
    /// Missing keys read as 0, the heart and mystery box counts as 1. Every per-level list is
    /// rebuilt with exactly LEVEL_COUNT entries, so indexing past that count throws.
    /// </summary>
    private void LoadFromPlayerPrefs()
    {
        // No default is passed for these keys, so on a new install coinFactor and coinSpacing read
        // as 0 rather than the field initialisers 5 and 10.
        coinFactor = PlayerPrefs.GetInt(PlayerPrefsStrings.COIN_FACTOR);
        coinProbabilityBetweenObstacles = PlayerPrefs.GetFloat(PlayerPrefsStrings.COIN_PROBABILITY_BETWEEN_OBSTACLES);
        coinProbabilityObstacles = PlayerPrefs.GetFloat(PlayerPrefsStrings.COIN_PROBABILITY_OBSTACLES);
        coinSpacing = PlayerPrefs.GetInt(PlayerPrefsStrings.COIN_SPACING);

        levels = PlayerPrefs.GetInt(PlayerPrefsStrings.LEVEL_COUNT);
        heartCount = PlayerPrefs.GetInt(PlayerPrefsStrings.HEART_COUNT, 1);
        mysteryBoxCount = PlayerPrefs.GetInt(PlayerPrefsStrings.MYSTERYBOX_COUNT, 1);

        speed.Clear();
        distance.Clear();
        comboSubsetStart.Clear();
        comboSubsetEnd.Clear();
        skyDriveProbability.Clear();
        magnetProbability.Clear();
        powerUpCount.Clear();
        skyDriveCount.Clear();
        heartProbability.Clear();
        mysteryBoxProbability.Clear();

        // Levels are numbered from 1 in the keys, so index 0 maps to "Level1...".
        for (int i = 0; i < levels; i++)
        {
            speed.Add(PlayerPrefs.GetFloat("Level" + (i + 1).ToString() + PlayerPrefsStrings.SPEED));
            distance.Add(PlayerPrefs.GetFloat("Level" + (i + 1).ToString() + PlayerPrefsStrings.DISTANCE));
            comboSubsetStart.Add(PlayerPrefs.GetInt("Level" + (i + 1).ToString() + PlayerPrefsStrings.COMBO_SUBSET_START));
            comboSubsetEnd.Add(PlayerPrefs.GetInt("Level" + (i + 1).ToString() + PlayerPrefsStrings.COMBO_SUBSET_END));
            skyDriveProbability.Add(PlayerPrefs.GetFloat("Level" + (i + 1).ToString() + PlayerPrefsStrings.SKYDRIVE_PROBABILITY));
            magnetProbability.Add(PlayerPrefs.GetFloat("Level" + (i + 1).ToString() + PlayerPrefsStrings.MAGNET_PROBABILITY));
            powerUpCount.Add(PlayerPrefs.GetInt("Level" + (i + 1).ToString() + PlayerPrefsStrings.POWERUP_COUNT));
            skyDriveCount.Add(PlayerPrefs.GetInt("Level" + (i + 1).ToString() + PlayerPrefsStrings.SKYDRIVE_COUNT));
            heartProbability.Add(PlayerPrefs.GetFloat("Level" + (i + 1).ToString() + PlayerPrefsStrings.HEART_PROBABILITY));
            mysteryBoxProbability.Add(PlayerPrefs.GetFloat("Level" + (i + 1).ToString() + PlayerPrefsStrings.MYSTERYBOX_PROBABILITY));
        }
    }
    /// <summary>
    /// For example, distance 20, speed 2.1, two sky drives and a power-up duration of 5 give
    /// 20*2.1*40 + 2*(5*4*40 + 200) = 1680 + 2000 = 3680.
    /// </summary>
    double CalculateLevelTime()
    {
        // Every list is read at CurrentLevelIndex, so all three must have an entry there or this
        // throws. The sky drive duration comes from PowerUpManager's entry for its SkyDrive
        // power-up.
        return Distance[CurrentLevelIndex] * Speed[CurrentLevelIndex] * 40
            + SkyDriveCount[CurrentLevelIndex] *
              (Singleton<PowerUpManager>.Instance[Singleton<PowerUpManager>.Instance.SkyDrive].Duration * 4 * 40 + 200);
    }

    private void WriteToPlayerPrefs()
    {
        // This uses the same key scheme that LoadFromPlayerPrefs reads, so a write followed by a
        // load restores the same global values and the first `levels` entries.
        PlayerPrefs.SetInt(PlayerPrefsStrings.COIN_FACTOR, coinFactor);
        PlayerPrefs.SetFloat(PlayerPrefsStrings.COIN_PROBABILITY_BETWEEN_OBSTACLES, coinProbabilityBetweenObstacles);
        PlayerPrefs.SetFloat(PlayerPrefsStrings.COIN_PROBABILITY_OBSTACLES, coinProbabilityObstacles);
        PlayerPrefs.SetInt(PlayerPrefsStrings.COIN_SPACING, coinSpacing);

        PlayerPrefs.SetInt(PlayerPrefsStrings.HEART_COUNT, heartCount);

        PlayerPrefs.SetInt(PlayerPrefsStrings.LEVEL_COUNT, levels);

        for (int i = 0; i < levels; i++)
        {
            // Each list is indexed from 0 to levels - 1, so a list shorter than levels throws here
            // partway through the writes.
            PlayerPrefs.SetFloat("Level" + (i + 1).ToString() + PlayerPrefsStrings.SPEED, speed[i]);
            PlayerPrefs.SetFloat("Level" + (i + 1).ToString() + PlayerPrefsStrings.DISTANCE, distance[i]);
            PlayerPrefs.SetInt("Level" + (i + 1).ToString() + PlayerPrefsStrings.COMBO_SUBSET_START, comboSubsetStart[i]);
            PlayerPrefs.SetInt("Level" + (i + 1).ToString() + PlayerPrefsStrings.COMBO_SUBSET_END, comboSubsetEnd[i]);
            PlayerPrefs.SetFloat("Level" + (i + 1).ToString() + PlayerPrefsStrings.SKYDRIVE_PROBABILITY, skyDriveProbability[i]);
            PlayerPrefs.SetFloat("Level" + (i + 1).ToString() + PlayerPrefsStrings.MAGNET_PROBABILITY, magnetProbability[i]);
            PlayerPrefs.SetInt("Level" + (i + 1).ToString() + PlayerPrefsStrings.POWERUP_COUNT, powerUpCount[i]);
            PlayerPrefs.SetInt("Level" + (i + 1).ToString() + PlayerPrefsStrings.SKYDRIVE_COUNT, skyDriveCount[i]);
            PlayerPrefs.SetFloat("Level" + (i + 1).ToString() + PlayerPrefsStrings.HEART_PROBABILITY, heartProbability[i]);
            PlayerPrefs.SetFloat("Level" + (i + 1).ToString() + PlayerPrefsStrings.MYSTERYBOX_PROBABILITY, mysteryBoxProbability[i]);
        }

        // Save flushes the SetInt and SetFloat calls above to disk so that they survive a restart.
        PlayerPrefs.Save();
    }

    public void UpdateLevelDetails(ParseConfig gameConfig)
    {
        if (gameConfig == null)
        {
            // The null check runs first so that a missing config fails with a clear argument
            // exception instead of inside Get.
            throw new System.ArgumentNullException("gameConfig");
        }

        // This local shadows the levels field, so the field and the in-memory lists keep their old
        // size here.
        var levels = gameConfig.Get<Dictionary<string, System.Object>>("Levels");
        var numberOfLevels = 0;

        // The level count comes from the number of keys in the Levels map. The map keys must look
        // like "Level1" so that the saved keys match the ones LoadFromPlayerPrefs reads.
        PlayerPrefs.SetInt(PlayerPrefsStrings.LEVEL_COUNT, levels.Count);

        string[] levelsName = new string[levels.Count];
        foreach (var level in levels.Keys)
        {
            // Each map value is a '/'-separated string. For example, "S:2.1/D:20/SKY:2" under key
            // "Level1" becomes three segments.
            levelsName[numberOfLevels] = GetString(gameConfig, "Levels", level);
            // The map key itself is passed as the PlayerPrefs key prefix, so "Level1" with "SKY:2"
            // stores Level1SkyDriveCount = 2.
            SaveLevelInfo(GetStringArray(levelsName[numberOfLevels]), level);
            numberOfLevels++;
        }

        // Only PlayerPrefs change here. The in-memory lists stay as they were until
        // LoadFromPlayerPrefs runs again.
        PlayerPrefs.Save();
    }

    private string[] GetStringArray(string name)
    {
        // An empty string yields an empty array, so SaveLevelInfo loops zero times and that
        // level's prefs keep their previous values. A null name throws on Equals.
        if (!name.Equals(string.Empty))
        {
            // A trailing '/' produces a final empty segment, which SaveLevelInfo skips.
            string[] levelString = name.Split('/');
            return levelString;
        }
        return new string[0];
    }

    private string GetString(ParseConfig gameConfig, string mapName, string field)
    {
        // A missing field gives null, which passes through the cast. A non-string value makes the
        // cast throw.
        return ((string)GetFieldValue(gameConfig, mapName, field));
    }

    /// <summary>
    /// Each segment is "TAG:value", or "C:start:end" for the combo range. Empty segments, such as
    /// one after a trailing '/', are skipped. Unknown tags are ignored. A segment with too few
    /// parts or a bad number throws.
    /// </summary>
    private void SaveLevelInfo(string[] levelInfo, string level)
    {
        for (int i = 0; i < levelInfo.Length; i++)
        {
            if (!levelInfo[i].Equals(string.Empty))
            {
                // For "C:11:30" this gives {"C", "11", "30"}, and for "MAG:0.8" it gives {"MAG",
                // "0.8"}.
                var levelArray = levelInfo[i].Split(':');
                if (levelArray[0] == "C")
                {
                    // With level "Level2" and "C:11:30", Level2ComboSubsetStart becomes 11 and
                    // Level2ComboSubsetEnd becomes 30.
                    PlayerPrefs.SetInt(level + PlayerPrefsStrings.COMBO_SUBSET_START, System.Convert.ToInt32(levelArray[1]));
                    PlayerPrefs.SetInt(level + PlayerPrefsStrings.COMBO_SUBSET_END, System.Convert.ToInt32(levelArray[2]));
                }
                else if (levelArray[0] == "D")
                {
                    // Distance is parsed as an integer and then stored as a float, so a decimal
                    // distance throws.
                    PlayerPrefs.SetFloat(level + PlayerPrefsStrings.DISTANCE, int.Parse(levelArray[1]));
                }
                else if (levelArray[0] == "S")
                {
                    // The config writes decimals with a dot whatever the device's locale.
                    PlayerPrefs.SetFloat(level + PlayerPrefsStrings.SPEED, float.Parse(levelArray[1], CultureInfo.InvariantCulture));
                }
                else if (levelArray[0] == "SKY")
                {
                    // For "SKY:3" under "Level4", Level4SkyDriveCount becomes 3.
                    PlayerPrefs.SetInt(level + PlayerPrefsStrings.SKYDRIVE_COUNT, int.Parse(levelArray[1]));
                }
                else if (levelArray[0] == "POW")
                {
                    // This sets the per-level power-up count that LoadFromPlayerPrefs reads back
                    // into powerUpCount.
                    PlayerPrefs.SetInt(level + PlayerPrefsStrings.POWERUP_COUNT, int.Parse(levelArray[1]));
                }
                else if (levelArray[0] == "MAG")
                {
                    // Probabilities are parsed with the invariant culture, like speed, so "0.8"
                    // reads as 0.8 on any device locale.
                    PlayerPrefs.SetFloat(level + PlayerPrefsStrings.MAGNET_PROBABILITY, float.Parse(levelArray[1], CultureInfo.InvariantCulture));
                }
                else if (levelArray[0] == "HRT")
                {
                    PlayerPrefs.SetFloat(level + PlayerPrefsStrings.HEART_PROBABILITY, float.Parse(levelArray[1], CultureInfo.InvariantCulture));
                }
                else if (levelArray[0] == "MST")
                {
                    PlayerPrefs.SetFloat(level + PlayerPrefsStrings.MYSTERYBOX_PROBABILITY, float.Parse(levelArray[1], CultureInfo.InvariantCulture));
                }
            }
        }
    }

    private object GetFieldValue(ParseConfig gameConfig, string mapName, string field)
    {
        // The value stays null when there is no config or the map has no such field.
        object value = null;

        if (gameConfig != null)
        {
            var map = gameConfig.Get<Dictionary<string, System.Object>>(mapName);
            // TryGetValue leaves value null for a missing field instead of throwing, so GetString
            // returns null.
            map.TryGetValue(field, out value);
        }
        return value;
    }
}
