using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts on a new device: the previous player has quit, PlayerPrefs and the pending
/// notifications are empty. Boot starts the game as the engine does: the Init object, then a frame.
/// </summary>
public abstract class GameTest
{
	protected GameTest()
	{
		Engine.Quit();
		PlayerPrefs.DeleteAll();
		UTNotifications.Manager.Instance.CancelAllNotifications();
	}

	protected static void Boot()
	{
		new GameObject("Init").AddComponent<Init>();
		Engine.Frame(1 / 30f);
	}

	protected static void Restart()
	{
		Engine.Quit();
		Boot();
	}
}
