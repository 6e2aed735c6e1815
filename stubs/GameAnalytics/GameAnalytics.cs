// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK.GameAnalytics): prints each design event.
using System;

namespace GameAnalyticsSDK
{
	public static class GameAnalytics
	{
		public static void NewDesignEvent(string eventName, float eventValue)
		{
			Console.WriteLine("GameAnalytics: " + eventName + " " + eventValue);
		}
	}
}
