// Stand-in for the Vungle ads plug-in (global Vungle and AdFinishedEventArgs), an ad service that
// has no ad to play here: isAdvertAvailable is false, and its other calls print.
using System;
using System.Collections.Generic;

public class AdFinishedEventArgs : EventArgs
{
}

public static class Vungle
{
	public static event Action<bool> adPlayableEvent;
	public static event Action onAdStartedEvent;
	public static event Action<AdFinishedEventArgs> onAdFinishedEvent;
	public static event Action<string> onLogEvent;

	public static void init(string androidAppId, string iosAppId, string windowsAppId)
	{
		Console.WriteLine("Vungle.init");
	}

	public static bool isAdvertAvailable()
	{
		return false;
	}

	public static void playAdWithOptions(Dictionary<string, object> options)
	{
		Console.WriteLine("Vungle.playAdWithOptions: no ad");
	}

	public static void onPause()
	{
		Console.WriteLine("Vungle.onPause");
	}

	public static void onResume()
	{
		Console.WriteLine("Vungle.onResume");
	}
}
