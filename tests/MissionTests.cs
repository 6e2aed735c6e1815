/*
 * Tests missions, mystery boxes, mission pop-ups and achievements on a freshly booted game.
 * Missions are driven through MissionManager's Track calls, task Skip and the game state's start,
 * pause and end. They are checked through the current mission, its task progress, PlayerPrefs and
 * what survives a Restart. Remote mission sets arrive as Parse configs, boxes are rolled with a
 * seeded generator, and achievements show in Social.Reported and the printed PlayGames lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Core.Missions;
using Parse;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MissionTests : GameTest
{
	/// <summary>
	/// Three tasks of six comma-separated fields each (description, a kind such as Jump, a count,
	/// Increment or Overwrite, TRUE or FALSE, then 100), closed by a reward name. The bad-set test
	/// edits this text.
	/// </summary>
	private const string Good = "Jump once,Jump,1,Increment,FALSE,100,Slide once,Slide,1,Increment,FALSE,100,Score 10,Score,10,Overwrite,TRUE,100,CoinMultiplier";

	public MissionTests()
	{
		// Social.Reported is static and kept across tests, so each test starts with it empty.
		Social.Reported.Clear();
	}

	private static MissionManager Missions { get { return MissionManager.Instance; } }

	/// <summary>
	/// Serializes to {"Missions": {key: mission}}, adding the second pair only when key2 is given.
	/// </summary>
	private static ParseConfig Config(string key, string mission, string key2 = null, string mission2 = null)
	{
		Dictionary<string, string> missions = new Dictionary<string, string> { { key, mission } };
		if (key2 != null)
			missions.Add(key2, mission2);
		return RemoteConfig(JsonSerializer.Serialize(new { Missions = missions }));
	}

	// The PlayGames lines the action prints.
	private static string[] PlayGamesLines(Action action)
	{
		return Printed(action).Split('\n').Where(l => l.StartsWith("PlayGames")).Select(l => l.Trim()).ToArray();
	}

	[Fact]
	public void CompletingAMissionQueuesABoxKeepsTheMultiplierAndLoadsTheNext()
	{
		Boot();
		List<Task> tasks = new List<Task>();
		List<Mission> completed = new List<Mission>();
		Missions.OnTaskComplete += t => tasks.Add(t);
		Missions.OnMissionComplete += m => completed.Add(m);
		Mission first = Missions.CurrentMission;

		// Jumps of 2 and 1, three moves left and a score of 3500 complete all of mission 0. Its
		// tasks are reported in order, the mission completes once, mission 1 becomes current and a
		// CoinMultiplier reward waits.
		Missions.TrackJump(2);
		Missions.TrackJump(1);
		Missions.TrackMoveLeft(3);
		Missions.TrackScore(3500);

		Assert.Equal(first.tasks, tasks);
		Assert.Same(first, completed.Single());
		Assert.Equal(1, Missions.CurrentMission.id);
		Assert.Equal("CoinMultiplier", Missions.AccumulatedRewards.Single().Description);
		// Granting the rewards raises the multiplier to 2, and opening the queued box credits the
		// wallet.
		Missions.TriggerRewarsChainReaction();
		Assert.Equal(2, Missions.CoinMultiplier);
		long wealth = Wallet.Instance.CoinCount + Wallet.Instance.HeartCount;
		MysteryBoxManager.Instance.TriggerMysteryBoxChainReaction();
		Assert.True(Wallet.Instance.CoinCount + Wallet.Instance.HeartCount > wealth);

		// Mission 1 is completed the same way; its reward raises the multiplier to 3 and loads
		// mission 2.
		Missions.TrackSlide(3);
		Missions.TrackCollectCoins(50);
		Missions.TrackMoveRight(3);
		Missions.GrantAccumulatedRewards();
		Assert.Equal(2, Missions.CurrentMission.id);
		Assert.Equal(3, Missions.CoinMultiplier);
		// Restarting in the middle of a run loads mission 2 with no progress on any task.
		GameStateManager.Instance.GameStart();
		Restart();
		Assert.Equal(new long[] { 0, 0, 0 }, Missions.CurrentMission.tasks.Select(t => t.Achieved));
	}

	[Fact]
	public void AManagerAlreadyInTheSceneIsTheOneTheGameUses()
	{
		MissionManager placed = new GameObject("Scene").AddComponent<MissionManager>();
		Boot();
		Assert.Same(placed, Missions);
	}

	[Fact]
	public void OverwriteSetsAndInOneRunTasksStartAgainAtGameEnd()
	{
		Boot();
		List<Task> tasks = Missions.CurrentMission.tasks;

		// Overwrite keeps the last score, 1200 after 3000, not the larger one. At GameEnd the
		// score task goes back to 0 while the jump stays 1. A single run reaching 3500 completes
		// it, and it stays complete after Restart.
		GameStateManager.Instance.GameStart();
		Missions.TrackJump(1);
		Missions.TrackScore(3000);
		Missions.TrackScore(1200);
		Assert.Equal(1200, tasks[2].Achieved);
		GameStateManager.Instance.GameEnd();

		Assert.Equal(new long[] { 1, 0, 0 }, tasks.Select(t => t.Achieved));
		GameStateManager.Instance.GameStart();
		Missions.TrackScore(3500);
		GameStateManager.Instance.GameEnd();
		Restart();
		Assert.True(Missions.CurrentMission.tasks[2].IsComplete);
	}

	[Fact]
	public void ProgressIsStoredOutsideARunAndAtPauseAndReadBackAtTheNextStart()
	{
		Boot();
		// Outside a run a jump is stored at once, as a string. Inside a run nothing is stored
		// until GamePause, which also stores the two moves left, as {2, 2, 0} after the restart
		// shows.
		Func<string> stored = () => PlayerPrefs.GetString("Core.Missions.Task.0.Achieved", "0");
		Missions.TrackJump(1);
		Assert.Equal("1", stored());

		GameStateManager.Instance.GameStart();
		Missions.TrackJump(1);
		Missions.TrackMoveLeft(2);
		Assert.Equal("1", stored());
		GameStateManager.Instance.GamePause();
		Assert.Equal("2", stored());

		Restart();
		Assert.Equal(new long[] { 2, 2, 0 }, Missions.CurrentMission.tasks.Select(t => t.Achieved));
	}

	[Fact]
	public void SkippingEveryTaskRunsThroughAllMissionsToTheEnd()
	{
		Boot();
		// The coins pay for two magnet upgrades, and the test expects mission 6's task 2 to be
		// complete when first seen.
		Wallet.Instance.CoinCount += 6000;
		Core.PowerUp magnet = PowerUpManager.Instance[PowerUpManager.Instance.Magnet];
		magnet.UpgradeToNextLevel();
		magnet.UpgradeToNextLevel();
		int ends = 0;
		Missions.OnEndOfMissions += () => ends++;
		bool? upgradeMetOnLoad = null;

		// Each pass skips the first task that is not complete, until OnEndOfMissions fires.
		while (ends == 0)
		{
			Mission mission = Missions.CurrentMission;
			if (mission.id == 6 && upgradeMetOnLoad == null)
				upgradeMetOnLoad = mission.tasks[2].IsComplete;
			// In mission 8, skipping task 1 also completes task 0.
			if (mission.id == 8 && !mission.tasks[1].IsComplete)
			{
				mission.tasks[1].Skip();
				Assert.True(mission.tasks[0].IsComplete);
			}
			// In mission 17, two fly-over upgrades bring task 2 to 2.
			if (mission.id == 17 && !mission.tasks[0].IsComplete)
			{
				Missions.TrackUpgradeFlyOverToLevel(1);
				Missions.TrackUpgradeFlyOverToLevel(2);
				Assert.Equal(2, mission.tasks[2].Achieved);
			}
			mission.tasks.First(t => !t.IsComplete).Skip();
		}

		// The run stops on mission 24, and one frame later achievement 7 is reported.
		Assert.True(upgradeMetOnLoad);
		Assert.Equal(24, Missions.CurrentMission.id);
		Engine.Frame(1 / 30f);
		Assert.Contains("YOUR_ACHIEVEMENT_ID_7", Social.Reported.Keys);
	}

	[Fact]
	public void AGoodMissionSetIsTakenOnALaterLaunchAndKept()
	{
		Boot();
		Restart();
		ParseConfig config = Config("0", Good, "1", Good);

		// A set with missions 0 and 1 validates, and after the next Restart it supplies the
		// current tasks.
		Assert.True(Missions.ValidateParseData(config));
		Missions.UpdateMissions(config);
		Restart();

		Assert.Equal(new[] { "Jump once", "Slide once", "Score 10" }, Missions.CurrentMission.tasks.Select(t => t.Description));
	}

	[Fact]
	public void BadMissionSetsAreRefusedAndUpdatesWaitForTheTutorialToEnd()
	{
		Boot();

		// Refused: an unknown kind (Fly), a set lacking mission 0, and an empty description. While
		// the tutorial runs, even a good set leaves the default first task.
		Assert.False(Missions.ValidateParseData(Config("0", Good.Replace(",Slide,", ",Fly,"))));
		Assert.False(Missions.ValidateParseData(Config("1", Good)));
		Assert.False(Missions.ValidateParseData(Config("0", Good.Replace("Slide once", ""))));
		GameStateManager.Instance.TutorialStart();
		Missions.UpdateMissions(Config("0", Good));

		Assert.Equal("Jump 3 times", Missions.CurrentMission.tasks[0].Description);
	}

	[Fact]
	public void BoxesRollTheEightBandsInTheirShares()
	{
		// Seeding fixes the generator before any roll.
		UnityEngine.Random.InitState(7);
		Boot();
		MysteryBoxManager boxes = MysteryBoxManager.Instance;
		Dictionary<(long, long), int> shares = new Dictionary<(long, long), int>
		{
			{ (0, 1), 15 }, { (0, 5), 5 }, { (600, 0), 25 }, { (1500, 0), 20 }, { (500, 0), 10 }, { (0, 3), 5 }, { (1000, 0), 19 }
		};

		// Free gifts and collectable boxes alternate over 9900 rolls, grouped by (coins, hearts).
		// No other pair may appear. The shares add up to 99, so a share of 25 expects about 2475
		// rolls, inside the 2350 to 2650 allowed.
		Dictionary<(long, long), int> counts = Enumerable.Range(0, 9900)
			.Select(i => i % 2 == 0 ? boxes.GetFreeGift() : boxes.GetCollectableBox())
			.GroupBy(b => (b.CoinCount, b.HeartCount)).ToDictionary(g => g.Key, g => g.Count());

		Assert.Equal(shares.Keys.OrderBy(k => k), counts.Keys.OrderBy(k => k));
		foreach (KeyValuePair<(long, long), int> share in shares)
			Assert.InRange(counts[share.Key], share.Value * 100 - 150, share.Value * 100 + 150);
	}

	[Fact]
	public void OpeningABoxCreditsTheWalletOnceAndShowsItsAmount()
	{
		Boot();
		MysteryBoxManager boxes = MysteryBoxManager.Instance;
		MysteryBox coins = new MysteryBox(1500, 0, 0);
		long coinCount = Wallet.Instance.CoinCount;
		int heartCount = Wallet.Instance.HeartCount;

		// Opening the same box twice credits it once.
		boxes.OpenMysteryBox(coins);
		boxes.OpenMysteryBox(coins);
		Assert.Equal(coinCount + 1500, Wallet.Instance.CoinCount);
		Assert.True(boxes.rewardCoins.activeSelf);
		Assert.Equal("1500 Coins", boxes.rewardAmount.GetComponent<Text>().text);

		// A hearts box shows the Hearts panel of the instantiated MysteryBoxUI and hides the coins
		// panel.
		boxes.OpenMysteryBox(new MysteryBox(0, 3, 0));
		Assert.Equal(heartCount + 3, Wallet.Instance.HeartCount);
		Assert.Same(GameObject.Find("MysteryBoxUI(Clone)/Panel/Reward/Hearts"), boxes.rewardHearts);
		Assert.False(boxes.rewardCoins.activeSelf);
		Assert.Equal("3 Hearts", boxes.rewardAmount.GetComponent<Text>().text);
	}

	[Fact]
	public void QueuedBoxesOpenOldestFirstAndAreRolledAgainAfterARestart()
	{
		Boot();
		MysteryBoxManager.Instance.AddAMysteryBox(new MysteryBox(0, 5, 0));
		MysteryBoxManager.Instance.AddAMysteryBox(new MysteryBox(600, 0, 0));
		int heartCount = Wallet.Instance.HeartCount;

		// The hearts box, added first, is the one the first chain reaction opens.
		MysteryBoxManager.Instance.TriggerMysteryBoxChainReaction();
		Assert.Equal(heartCount + 5, Wallet.Instance.HeartCount);
		MysteryBoxManager.Instance.AddAMysteryBox(new MysteryBox(0, 1, 0));
		Restart();

		GameObject[] shown = Enumerable.Range(0, 3).Select(i =>
		{
			MysteryBoxManager.Instance.TriggerMysteryBoxChainReaction();
			return MysteryBoxManager.Instance.mysteryBoxUI;
		}).ToArray();
		Assert.Equal(2, shown.Distinct().Count());
		Assert.Same(shown[1], shown[2]);
	}

	[Fact]
	public void PopUpsShowTheTaskAndTheMissionNumberAndHide()
	{
		Boot();
		// SceneScreen loads the scene when there is no Canvas yet. Both panels start hidden, each
		// call shows its panel with its text, and Disable hides the task panel.
		MissionTaskCompletePopUp popUp = SceneScreen<MissionTaskCompletePopUp>();
		GameObject task = popUp.MissionTaskComplete, set = popUp.MissionSetComplete;

		popUp.gameObject.SetActive(true);
		Assert.False(task.activeSelf || set.activeSelf);
		popUp.MissionTaskCompletedPopUp("Jump 3 times");
		popUp.MissionSetCompletedPopUp("1");

		Assert.True(task.activeSelf && set.activeSelf);
		Assert.Equal(("Jump 3 times", "1"), (task.transform.Find("Mission").GetComponent<Text>().text, set.transform.Find("MissionSet/Number").GetComponent<Text>().text));
		task.GetComponent<MissionTaskComplete>().Disable();
		Assert.False(task.activeSelf);
	}

	[Fact]
	public void OkayOnTheMissionSetScreenOpensTheNextBoxAndHides()
	{
		Boot();
		MysteryBoxManager.Instance.AddAMysteryBox(new MysteryBox(0, 3, 0));
		MissionSetCompletedScreen screen = new GameObject("MissionSetCompletedScreen").AddComponent<MissionSetCompletedScreen>();
		int heartCount = Wallet.Instance.HeartCount;

		// Okay opens the queued box and deactivates the screen.
		screen.OnOkayClicked();

		Assert.Equal(heartCount + 3, Wallet.Instance.HeartCount);
		Assert.False(screen.gameObject.activeSelf);
	}

	[Fact]
	public void EachAchievementIsReportedOnceWhenMetAndShown()
	{
		Boot();
		Assert.Empty(Social.Reported);

		AchievementManager goals = AchievementManager.Instance;
		goals.achievementScore = 3500;
		goals.achievementCoin = 1000;
		goals.achievementJump = 19;
		// Goals are checked on a frame: the first values report achievements 1 and 4, and the next
		// ones bring the total to six.
		Engine.Frame(1 / 30f);
		Assert.Equal(new[] { "YOUR_ACHIEVEMENT_ID_1", "YOUR_ACHIEVEMENT_ID_4" }, Social.Reported.Keys.OrderBy(k => k));
		goals.achievementScore = 5000;
		goals.achievementJump = 20;
		goals.achievementHelmetsUse = 5;
		Wallet.Instance.HeartCount -= 5;
		Engine.Frame(1 / 30f);
		Assert.Equal(6, Social.Reported.Count);

		Social.Reported.Clear();
		// After Restart the same score reports nothing again, so reported achievements are
		// remembered.
		Restart();
		AchievementManager.Instance.achievementScore = 5000;
		Engine.Frame(1 / 30f);
		Assert.Empty(Social.Reported);
		Assert.Equal(new[] { "PlayGames: achievements shown" }, PlayGamesLines(() => new GameObject("HonorsScreen").AddComponent<HonorsScreen>().OnAchievementsClicked()));
	}

	[Fact]
	public void LeadersButtonsShowTheLeaderboard()
	{
		Boot();
		GameObject main = new GameObject("MainScreen");
		// The MainScreen object is inactive before its component is added. Both Leaders buttons
		// print the same line.
		main.SetActive(false);

		string[] printed = PlayGamesLines(() =>
		{
			new GameObject("HonorsScreen").AddComponent<HonorsScreen>().OnLeadersClicked();
			main.AddComponent<MainScreen>().OnLeadersClicked();
		});

		Assert.Equal(new[] { "PlayGames: leaderboard shown", "PlayGames: leaderboard shown" }, printed);
	}
}
