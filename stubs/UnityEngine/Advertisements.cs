// Stand-in for the Unity Ads service (UnityEngine.Advertisements): supported, initialised by
// Initialize, ready once initialised; Show prints the placement and reports the ad as finished.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Finished
	}

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		public static bool isSupported
		{
			get { return true; }
		}

		public static bool isInitialized { get; private set; }

		public static void Initialize(string gameId, bool testMode)
		{
			isInitialized = true;
			Console.WriteLine("Advertisement.Initialize: " + gameId);
		}

		public static bool IsReady(string placementId)
		{
			return isInitialized;
		}

		public static void Show(string placementId, ShowOptions options)
		{
			Console.WriteLine("Advertisement.Show: " + placementId);
			if (options != null && options.resultCallback != null)
				options.resultCallback(ShowResult.Finished);
		}

		internal static void ProcessEnded()
		{
			isInitialized = false;
		}
	}
}
