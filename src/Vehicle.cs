/*
 * Models one purchasable vehicle whose unlocked flag is stored in PlayerPrefs under a key built
 * from a prefix and the vehicle id. Unlock checks both coins and hearts in the Wallet, deducts
 * them, saves the flag, grants any perks and raises OnVehicleUnlock.
 */
using UnityEngine;

public class Vehicle 
{
	public class PlayerPrefsStrings
	{
		public const string SELECTED_VEHICLE			= "VehicleManager.SelectedVehicle";
		public const string IS_VEHICLE_UNLOCKED			= "VehicleManager.IsVehicleUnlocked.";
	}
	public class NotEnoughResources : System.Exception
	{
	}
	
	public delegate void VehicleEvent(Vehicle vehicle);
	
	public event VehicleEvent OnVehicleUnlock;
	
	private int id;
	private string name;
	private Cost price;
	private Perks bonus;
	private bool isUnlocked;
	
	public Vehicle(int id, string name, Cost cost, Perks bonus)
	{
		this.id		= id;
		this.name	= name;
		this.price		= cost;
		this.bonus		= bonus;
		
		// A missing key reads as 0, so a vehicle that was never saved starts locked.
		this.isUnlocked = (PlayerPrefs.GetInt(PlayerPrefsStrings.IS_VEHICLE_UNLOCKED + id) == 1) ? true : false;
	}
	
	public int ID
	{
		get { return id; }
	}
	
	public string Name
	{
		get { return name; }
	}
	
	public Cost Price
	{
		get { return price; }
	}
	
	public Perks Bonus
	{
		get { return bonus; }
	}
	
	public bool IsUnlocked
	{
		get { return isUnlocked; }
		private set 
		{ 
			isUnlocked = value;
			
			
			// Saving right away means an unlock survives a crash after coins were spent.
			PlayerPrefs.SetInt (PlayerPrefsStrings.IS_VEHICLE_UNLOCKED + id, (isUnlocked) ? 1 : 0);
			PlayerPrefs.Save ();
		}
	}
	
	public bool Unlock()
	{
		// Calling Unlock again on an unlocked vehicle charges nothing and raises no event.
		if (isUnlocked)
			return true;
		
		if (Core.Singleton<Wallet>.Instance.CoinCount >= price.Coins &&
		    Core.Singleton<Wallet>.Instance.HeartCount >= price.Hearts)
		{	
			Core.Singleton<Wallet>.Instance.CoinCount -= price.Coins;
			Core.Singleton<Wallet>.Instance.HeartCount -= price.Hearts;
			
			IsUnlocked = true;
			if (bonus != null)
				bonus.Grant ();
			if (OnVehicleUnlock != null)
				OnVehicleUnlock (this);
			
			return true;
		}
		
		// Nothing is deducted on this path, because both balances were checked before any
		// subtraction.
		throw new NotEnoughResources();
		
	}
	
	public void Select()
	{
		PlayerPrefs.SetInt (PlayerPrefsStrings.SELECTED_VEHICLE, id);
		PlayerPrefs.Save ();
	}
}
