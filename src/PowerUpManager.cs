/*
 * Chooses which pickup to place on the track, keeps pools of reusable pickup objects, and drives
 * the timed power-ups. Awake subscribes to level and game events, builds the six timed power-ups
 * from per-level upgrade tables, and pre-creates inactive pickup instances. Update ticks every
 * power-up each frame, and OnDestroy saves them. GetPowerUp rolls a random number against
 * probability bands taken from LevelManager for the current level, then hands out a free pooled
 * object. It counts placements per level, and caps hearts and mystery boxes per game.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Core;

public class PowerUpManager : Core.Singleton<PowerUpManager>
{
	public class NoSuchPowerUpException : System.Exception { }
	
	/// <summary>
	/// Counts every pickup handed out by GetPowerUp. It is reset at each level start.
	/// </summary>
	private int		powerUpsPlaced;
	private int		skyDrivesPlaced;
	/// <summary>
	/// These two counters persist across levels and are cleared only in OnGameEnd, so their caps
	/// apply to a whole game.
	/// </summary>
	private int		heartPlaced;
	private int		mysteryBoxPlaced;
	
	/// <summary>
	/// Holds the six timed power-ups. Update, OnDestroy and the name indexer all walk this list.
	/// </summary>
	private List<PowerUp>	powerUps	= new List<PowerUp>();
	
	private string		magnet		= "Magnet";
	private	string		skyDrive	= "SkyDrive";
	private	string		shield		= "Shield";
	private string		twoXMultiplier	= "TwoXMultiplier";
	private	string		headStart	= "HeadStart";
	private	string		shoot		= "Shoot";
	private string		heart		= "Heart";
	private string		mysteryBox		= " MysteryBox";
	
	
	/// <summary>
	/// A slot is free when its object is inactive in the hierarchy. Lists that nothing fills stay
	/// empty, so their getters return null.
	/// </summary>
	public List<GameObject> magnetPool = new List<GameObject>();
	public List<GameObject> shootPool= new List<GameObject>();
	public List<GameObject> coinPoolX= new List<GameObject>();
	public List<GameObject> skyDrivePool= new List<GameObject>();
	public List<GameObject> twoXMultiplierPool= new List<GameObject>();
	public List<GameObject> respawnerPool= new List<GameObject>();
	public List<GameObject> mysteryBoxPool= new List<GameObject>();
	
		
	/// <summary>
	/// Clears only the per-level counters. The heart and mystery box counters carry over to the
	/// next level.
	/// </summary>
	public void OnLevelStart()
	{
		powerUpsPlaced	= 0;
		skyDrivesPlaced	= 0;
	}
	
	public void OnLevelEnd()
	{
	}
	
	public void OnGameEnd()
	{
		heartPlaced		= 0;
		mysteryBoxPlaced	= 0;
	}
	
	private void Awake()
	{
		// The LevelManager and GameStateManager singletons must exist by the time this Awake runs.
		Core.Singleton<LevelManager>.Instance.OnLevelStart		+= OnLevelStart;
		Core.Singleton<LevelManager>.Instance.OnLevelEnd		+= OnLevelEnd;
		Core.Singleton<GameStateManager>.Instance.OnGameEnd		+= OnGameEnd;
		
		
		// Keys are upgrade levels 0..6: the coins that reaching each level costs, and the duration
		// in seconds at each level. HeadStart and Shoot reuse these two tables below.
		Dictionary<int, long>	twoXMultiplierUpgradeCost	= new Dictionary<int, long>()
															{
																{ 0, 0 },
																{ 1, 1000 },
																{ 2, 5000 },
																{ 3, 15000 },
																{ 4, 20000 },
																{ 5, 40000 },
																{ 6, 100000 }
															};
		Dictionary<int, double>	twoXMultiplierDuration		= new Dictionary<int, double>()
															{
																{ 0, 4 },
																{ 1, 5 },
																{ 2, 6 },
																{ 3, 7 },
																{ 4, 8 },
																{ 5, 9 },
																{ 6, 10 }
															};
		// Shield, magnet and sky drive tables stop at level 5. The multiplier tables used below go
		// up to level 6.
		Dictionary<int, long>	shieldUpgradeCost			= new Dictionary<int, long>()
															{
																{ 0, 0 },
																{ 1, 1000 },
																{ 2, 5000 },
																{ 3, 15000 },
																{ 4, 20000 },
																{ 5, 40000 }
															};
		Dictionary<int, double>	shieldDuration				= new Dictionary<int, double>()
															{
																{ 0, 10 },
																{ 1, 13 },
																{ 2, 16 },
																{ 3, 19 },
																{ 4, 22 },
																{ 5, 25 }
															};
		Dictionary<int, long>	magnetUpgradeCost		= new Dictionary<int, long>()
														{
															{ 0, 0 },
															{ 1, 1000 },
															{ 2, 5000 },
															{ 3, 15000 },
															{ 4, 20000 },
															{ 5, 40000 }
														};
		Dictionary<int, double>	magnetDuration			= new Dictionary<int, double>()
														{
															{ 0, 5 },
															{ 1, 8 },
															{ 2, 11 },
															{ 3, 14 },
															{ 4, 17 },
															{ 5, 20 }
														};
		Dictionary<int, long>	skyDriveUpgradeCost		= new Dictionary<int, long>()
															{
																{ 0, 0 },
																{ 1, 1000 },
																{ 2, 5000 },
																{ 3, 15000 },
																{ 4, 20000 },
																{ 5, 40000 }
															};
		Dictionary<int, double>	skyDriveDuration			= new Dictionary<int, double>()
															{
																{ 0, 5 },
																{ 1, 6 },
																{ 2, 7 },
																{ 3, 8 },
																{ 4, 9 },
																{ 5, 10 }
															};
		
		PowerUp	powerUp;
		
		// The first argument is the name the string indexer matches, so it must stay in step with
		// the name properties.
		powerUp	= new PowerUp(magnet, 0, true, magnetUpgradeCost, magnetDuration);
		powerUp.OnActivate	+= HandleOnMagnetActivate;
		powerUp.OnElapsed	+= HandleOnMagnetElapsed;
		powerUp.OnDeactivate += HandleOnMagnetDeactivate;
		powerUps.Add(powerUp);
		
		powerUp	= new PowerUp(skyDrive, 0, true, skyDriveUpgradeCost, skyDriveDuration);
		powerUp.OnActivate	+= HandleOnSkyDriveActivate;
		powerUp.OnElapsed	+= HandleOnSkyDriveElapsed;
		powerUp.OnDeactivate += HandleOnSkyDriveDeactivate;
		powerUps.Add(powerUp);
		
		powerUp	= new PowerUp(shield, 0, true, shieldUpgradeCost, shieldDuration);
		powerUp.OnActivate	+= HandleOnShieldActivate;
		powerUp.OnElapsed	+= HandleOnShieldElapsed;
		powerUp.OnDeactivate += HandleOnShieldDeactivate;
		powerUps.Add(powerUp);
		
		powerUp	= new PowerUp(twoXMultiplier, 0, true, twoXMultiplierUpgradeCost, twoXMultiplierDuration);
		powerUp.OnActivate	+= HandleOnTwoXMultiplierActivate;
		powerUp.OnElapsed	+= HandleOnTwoXMultiplierElapsed;
		powerUp.OnDeactivate += HandleOnTwoXMultiplierDeactivate;
		powerUps.Add(powerUp);
		
		powerUp	= new PowerUp(headStart, 0, true, twoXMultiplierUpgradeCost, twoXMultiplierDuration);
		powerUp.OnActivate	+= HandleOnHeadStartActivate;
		powerUp.OnElapsed	+= HandleOnHeadStartElapsed;
		powerUp.OnDeactivate += HandleOnHeadStartDeactivate;
		powerUps.Add(powerUp);
		
		powerUp	= new PowerUp(shoot, 0, true, twoXMultiplierUpgradeCost, twoXMultiplierDuration);
		powerUp.OnActivate	+= HandleOnShootActivate;
		powerUp.OnElapsed	+= HandleOnShootElapsed;
		powerUp.OnDeactivate += HandleOnShootDeactivate;
		powerUps.Add(powerUp);
		
		// Each prefab is loaded from Resources and cloned. It is deactivated before pooling
		// because the pool getters treat inactive objects as free.
		GameObject magnetPrefab		= Instantiate(Resources.Load ("Prefabs/"+magnet)) as GameObject;
		GameObject magnetPrefab2	= Instantiate(Resources.Load ("Prefabs/"+magnet)) as GameObject;
		GameObject heartPrefab		= Instantiate(Resources.Load ("Prefabs/"+heart)) as GameObject;
		GameObject heartPrefab2		= Instantiate(Resources.Load ("Prefabs/"+heart)) as GameObject;
		// The path here is a literal, not built from the mysteryBox field.
		GameObject mysteryBoxPrefab	= Instantiate(Resources.Load ("Prefabs/MysteryBox")) as GameObject;
		
		magnetPrefab.SetActive (false);
		magnetPrefab2.SetActive (false);
		magnetPool.Add(magnetPrefab);
		magnetPool.Add(magnetPrefab2);
		
		heartPrefab.SetActive (false);
		heartPrefab2.SetActive (false);
		respawnerPool.Add(heartPrefab);
		respawnerPool.Add(heartPrefab2);

		mysteryBoxPrefab.SetActive (false);
		mysteryBoxPool.Add(mysteryBoxPrefab);

	}
	
	private void HandleOnShootDeactivate(PowerUp thisPowerup)
	{

	}
	
	private void HandleOnShootElapsed(PowerUp thisPowerup)
	{
		
	}
	
	private void HandleOnShootActivate(PowerUp thisPowerup)
	{
		
	}
	private void HandleOnHeadStartDeactivate(PowerUp thisPowerup)
	{
		
	}
	
	private void HandleOnHeadStartElapsed(PowerUp thisPowerup)
	{
		
	}
	
	private void HandleOnHeadStartActivate(PowerUp thisPowerup)
	{
		
	}
	
	private void HandleOnTwoXMultiplierDeactivate(PowerUp thisPowerup)
	{
	}
	
	private void HandleOnTwoXMultiplierElapsed(PowerUp thisPowerup)
	{
		
	}
	
	private void HandleOnTwoXMultiplierActivate(PowerUp thisPowerup)
	{
	}
	
	private void HandleOnShieldDeactivate(PowerUp thisPowerup)
	{
	}
	
	private void HandleOnShieldElapsed(PowerUp thisPowerup)
	{
		// When the shield runs its full time, this counts one helmet use without crashing for
		// missions and achievements.
		MissionManager.Instance.TrackUseHelmetWithoutCrashing(1);
		Core.Singleton<AchievementManager>.Instance.achievementHelmetsUse++;
	}
	
	private void HandleOnShieldActivate(PowerUp thisPowerup)
	{
	}
	
	private void HandleOnSkyDriveDeactivate(PowerUp thisPowerup)
	{
	}
	
	private void HandleOnSkyDriveActivate(PowerUp thisPowerup)
	{
		// A fly-over is counted when sky drive starts, not when it ends.
		MissionManager.Instance.TrackTakeFlyOvers(1);
	}
	
	private void HandleOnSkyDriveElapsed(PowerUp thisPowerup)
	{
		
	}
	
	private void HandleOnMagnetActivate(PowerUp thisPowerup)
	{
	}
	
	private void HandleOnMagnetElapsed(PowerUp thisPowerup)
	{
	}
	
	private void HandleOnMagnetDeactivate(PowerUp thisPowerup)
	{
	}
	
	private void Update()
	{
		foreach (PowerUp powerUp in powerUps)
		{
			// Each power-up advances its own timer here. This is the only per-frame driver shown
			// for them.
			powerUp.ForEveryFrame ();
		}
	}
	
	private void OnDestroy()
	{
		foreach (PowerUp powerUp in powerUps)
		{
			// Each power-up writes its saved state when the manager is destroyed.
			powerUp.WriteToPlayerPrefs();
		}
	}
	
	public PowerUp this[string name]
	{
		get
		{
			// This is a linear, case-sensitive search by Name. The first match wins.
			foreach (PowerUp childPowerUp in powerUps)
			{
				if( childPowerUp.Name.Equals (name) )
					return childPowerUp;
			}
			// An unknown name throws instead of returning null, so callers must pass one of the
			// name properties.
			throw new NoSuchPowerUpException();
		}
	}
	
	public int	PowerUpsPlaced
	{
		get { return powerUpsPlaced; }
	}
	
	public int	SkyDrivesPlaced
	{
		get { return skyDrivesPlaced; }
		set { skyDrivesPlaced = value; }
	}
	public string Magnet
	{
		get { return magnet; }
	}
	
	public string MysteryBox
	{
		get { return mysteryBox; }
	}
	
	public string SkyDrive
	{
		get { return skyDrive; }
	}
	
	public string Shield
	{
		get { return shield; }
	}
	
	public string TwoXMultiplier
	{
		get { return twoXMultiplier; }
	}
	
	public string HeadStart
	{
		get { return headStart; }
	}
	
	public string Shoot
	{
		get { return shoot; }
	}
	
	public string Heart
	{
		get { return heart; }
	}
	
	public void DeactivateAll()
	{
		// The calls go through the indexer, so a renamed power-up throws NoSuchPowerUpException
		// here.
		Instance[Instance.Magnet].Deactivate();
		Instance[Instance.SkyDrive].Deactivate();
		Instance[Instance.Shield].Deactivate();
		Instance[Instance.TwoXMultiplier].Deactivate();
		Instance[Instance.HeadStart].Deactivate();
		Instance[Instance.Shoot].Deactivate();
	}
	
	private void ShieldOnDeactivate()
	{
		// FindGameObjectWithTag returns null when no active object carries the tag, hence the
		// check.
		GameObject shield = GameObject.FindGameObjectWithTag("Shield");
		if (null != shield) {
			shield.SetActive (false);
		}
	}
	
	private bool IsPowerUpFree(GameObject powerUp)
	{
		// An object that is active itself but sits under an inactive parent still counts as free.
		return (!powerUp.activeInHierarchy);

	}
	
	public GameObject GetFreeMagnetFromPool()
	{
		// List.Find returns the first free object, or null when every pooled object is in use.
		return magnetPool.Find (IsPowerUpFree);
	}
	
	public GameObject GetFreeShootFromPool()
	{
		return shootPool.Find(IsPowerUpFree);
	}
	
	public GameObject GetFreeSkyDriveFromPool()
	{
		return skyDrivePool.Find(IsPowerUpFree);
	}
	
	public GameObject GetFreeTwoXMultiplierFromPool()
	{
		return twoXMultiplierPool.Find(IsPowerUpFree);
	}
	
	public GameObject GetFreeReSpawnerFromPool()
	{
		return respawnerPool.Find(IsPowerUpFree);
	}
	
	public GameObject GetFreeMysteryBoxFromPool()
	{
		return mysteryBoxPool.Find(IsPowerUpFree);
	}
	
	public void DeactivateAllPowerUpsInAllPools()
	{
		
		// Only these four pools are reset. The respawner and mystery box pools are left as they
		// are.
		processObjectPool (magnetPool, false, true);
		processObjectPool (shootPool, false, true);
		processObjectPool (coinPoolX, false, true);
		processObjectPool (skyDrivePool, false, true);

		
	}
	
	public void processObjectPool (List<GameObject> objPool, bool active, 
    	                           bool resetTransform)
	{
        foreach(var go in objPool){
			// Setting the parent to null moves the object back to the scene root, so it no longer
			// follows the track piece it was attached to.
			if(resetTransform) 
				go.transform.parent = null;

			go.SetActive(active);
		}
    }

	public GameObject GetPowerUp()
	{
		Dictionary<Dictionary<float, float>, string> powerUpProb = new Dictionary<Dictionary<float, float>, string> ();
		Dictionary<float, float> probMap = new Dictionary<float, float> ();

		float min = 1;
		// Builds three consecutive inclusive bands on a 1..100 scale. For example, with magnet
		// 0.3, heart 0.2 and mystery box 0.1, the bands are Magnet [1,30], Heart [31, 31+19=50]
		// and MysteryBox [51, 51+9=60].
		float max = LevelManager.Instance.MagnetProbability [LevelManager.Instance.CurrentLevelIndex]*100;
		probMap.Add (min, max);
		powerUpProb.Add (probMap, "Magnet");

		min = max + 1;
		max = min + (LevelManager.Instance.HeartProbability [LevelManager.Instance.CurrentLevelIndex] - 0.01f) * 100;
		Dictionary<float, float> probMap1 = new Dictionary<float, float> ();
		probMap1.Add (min, max);
		powerUpProb.Add (probMap1, "Heart");

		min = max + 1;
		max = min + (LevelManager.Instance.MysteryBoxProbability [LevelManager.Instance.CurrentLevelIndex] - 0.01f) * 100;
		Dictionary<float, float> probMap2 = new Dictionary<float, float> ();
		probMap2.Add (min, max);
		powerUpProb.Add (probMap2, "MysteryBox");

		// With integer arguments, Random.Range returns an int from 0 to 99. A roll of 0, or one
		// above the last band's max, matches nothing, and the method returns null.
		float randomValue = UnityEngine.Random.Range (0, 100);
		foreach (KeyValuePair<Dictionary<float, float>, string> entry in powerUpProb)
		{
			Dictionary<float, float> minMax = entry.Key;
			foreach (KeyValuePair<float, float> entryMinMax in minMax) 
			{
				if(randomValue >= entryMinMax.Key && randomValue <= entryMinMax.Value)
				{
					if(entry.Value.Equals("Magnet"))
					{
						powerUpsPlaced++;
						return GetFreeMagnetFromPool();
					}
					else if(entry.Value.Equals("Heart"))
					{
						// If the heart cap for this game is reached, control falls through to the
						// magnet fallback below.
						if(heartPlaced < LevelManager.Instance.HeartCount)
						{
							powerUpsPlaced++;
							heartPlaced++;
							return GetFreeReSpawnerFromPool();
						}
					}
					else if(entry.Value.Equals("MysteryBox"))
					{
						// mysteryBoxPlaced is reset only in OnGameEnd, so this cap spans every
						// level of one game.
						if(mysteryBoxPlaced < LevelManager.Instance.MysteryBoxCount)
						{
							powerUpsPlaced++;
							mysteryBoxPlaced++;
							return GetFreeMysteryBoxFromPool();
						}
					}
					// A capped heart or mystery box roll lands here, so a magnet is handed out
					// instead.
					powerUpsPlaced++;
					return GetFreeMagnetFromPool();
				}
			}
		}
		// This null can be returned as well as a null from an exhausted pool, so callers must
		// handle both.
		return null;
	}
}
