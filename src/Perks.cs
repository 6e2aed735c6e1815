/*
 * Fixed bundle of coins, hearts and helmets that is added to Wallet when a character is unlocked.
 */
using UnityEngine;
using Core;

public class Perks
{
	private long coins;

	private int hearts;

	private int helmets;

	public long Coins
	{
		get
		{
			return this.coins;
		}
	}

	public int Hearts
	{
		get
		{
			return this.hearts;
		}
	}

	public int Helmets
	{
		get
		{
			return this.helmets;
		}
	}

	public Perks(long coins, int hearts, int helmets)
	{
		this.coins = coins;
		this.hearts = hearts;
		this.helmets = helmets;
	}

	/// <summary>
	/// Each call adds all three amounts to Wallet; Character.Unlock calls it only on the purchase
	/// that unlocks the character.
	/// </summary>
	public void Grant()
	{
		Singleton<Wallet>.Instance.CoinCount += this.coins;
		Singleton<Wallet>.Instance.HeartCount += this.hearts;
		Singleton<Wallet>.Instance.HelmetCount += this.helmets;
	}
}
