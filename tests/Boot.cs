using System;
using System.IO;
using Parse;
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

	// What the action writes to the console.
	protected static string Printed(Action action)
	{
		TextWriter console = Console.Out;
		StringWriter printed = new StringWriter();
		Console.SetOut(printed);
		try
		{
			action();
		}
		finally
		{
			Console.SetOut(console);
		}
		return printed.ToString();
	}

	// The remote config as the Parse server hands it out; PARSE_DATA is cleared before any frame runs.
	protected static ParseConfig RemoteConfig(string config)
	{
		string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
		File.WriteAllText(path, "{ \"config\": " + config + ", \"classes\": {} }");
		Environment.SetEnvironmentVariable("PARSE_DATA", path);
		try
		{
			return ParseConfig.GetAsync().Result;
		}
		finally
		{
			Environment.SetEnvironmentVariable("PARSE_DATA", null);
			File.Delete(path);
		}
	}

	// A menu screen of the scene that host/Program.cs loads, once a start (MainScreen shown, the others hidden).
	protected static T SceneScreen<T>() where T : Component
	{
		if (GameObject.Find("Canvas") == null)
			Program.LoadScene();
		return Program.Find(typeof(T).Name).GetComponent<T>();
	}
}
