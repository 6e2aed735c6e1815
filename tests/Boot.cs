using System;
using System.IO;
using System.Reflection;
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

	// A menu screen as host/Program.cs LoadScene and Fill build it: the component on an inactive object
	// named after it in "UI Screens Folder" (here under a "Canvas", whose Animator the UI tutorial drives),
	// each GameObject, component and sprite field filled, arrays with five. The test activates it.
	protected static T BuildScreen<T>() where T : Component
	{
		GameObject folder = new GameObject("UI Screens Folder");
		folder.transform.parent = new GameObject("Canvas").transform;
		GameObject screen = new GameObject(typeof(T).Name);
		screen.SetActive(false);
		screen.transform.parent = folder.transform;
		T component = screen.AddComponent<T>();
		foreach (FieldInfo field in typeof(T).GetFields())
		{
			Type type = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType;
			if (type != typeof(Sprite) && type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type))
				continue;
			if (field.FieldType.IsArray)
			{
				Array items = Array.CreateInstance(type, 5);
				for (int i = 0; i < items.Length; i++)
					items.SetValue(Part(screen, type, field.Name + i), i);
				field.SetValue(component, items);
			}
			else
			{
				field.SetValue(component, Part(screen, type, field.Name));
			}
		}
		return component;
	}

	protected static GameObject Part(GameObject owner, string name)
	{
		GameObject part = new GameObject(name);
		part.transform.parent = owner.transform;
		return part;
	}

	private static object Part(GameObject owner, Type type, string name)
	{
		if (type == typeof(Sprite))
			return new Sprite();
		GameObject part = Part(owner, name);
		return type == typeof(GameObject) ? (object)part : part.AddComponent(type);
	}
}
