/*
 * Tests ads, the reward-ad policy, in-app purchases, the free gift and reminder notifications,
 * each on a freshly booted game set up by GameTest. Results are read back through PlayerPrefs, the
 * wallet, the console text that the stub services print, and the notifications the manager has
 * scheduled. Several tests quit, change a stored value such as a timestamp, then boot again, to
 * see what the game makes of that value at start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Parse;
using Prime31;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AdsAndPurchaseTests : GameTest
{
	// The main screen shown as at start, after two frames.
	private static MainScreen ShowMainScreen()
	{
		MainScreen main = SceneScreen<MainScreen>();
		main.gameObject.SetActive(true);
		Engine.Frame(1 / 30f);
		Engine.Frame(1 / 30f);
		return main;
	}

	[Fact]
	public void AdManagerPlaysAReadyUnityAdAndPassesPauseToVungle()
	{
		Boot();
		int finished = 0;
		AdManager.Instance.OnAdFinished += () => finished++;

		Assert.Equal(1, PlayerPrefs.GetInt("AdManager.ShowUnityAds"));
		Assert.Equal(0, PlayerPrefs.GetInt("AdManager.ShowVungleAds"));
		// After the first boot the stored flags are Unity ads on and Vungle ads off, and ShowAd
		// has fired OnAdFinished once by the time it returns.
		Assert.True(AdManager.Instance.IsAdReady());
		AdManager.Instance.ShowAd();
		Assert.Equal(1, finished);
		// The Vungle stub prints on pause and resume, so the captured console text shows the pause
		// reached Vungle although its stored flag is 0.
		string printed = Printed(() => { Engine.ApplicationPause(true); Engine.ApplicationPause(false); });
		Assert.Contains("Vungle.onPause", printed);
		Assert.Contains("Vungle.onResume", printed);
	}

	[Fact]
	public void StoredProvidersDecideWhetherAnAdIsReady()
	{
		Boot();
		// UpdateAdConfiguration stores the providers, and Restart boots with them. With Unity off
		// and Vungle on, whose stub never has an ad, nothing is ready and ShowAd fires no
		// OnAdFinished.
		AdManager.Instance.UpdateAdConfiguration(RemoteConfig("{ \"AdManager\": { \"Unity\": false, \"Vungle\": true } }"));
		Restart();
		int finished = 0;
		AdManager.Instance.OnAdFinished += () => finished++;

		Assert.False(AdManager.Instance.IsAdReady());
		AdManager.Instance.ShowAd();
		Assert.Equal(0, finished);
	}

	[Fact]
	public void MainScreenAdIconShowsTheRewardAdThatPaysTwoHearts()
	{
		Boot();
		MainScreen main = ShowMainScreen();

		// One click pays the reward and counts one ad (12 hearts). Setting the tutorial key then
		// hides the icon on the next frame.
		Assert.True(main.adIcon.activeSelf);
		main.OnAdIconClicked();
		Assert.Equal(12, Wallet.Instance.HeartCount);
		Assert.Equal(1, PlayerPrefs.GetInt("AdPolicyManager.AdsShownCount"));
		PlayerPrefs.SetInt("tutorial", 1);
		Engine.Frame(1 / 30f);
		Assert.False(main.adIcon.activeSelf);
	}

	[Fact]
	public void DailyAdCountStartsAgainADayAfterTheLastFinishedAd()
	{
		Boot();
		MainScreen main = ShowMainScreen();
		// Four clicks end at 16 hearts. Given 12 after one click above, that is 10 + 3 × 2, so the
		// fourth click pays nothing and the icon is hidden.
		for (int i = 0; i < 4; i++)
			main.OnAdIconClicked();
		Engine.Frame(1 / 30f);
		Assert.Equal(16, Wallet.Instance.HeartCount);
		Assert.False(main.adIcon.activeSelf);

		// The stored finish time (UTC ticks) is set 23, then 25 hours back, between quit and boot,
		// so the next Boot reads it at start. The reward ad is ready again only in the 25-hour
		// case, which also sets the stored count back to 0.
		foreach (int hoursAgo in new[] { 23, 25 })
		{
			Engine.Quit();
			PlayerPrefs.SetString("AdPolicyManager.LastAdFinishedAt", DateTime.UtcNow.AddHours(-hoursAgo).Ticks.ToString());
			Boot();
			AdPolicyManager policy = AdPolicyManager.Instance;
			Engine.Frame(1 / 30f);
			Assert.Equal(hoursAgo > 24, policy.IsRewardAdReady());
		}
		Assert.Equal(0, PlayerPrefs.GetInt("AdPolicyManager.AdsShownCount"));
	}

	[Fact]
	public void SaveMeAdIsReadyOnceARunAndRewardAdsWaitForTheRuns()
	{
		ParseConfig config = RemoteConfig("{ \"AdPolicyManager\": { \"IsSaveMeAdEnabled\": true, \"RewardAdFrequencyInRuns\": 1 } }");
		Boot();
		AdPolicyManager policy = AdPolicyManager.Instance;
		Engine.Frame(1 / 30f);
		// Until UpdateAdPolicy applies the config, the save-me ad is not ready.
		Assert.False(policy.IsSaveMeAdReady());
		policy.UpdateAdPolicy(config);
		int finished = 0;
		policy.OnSaveMeAdFinished += () => finished++;

		// Starting a run makes the save-me ad ready. Once shown, it is not ready again in that
		// run, and it pays no hearts (still 10).
		GameStateManager.Instance.GameStart();
		Assert.True(policy.IsSaveMeAdReady());
		policy.ShowSaveMeAd();
		Assert.Equal(1, finished);
		Assert.False(policy.IsSaveMeAdReady());
		Assert.Equal(10, Wallet.Instance.HeartCount);
		// With RewardAdFrequencyInRuns at 1, the reward ad waits for the run to end.
		Assert.False(policy.IsRewardAdReady());
		GameStateManager.Instance.GameEnd();
		Assert.True(policy.IsRewardAdReady());

		// After Restart the save-me ad is ready in a new run without UpdateAdPolicy being called
		// again, so the policy outlived the restart.
		Restart();
		policy = AdPolicyManager.Instance;
		Engine.Frame(1 / 30f);
		GameStateManager.Instance.GameStart();
		Assert.True(policy.IsSaveMeAdReady());
	}

	/// <summary>
	/// One consumable and one non-consumable product, keyed by product id, as AddProducts takes
	/// them.
	/// </summary>
	private static Dictionary<string, IAPManager.Product> Products()
	{
		return new Dictionary<string, IAPManager.Product>
		{
			{ "hearts", new IAPManager.Product("hearts", "Hearts", "", "", "", ProductType.Consumable) },
			{ "noads", new IAPManager.Product("noads", "No ads", "", "", "", ProductType.NonConsumable) }
		};
	}

	[Fact]
	public void PaidPurchaseWaitsForTheInventoryThenConsumesAndSucceeds()
	{
		Boot();
		Dictionary<string, IAPManager.Product> products = Products();
		List<IAPManager.Product> bought = new List<IAPManager.Product>();
		IAPManager.PurchaseAction succeeded = product => bought.Add(product);
		IAPManager.OnPurchaseSucceeded += succeeded;
		try
		{
			// Both products are marked paid first. A purchase asked for before AddProducts
			// succeeds only once the products arrive, and the consumable is then consumed. The
			// non-consumable is granted with no consume call.
			GoogleIAB.PayFor("hearts");
			GoogleIAB.PayFor("noads");
			IAPManager.Instance.Purchase(products["hearts"]);
			Assert.Empty(bought);
			string printed = Printed(() => IAPManager.Instance.AddProducts(products));
			Assert.Equal(new[] { products["hearts"] }, bought);
			Assert.Contains("GoogleIAB.consumeProduct: hearts", printed);

			printed = Printed(() => IAPManager.Instance.Purchase(products["noads"]));
			Assert.Equal(products["noads"], bought.Last());
			Assert.DoesNotContain("consumeProduct", printed);
		}
		finally
		{
			// The events are static and outlive the test, so the handler is removed even when an
			// assertion fails.
			IAPManager.OnPurchaseSucceeded -= succeeded;
		}
	}

	[Fact]
	public void UnpaidPurchaseFailsAndGrantsNothing()
	{
		Boot();
		int succeeded = 0;
		List<string> errors = new List<string>();
		IAPManager.PurchaseAction onSucceeded = product => succeeded++;
		IAPManager.StoreAction onFailed = error => errors.Add(error);
		IAPManager.OnPurchaseSucceeded += onSucceeded;
		IAPManager.OnPurchaseFailed += onFailed;
		try
		{
			Dictionary<string, IAPManager.Product> products = Products();
			IAPManager.Instance.AddProducts(products);
			// Without PayFor, the purchase reports exactly one error and no success.
			IAPManager.Instance.Purchase(products["hearts"]);
			Assert.Single(errors);
			Assert.Equal(0, succeeded);
		}
		finally
		{
			IAPManager.OnPurchaseSucceeded -= onSucceeded;
			IAPManager.OnPurchaseFailed -= onFailed;
		}
	}

	[Fact]
	public void FreeGiftOpensFourHoursAfterItsStartAcrossStartsAndCollectingStartsItAgain()
	{
		Boot();
		MainScreen main = ShowMainScreen();
		// Right after the first start the gift is closed: there is no COLLECT label and the button
		// is off.
		Assert.NotEqual("COLLECT", main.freeGiftTimer.text);
		Assert.False(main.freeGift.GetComponent<Button>().interactable);

		Engine.Quit();
		// Five hours back is past the four-hour wait, so after the next start the gift shows
		// COLLECT.
		PlayerPrefs.SetString("LocalNotificationManager.GiftStartTime", DateTime.UtcNow.AddHours(-5).Ticks.ToString());
		Boot();
		Restart();
		main = ShowMainScreen();
		Assert.Equal("COLLECT", main.freeGiftTimer.text);
		Assert.True(main.freeGift.GetComponent<Button>().interactable);
		long before = Wallet.Instance.CoinCount + Wallet.Instance.HeartCount;

		// Collecting credits the wallet and schedules notification 1 about four hours ahead. The
		// timer then counts down from just under four hours, e.g. 3:59:xx.
		main.OnFreeGiftClick();
		Engine.Frame(1 / 30f);
		Assert.True(Wallet.Instance.CoinCount + Wallet.Instance.HeartCount > before);
		Assert.InRange(UTNotifications.Manager.Instance.Scheduled[1], DateTime.UtcNow.AddHours(3.9), DateTime.UtcNow.AddHours(4));
		Assert.StartsWith("3:59:", main.freeGiftTimer.text);
		Assert.False(main.freeGift.GetComponent<Button>().interactable);
	}

	[Fact]
	public void FocusReschedulesRemindersAndOnlyTheHeartsReminderRewardsATap()
	{
		Boot();
		UTNotifications.Manager notifications = UTNotifications.Manager.Instance;
		notifications.CancelAllNotifications();
		// Losing focus after a cancel schedules nothing, while regaining focus schedules reminders
		// 2 and 3.
		Engine.ApplicationFocus(false);
		Assert.Empty(notifications.Scheduled);
		Engine.ApplicationFocus(true);
		Assert.Equal(new[] { 2, 3 }, notifications.Scheduled.Keys.OrderBy(k => k));

		// Tapping reminder 3 brings hearts to 20 and reschedules it about seven days on. Reminder
		// 2 returns about two days on; reminder 1 pays nothing and is not rescheduled.
		notifications.Click(3);
		Assert.Equal(20, Wallet.Instance.HeartCount);
		Assert.InRange(notifications.Scheduled[3], DateTime.UtcNow.AddDays(6.9), DateTime.UtcNow.AddDays(7));
		notifications.Click(2);
		Assert.InRange(notifications.Scheduled[2], DateTime.UtcNow.AddDays(1.9), DateTime.UtcNow.AddDays(2));
		notifications.Click(1);
		Assert.Equal(20, Wallet.Instance.HeartCount);
		Assert.False(notifications.Scheduled.ContainsKey(1));
	}
}
