using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using Parse;

public class AdManager : Core.Singleton<AdManager> {
	public delegate void GenericEvent();
	public event GenericEvent OnAdFinished;

	/// <summary>
	/// Pref keys for the provider flags, stored as 1 for on and 0 for off.
	/// </summary>
	private const string SHOW_UNITY_ADS = "AdManager.ShowUnityAds";
	private const string SHOW_VUNGLE_ADS = "AdManager.ShowVungleAds";

	private Dictionary<string, object> options = new Dictionary<string, object>();
	private bool showUnityAds = true;
	private bool showVungleAds = false;

	private bool isTestMode = false;
	private string unityGameID = string.Empty;
	/// <summary>
	/// Compared with the stored "AdManager.Installed" value. Raising it makes Awake rewrite the
	/// provider flags with these field defaults once, on the next launch.
	/// </summary>
	private int version = 2; //used for initial player pref set

	#region player prefs
	private void WriteToPlayerPrefs()
	{
		PlayerPrefs.SetInt(SHOW_UNITY_ADS, showUnityAds ? 1 : 0);
		PlayerPrefs.SetInt(SHOW_VUNGLE_ADS, showVungleAds ? 1 : 0);
		PlayerPrefs.Save();
	}

	private void ReadFromPlayerPrefs()
	{
		showUnityAds = (PlayerPrefs.GetInt(SHOW_UNITY_ADS) == 1) ? true : false;
		showVungleAds = (PlayerPrefs.GetInt(SHOW_VUNGLE_ADS) == 1) ? true : false;
	}
	#endregion

	//unity callback
	private void Awake() 
	{
		unityGameID = "UNITY_ADS_GAME_ID";
		// GetInt returns 0 for a missing key, so a first launch always passes this check. Defaults
		// are written before the version is recorded.
		if (PlayerPrefs.GetInt("AdManager.Installed") < version) 
		{
			WriteToPlayerPrefs();
			PlayerPrefs.SetInt("AdManager.Installed", version);
			PlayerPrefs.Save();
		}
	}

	//unity callback
	private void Start ()
	{
		Vungle.init("VUNGLE_ANDROID_APP_ID", "VUNGLE_IOS_APP_ID", string.Empty);
		
		// set up event handlers
		Vungle.adPlayableEvent += HandleadPlayableEvent;
		Vungle.onAdStartedEvent += HandleonAdStartedEvent;
		Vungle.onAdFinishedEvent += HandleonAdFinishedEvent;
		Vungle.onLogEvent += HandleonLogEvent;

		if (Advertisement.isSupported)
		{
			Advertisement.Initialize(unityGameID, isTestMode);
		}

		// Runs after Awake may have written defaults, so from here on the stored flags override
		// the field initialisers.
		ReadFromPlayerPrefs();
	}

	private void HandleonLogEvent (string obj)
	{
	}

	private void HandleonAdFinishedEvent (AdFinishedEventArgs obj)
	{
		if (OnAdFinished != null)
			OnAdFinished();
	}

	private void HandleonAdStartedEvent ()
	{
	}

	private void HandleadPlayableEvent (bool obj)
	{
	}

	/// <summary>
	/// Only Finished raises OnAdFinished. Skipped and Failed results raise nothing.
	/// </summary>
	private void UnityShowResult(ShowResult result)
	{
		switch(result)
		{
		case ShowResult.Finished:
			if (OnAdFinished != null)
				OnAdFinished();
			break;
		}
	}

	/// <summary>
	/// Check if the ad provider has an available ad to play
	/// </summary>
	/// <returns><c>true</c>, if ad is ready was ised, <c>false</c> otherwise.</returns>
	public bool IsAdReady() 
	{
		// Unity is checked first. Either enabled provider with an ad ready makes this return true.
		if (showUnityAds 
			&& Advertisement.isInitialized 
			&& Advertisement.IsReady("rewardedVideo"))
			return true;

		if (showVungleAds 
			&& Vungle.isAdvertAvailable())
			return true;

		return false;
	}

	/// <summary>
	/// Plays ad if available
	/// Called via EventTrigger, with delegate defined in the inspector
	/// </summary>
	public void ShowAd() 
	{
		if (IsAdReady())
		{
			if (showUnityAds)
			{
				var options = new ShowOptions();
				options.resultCallback = UnityShowResult;
				Advertisement.Show("rewardedVideo", options);
			}
			
			if (showVungleAds)
			{
				Vungle.playAdWithOptions(options);
			}
		}
	}

	/// <summary>
	/// Determines whether this instance has required adconfig parse data.
	/// </summary>
	/// <returns><c>true</c> if the config holds both ad provider flags; otherwise, <c>false</c>.</returns>
	/// <param name="gameConfig">Game config.</param>
	public bool ValidateParseData(ParseConfig gameConfig)
	{
		if (gameConfig == null)
		{
			throw new ArgumentNullException("gameConfig");
		}
		
		// The "AdManager" entry must be a dictionary holding both provider keys to count as valid.
		var config = gameConfig.Get<Dictionary<string, object>>("AdManager");
		if(config.ContainsKey("Unity")
		   && config.ContainsKey("Vungle"))
		{
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Updates the ad configuration from Parse.
	/// </summary>
	/// <param name="gameConfig">Game config.</param>
	public void UpdateAdConfiguration(ParseConfig gameConfig)
	{
		if (gameConfig == null)
		{
			throw new ArgumentNullException("gameConfig");
		}

		var config = gameConfig.Get<Dictionary<string, object>>("AdManager");
		if (config.ContainsKey("Unity"))
		{
			// Config values must be booleans or the cast throws. A missing key keeps the current
			// flag.
			showUnityAds = (bool)config["Unity"];
		}
		if (config.ContainsKey("Vungle"))
		{
			showVungleAds = (bool)config["Vungle"];
		}
		
		// Persisted so the next Start reads the remote choice before any config arrives.
		WriteToPlayerPrefs();
	}

	void OnApplicationPause(bool pauseStatus) {

		// Vungle is told of every pause and resume along with the app.
		if (pauseStatus) 
		{
			Vungle.onPause();
		} 
		else 
		{
			Vungle.onResume();
		}
	}
}
