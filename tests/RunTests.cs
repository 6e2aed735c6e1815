/*
 * Drives the game's run-time managers through boots, restarts and simulated frames, then checks
 * both their live properties and what they have written to PlayerPrefs. BootOnMission and the
 * shared Boot and Restart calls give each test a fresh start. Run plays a short timed run between
 * GameStart and GameEnd. Many assertions hinge on when a value is stored, not only on what it is,
 * so the order of calls inside each test matters.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Core;
using UnityEngine;
using Xunit;
using FpsKeys = Core.FrameRate.PlayerPrefsStrings;

public class RunTests : GameTest
{
	/// <summary>
	/// Loads a fresh list before each Get. The test expects each call to move one entry on, and
	/// expects a new instance after a restart to continue past "c" and wrap to "a".
	/// </summary>
	private class Tips : TipsManagerBase
	{
		public string Next(params string[] all)
		{
			tips = new List<string>(all);
			return Get();
		}
	}

	private static void BootOnMission(int id)
	{
		// The mission ID is written between a quit and a second boot, so the second boot starts on
		// that mission.
		Boot();
		Engine.Quit();
		PlayerPrefs.SetInt("MissionManager.CurrentMissionID", id);
		Boot();
	}

	private static string Pref(string key)
	{
		// A key that was never written reads as "0", so comparing it with a live counter's text
		// shows whether the counter has been stored yet.
		return PlayerPrefs.GetString(key, "0");
	}

	private static long Achieved(int task)
	{
		return MissionManager.Instance.CurrentMission.tasks[task].Achieved;
	}

	// Two seconds of a run at frames of dt.
	private static void Run(float dt)
	{
		GameStateManager.Instance.GameStart();
		// The 2.01 bound includes the frame at t = 2, so dt 0.25 plays nine frames and dt 0.125
		// plays seventeen. Both steps are exact in binary, so the sum does not drift past the
		// bound.
		for (float t = 0; t < 2.01f; t += dt)
			Engine.Frame(dt);
		GameStateManager.Instance.GameEnd();
	}

	/// <summary>
	/// Each listener records the running, paused and game-over flags as it fires, so the expected
	/// strings prove the flags are already set when each event is raised. Coins added during the
	/// run change the live CoinsCollected without storing it, and the pause is what writes it.
	/// </summary>
	[Fact]
	public void GameStateCallsSetTheFlagsBeforeTheEventsAndTheListenersStore()
	{
		Boot();
		GameStateManager game = GameStateManager.Instance;
		List<string> seen = new List<string>();
		Func<string, GameStateManager.GameStages> log = name => () => seen.Add(name + game.IsRunning + game.IsPaused + game.IsGameOver);
		game.OnGameStart += log("start ");
		game.OnGamePause += log("pause ");
		game.OnGameResume += log("resume ");
		game.OnGameEnd += log("end ");
		game.OnScoreBoardDisplay += log("scoreboard ");
		game.OnScoreBoardCloses += log("closes ");

		game.GameStart();
		Wallet.Instance.CoinCount += 100;
		Assert.NotEqual(Metrics.Instance.CoinsCollected.ToString(), Pref("Metrics.CoinsCollected"));
		game.GamePause();
		Assert.Equal(Metrics.Instance.CoinsCollected.ToString(), Pref("Metrics.CoinsCollected"));
		game.GameResume();
		game.GameEnd();
		game.ScoreBoardDisplay();
		game.ScoreBoardCloses();

		Assert.Equal(new[] { "start TrueFalseFalse", "pause FalseTrueFalse", "resume TrueFalseFalse", "end FalseFalseTrue", "scoreboard FalseFalseTrue", "closes FalseFalseTrue" }, seen);
	}

	/// <summary>
	/// Mission 23's first task completes on a new high score. An equal score throws
	/// NotHighScoreException and raises no second event. Inside a run, a higher score leaves the
	/// stored 500 untouched, and 600 is only read back after the run ends and the game restarts.
	/// </summary>
	[Fact]
	public void HighScoreTakesOnlyAHigherScore()
	{
		BootOnMission(23);
		int raised = 0;
		Metrics.Instance.OnHighScore += () => raised++;

		Metrics.Instance.HighScore = 500;
		Assert.Throws<Metrics.NotHighScoreException>(() => Metrics.Instance.HighScore = 500);

		Assert.Equal(1, raised);
		Assert.Equal("500", Pref("Metrics.HighScore"));
		Assert.True(MissionManager.Instance.CurrentMission.tasks[0].IsComplete);
		GameStateManager.Instance.GameStart();
		Metrics.Instance.HighScore = 600;
		Assert.Equal("500", Pref("Metrics.HighScore"));
		GameStateManager.Instance.GameEnd();
		Restart();
		Assert.Equal(600UL, Metrics.Instance.HighScore);
	}

	/// <summary>
	/// GameStart zeroes the per-run coin counter. Purchases are appended as a comma-terminated
	/// list, and both that list and their UTC time survive a restart.
	/// </summary>
	[Fact]
	public void RunCountersStartAtZeroAndPurchasesAreKept()
	{
		Boot();
		Metrics.Instance.OneTimeCoinsCollected = 40;
		GameStateManager.Instance.GameStart();
		Assert.Equal(0, Metrics.Instance.OneTimeCoinsCollected);
		GameStateManager.Instance.GameEnd();

		DateTime before = DateTime.UtcNow;
		Metrics.Instance.UpdateCashPurchase("coins_small");
		Metrics.Instance.UpdateCashPurchase("hearts");
		Restart();

		Assert.Equal("coins_small,hearts,", Metrics.Instance.IAPSBought);
		Assert.InRange(Metrics.Instance.LastCashPurchaseAt, before, DateTime.UtcNow);
	}

	/// <summary>
	/// A run at 0.25 s frames measures 4 fps. The paused run and the run with the "tutorial" pref
	/// set are not counted. The 0.125 s run measures 8 fps, and the stored max and min both become
	/// (4 + 8) / 2 = 6, an average over the two counted runs.
	/// </summary>
	[Fact]
	public void FrameRateFoldsCountedRunsIntoTheAverages()
	{
		Boot();
		Run(0.25f);
		Assert.Equal(1, PlayerPrefs.GetInt(FpsKeys.NUMBER_OF_FPS_RUNS));
		Assert.Equal(4f, PlayerPrefs.GetFloat(FpsKeys.MAX_FPS));

		GameStateManager.Instance.GameStart();
		GameStateManager.Instance.GamePause();
		GameStateManager.Instance.GameResume();
		GameStateManager.Instance.GameEnd();
		PlayerPrefs.SetInt("tutorial", 1);
		Run(0.5f);
		PlayerPrefs.SetInt("tutorial", 0);
		Assert.Equal(1, PlayerPrefs.GetInt(FpsKeys.NUMBER_OF_FPS_RUNS));

		Run(0.125f);
		Assert.Equal(2, PlayerPrefs.GetInt(FpsKeys.NUMBER_OF_FPS_RUNS));
		Assert.Equal(6f, PlayerPrefs.GetFloat(FpsKeys.MAX_FPS));
		Assert.Equal(6f, PlayerPrefs.GetFloat(FpsKeys.MIN_FPS));
	}

	/// <summary>
	/// The count stops at eleven, the twelfth run is ignored, and the component disables itself.
	/// Storing a build number one below the running build restarts the count, so the next 0.5 s run
	/// is run 1 with a max of 2 fps.
	/// </summary>
	[Fact]
	public void FrameRateStopsAfterElevenRunsUntilANewerBuild()
	{
		Boot();
		for (int i = 0; i < 12; i++)
			Run(0.25f);
		Assert.Equal(11, PlayerPrefs.GetInt(FpsKeys.NUMBER_OF_FPS_RUNS));
		Assert.False(FrameRate.Instance.enabled);

		int build = BuildInfo.Instance.GetBuildNumber();
		Engine.Quit();
		PlayerPrefs.SetInt(FpsKeys.BUILD_NUMBER, build - 1);
		Boot();
		Run(0.5f);
		Assert.Equal(1, PlayerPrefs.GetInt(FpsKeys.NUMBER_OF_FPS_RUNS));
		Assert.Equal(2f, PlayerPrefs.GetFloat(FpsKeys.MAX_FPS));
	}

	/// <summary>
	/// From 80999 coins, the first two levels cost 6000 together, leaving 74999. After levels three
	/// and four, the wallet is one coin short of level five, and the refused upgrade stays at level
	/// 4. One more coin buys level 5 exactly and empties the wallet, so all five levels cost 81000.
	/// A sixth upgrade is refused, and level 5 survives a restart.
	/// </summary>
	[Fact]
	public void UpgradesPayTheNextCostUpToTheTopLevel()
	{
		BootOnMission(6);
		PowerUp magnet = PowerUpManager.Instance[PowerUpManager.Instance.Magnet];
		Wallet.Instance.CoinCount = 80999;

		magnet.UpgradeToNextLevel();
		magnet.UpgradeToNextLevel();
		// The test reports the upgrade to the mission manager itself, which completes task 2 of
		// mission 6.
		MissionManager.Instance.MagnetUpgraded();
		Assert.Equal(74999, Wallet.Instance.CoinCount);
		Assert.True(MissionManager.Instance.CurrentMission.tasks[2].IsComplete);
		magnet.UpgradeToNextLevel();
		magnet.UpgradeToNextLevel();
		Assert.Throws<Wallet.NotEnoughCoinsException>(() => magnet.UpgradeToNextLevel());
		Assert.Equal(4, magnet.CurrentUpgradeLevel);
		Wallet.Instance.CoinCount += 1;
		magnet.UpgradeToNextLevel();
		Assert.Throws<PowerUp.FullyUpgradedException>(() => magnet.UpgradeToNextLevel());
		Assert.Equal(0, Wallet.Instance.CoinCount);

		Restart();
		Assert.Equal(5, PowerUpManager.Instance[PowerUpManager.Instance.Magnet].CurrentUpgradeLevel);
	}

	[Fact]
	public void ActivePowerUpsElapseAfterTheirDuration()
	{
		// The shield is still active after 10 s of frames and gone after 15 s, so its duration
		// lies in between. That one use counts once for mission 5's first task and once for the
		// helmet-use achievement.
		BootOnMission(5);
		PowerUpManager powerUps = PowerUpManager.Instance;
		PowerUp shield = powerUps[powerUps.Shield];
		shield.Activate();
		Engine.Frame(5);
		Engine.Frame(5);
		Assert.True(shield.IsActive);
		Engine.Frame(5);
		Assert.False(shield.IsActive);
		Assert.Equal(1, Achieved(0));
		Assert.Equal(1, AchievementManager.Instance.achievementHelmetsUse);

		Engine.Quit();
		PlayerPrefs.SetInt("MissionManager.CurrentMissionID", 2);
		Boot();
		powerUps = PowerUpManager.Instance;
		// Having SkyDrive and Shield active together counts for mission 2's second task.
		powerUps[powerUps.SkyDrive].Activate();
		powerUps[powerUps.Shield].Activate();
		Assert.Equal(1, Achieved(1));
		powerUps.DeactivateAll();
		Assert.False(powerUps[powerUps.SkyDrive].IsActive || powerUps[powerUps.Shield].IsActive);
	}

	[Fact]
	public void GetPowerUpFollowsTheLevelWithinTheCaps()
	{
		Boot();
		// The config makes a respawner certain in Level1 and a mystery box certain in Level2.
		// OnScoreBoardDisplay is called because stored levels only take effect there.
		LevelManager.Instance.UpdateLevelDetails(RemoteConfig("{ \"Levels\": { \"Level1\": \"MAG:0/HRT:1/MST:0\", \"Level2\": \"MAG:0/HRT:0/MST:1\" } }"));
		LevelManager.Instance.OnScoreBoardDisplay();
		PowerUpManager powerUps = PowerUpManager.Instance;
		// GetPowerUp can return null, so place retries until it yields an object.
		Func<GameObject> place = () => { GameObject placed; do placed = powerUps.GetPowerUp(); while (placed == null); return placed; };

		GameStateManager.Instance.GameStart();
		Assert.Same(powerUps.respawnerPool[0], place());
		// After one respawner, the next Level1 placement is a magnet despite its zero probability.
		// In Level2 a magnet likewise follows the first mystery box, and with both magnets in use
		// the pool has none free.
		Assert.Same(powerUps.magnetPool[0], place());
		LevelManager.Instance.MoveToNextLevel();
		Assert.Same(powerUps.mysteryBoxPool[0], place());
		powerUps.magnetPool[0].SetActive(true);
		Assert.Same(powerUps.magnetPool[1], place());
		powerUps.magnetPool[1].SetActive(true);
		Assert.Null(powerUps.GetFreeMagnetFromPool());
		// The count covers only the two placements since the move to Level2.
		Assert.Equal(2, powerUps.PowerUpsPlaced);
		GameStateManager.Instance.GameEnd();
		GameStateManager.Instance.GameStart();
		// A new run starts over at Level1, so the respawner comes first again.
		Assert.Same(powerUps.respawnerPool[0], place());
		LevelManager.Instance.MoveToNextLevel();
		powerUps.magnetPool[0].SetActive(false);
		Assert.Same(powerUps.mysteryBoxPool[0], place());
	}

	[Fact]
	public void LevelsStartWithSevenMoveOnToTheLastAndStoreTuningOutsideRuns()
	{
		Boot();
		Restart();
		LevelManager levels = LevelManager.Instance;
		List<int> ended = new List<int>(), started = new List<int>();
		levels.OnLevelEnd += () => ended.Add(levels.CurrentLevelIndex);
		levels.OnLevelStart += () => started.Add(levels.CurrentLevelIndex);

		// The seven built-in levels give a Time of 3680 at the first level. Over eight moves the
		// index stops at 6, so the last move ends and restarts level 6, and Time is then expected
		// to be 16000.
		Assert.Equal(7, levels.Levels);
		Assert.Equal(new[] { 2.1f, 2.1f, 2.4f, 2.7f, 3f, 3.3f, 3.5f }, levels.Speed);
		Assert.Equal(3680, levels.Time, 2);
		for (int i = 0; i < 8; i++)
			levels.MoveToNextLevel();
		Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, 6, 6 }, ended);
		Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 6, 6 }, started);
		Assert.Equal(100 * 3.5 * 40 + 2 * (5 * 4 * 40 + 200), levels.Time, 2);

		levels.CoinFactor = 7;
		levels.MysteryBoxCount = 3;
		// Values set outside a run are stored. GameStart resets the level to 0, and a CoinFactor
		// set during the run stays in memory while the pref keeps 7.
		GameStateManager.Instance.GameStart();
		Assert.Equal(0, levels.CurrentLevelIndex);
		levels.CoinFactor = 9;
		Assert.Equal(9, levels.CoinFactor);
		Assert.Equal(7, PlayerPrefs.GetInt("CoinFactor"));
		Restart();
		Assert.Equal(3, LevelManager.Instance.MysteryBoxCount);
	}

	[Fact]
	public void ConfigLevelsAreStoredAndReloadedAtTheScoreBoard()
	{
		Boot();
		LevelManager levels = LevelManager.Instance;
		CultureInfo locale = CultureInfo.CurrentCulture;
		// de-DE writes decimals with a comma, so reading "2.5" under it checks that the numbers
		// are parsed independently of the culture.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			levels.UpdateLevelDetails(RemoteConfig("{ \"Levels\": { \"Level1\": \"S:2.5/D:25/C:2:8/SKY:3/POW:4/MAG:0.7/HRT:0.2/MST:0.3/\", \"Level2\": \"S:4/D:50/X:1\" } }"));
		}
		finally
		{
			CultureInfo.CurrentCulture = locale;
		}
		// The config is stored to prefs at once, but the live levels stay at seven until
		// OnScoreBoardDisplay reloads them.
		Assert.Equal(7, levels.Levels);
		Assert.Equal(2.5f, PlayerPrefs.GetFloat("Level1Speed"));

		levels.OnScoreBoardDisplay();

		// A trailing slash and the unknown "X" entry are accepted. Missing entries in Level2 do
		// not stop the load.
		Assert.Equal(2, levels.Levels);
		Assert.Equal(new[] { 2.5f, 4f }, levels.Speed);
		Assert.Equal(new[] { 25f, 50f }, levels.Distance);
		Assert.Equal(new[] { 2, 8, 3, 4 }, new[] { levels.ComboSubsetStart[0], levels.ComboSubsetEnd[0], levels.SkyDriveCount[0], levels.PowerUpCount[0] });
		Assert.Equal(new[] { 0.7f, 0.2f, 0.3f }, new[] { levels.MagnetProbability[0], levels.HeartProbability[0], levels.MysteryBoxProbability[0] });
		// A non-integer distance throws FormatException, and a null config throws
		// ArgumentNullException.
		Assert.Throws<FormatException>(() => levels.UpdateLevelDetails(RemoteConfig("{ \"Levels\": { \"Level1\": \"D:2.5\" } }")));
		Assert.Throws<ArgumentNullException>(() => levels.UpdateLevelDetails(null));
	}

	[Fact]
	public void TipsComeInTurnAndWrapAcrossStarts()
	{
		Boot();
		Tips tips = new GameObject("Tips").AddComponent<Tips>();
		Assert.Equal("b", tips.Next("a", "b", "c"));
		Assert.Equal("c", tips.Next("a", "b", "c"));
		Restart();
		tips = new GameObject("Tips").AddComponent<Tips>();
		Assert.Equal("a", tips.Next("a", "b", "c"));
	}
}
