/*
 * Decides when a rewarded ad or a mid-run save-me ad may be shown, using limits from a remote
 * Parse config and a count of ads shown since the last daily reset. Start subscribes to the game
 * start and end events and to the ad-finished event, then loads the persisted state. ShowRewardAd
 * and ShowSaveMeAd check the rules, record which kind of ad is playing in currentAdType and ask
 * AdManager to show it. When the ad finishes, HandleOnAdFinished uses that recorded kind to hand
 * out hearts or raise OnSaveMeAdFinished. Every change is written back to PlayerPrefs under the
 * constant keys.
 */
using Core;
using Parse;
using System;
using System.Collections.Generic;
using UnityEngine;


public class AdPolicyManager : Singleton<AdPolicyManager>
{
	public delegate void GenericEvent();

	private enum AdType
	{
		None,
		RewardAd,
		SaveMeAd
	}

	private const string REWARD_AD_FREQUENCY_IN_RUNS = "AdPolicyManager.RewardAdFrequencyInRuns";

	private const string ADS_PER_DAY = "AdPolicyManager.AdsPerDay";

	private const string IS_REWARD_AD_ENABLED = "AdPolicyManager.IsRewardAdEnabled";

	private const string IS_SAVE_ME_AD_ENABLED = "AdPolicyManager.IsSaveMeAdEnabled";

	private const string RUNS_SINCE_LAST_REWARD_AD = "AdPolicyManager.RunsSinceLastRewardAd";

	private const string LAST_AD_FINISHED_AT = "AdPolicyManager.LastAdFinishedAt";

	private const string ADS_SHOWN_COUNT = "AdPolicyManager.AdsShownCount";

	/// <summary>
	/// Raising this above the stored AdPolicyManager.Installed value makes Start rewrite all keys
	/// with the field defaults on the next launch.
	/// </summary>
	private int version = 1;

	/// <summary>
	/// Number of runs that must end after a reward ad before another is offered; at 0, one is
	/// allowed every run.
	/// </summary>
	private int rewardAdFrequencyInRuns;

	private int adsPerDay = 3;

	private int adsShownCount;

	private bool isRewardAdEnabled = true;

	private bool isSaveMeAdEnabled;

	private int runsSinceLastRewardAd;

	/// <summary>
	/// Save-me ads left in the current run: 1 after a game starts, and 0 after it ends or once one
	/// has been watched.
	/// </summary>
	private int adsAvailableForThisRun;

	/// <summary>
	/// Set just before an ad is shown so HandleOnAdFinished knows which reward to give; reset to
	/// None once handled.
	/// </summary>
	private AdType currentAdType;

	private DateTime lastAdFinishedAt;

	public event GenericEvent OnSaveMeAdFinished;

	private void WriteToPlayerPrefs()
	{
		PlayerPrefs.SetInt(REWARD_AD_FREQUENCY_IN_RUNS, this.rewardAdFrequencyInRuns);
		PlayerPrefs.SetInt(ADS_PER_DAY, this.adsPerDay);
		PlayerPrefs.SetInt(IS_REWARD_AD_ENABLED, this.isRewardAdEnabled ? 1 : 0);
		PlayerPrefs.SetInt(IS_SAVE_ME_AD_ENABLED, this.isSaveMeAdEnabled ? 1 : 0);
		PlayerPrefs.SetInt(RUNS_SINCE_LAST_REWARD_AD, this.runsSinceLastRewardAd);
		// Ticks are stored as a string because PlayerPrefs has no 64-bit integer setter.
		PlayerPrefs.SetString(LAST_AD_FINISHED_AT, this.lastAdFinishedAt.Ticks.ToString());
		PlayerPrefs.SetInt(ADS_SHOWN_COUNT, this.adsShownCount);
		PlayerPrefs.Save();
	}

	private void ReadFromPlayerPrefs()
	{
		this.rewardAdFrequencyInRuns = PlayerPrefs.GetInt(REWARD_AD_FREQUENCY_IN_RUNS);
		this.adsPerDay = PlayerPrefs.GetInt(ADS_PER_DAY);
		this.isRewardAdEnabled = (PlayerPrefs.GetInt(IS_REWARD_AD_ENABLED) == 1);
		this.isSaveMeAdEnabled = (PlayerPrefs.GetInt(IS_SAVE_ME_AD_ENABLED) == 1);
		this.runsSinceLastRewardAd = PlayerPrefs.GetInt(RUNS_SINCE_LAST_REWARD_AD);
		this.lastAdFinishedAt = new DateTime(long.Parse(PlayerPrefs.GetString(LAST_AD_FINISHED_AT, DateTime.UtcNow.ToString())));
		this.adsShownCount = PlayerPrefs.GetInt(ADS_SHOWN_COUNT);
	}

	private void Start()
	{
		// GetInt returns 0 for a missing key, so a first launch is below version 1 and writes
		// every key. This must run before ReadFromPlayerPrefs so the read finds stored values,
		// including the ticks string.
		if (PlayerPrefs.GetInt("AdPolicyManager.Installed") < this.version)
		{
			this.WriteToPlayerPrefs();
			PlayerPrefs.SetInt("AdPolicyManager.Installed", this.version);
			PlayerPrefs.Save();
		}
		Singleton<GameStateManager>.Instance.OnGameEnd += this.HandleOnGameEnd;
		Singleton<GameStateManager>.Instance.OnGameStart += this.HandleOnGameStart;
		Singleton<AdManager>.Instance.OnAdFinished += this.HandleOnAdFinished;
		this.ReadFromPlayerPrefs();
	}

	private void HandleOnAdFinished()
	{
		this.lastAdFinishedAt = DateTime.UtcNow;
		// Counted for every finished ad, whatever its kind (including None), against the adsPerDay
		// limit.
		this.adsShownCount++;
		if (this.currentAdType == AdType.RewardAd)
		{
			this.runsSinceLastRewardAd = 0;
			this.currentAdType = AdType.None;
			// Reward for a watched reward ad. The run counter resets, so the next reward ad waits
			// rewardAdFrequencyInRuns runs.
			Singleton<Wallet>.Instance.HeartCount += 2;
			this.WriteToPlayerPrefs();
		}
		else if (this.currentAdType == AdType.SaveMeAd)
		{
			this.adsAvailableForThisRun--;
			// Cleared before the event fires, so a handler that starts another ad records its own
			// type.
			this.currentAdType = AdType.None;
			if (this.OnSaveMeAdFinished != null)
			{
				this.OnSaveMeAdFinished();
			}
			this.WriteToPlayerPrefs();
		}
		else
		{
			this.WriteToPlayerPrefs();
		}
	}

	private void HandleOnGameStart()
	{
		this.adsAvailableForThisRun = 1;
	}

	private void HandleOnGameEnd()
	{
		this.adsAvailableForThisRun = 0;
		this.runsSinceLastRewardAd++;
	}


	public bool IsRewardAdReady()
	{
		// First branch: reward ads are enabled, the daily cap is not reached, and enough runs have
		// passed since the last reward ad. Example: adsPerDay 3, adsShownCount 2, frequency 2 and
		// two ended runs pass, and AdManager has the final say.
		if (this.isRewardAdEnabled && this.adsShownCount < this.adsPerDay && this.runsSinceLastRewardAd >= this.rewardAdFrequencyInRuns)
		{
			return Singleton<AdManager>.Instance.IsAdReady();
		}
		// The daily cap is reset only here, once a full day has passed since the last finished ad.
		// Example: 3 of 3 shown and the last one ended 25 hours ago resets the count to 0. This
		// branch checks neither isRewardAdEnabled nor the run count.
		if (this.adsShownCount >= this.adsPerDay && this.lastAdFinishedAt.AddDays(1.0).CompareTo(DateTime.UtcNow) <= 0)
		{
			this.adsShownCount = 0;
			this.WriteToPlayerPrefs();
			return Singleton<AdManager>.Instance.IsAdReady();
		}
		return false;
	}

	public bool IsSaveMeAdReady()
	{
		// Needs a running game whose one save-me ad is still unused, and shares the daily cap with
		// reward ads; the cap is not reset here.
		return this.isSaveMeAdEnabled && this.adsShownCount < this.adsPerDay && this.adsAvailableForThisRun > 0 && Singleton<AdManager>.Instance.IsAdReady();
	}

	public void ShowRewardAd()
	{
		if (this.IsRewardAdReady())
		{
			this.currentAdType = AdType.RewardAd;
			Singleton<AdManager>.Instance.ShowAd();
		}
	}

	public void ShowSaveMeAd()
	{
		if (this.IsSaveMeAdReady())
		{
			this.currentAdType = AdType.SaveMeAd;
			Singleton<AdManager>.Instance.ShowAd();
		}
	}

    public bool ValidateParseData(ParseConfig gameConfig)
    {
        if (gameConfig == null)
        {
            throw new ArgumentNullException("gameConfig");
        }
        Dictionary<string, object> adPolicyConfig = gameConfig.Get<Dictionary<string, object>>("AdPolicyManager");
		// Returns true if the config names at least one of the four policy keys; the values
		// themselves are not checked.
		if (adPolicyConfig.ContainsKey("RewardAdFrequencyInRuns"))
		{
			return true;
		}
		if (adPolicyConfig.ContainsKey("IsRewardAdEnabled"))
		{
			return true;
		}
		if (adPolicyConfig.ContainsKey("IsSaveMeAdEnabled"))
		{
			return true;
		}
		if (adPolicyConfig.ContainsKey("AdsPerDay"))
		{
			return true;
		}
		return false;
	}

	public void UpdateAdPolicy(ParseConfig gameConfig)
	{
		if (gameConfig == null)
		{
			throw new ArgumentNullException("gameConfig");
		}
		Dictionary<string, object> adPolicyConfig = gameConfig.Get<Dictionary<string, object>>("AdPolicyManager");
		// Only keys present in the config overwrite the current value; absent keys keep the stored
		// or default setting. The casts expect the values to be boxed as int and bool.
		if (adPolicyConfig.ContainsKey("RewardAdFrequencyInRuns"))
		{
			this.rewardAdFrequencyInRuns = (int)adPolicyConfig["RewardAdFrequencyInRuns"];
		}
		if (adPolicyConfig.ContainsKey("IsRewardAdEnabled"))
		{
			this.isRewardAdEnabled = (bool)adPolicyConfig["IsRewardAdEnabled"];
		}
		if (adPolicyConfig.ContainsKey("IsSaveMeAdEnabled"))
		{
			this.isSaveMeAdEnabled = (bool)adPolicyConfig["IsSaveMeAdEnabled"];
		}
		if (adPolicyConfig.ContainsKey("AdsPerDay"))
		{
			this.adsPerDay = (int)adPolicyConfig["AdsPerDay"];
		}
		// Persisted at once so that ReadFromPlayerPrefs in the next Start loads the new policy.
		this.WriteToPlayerPrefs();
	}

	private void OnApplicationQuit()
	{
		this.WriteToPlayerPrefs();
	}

}
