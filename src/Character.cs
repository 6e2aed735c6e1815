/*
 * Describes one purchasable character: its price, a one-time bonus, and an unlocked flag persisted
 * per id in PlayerPrefs. Unlock spends coins and hearts from Wallet, grants the bonus and raises
 * OnCharacterUnlock. Select stores the id as the chosen character.
 */
using System;
using UnityEngine;
using Core;

public class Character
{
	public delegate void CharacterEvent(Character character);

	public class NotEnoughResources : System.Exception
	{
	}

	public class PlayerPrefsStrings
	{
		public const string SELECTED_CHARACTER = "CharacterManager.SelectedCharacter";

		public const string IS_CHARACTER_UNLOCKED = "CharacterManager.IsCharacterUnlocked.";
	}

	private int id;

	private string name;

	private Cost price;

	private Perks bonus;

	private bool isUnlocked;

	public int ID
	{
		get
		{
			return this.id;
		}
	}

	public string Name
	{
		get
		{
			return this.name;
		}
	}

	public Cost Price
	{
		get
		{
			return this.price;
		}
	}

	public Perks Bonus
	{
		get
		{
			return this.bonus;
		}
	}

	public bool IsUnlocked
	{
		get
		{
			return this.isUnlocked;
		}
		private set
		{
			this.isUnlocked = value;
			// The key is the prefix plus the id, so character 3 uses
			// CharacterManager.IsCharacterUnlocked.3; the constructor reads the same key.
			PlayerPrefs.SetInt(PlayerPrefsStrings.IS_CHARACTER_UNLOCKED + this.id, this.isUnlocked ? 1 : 0);
			PlayerPrefs.Save();
		}
	}

	public event CharacterEvent OnCharacterUnlock;

	public Character(int id, string name, Cost cost, Perks bonus)
	{
		this.id = id;
		this.name = name;
		this.price = cost;
		this.bonus = bonus;
		this.isUnlocked = (PlayerPrefs.GetInt(PlayerPrefsStrings.IS_CHARACTER_UNLOCKED + id) == 1);
	}

	public bool Unlock()
	{
		if (this.isUnlocked)
		{
			return true;
		}
		// Both balances are checked before either is deducted, so a failed purchase leaves the
		// wallet untouched and throws NotEnoughResources instead of returning false. An already
		// unlocked character returns true above without being charged or granted the bonus again.
		if (Singleton<Wallet>.Instance.CoinCount >= this.price.Coins && Singleton<Wallet>.Instance.HeartCount >= this.price.Hearts)
		{
			Singleton<Wallet>.Instance.CoinCount -= this.price.Coins;
			Singleton<Wallet>.Instance.HeartCount -= this.price.Hearts;
			this.IsUnlocked = true;
			if (this.bonus != null)
			{
				this.bonus.Grant();
			}
			if (this.OnCharacterUnlock != null)
			{
				this.OnCharacterUnlock(this);
			}
			return true;
		}
		throw new NotEnoughResources();
	}

	public void Select()
	{
		// Stores the id without checking IsUnlocked.
		PlayerPrefs.SetInt(PlayerPrefsStrings.SELECTED_CHARACTER, this.id);
		PlayerPrefs.Save();
	}

}
