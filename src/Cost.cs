/*
 * Read-only price in coins and hearts that Character.Unlock checks and then deducts from Wallet.
 */
using UnityEngine;

public class Cost
{
	private long coins;

	private int hearts;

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

	public Cost(long coins, int hearts)
	{
		this.coins = coins;
		this.hearts = hearts;
	}
}
