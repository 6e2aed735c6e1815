/*
 * Covers first launch and relaunch. A first boot must build the Core object with its managers and
 * seed the starting wallet, selections, level count, mission and three scheduled notifications. A
 * second boot must keep what the player changed and skip the first-launch setup.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void BootCreatesEveryManagerWithTheFirstLaunchState()
	{
		Boot();

		Assert.NotNull(GameObject.Find("Core"));
		Assert.NotNull(GameObject.Find("Core").GetComponent<AchievementManager>());
		Assert.NotNull(GameObject.Find("Core").GetComponent<Core.FrameRate>());
		Assert.NotNull(GameObject.Find("Core").GetComponent<IAPManager>());
		Assert.Equal(3300, Wallet.Instance.CoinCount);
		Assert.Equal(10, Wallet.Instance.HeartCount);
		Assert.Equal(5, Wallet.Instance.HelmetCount);
		Assert.Equal(1, Wallet.Instance.HeadStartCount);
		Assert.Equal("Lucky", CharacterManager.Instance.SelectedCharacter.Name);
		Assert.Equal(new[] { true, false, false, false, false }, CharacterManager.Instance.Characters.Select(c => c.IsUnlocked));
		Assert.Equal("Zoom", VehicleManager.Instance.SelectedVehicle.Name);
		Assert.Equal(1, VehicleManager.Instance.UnlockedVehiclesCount());
		Assert.Equal("Route 66", HelmetManager.Instance.SelectedHelmet.Name);
		Assert.Equal(1, HelmetManager.Instance.UnlockedHelmetsCount());
		Assert.Equal(7, LevelManager.Instance.Levels);
		Assert.Equal(0, MissionManager.Instance.CurrentMission.id);
		// Three notifications with ids 1 to 3 are expected after a first launch.
		Assert.Equal(new[] { 1, 2, 3 }, UTNotifications.Manager.Instance.Scheduled.Keys.OrderBy(k => k));
	}

	[Fact]
	public void SecondBootKeepsTheStateAndRunsNoFirstLaunch()
	{
		Boot();
		// Clearing every notification first lets the restart show which ones it schedules itself.
		UTNotifications.Manager.Instance.CancelAllNotifications();
		// Tina costs 2000 coins, so 3300 minus 2000 leaves the 1300 checked after the restart.
		CharacterManager.Instance[1].Unlock();
		CharacterManager.Instance.SelectedCharacter = CharacterManager.Instance[1];

		Restart();

		Assert.Equal(1300, Wallet.Instance.CoinCount);
		Assert.Equal("Tina", CharacterManager.Instance.SelectedCharacter.Name);
		// Only ids 2 and 3 come back, so id 1 belongs to the first launch and is not rescheduled.
		Assert.Equal(new[] { 2, 3 }, UTNotifications.Manager.Instance.Scheduled.Keys.OrderBy(k => k));
	}
}
