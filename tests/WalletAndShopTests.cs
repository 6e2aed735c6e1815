/*
 * Covers the Wallet, the unlocks and the shop screens. The tests check change events, metrics,
 * achievements, stored PlayerPrefs values and the refusals on going below zero. Unlocking riders,
 * vehicles and helmets must pay, grant bonuses, count toward mission tasks and survive a restart.
 * Older selection and unlock keys must be moved to the manager keys on first launch. The rider,
 * helmet and profile screens are driven through focus, select, add and swipe calls. Swipe feeds
 * touches through one simulated frame, and OnMission reloads MissionManager to put a chosen
 * mission in force.
 */
using System;
using System.Linq;
using Core.Missions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WalletAndShopTests : GameTest
{
	/// <summary>
	/// Both touches go into a single Input.touches array, so the screen sees the whole gesture
	/// start and end within the one frame run here.
	/// </summary>
	private static void Swipe(float fromX, float y, float toX)
	{
		Input.touches = new[] { new Touch { phase = TouchPhase.Began, position = new Vector2(fromX, y) }, new Touch { phase = TouchPhase.Ended, position = new Vector2(toX, y) } };
		Engine.Frame(1 / 30f);
	}

	private static Task[] OnMission(int id)
	{
		// MissionManager reads the current mission id from this key. Setting it and then reloading
		// makes the requested mission current.
		PlayerPrefs.SetInt("MissionManager.CurrentMissionID", id);
		MissionManager.Instance.LoadFromPlayerPrefs();
		return MissionManager.Instance.CurrentMission.tasks.ToArray();
	}

	[Fact]
	public void WalletCountsGainsSpendingAndUse()
	{
		Boot();
		Wallet wallet = Wallet.Instance;
		int changes = 0;
		// The handler is subscribed only to coin and heart changes, so helmet changes are left out
		// of the count.
		Wallet.WalletContentChange count = () => changes++;
		Wallet.OnCoinCountChanged += count;
		Wallet.OnHeartCountChanged += count;

		wallet.CoinCount += 100;
		wallet.CoinCount -= 400;
		wallet.HeartCount -= 2;
		wallet.HelmetCount -= 1;

		Wallet.OnCoinCountChanged -= count;
		Wallet.OnHeartCountChanged -= count;
		// Two coin changes plus one heart change make 3. Only the +100 gain counts as collected
		// coins, while the 400 spent is stored separately.
		Assert.Equal(new long[] { 3, 100, 100, 2, 1 }, new long[] { changes, Metrics.Instance.CoinsCollected, AchievementManager.Instance.achievementCoin, AchievementManager.Instance.achievementHeartsUsed, Metrics.Instance.HelmetsUsed });
		// Coins were 3300 + 100 - 400 = 3000, and 2 hearts were spent.
		Assert.Equal(new[] { "400", "2", "3000" }, new[] { "arksSpentTillDate", "EMPsSpentTillDate", "Wallet.CoinCount" }.Select(key => PlayerPrefs.GetString(key)));
	}

	[Fact]
	public void WalletChangesCountForMissionTasks()
	{
		Boot();
		Task[] tasks = OnMission(20); // Acquire 20 helmets

		Wallet.Instance.HelmetCount += 20;

		Assert.True(tasks[1].IsComplete);
	}

	[Fact]
	public void WalletRefusesToGoBelowZeroAndCapsHeadStarts()
	{
		Boot();
		Wallet wallet = Wallet.Instance;

		// Each amount is one more than the starting stock (3300, 10, 5, 1), so every spend is
		// refused.
		Assert.Throws<Wallet.NotEnoughCoinsException>(() => wallet.CoinCount -= 3301);
		Assert.Throws<Wallet.NotEnoughHeartsException>(() => wallet.HeartCount -= 11);
		Assert.Throws<Wallet.NotEnoughHelmetsException>(() => wallet.HelmetCount -= 6);
		Assert.Throws<Wallet.NotEnoughHeadStartsException>(() => wallet.HeadStartCount -= 2);
		// Adding 200 to 1 head start is capped at 99.
		wallet.HeadStartCount += 200;

		// The refused spends leave every count unchanged, and the failed helmet spend is not
		// counted as used.
		Assert.Equal(new long[] { 3300, 10, 5, 99, 0 }, new long[] { wallet.CoinCount, wallet.HeartCount, wallet.HelmetCount, wallet.HeadStartCount, Metrics.Instance.HelmetsUsed });
	}

	[Fact]
	public void WalletIsStoredOutsideARunAtItsEndAndAtQuit()
	{
		Boot();
		GameStateManager.Instance.GameStart();
		Wallet.Instance.CoinCount += 10;
		// During a run the coin change is not yet written, so the stored value is still 3300.
		Assert.Equal("3300", PlayerPrefs.GetString("Wallet.CoinCount"));
		GameStateManager.Instance.GameEnd();
		Assert.Equal("3310", PlayerPrefs.GetString("Wallet.CoinCount"));
		GameStateManager.Instance.GameStart();
		Wallet.Instance.HeartCount += 1;

		Restart();

		// The heart added mid-run still reads 11 after the restart.
		Assert.Equal(11, Wallet.Instance.HeartCount);
	}

	[Fact]
	public void RiderUnlockPaysAndGrantsOnceCountsAndIsStored()
	{
		Boot();
		// Task 2 of this mission needs three unlocked characters.
		Task[] tasks = OnMission(10); // Have 3 unlocked characters
		Wallet.Instance.CoinCount += 10000;
		Character rahul = CharacterManager.Instance[2];

		Assert.True(rahul.Unlock());
		// A second Unlock on an already unlocked rider returns true without charging again.
		Assert.True(rahul.Unlock());
		// 13300 - 7500 = 5800 coins for Rahul, and his bonus raises helmets from 5 to 8.
		Assert.Equal((5800, 8), (Wallet.Instance.CoinCount, Wallet.Instance.HelmetCount));
		// Lucky and Rahul make only two unlocked characters.
		Assert.False(tasks[2].IsComplete);
		CharacterManager.Instance[1].Unlock();
		Assert.True(tasks[2].IsComplete);
		CharacterManager.Instance.SelectedCharacter = rahul;

		Restart();
		Assert.Equal("Rahul", CharacterManager.Instance.SelectedCharacter.Name);
		Assert.True(CharacterManager.Instance[1].IsUnlocked);
	}

	[Fact]
	public void VehicleUnlockPaysGrantsCountsAndIsStored()
	{
		Boot();
		Task[] tasks = OnMission(13); // Have 2 unlocked vehicles
		Wallet.Instance.CoinCount += 2000;

		VehicleManager.Instance[1].Unlock();
		VehicleManager.Instance.SelectedVehicle = VehicleManager.Instance[1];

		// 5300 - 5000 = 300 coins, and the vehicle grants 2 helmets (5 to 7).
		Assert.Equal((300, 7), (Wallet.Instance.CoinCount, Wallet.Instance.HelmetCount));
		Assert.True(tasks[2].IsComplete);
		Restart();
		Assert.Equal("Lamy", VehicleManager.Instance.SelectedVehicle.Name);
	}

	[Fact]
	public void HelmetUnlockPaysRaisesItsEventOnceAndIsStored()
	{
		Boot();
		int unlocks = 0;
		HelmetManager.Instance.OnHelmetUnlock += helmet => unlocks++;
		Wallet.Instance.CoinCount += 2000;

		HelmetManager.Instance[0].Unlock();
		HelmetManager.Instance[0].Unlock();
		HelmetManager.Instance.SelectedHelmet = HelmetManager.Instance[0];

		// The event fires once even though Unlock is called twice.
		Assert.Equal(1, unlocks);
		// The 5000 price is taken only once: 5300 - 5000 = 300.
		Assert.Equal(300, Wallet.Instance.CoinCount);
		Restart();
		Assert.Equal("Star Stripes", HelmetManager.Instance.SelectedHelmet.Name);
	}

	[Fact]
	public void ShortOfCoinsNothingIsPaidAndLockedOnesCannotBeSelected()
	{
		Boot();
		CharacterManager riders = CharacterManager.Instance;
		VehicleManager vehicles = VehicleManager.Instance;
		HelmetManager helmets = HelmetManager.Instance;

		// 3300 coins cannot cover these items, so each unlock throws and nothing is charged.
		Assert.Throws<Character.NotEnoughResources>(() => riders[4].Unlock());
		Assert.Throws<Vehicle.NotEnoughResources>(() => vehicles[4].Unlock());
		Assert.Throws<Helmet.NotEnoughResources>(() => helmets[0].Unlock());
		Assert.Throws<CharacterManager.LockedCharacterException>(() => riders.SelectedCharacter = riders[4]);
		Assert.Throws<VehicleManager.LockedVehicleException>(() => vehicles.SelectedVehicle = vehicles[4]);
		Assert.Throws<HelmetManager.LockedHelmetException>(() => helmets.SelectedHelmet = helmets[0]);
		Assert.Equal(3300, Wallet.Instance.CoinCount);
	}

	[Theory]
	[InlineData("Character", "Character3", "Character")]
	[InlineData("Scooter", "scooter3", "Vehicle")]
	[InlineData("Helmet", "Helmet3", "Helmet")]
	public void FirstLaunchMovesTheOlderKeys(string oldSelected, string oldUnlocked, string kind)
	{
		PlayerPrefs.SetInt(oldSelected, 2);
		PlayerPrefs.SetInt(oldUnlocked, 1);

		Boot();

		Assert.False(PlayerPrefs.HasKey(oldSelected) || PlayerPrefs.HasKey(oldUnlocked));
		// The value moves to a key of the form "<kind>Manager.Selected<kind>". The old unlock key
		// numbered 3 lands on the new key ending in .2.
		Assert.Equal((2, 1), (PlayerPrefs.GetInt(kind + "Manager.Selected" + kind), PlayerPrefs.GetInt(kind + "Manager.Is" + kind + "Unlocked.2")));
		Assert.True(CharacterManager.Instance.SelectedCharacter.IsUnlocked && VehicleManager.Instance.SelectedVehicle.IsUnlocked && HelmetManager.Instance.SelectedHelmet.IsUnlocked);
		// Opening both screens after the migration must not throw.
		SceneScreen<CharacterScreen>().gameObject.SetActive(true);
		SceneScreen<HelmetScreen>().gameObject.SetActive(true);
	}

	[Fact]
	public void RiderScreenShowsAndSelectsOrBuys()
	{
		Boot();
		CharacterScreen screen = SceneScreen<CharacterScreen>();
		screen.gameObject.SetActive(true);
		Assert.True(screen.characterSelectionCircle[0].activeInHierarchy && !screen.characterSelectOrCostButton.activeInHierarchy);

		screen.OnCharacterFocus(3);
		// Neha costs 25000 and grants 5 hearts and 5 helmets.
		Assert.Equal(new[] { "Neha", "25000", "5 +", "+ 5" }, new[] { screen.characterName.text, screen.characterCost.text, screen.bonusHeartCount.text, screen.bonusHelmetCount.text });
		Assert.True(screen.inGameCurrencyCoin.activeInHierarchy);
		screen.OnCharacterSelected();
		// 3300 coins are short of 25000, so the not-enough panel is shown instead of a purchase.
		Assert.True(screen.notEnoughResources.activeInHierarchy);
		screen.OnCharacterFocus(1);
		screen.OnCharacterSelected();
		// Selecting a locked, affordable rider buys it for 2000 and selects it.
		Assert.Equal(1300, Wallet.Instance.CoinCount);
		Assert.True(screen.characterSelectionCircle[1].activeInHierarchy);
		screen.OnCharacterFocus(0);
		// Lucky is already unlocked, so the screen offers select rather than a price.
		Assert.True(screen.characterSelectObject.activeInHierarchy);
		screen.OnCharacterSelected();
		Assert.Equal("Lucky", CharacterManager.Instance.SelectedCharacter.Name);
	}

	[Fact]
	public void RiderSwipesAboveTheBottomFifthMoveTheFocusOneAndWrap()
	{
		Boot();
		CharacterScreen riders = SceneScreen<CharacterScreen>();
		riders.gameObject.SetActive(true);
		Swipe(500, 1000, 600);
		// A rightward swipe from Lucky (index 0) lands on Bat-Man, the fifth rider, which shows
		// the focus wrapping.
		Assert.Equal("Bat-Man", riders.characterName.text);
		Swipe(600, 1000, 500);
		// A 10-pixel drag is too short to move the focus.
		Swipe(600, 1000, 590);
		// A swipe at y = 300 falls in the bottom fifth and is ignored, leaving Lucky in focus.
		Swipe(600, 300, 500);
		Assert.Equal("Lucky", riders.characterName.text);
	}

	[Fact]
	public void RiderScreenAdvancesTheUiTutorialAtSteps2And3()
	{
		Boot();
		CharacterScreen screen = SceneScreen<CharacterScreen>();
		screen.gameObject.SetActive(true);
		Button sardar = screen.characterPanel.transform.Find("Sardar").GetComponent<Button>(), teenBoy = screen.characterPanel.transform.Find("TeenBoy").GetComponent<Button>();
		Animator animator = screen.transform.parent.parent.GetComponent<Animator>();
		GameStateManager.Instance.InUiTutorial = true;
		PlayerPrefs.SetInt("ProfileScreenState", 2);

		screen.OnCharacterFocus(1);
		// With ProfileScreenState at 2, focusing a rider sets the animator step to 2 and stores
		// state 3.
		Assert.Equal((2, 3), (animator.GetInteger("Tutorial"), PlayerPrefs.GetInt("ProfileScreenState")));
		// During this tutorial step the Sardar and TeenBoy buttons are disabled.
		Assert.False(sardar.interactable || teenBoy.interactable);
		screen.OnCharacterSelected();
		// Selecting moves the tutorial to step 3 and the stored state to 4.
		Assert.Equal((3, 4), (animator.GetInteger("Tutorial"), PlayerPrefs.GetInt("ProfileScreenState")));
	}

	[Fact]
	public void HelmetScreenShowsAddsAndBuysOrSelects()
	{
		Boot();
		Task[] tasks = OnMission(4); // Buy 2 Helmets
		HelmetScreen screen = SceneScreen<HelmetScreen>();
		screen.gameObject.SetActive(true);
		// One frame lets the screen fill in its labels.
		Engine.Frame(1 / 30f);
		Assert.Equal(new[] { "Route 66", "5", "300" }, new[] { screen.helmetName.text, screen.helmetCount.text, screen.helmetAddCost.text });
		Assert.True(screen.greenHelmetModels[0].activeInHierarchy && screen.helmetAddButton.activeInHierarchy);

		screen.AddHelmet();
		screen.AddHelmet();
		Assert.Equal("7", screen.helmetCount.text);
		Assert.Equal(2, Metrics.Instance.HelmetsBought);
		// Two adds at 300 each cost 600 coins (3300 to 2700), count as helmets bought and complete
		// the task.
		Assert.True(tasks[1].IsComplete);
		screen.OnHelmetFocus(0);
		Assert.Equal("5000", screen.helmetCost.text);
		screen.OnHelmetSelected();
		// 2700 coins are short of the 5000 price.
		Assert.True(screen.notEnoughResources.activeInHierarchy);
		Wallet.Instance.CoinCount += 5000;
		screen.OnHelmetSelected();
		Assert.True(screen.helmetSelectionCircle[0].activeInHierarchy);
		UnityEngine.Object.Destroy(screen.gameObject);
		Wallet.Instance.HelmetCount += 1;
		// After the screen is destroyed, the wallet change no longer updates its label.
		Assert.Equal("7", screen.helmetCount.text);
	}

	[Fact]
	public void ProfileScreenShowsTheCountsAndHelmetPrice()
	{
		Boot();
		Wallet.Instance.HeartCount -= 1;
		FTUEProfileScreen screen = SceneScreen<FTUEProfileScreen>();
		screen.gameObject.SetActive(true);
		// The heart label reflects the earlier spend: 10 - 1 = 9.
		Assert.Equal(new[] { "3300", "9", "300" }, new[] { screen.coinCount.text, screen.heartCount.text, screen.helmetCost.text });
	}
}
