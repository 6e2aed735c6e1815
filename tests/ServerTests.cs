/*
 * Serves each test a JSON fixture through a temporary file named by PARSE_DATA, then checks what
 * the game's Parse-backed scripts store locally and write to the served classes. Serve writes the
 * fixture. Rows queries a class synchronously. WaitFor and Flag poll private flags that the
 * scripts set when their background work ends. Because the environment variable is process-wide,
 * Dispose clears it so the next test starts with no data file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Core;
using Parse;
using UnityEngine;
using Xunit;
using Keys = CityLeaderboard.PlayerPrefsStrings;

/// <summary>
/// The jobs on the Parse server, played from a PARSE_DATA file of each test's own. The scripts
/// continue their Parse tasks on the thread pool, so the tests wait for them.
/// </summary>
public class ServerTests : GameTest, IDisposable
{
	private const string Mission = "a,Jump,3,Increment,FALSE,200,b,MoveLeft,3,Increment,FALSE,200,c,Score,3500,Overwrite,TRUE,200,CoinMultiplier";
	/// <summary>
	/// Each entry feeds a different manager, and the config tests below assert each one's stored
	/// effect.
	/// </summary>
	private const string Config = @"'config': { 'isConfigUpdateInProgress': false, 'configCheckFrequencyInDays': 2, 'userInfoLogFrequencyInDays': 3,
		'ForcedUpdate': { 'force': true, 'localNotif': false, 'version': '1.6', 'build': '360' },
		'Levels': { 'Level1': 'S:2.5/D:40', 'Level2': 'S:3/D:50' }, 'Combinations': { 'Combo1': '1,2,3' },
		'CoinFactor': 7, 'CoinSpacing': 12, 'CoinProbabilityBetweenObstacles': 0.5, 'CoinProbabilityObstacles': 0.25, 'HeartCount': 2, 'MysteryBoxCount': 3,
		'AdManager': { 'Unity': false, 'Vungle': true }, 'AdPolicyManager': { 'AdsPerDay': 5, 'IsSaveMeAdEnabled': true },
		'Missions': { '0': '" + Mission + @"', '1': '" + Mission + @"' } }";
	/// <summary>
	/// Two of the three players chose Pune, so Pune's board has two entries.
	/// </summary>
	private const string Players = @"'UserInfo': [ { 'facebookID': 'Asha', 'chosenCity': 'Pune', 'highScore': 750 },
		{ 'facebookID': 'Ravi', 'chosenCity': 'Pune', 'highScore': 900 },
		{ 'facebookID': 'Meera', 'chosenCity': 'Goa', 'highScore': 990 } ]";
	/// <summary>
	/// Only GIFT is single use and only it has an objectId. HALF lacks the single-use flag and a
	/// respawner count.
	/// </summary>
	private const string Coupons = @"'Coupon': [ { 'objectId': 'c1', 'code': 'GIFT', 'isInvalidAfterSingleUse': true, 'arkCells': 500, 'reSpawners': 2 },
		{ 'code': 'ALL', 'isInvalidAfterSingleUse': false, 'arkCells': 100, 'reSpawners': 1 }, { 'code': 'HALF', 'arkCells': 100 } ]";

	/// <summary>
	/// xUnit creates a new instance per test, so each test gets its own temporary directory.
	/// </summary>
	private readonly string data = Path.Combine(Directory.CreateTempSubdirectory("ServerTests").FullName, "parse.json");

	public void Dispose()
	{
		Environment.SetEnvironmentVariable("PARSE_DATA", null);
		Directory.Delete(Path.GetDirectoryName(data), true);
	}

	private void Serve(string json)
	{
		// The constants use single quotes to fit in verbatim strings. They become JSON double
		// quotes here, and the outer braces complete the object.
		File.WriteAllText(data, "{ " + json.Replace('\'', '"') + " }");
		Environment.SetEnvironmentVariable("PARSE_DATA", data);
	}

	private static List<ParseObject> Rows(string className)
	{
		// Blocks on the query's Result.
		return ParseObject.GetQuery(className).FindAsync().Result.ToList();
	}

	private static void WaitFor(Func<bool> done)
	{
		// Gives the background work up to five seconds and fails the test if the condition never
		// holds.
		Assert.True(SpinWait.SpinUntil(done, 5000));
	}

	private static Coupon Fetched(string code)
	{
		Coupon coupon = new GameObject("Coupon").AddComponent<Coupon>();
		// A null code skips the fetch, leaving a coupon that was never fetched.
		if (code != null)
		{
			coupon.GetGoodies(code);
			WaitFor(() => Flag(coupon, "isFetchCompleted"));
		}
		return coupon;
	}

	private static bool Flag(object component, string name)
	{
		// Reads a private instance bool field by reflection.
		return (bool)component.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(component);
	}

	[Fact]
	public void RemoteConfigFetchedAtStartIsAppliedOnce()
	{
		Serve(Config);
		Boot();
		// Waits for the fetch started by Boot to report an update before applying it.
		WaitFor(() => RideIndiaConfig.Instance.isUpdateAvailable);

		RideIndiaConfig.Instance.ApplyUpdateIfAvailable();

		Assert.Equal(2, PlayerPrefs.GetInt("configCheckFrequencyInDays"));
		Assert.Equal(3, PlayerPrefs.GetInt("userInfoLogFrequencyInDays"));
		Assert.NotEqual("", PlayerPrefs.GetString("configLastCheckDate"));
		Assert.True(ForceUpdate.Instance.ShouldUpdateBeForced());
		Assert.Equal(7, LevelManager.Instance.CoinFactor);
		Assert.Equal(2, LevelManager.Instance.Levels);
		Assert.Equal(new[] { 2.5f, 3f }, LevelManager.Instance.Speed);
		Assert.Equal(0, PlayerPrefs.GetInt("AdManager.ShowUnityAds"));
		Assert.Equal(1, PlayerPrefs.GetInt("AdManager.ShowVungleAds"));
		Assert.Equal(5, PlayerPrefs.GetInt("AdPolicyManager.AdsPerDay"));
		Assert.Equal(2, PlayerPrefs.GetInt(MissionManager.PlayerPrefsStrings.RAW_MISSION_COUNT));
		Assert.Equal("1,2,3", PlayerPrefs.GetString("Combo1"));

		LevelManager.Instance.CoinFactor = 5;
		// A second apply keeps the new CoinFactor, so an update is consumed by its first apply.
		RideIndiaConfig.Instance.ApplyUpdateIfAvailable();
		Assert.Equal(5, LevelManager.Instance.CoinFactor);
	}

	[Fact]
	public void RemoteConfigChangesNothingOfflineOrWhileAnUpdateIsInProgress()
	{
		Serve(Config.Replace("'isConfigUpdateInProgress': false", "'isConfigUpdateInProgress': true"));
		Boot();
		WaitFor(() => RideIndiaConfig.Instance.isConfigLoaded());
		// With an update marked in progress, nothing is applied. With no data file after the
		// restart, the config never loads and the defaults remain. The sleeps give the background
		// fetch time where no flag marks its end.
		Thread.Sleep(100);

		RideIndiaConfig.Instance.ApplyUpdateIfAvailable();
		Environment.SetEnvironmentVariable("PARSE_DATA", null);
		Restart();
		Thread.Sleep(100);
		RideIndiaConfig.Instance.ApplyUpdateIfAvailable();

		Assert.False(RideIndiaConfig.Instance.isConfigLoaded());
		Assert.Equal(0, PlayerPrefs.GetInt("configCheckFrequencyInDays"));
		Assert.Equal(5, LevelManager.Instance.CoinFactor);
		Assert.Equal(7, LevelManager.Instance.Levels);
		Assert.False(ForceUpdate.Instance.ShouldUpdateBeForced());
	}

	[Fact]
	public void ForcedUpdateToANewerVersionOrBuildIsStoredAndTheScreenOpensTheStorePage()
	{
		Boot();
		// Build 351 of version 1.5 is forced and schedules the local notification. The cases below
		// fit a running 1.5 build 350, since 1.6 is forced while 1.5 build 350 is not.
		ForceUpdate.Instance.SetForceUpdate(true, true, 1.5f, 351);

		Assert.True(ForceUpdate.Instance.ShouldUpdateBeForced());
		Assert.Equal("1.5 (351)", ForceUpdate.Instance.GetVersionString());
		Assert.Contains(Macros.FORCED_UPDATE_LOCAL_NOTIFICATION_ID, UTNotifications.Manager.Instance.Scheduled.Keys);

		string printed = Printed(() => new GameObject("ForcedUpdateScreen").AddComponent<ForcedUpdateScreen>().OnUpgradeTapped());
		// The upgrade button opens the Play Store page, which is seen in the printed output.
		Assert.Contains("Application.OpenURL: https://play.google.com/store/apps/details?id=", printed);

		UTNotifications.Manager.Instance.CancelAllNotifications();
		ForceUpdate.Instance.SetForceUpdate(true, false, 1.6f, 0);
		Assert.True(ForceUpdate.Instance.ShouldUpdateBeForced());
		ForceUpdate.Instance.SetForceUpdate(true, false, 1.5f, 350);
		Assert.False(ForceUpdate.Instance.ShouldUpdateBeForced());
		ForceUpdate.Instance.SetForceUpdate(false, false, 2f, 400);
		Assert.False(ForceUpdate.Instance.ShouldUpdateBeForced());
		// After the cancel, the calls with the notification flag off schedule nothing.
		Assert.DoesNotContain(Macros.FORCED_UPDATE_LOCAL_NOTIFICATION_ID, UTNotifications.Manager.Instance.Scheduled.Keys);
	}

	[Fact]
	public void AdAndAdPolicyConfigsWithoutTheirKeysAreRefused()
	{
		Boot();
		// Each section lacks keys that the full Config carries: Vungle for the ad manager,
		// AdsPerDay for the policy manager.
		ParseConfig config = RemoteConfig("{ \"AdManager\": { \"Unity\": true }, \"AdPolicyManager\": { \"Other\": 1 } }");

		Assert.False(AdManager.Instance.ValidateParseData(config));
		Assert.False(AdPolicyManager.Instance.ValidateParseData(config));
	}

	[Fact]
	public void ScoreBoardDisplayLogsTheUserInfoAndTotalsThenStampsTheDateThenUpdatesTheRow()
	{
		Boot();
		// The first display runs before any data file is served, and the test waits for that
		// attempt to finish before counting.
		GameStateManager.Instance.ScoreBoardDisplay();
		WaitFor(() => !Flag(UserInfo.Instance, "isLogging"));
		Serve(@"'classes': { }");
		// Spending 300 coins and 2 hearts, with runs of 40 and 60, gives totals of 300, 2, 2 runs
		// and 100.
		Wallet.Instance.CoinCount -= 100;
		Wallet.Instance.CoinCount -= 200;
		Wallet.Instance.HeartCount -= 2;
		UserInfo.Instance.UpdateRuns(40);
		UserInfo.Instance.UpdateRuns(60);

		GameStateManager.Instance.ScoreBoardDisplay();
		WaitFor(() => Rows("UserInfo").Count == 1 && Flag(UserInfo.Instance, "isLogged"));
		// The third display stamps the date. The fourth adds a second log row while UserInfo keeps
		// a single row.
		GameStateManager.Instance.ScoreBoardDisplay();
		Assert.NotEqual("", PlayerPrefs.GetString("userInfoLastLoggedDate"));
		GameStateManager.Instance.ScoreBoardDisplay();
		WaitFor(() => Rows("UserInfoLog").Count == 2 && Flag(UserInfo.Instance, "isLogged"));

		ParseObject row = Rows("UserInfo").Single();
		Assert.Equal(PlayerPrefs.GetString("DUID"), row.Get<string>("DUID"));
		Assert.Equal("Route 66", row.Get<string>("currentHelmet"));
		Assert.Equal("300", row.Get<string>("arksSpentTillDate"));
		Assert.Equal("2", row.Get<string>("EMPsSpentTillDate"));
		Assert.Equal("2", PlayerPrefs.GetString("numberOfRuns"));
		Assert.Equal("100", PlayerPrefs.GetString("totalRunLength"));
	}

	[Fact]
	public void UserInfoIsNotLoggedDuringARunOrBeforeItIsDue()
	{
		Serve(@"'classes': { }");
		Boot();
		// A display during a run logs nothing.
		GameStateManager.Instance.GameStart();
		GameStateManager.Instance.ScoreBoardDisplay();
		GameStateManager.Instance.GameEnd();
		PlayerPrefs.SetInt("userInfoLogFrequencyInDays", 1);
		DateTime now = DateTime.Now;
		// The date is stored as day/month/year without padding. With a one-day frequency and
		// today's date, logging is not due.
		PlayerPrefs.SetString("userInfoLastLoggedDate", now.Day + "/" + now.Month + "/" + now.Year);
		GameStateManager.Instance.ScoreBoardDisplay();
		Thread.Sleep(100);

		Assert.Empty(Rows("UserInfoLog"));
		Assert.Empty(Rows("UserInfo"));
	}

	[Fact]
	public void CityLeaderboardFetchesTheChosenCityStoresItAndReadsItBack()
	{
		Serve(@"'classes': { " + Players + " }");
		Boot();
		CityLeaderboard leaderboard = new GameObject("CityLeaderboard").AddComponent<CityLeaderboard>();
		Engine.Frame(1 / 30f);
		WaitFor(() => Flag(leaderboard, "isDataFetched"));
		// Frequency 0 makes each re-enable fetch again. After the restart at 60 minutes, the board
		// reads back what it stored.
		leaderboard.ChooseCity("Pune");
		leaderboard.SetFetchFrequencyInMinutes(0);
		for (int i = 0; i < 2; i++)
		{
			leaderboard.gameObject.SetActive(false);
			leaderboard.gameObject.SetActive(true);
			WaitFor(() => Flag(leaderboard, "isDataFetched"));
		}
		leaderboard.SetFetchFrequencyInMinutes(60);
		Restart();
		new GameObject("CityLeaderboard").AddComponent<CityLeaderboard>();
		Thread.Sleep(100);
		Engine.Frame(1 / 30f);
		Engine.Quit();

		Assert.Equal(2, PlayerPrefs.GetInt(Keys.TOP_PLAYER_COUNT));
		// Only Pune's players are kept, highest score first.
		Assert.Equal(new[] { "Ravi", "900", "Asha", "750" }, new[] { Keys.TOP_PLAYER_NAME + 0, Keys.TOP_PLAYER_HIGH_SCORE + 0,
			Keys.TOP_PLAYER_NAME + 1, Keys.TOP_PLAYER_HIGH_SCORE + 1 }.Select(key => PlayerPrefs.GetString(key)));
	}

	[Fact]
	public void CouponCreditsItsGoodiesOnceAndASingleUseOneLeavesTheServer()
	{
		Serve(@"'classes': { " + Coupons + " }");
		Boot();
		// Spaces around the code are tolerated. GIFT adds 500 coins to the starting 3300 and 2
		// hearts to 10, and as a single-use coupon it is deleted from the server.
		Coupon coupon = Fetched(" GIFT ");

		Assert.True(coupon.Apply());
		Assert.Equal(3800, Wallet.Instance.CoinCount);
		Assert.Equal(12, Wallet.Instance.HeartCount);
		Assert.Equal(new[] { "ALL", "HALF" }, Rows("Coupon").Select(r => r.Get<string>("code")));
		coupon.GetGoodies("NONE");
		Assert.False(coupon.Apply());
	}

	/// <summary>
	/// A null code is never fetched, NONE has no row, HALF lacks fields, and ALL applies once. A
	/// second Apply is refused in every case, and no case deletes a row.
	/// </summary>
	[Theory]
	[InlineData(null, false)]
	[InlineData("NONE", false)]
	[InlineData("HALF", false)]
	[InlineData("ALL", true)]
	public void CouponIsRefusedUnfetchedUnknownIncompleteOrUsed(string code, bool once)
	{
		Serve(@"'classes': { " + Coupons + " }");
		Boot();
		Coupon coupon = Fetched(code);

		Assert.Equal(once, coupon.Apply());
		Assert.False(coupon.Apply());
		Assert.Equal(3, Rows("Coupon").Count);
	}
}
