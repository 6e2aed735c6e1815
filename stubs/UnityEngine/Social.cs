// Stand-in for the Unity engine's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms and
// its GameCenter part), a sign-in and achievements service: it signs in a local player, and
// records, prints and accepts each achievement progress reported.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		void Authenticate(Action<bool> callback);
	}

	public interface IAchievement
	{
		string id { get; set; }
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	public class GameCenterPlatform
	{
		public static void ShowDefaultAchievementCompletionBanner(bool value)
		{
		}
	}
}

namespace UnityEngine
{
	public static class Social
	{
		private class LocalUser : ILocalUser
		{
			public void Authenticate(Action<bool> callback)
			{
				Console.WriteLine("Social: local player signed in");
				callback(true);
			}
		}

		private class Achievement : IAchievement
		{
			public string id { get; set; }
		}

		private static ILocalUser user = new LocalUser();

		// The progress reported for each achievement id.
		public static Dictionary<string, double> Reported { get; } = new Dictionary<string, double>();

		public static ILocalUser localUser
		{
			get { return user; }
		}

		public static IAchievement CreateAchievement()
		{
			return new Achievement();
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Reported[achievementID] = progress;
			Console.WriteLine("Social.ReportProgress: " + achievementID + " " + progress);
			callback(true);
		}
	}
}
