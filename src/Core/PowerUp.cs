/*
 * Times a power-up whose duration depends on an upgrade level loaded from and saved to
 * PlayerPrefs. ForEveryFrame must be called once per frame. While the power-up is active it adds
 * frame time until Duration is reached, then raises OnElapsed and calls Deactivate, which resets
 * the timer and raises OnDeactivate. Upgrade lookups index the cost and duration dictionaries by
 * level.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Core
{
	public class PowerUp
	{
		public delegate void Actions(PowerUp thisPowerup);
		public event Actions OnActivate;
		public event Actions OnDeactivate;
		public event Actions OnElapsed;

		public float ElapsedTime {
			get { return elapsedTime; }
		}
		public bool IsActive {
			get { return isActive; }
		}
		public void ForEveryFrame() {
			if (isActive) {
				// Adding time and checking it happen on separate calls, so Elapsed fires on the
				// first frame after the timer reaches Duration.
				if(elapsedTime >= Duration)
				{
					Elapsed();
				}
				else
				{
					elapsedTime += Time.deltaTime;
				}
			} else {
				// The timer keeps running while inactive; Activate resets it to zero.
				elapsedTime += Time.deltaTime;
			}
		}
		public void Activate() {
			elapsedTime = 0;
			isActive = true;
			if(OnActivate != null) OnActivate(this);
		}
		public void Deactivate() {
			isActive = false;
			elapsedTime = 0;
			if(OnDeactivate != null) OnDeactivate(this);
		}
		private void Elapsed() {
			if(OnElapsed != null) OnElapsed(this);
			Deactivate();
		}

		public string Name {
			get { return name; }
		}
		public int CurrentUpgradeLevel {
			get { return currentUpgradeLevel; }
		}
		public double Duration {
			get { return duration[currentUpgradeLevel]; }
		}

		public class FullyUpgradedException : System.Exception { }
		public double NextDuration() {
			// With upgrade costs for levels 0 to 2 and current level 2, the test 3 < 3 fails and
			// FullyUpgradedException is thrown.
			if(currentUpgradeLevel + 1 < upgradeCost.Count)
				return duration[currentUpgradeLevel + 1];
			
			throw new FullyUpgradedException();
		}
		
		public long NextUpgradeCost() {
			if(currentUpgradeLevel + 1 < upgradeCost.Count)
				return upgradeCost[currentUpgradeLevel + 1];
			
			throw new FullyUpgradedException();
		}
		
		public void UpgradeToNextLevel() {
			// When fully upgraded, NextUpgradeCost throws before the coins or the level change.
			Singleton<Wallet>.Instance.CoinCount -= NextUpgradeCost();
			currentUpgradeLevel ++;
			WriteToPlayerPrefs();
		}
		
		public void WriteToPlayerPrefs() {
			PlayerPrefs.SetInt("PowerUp." + name + ".UpgradeLevel", currentUpgradeLevel);
			PlayerPrefs.Save();
		}
		
		
		public PowerUp(string name, long cost, bool isCollectible, Dictionary<int, long> upgradeCost, Dictionary<int, double> duration)
		{
			this.name = name;
			this.cost = cost;
			this.isCollectible = isCollectible;
			this.upgradeCost = upgradeCost;
			this.duration = duration;

			// The level is stored under a key built from the name and defaults to 0 when no value
			// has been saved.
			this.currentUpgradeLevel = PlayerPrefs.GetInt("PowerUp." + this.name + ".UpgradeLevel", 0);
		}
		
		private string name = string.Empty;
		private long cost;
		private bool isCollectible;
		private Dictionary<int, long> upgradeCost = new Dictionary<int, long>();		
		private Dictionary<int, double> duration = new Dictionary<int, double>();
		private int currentUpgradeLevel;
		private float elapsedTime;
		private bool isActive;
	}
}
