/*
 * Holds the player's coins, hearts, head starts, helmets and a coin mirror value. It loads them
 * from player prefs in Awake and seeds starting amounts on first launch. Gameplay changes go
 * through the property setters. All of them except CoinMirror reject negative values with a
 * type-specific exception. The coin, heart and helmet setters report gains or spends to trackers
 * and raise change events. Every setter writes its value to prefs only while no game is running.
 * During a game, WriteToPlayerPrefs stores everything on pause, game end and destroy.
 */
using System;
using UnityEngine;
using Core;

/// <summary>
/// Manages all the game currencies and other items
/// </summary>
public class Wallet : Singleton<Wallet> 
{
	/// <summary>
	/// The events carry no arguments, so subscribers read the new value from the properties.
	/// </summary>
	public delegate void WalletContentChange();	
	public static event WalletContentChange OnCoinCountChanged;
	public static event WalletContentChange OnHeartCountChanged;
	public static event WalletContentChange OnHelmetCountChanged;
	
	/// <summary>
	/// Starting amounts written by OnGameFirstLaunch.
	/// </summary>
	const long INITIAL_COIN_COUNT = 3300;
	const int INITIAL_HEART_COUNT = 10;
	const int INITIAL_HEAD_START_COUNT = 1;
	const int INITIAL_HELMET_COUNT = 5;
	const int INITIAL_COIN_MIRROR = 1;
	const int INITIAL_MYSTERYBOX_COUNT = 1;
	/// <summary>
	/// Gains to HeadStartCount are clamped to this value.
	/// </summary>
	public const int HEAD_START_INVENTORY_LIMIT = 99;
	
	// Amount of coins
	private long coinCount;
	// Amount of hearts
	private int heartCount;
	// Amount of headstarts - goes to inventory
	private int headStartCount;
	// Amount of hemets
	private int helmetCount;
	private int coinMirror = INITIAL_COIN_MIRROR;

	#region exceptions
	/// <summary>
	/// Thrown by the setters when a value below zero is assigned, so a spend that would go negative
	/// surfaces as the matching type.
	/// </summary>
	public class NotEnoughResourcesException : Exception { }
	public class NotEnoughCoinsException : Exception { }
	public class NotEnoughHeartsException : Exception { }
	public class NotEnoughHeadStartsException : Exception { }
	public class NotEnoughHelmetsException : Exception { }
	public class NotEnoughMysteryBoxException : Exception { }
	#endregion

	#region helper
	/// <summary>
	/// Coins are kept as a string because PlayerPrefs has no 64-bit integer setter.
	/// </summary>
	private class PlayerPrefsStrings
	{
		public const string COIN_COUNT          = "Wallet.CoinCount";
		public const string HEART_COUNT         = "Wallet.HeartCount";
		public const string HEAD_START_COUNT    = "Wallet.HeadStartCount";
		public const string HELMET_COUNT        = "Wallet.HelmetCount";
		public const string COIN_MIRROR         = "Wallet.CoinMirror";
		public const string MYSTERYBOX_COUNT    = "Wallet.MysteryBoxCount";
	}
	#endregion

	#region events
	private void CoinCountChanged()
	{
		if (OnCoinCountChanged != null)
			OnCoinCountChanged();
	}
	private void HeartCountChanged()
	{
		if (OnHeartCountChanged != null)
			OnHeartCountChanged();
	}
	private void HelmetCountChanged()
	{
		if (OnHelmetCountChanged != null)
			OnHelmetCountChanged();
	}
	#endregion

	#region properties
	public long CoinCount
	{
		get { return coinCount; }
		set
		{
			// A gain, e.g. 3300 to 3350, reports 50 to metrics, missions and achievements.
			if (value > coinCount)
			{
				long amount = value - coinCount;
				Metrics.Instance.CoinsCollected += amount;
				MissionManager.Instance.TrackCollectCoins(amount);
				// tracking coins collected
				AchievementManager.Instance.achievementCoin += amount;
			}
			else if (value < 0)
			{
				// Throwing here leaves the count and prefs unchanged.
				throw new NotEnoughCoinsException();
			}
			else
			{
				// Any value from 0 up to the current total counts as spending, so assigning the
				// same value reports a spend of 0.
				MissionManager.Instance.TrackSpendCoins( coinCount - value );
				var amountSpent = coinCount - value;
				UserInfo.Instance.UpdateArksSpent(amountSpent);
			}
			coinCount = value;
			CoinCountChanged();

			// Outside a running game the total is stored at once; during a game it waits for
			// WriteToPlayerPrefs.
			if (!GameStateManager.Instance.IsRunning)
				PlayerPrefs.SetString(PlayerPrefsStrings.COIN_COUNT, coinCount.ToString());
		}
	}
	public int HeartCount
	{
		get 
		{ 
			return heartCount;
		}
		set 
		{
			if (value > heartCount)
			{
				// Do not track gaining hearts
			}
			else if (value < 0)
			{
				throw new NotEnoughHeartsException();
			}
			else
			{
				// Going from 10 to 7 hearts reports 3 to missions, achievements and user info.
				MissionManager.Instance.TrackUseHearts( heartCount - value );
				AchievementManager.Instance.achievementHeartsUsed += (heartCount - value);
				UserInfo.Instance.UpdateEMPsSpent(heartCount - value);
			}
			
			heartCount = value;
			HeartCountChanged();
			
			if (!GameStateManager.Instance.IsRunning)
			{
				PlayerPrefs.SetInt(PlayerPrefsStrings.HEART_COUNT, heartCount);
			}
		}
	}
	public int HeadStartCount
	{
		get { return headStartCount; }
		set 
		{
			if (value > headStartCount)
			{
				// E.g. assigning 105 stores 99; this setter tracks nothing and raises no event.
				if (value > HEAD_START_INVENTORY_LIMIT)
					value = HEAD_START_INVENTORY_LIMIT;
			}
			else if (value < 0)
			{
				throw new NotEnoughHeadStartsException();
			}
			
			headStartCount = value;
			
			if (!GameStateManager.Instance.IsRunning)
			{
				PlayerPrefs.SetInt(PlayerPrefsStrings.HEAD_START_COUNT, headStartCount);
			}
		}
	}
	public int CoinMirror
	{
		get { return coinMirror; }
		set
		{
			// There is no range check or event, so any value is accepted.
			coinMirror = value;
			if (!GameStateManager.Instance.IsRunning)
			{
				PlayerPrefs.SetInt(PlayerPrefsStrings.COIN_MIRROR, coinMirror);
			}
		}
	}
	public int HelmetCount
	{
		get { return helmetCount; }
		set
		{
			if (value > helmetCount) 
			{
				MissionManager.Instance.TrackAcquireHelmets( value - helmetCount );
				// Helmets acquired
			}
			else if (value < 0)
			{
				throw new NotEnoughHelmetsException();
			}
			else
			{
				// A decrease, or the same value, adds the difference to the helmet-use metric.
				Metrics.Instance.HelmetsUsed += helmetCount - value;
			}
			
			helmetCount = value;
			HelmetCountChanged();
			
			if (!GameStateManager.Instance.IsRunning)
			{
				PlayerPrefs.SetInt(PlayerPrefsStrings.HELMET_COUNT, helmetCount);
			}
		}
	}
	#endregion // properties
	
	private void Awake ()
	{
		// The stored text defaults to "0"; Convert.ToInt64 throws if it isn't a number.
		coinCount = Convert.ToInt64(PlayerPrefs.GetString(PlayerPrefsStrings.COIN_COUNT, "0"));
		// These events only reach handlers already subscribed when Awake runs.
		CoinCountChanged();
		
		// Missing keys read as 0 here, until Start detects first launch and seeds them.
		heartCount = PlayerPrefs.GetInt(PlayerPrefsStrings.HEART_COUNT);
		HeartCountChanged();
		
		headStartCount = PlayerPrefs.GetInt(PlayerPrefsStrings.HEAD_START_COUNT);
		helmetCount = PlayerPrefs.GetInt(PlayerPrefsStrings.HELMET_COUNT);
		HelmetCountChanged();
		
		coinMirror = PlayerPrefs.GetInt(PlayerPrefsStrings.COIN_MIRROR, INITIAL_COIN_MIRROR);
	}
	
	#region state managers
	private void OnEnable()
	{
		GameStateManager.Instance.OnGameStart += OnGameStart;
		GameStateManager.Instance.OnGamePause += OnGamePause;
		GameStateManager.Instance.OnGameResume += OnGameResume;
		GameStateManager.Instance.OnGameEnd += OnGameEnd;
	}
	
	private void Start()
	{
		// This runs after Awake has loaded zeros on a fresh install, so first launch replaces them
		// with the starting amounts.
		if (PlayerPrefs.GetInt("Wallet.Installed", 0) == 0)
		{
			OnGameFirstLaunch();
			PlayerPrefs.SetInt("Wallet.Installed", 1);
		}
	}
	
	private void OnGameStart()
	{
		
	}
	
	private void OnGamePause()
	{
		WriteToPlayerPrefs();
	}
	
	private void OnGameResume()
	{
		
	}

	private void OnGameEnd()
	{
		WriteToPlayerPrefs();
	}
	
	private void OnGameFirstLaunch()
	{
		// Fields are set directly, bypassing the coin, heart and helmet setters, so starting
		// amounts aren't tracked as collected. HeadStartCount and CoinMirror go through setters
		// that track nothing.
		PlayerPrefs.SetString(PlayerPrefsStrings.COIN_COUNT, INITIAL_COIN_COUNT.ToString());
		coinCount = INITIAL_COIN_COUNT;
		CoinCountChanged();
		
		PlayerPrefs.SetInt(PlayerPrefsStrings.HEART_COUNT, INITIAL_HEART_COUNT);
		heartCount = INITIAL_HEART_COUNT;
		HeartCountChanged();
		
		PlayerPrefs.SetInt(PlayerPrefsStrings.HEAD_START_COUNT, INITIAL_HEAD_START_COUNT);
		HeadStartCount = INITIAL_HEAD_START_COUNT;
		
		PlayerPrefs.SetInt(PlayerPrefsStrings.HELMET_COUNT, INITIAL_HELMET_COUNT);
		helmetCount = INITIAL_HELMET_COUNT;
		HelmetCountChanged();
		
		PlayerPrefs.SetInt(PlayerPrefsStrings.COIN_MIRROR, INITIAL_COIN_MIRROR);
		CoinMirror = INITIAL_COIN_MIRROR;
	}

	private void OnDestroy()
	{
		WriteToPlayerPrefs();
	}
	#endregion

	/// <summary>
	/// Writes every value regardless of game state, catching up on the writes that the setters skip
	/// during a game.
	/// </summary>
	private void WriteToPlayerPrefs()
	{
		PlayerPrefs.SetString(PlayerPrefsStrings.COIN_COUNT, CoinCount.ToString());
		PlayerPrefs.SetInt(PlayerPrefsStrings.HEART_COUNT, HeartCount);
		PlayerPrefs.SetInt(PlayerPrefsStrings.HEAD_START_COUNT, HeadStartCount);
		PlayerPrefs.SetInt(PlayerPrefsStrings.HELMET_COUNT, HelmetCount);
		PlayerPrefs.SetInt(PlayerPrefsStrings.COIN_MIRROR, CoinMirror);
	}
}
