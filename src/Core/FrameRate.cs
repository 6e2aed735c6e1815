/*
 * Measures frames per second during running games and keeps, in player prefs, a running average of
 * each game's highest and lowest FPS. Those stats reset when a newer build is installed. OnEnable
 * subscribes to game state events. OnGameStart clears the per-game counters, Update samples
 * roughly once per second while a game runs, and OnGameEnd folds the game's values into the stored
 * averages. Once more than ten runs are recorded, sampling and recording stop.
 */
using System.Text;
using UnityEngine;

namespace Core {
	public class FrameRate : Singleton<FrameRate> {
		public class PlayerPrefsStrings
		{
			public static string GAME_VERSION = "gameVersion";
			public static string BUILD_NUMBER = "buildNumber";

			public static string NUMBER_OF_FPS_RUNS = "FrameRate.NumberOfFPSRuns";
			public static string MAX_FPS = "FrameRate.MaxFPS";
			public static string MIN_FPS = "FrameRate.MinFPS";
		}
		
		private int w = Screen.width, h = Screen.height;
		private GUIStyle style = new GUIStyle();
		private Rect rect = new Rect(0, 0, Screen.width, Screen.height * 2 / 100);
			
		private ulong numberOfFrames;
		private float totalSeconds;
		private float framesPerSecond;
		private float maxFPS;
		private float minFPS;
		private bool isIgnore;
		private float storedGameVersion;
		private int storedBuildNumber;
		private float installedGameVersion;
		private int installedBuildNumber;
		private StringBuilder displayString;
		private int numberOfFPSRuns;
	
		public void OnEnable()
		{	
			displayString = new StringBuilder();
			
			style.alignment = TextAnchor.UpperLeft;
			// Font size is 2% of screen height; e.g. a 1080-pixel screen gives 21.
			style.fontSize = h * 2 / 100;
			style.normal.textColor = Color.red;
	
			numberOfFPSRuns = PlayerPrefs.GetInt(PlayerPrefsStrings.NUMBER_OF_FPS_RUNS);
	
			storedGameVersion = PlayerPrefs.GetFloat(PlayerPrefsStrings.GAME_VERSION);
			storedBuildNumber = PlayerPrefs.GetInt(PlayerPrefsStrings.BUILD_NUMBER);
			installedGameVersion = BuildInfo.Instance.GetVersion();
			installedBuildNumber = BuildInfo.Instance.GetBuildNumber();
		
			// Stats reset only for a newer install: a higher version, or the same version with a
			// higher build. On first run the stored values read as 0, so the reset runs.
			if (installedGameVersion > storedGameVersion ||
				(installedGameVersion == storedGameVersion && installedBuildNumber > storedBuildNumber))
			{
				PlayerPrefs.SetFloat(PlayerPrefsStrings.GAME_VERSION, BuildInfo.Instance.GetVersion());
				PlayerPrefs.SetInt(PlayerPrefsStrings.BUILD_NUMBER, BuildInfo.Instance.GetBuildNumber());
				PlayerPrefs.SetInt(PlayerPrefsStrings.NUMBER_OF_FPS_RUNS, 0);
				numberOfFPSRuns = 0;
				PlayerPrefs.SetFloat(PlayerPrefsStrings.MAX_FPS, 0.0f);
				PlayerPrefs.SetFloat(PlayerPrefsStrings.MIN_FPS, 0.0f);
			}
		
			GameStateManager.Instance.OnGameStart += OnGameStart;
			GameStateManager.Instance.OnGamePause += OnGamePause;
			GameStateManager.Instance.OnGameResume += OnGameResume;
			GameStateManager.Instance.OnGameEnd += OnGameEnd;
		}
	
		private void Start()
		{
			if (PlayerPrefs.GetInt("FrameRate.Installed", 0) == 0)
			{
				OnGameFirstLaunch();
				PlayerPrefs.SetInt("FrameRate.Installed", 1);
			}
		}
		
		private void Update() 
		{
			// The run count only grows in OnGameEnd, so after the eleventh recorded game the
			// component disables itself.
			if (numberOfFPSRuns > 10) 
			{
				GetComponent<FrameRate>().enabled = false;
				return;
			}
			
			totalSeconds += Time.deltaTime;
			numberOfFrames++;
		
			// Frames are counted until over a second has passed, then averaged; e.g. 62 frames in
			// 1.02 s gives about 60.8 FPS.
			if (totalSeconds > 1.0f) 
			{
				framesPerSecond = numberOfFrames / totalSeconds;
		
				// Samples taken while no game is running still restart the window but leave max
				// and min untouched.
				if (GameStateManager.Instance.IsRunning)
				{
					if (framesPerSecond > maxFPS)
					{
						maxFPS = framesPerSecond;
					}

					if (framesPerSecond < minFPS)
					{
						minFPS = framesPerSecond;
					}

					// minFPS starts at 0, which no positive sample is lower than, so this seeds it
					// with the first reading.
					if (minFPS == 0)
					{
						minFPS = framesPerSecond;
					}
				}
		
				totalSeconds = 0.0f;
				numberOfFrames = 0;
			}
		}

		private void OnGameFirstLaunch()
		{
			// do nothing
		}
		
		private void OnGameStart()
		{
			// A tutorial game is ignored, and any pause later marks the game ignored too, because
			// resume doesn't clear the flag. Only uninterrupted non-tutorial games are recorded.
			isIgnore = false;
		
			if (PlayerPrefs.GetInt("tutorial") == 1)
			{
				isIgnore = true;
			}
		
			numberOfFrames = 0;
			totalSeconds = 0.0f;
			framesPerSecond = 0.0f;

			maxFPS = 0.0f;
			minFPS = 0.0f;
		}
		
		private void OnGamePause()
		{
			isIgnore = true;
		}
		
		private void OnGameResume()
		{
			
		}
		
		private void OnGameEnd()
		{
			if (isIgnore)
			{
				return;
			}
		
			if (numberOfFPSRuns > 10) 
			{
				return;
			}
		
			var oldMaxFPS = PlayerPrefs.GetFloat(PlayerPrefsStrings.MAX_FPS);
			var oldMinFPS = PlayerPrefs.GetFloat(PlayerPrefsStrings.MIN_FPS);
			
			// Running mean: the stored average is weighted by the previous run count, this game's
			// value is added, and the sum is divided by the new count. E.g. stored max 50 over 2
			// runs plus 59 gives (100+59)/3 = 53.
			var newMaxFPS = oldMaxFPS * numberOfFPSRuns + maxFPS;
			var newMinFPS = oldMinFPS * numberOfFPSRuns + minFPS;
		
			numberOfFPSRuns++;
		
			maxFPS = newMaxFPS / numberOfFPSRuns;
			minFPS = newMinFPS / numberOfFPSRuns;
		
			PlayerPrefs.SetInt(PlayerPrefsStrings.NUMBER_OF_FPS_RUNS, numberOfFPSRuns);
			PlayerPrefs.SetFloat(PlayerPrefsStrings.MAX_FPS, maxFPS);
			PlayerPrefs.SetFloat(PlayerPrefsStrings.MIN_FPS, minFPS);
		}
	}
}
