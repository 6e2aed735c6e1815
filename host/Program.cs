// The start: plays the engine's part and no more. It loads what the scene would hold (the Init
// object, whose Awake creates every manager, and the menu screens under "UI Screens Folder"), then
// runs frames and forwards taps typed on stdin, one command a line:
//   frames N | call NAME METHOD [ARG] | show NAME | hide NAME | texts NAME | quit
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	/// <summary>
	/// Fill makes this many elements for every array field; each element is a new child part named
	/// after the field plus its index.
	/// </summary>
	private const int RIDERS = 5;

	/// <summary>
	/// LoadScene makes one inactive object per type listed here, named after the type and placed
	/// under the folder in this order.
	/// </summary>
	private static readonly Type[] screens =
	{
		typeof(MainScreen), typeof(CharacterScreen), typeof(HelmetScreen), typeof(FTUEProfileScreen),
		typeof(HonorsScreen), typeof(AlertScreen), typeof(MissionTaskCompletePopUp),
		typeof(MissionSetCompletedScreen), typeof(MissionTaskComplete), typeof(MainScreenHighScore),
		typeof(ScoreBoardScreen), typeof(ForcedUpdateScreen), typeof(MissionScreenResize)
	};

	private static GameObject folder;

	public static void Main()
	{
		// If the variable is unset or empty, it defaults to PlayerPrefs.txt in the working
		// directory, before Init is created on the next line.
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("PLAYERPREFS_FILE")))
			Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Directory.GetCurrentDirectory(), "PlayerPrefs.txt"));

		// Init goes on an active object with no parent, so AddComponent wakes it at once and its
		// managers exist before any screen is loaded.
		new GameObject("Init").AddComponent<Init>();
		LoadScene();

		string line;
		while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
		{
			try
			{
				// The split makes at most four words, so the fourth keeps the rest of the line
				// with its spaces: "call Name Method big pack" passes the argument "big pack".
				Run(line.Trim().Split(new char[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries));
			}
			catch (Exception e)
			{
				// Reflection wraps an exception thrown by the invoked method in
				// TargetInvocationException, so the inner one is printed; a failing command never
				// ends the loop.
				Exception cause = e is TargetInvocationException ? e.InnerException : e;
				Console.WriteLine("Error: " + cause.GetType().Name + ": " + cause.Message);
			}
		}
		Engine.Quit();
	}

	// Each screen is a component on an inactive object named after it, its inspector fields filled
	// before the object is activated (a field that stands for another screen is that screen, and the
	// children the scripts look up by name are there); MainScreen is the one shown at start. The
	// folder sits under the "Canvas", whose Animator the UI tutorial drives.
	public static void LoadScene()
	{
		folder = new GameObject("UI Screens Folder");
		folder.transform.parent = new GameObject("Canvas").transform;
		List<Component> loaded = new List<Component>();
		foreach (Type screen in screens)
		{
			GameObject screenObject = new GameObject(screen.Name);
			// The object is made inactive before it is parented and given its component, so
			// AddComponent does not wake the screen while its fields are still empty.
			screenObject.SetActive(false);
			screenObject.transform.parent = folder.transform;
			loaded.Add(screenObject.AddComponent(screen));
		}
		// These references are set before the Fill loop because Fill fills only non-array fields
		// that are still null, so it leaves them in place instead of giving each a new empty
		// child.
		Find("MainScreen").GetComponent<MainScreen>().forcedUpdateScreen = Find("ForcedUpdateScreen");
		MissionTaskCompletePopUp popUp = Find("MissionTaskCompletePopUp").GetComponent<MissionTaskCompletePopUp>();
		popUp.MissionTaskComplete = Find("MissionTaskComplete");
		popUp.MissionSetComplete = Find("MissionSetCompletedScreen");
		foreach (Component screen in loaded)
			Fill(screen);
		// These parts are looked up by name rather than held in fields, so Fill does not make
		// them: a child "Mission" with a Text, and "MissionSet" holding a Text "Number".
		Part(popUp.MissionTaskComplete.transform, typeof(Text), "Mission");
		Part(((GameObject)Part(popUp.MissionSetComplete.transform, typeof(GameObject), "MissionSet")).transform, typeof(Text), "Number");
		// characterPanel is read only after the Fill loop, which gave it a child part if it was
		// null.
		Transform characterPanel = Find("CharacterScreen").GetComponent<CharacterScreen>().characterPanel.transform;
		Part(characterPanel, typeof(Button), "Sardar");
		Part(characterPanel, typeof(Button), "TeenBoy");
		// HonorsScreen is inactive, so FBInit is not woken. Part returns null for the List fields,
		// so Fill gives it only distanceReference, and the lists are then set by hand.
		FBInit friends = Find("HonorsScreen").AddComponent<FBInit>();
		Fill(friends);
		friends.loggedInCharacters = new List<Sprite>();
		friends.loggedInscores = new List<int>();
		friends.loggedOutCharacters = new List<Sprite> { new Sprite(), new Sprite(), new Sprite() };
		friends.loggedOutscores = new List<int> { 5000, 2500, 1000 };
		// These objects stay active under the active folder, so each component is woken as soon as
		// it is added.
		foreach (Type holder in new Type[] { typeof(CityLeaderboard), typeof(Coupon) })
		{
			GameObject holderObject = new GameObject(holder.Name);
			holderObject.transform.parent = folder.transform;
			holderObject.AddComponent(holder);
		}
		Find("MainScreen").SetActive(true);
	}

	public static void Fill(Component component)
	{
		// DeclaredOnly skips fields inherited from a base class. A value-type field never reads as
		// null, so it is left alone. Arrays are always replaced: an Image[] field "icons" becomes
		// five children, "icons0" to "icons4", each with an Image.
		foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
		{
			if (field.FieldType.IsArray)
			{
				Array items = Array.CreateInstance(field.FieldType.GetElementType(), RIDERS);
				for (int i = 0; i < RIDERS; i++)
					items.SetValue(Part(component, field.FieldType.GetElementType(), field.Name + i), i);
				field.SetValue(component, items);
			}
			else if (field.GetValue(component) == null)
			{
				field.SetValue(component, Part(component, field.FieldType, field.Name));
			}
		}
	}

	private static object Part(Component owner, Type type, string name)
	{
		// A Sprite is made on its own, with no object. Any type other than these five gives null,
		// which leaves the field null.
		if (type == typeof(Sprite))
			return new Sprite();
		if (type != typeof(GameObject) && type != typeof(Text) && type != typeof(Image) && type != typeof(Button))
			return null;
		GameObject part = new GameObject(name);
		// The part is parented under the owner, which is inactive here, before its component is
		// added, so the new component is not woken either.
		part.transform.parent = owner.transform;
		if (type == typeof(GameObject))
			return part;
		return part.AddComponent(type);
	}

	public static GameObject Find(string name)
	{
		// The lookup tries active objects anywhere through GameObject.Find, then a direct child of
		// the folder, then a depth-first search below the folder. Inactive screens and their parts
		// are therefore still found by name, and the first match in child order wins.
		Transform screen = folder.transform.Find(name);
		return GameObject.Find(name) ?? (screen != null ? screen.gameObject : Descendant(folder.transform, name));
	}

	private static GameObject Descendant(Transform parent, string name)
	{
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform child = parent.GetChild(i);
			if (child.name == name)
				return child.gameObject;
			GameObject found = Descendant(child, name);
			if (found != null)
				return found;
		}
		return null;
	}

	private static void Run(string[] words)
	{
		if (words.Length == 0)
			return;
		if (words[0] == "frames" && words.Length == 2)
		{
			// Runs N frames of 1/30 s each. If N is zero or less, no frames run; a non-number
			// throws FormatException, which Main reports.
			for (int i = int.Parse(words[1]); i > 0; i--)
				Engine.Frame(1 / 30f);
			return;
		}
		// && binds tighter than ||, so this catches an unknown verb, or a known verb with no
		// object name.
		if (words[0] != "call" && words[0] != "show" && words[0] != "hide" && words[0] != "texts" || words.Length < 2)
		{
			Console.WriteLine("Unknown command: " + string.Join(" ", words));
			return;
		}
		// "call" finds only active objects, so tapping a hidden screen reports that no object
		// exists; show, hide and texts also reach inactive objects through the folder.
		GameObject target = words[0] == "call" ? GameObject.Find(words[1]) : Find(words[1]);
		if (target == null)
		{
			Console.WriteLine("No object named " + words[1]);
			return;
		}
		if (words[0] == "show" || words[0] == "hide")
			target.SetActive(words[0] == "show");
		else if (words[0] == "texts")
			PrintTexts(target.transform);
		else if (words.Length >= 3)
			Call(target, words[2], words.Length == 4 ? words[3] : null);
		else
			Console.WriteLine("Unknown command: " + string.Join(" ", words));
	}

	// A tap on a button: calls the method on the object's components that have it.
	private static void Call(GameObject target, string method, string argument)
	{
		int count = argument == null ? 0 : 1;
		bool called = false;
		foreach (Component component in target.GetComponents<Component>())
		{
			// GetMethod throws AmbiguousMatchException when a type has overloads of that name, and
			// Main reports it. Every component with a matching method is invoked, not only the
			// first.
			MethodInfo found = component.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			if (found == null || found.GetParameters().Length != count)
				continue;
			called = true;
			// The argument is converted with the invariant culture, so "call Name Method 0.5"
			// passes 0.5 to a float parameter; a value that does not convert throws, and Main
			// reports it.
			object[] arguments = count == 0 ? new object[0]
				: new object[] { Convert.ChangeType(argument, found.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) };
			object result = found.Invoke(component, arguments);
			if (found.ReturnType != typeof(void))
				Console.WriteLine(method + ": " + result);
		}
		if (!called)
			Console.WriteLine("No method " + method + " on " + target.name);
	}

	private static void PrintTexts(Transform parent)
	{
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform child = parent.GetChild(i);
			// GetComponents is checked first because GetComponent here can add a missing engine
			// component, which would give a plain child a Text. The recursion prints every
			// descendant, depth-first.
			Text text = child.gameObject.GetComponents<Text>().Length > 0 ? child.GetComponent<Text>() : null;
			if (text != null)
				Console.WriteLine(child.name + ": " + text.text);
			PrintTexts(child);
		}
	}
}
