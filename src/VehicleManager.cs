/*
 * Builds the fixed list of five vehicles, gives them ids 0 to 4, and keeps the selected one. On
 * first install it migrates old PlayerPrefs keys. Vehicle unlock events are relayed through its
 * own OnVehicleUnlock, and the selection is saved immediately when no game is running, or on quit.
 */
using UnityEngine;
using System.Collections.Generic;
using Core;


public class VehicleManager : Core.Singleton<VehicleManager>
{
	public class PlayerPrefsStrings
	{
		public const string SELECTED_VEHICLE			= "VehicleManager.SelectedVehicle";
		public const string IS_VEHICLE_UNLOCKED			= "VehicleManager.IsVehicleUnlocked.";
	}
    public class LockedVehicleException : System.Exception 
	{

	}
	
	public delegate void VehicleEvent(Vehicle vehicle);
	
	public event VehicleEvent OnVehicleUnlock;
	
	private Vehicle selectedVehicle;
	
	private List<Vehicle> vehicles	= new List<Vehicle>();
	
	public List<Vehicle> Vehicles
	{
		get { return vehicles; }
	}
	
	public Vehicle this[int id]
	{
		// Ids are assigned in list order from 0, so an id is also the list index. An out-of-range
		// id throws.
		get { return vehicles[id]; }
	}
	
	private void Awake()
	{
		int ID = 0;
		
		// Clearing the list lets the recursive Awake call below rebuild it without duplicates.
		this.vehicles.Clear ();
		
		// List of vehicles
		this.vehicles.Add(new Vehicle(ID++, "Zoom",  new Cost (0, 0), 
		                                    null));
		this.vehicles.Add(new Vehicle(ID++, "Lamy",  new Cost (5000, 0), 
		                                    new Perks (0, 0, 2)));
		this.vehicles.Add(new Vehicle(ID++, "BX100", new Cost (7500, 0), 
		                                    new Perks (0, 0, 3)));
		this.vehicles.Add(new Vehicle(ID++, "Aktiva",  new Cost (25000, 0), 
		                                    new Perks (0, 5, 5)));
		this.vehicles.Add(new Vehicle(ID++, "Harvey",  new Cost (100000, 0), 
		                                    new Perks (0, 25, 25)));
		
		// On first run, select the first vehicle and upgrade previous settings
		if (PlayerPrefs.GetInt ("VehicleManager.Installed") == 0)
		{
			// Vehicle 0 costs nothing, so this unlock always succeeds. Selecting it afterwards is
			// allowed because it is now unlocked.
			Vehicles[0].Unlock ();
			SelectedVehicle = Vehicles[0];
			
			// Runs after the default selection so that an old stored selection overwrites vehicle
			// 0.
			UpgradePreviousSettings ();
			
			PlayerPrefs.SetInt ("VehicleManager.Installed", 1);
			// Build the vehicles again so they read the moved unlock flags
			Awake ();
			return;
		}
		
		// Load previously selected vehicle
		selectedVehicle = this[PlayerPrefs.GetInt (PlayerPrefsStrings.SELECTED_VEHICLE)];
		
		foreach(Vehicle vehicle in vehicles)
		{
			// Subscriptions only happen on this path, which the first-install branch reaches
			// through its recursive call.
			vehicle.OnVehicleUnlock	+= HandleOnVehicleUnlock;
		}
	}
	
	private void HandleOnVehicleUnlock(Vehicle vehicle)
	{
		if(OnVehicleUnlock != null)
		{
			OnVehicleUnlock(vehicle);
		}
	}
	
	public int UnlockedVehiclesCount()
	{
		int unlockedVehiclesCount	= 0;
		foreach(Vehicle vehicle in vehicles)
		{
			if(vehicle.IsUnlocked)
			{
				unlockedVehiclesCount++;
			}
		}
		
		return unlockedVehiclesCount;
	}
	
	private void UpgradePreviousSettings()
	{
		if (PlayerPrefs.HasKey ("Scooter"))
		{
			PlayerPrefs.SetInt (PlayerPrefsStrings.SELECTED_VEHICLE, PlayerPrefs.GetInt ("Scooter"));
			
			PlayerPrefs.DeleteKey ("Scooter");
		}
		
		for (int vehicleCounter = 0; vehicleCounter < 5; vehicleCounter++)
		{
			// Old keys count from 1 and new ids from 0, so "scooter1" becomes the unlock key for
			// id 0.
			string oldKey = "scooter" + (vehicleCounter + 1);
			string newKey = PlayerPrefsStrings.IS_VEHICLE_UNLOCKED + vehicleCounter;
			
			if (PlayerPrefs.HasKey (oldKey))
			{
				PlayerPrefs.SetInt (newKey, PlayerPrefs.GetInt (oldKey));
				
				PlayerPrefs.DeleteKey (oldKey);
			}
				
		}
	}
	
	public Vehicle SelectedVehicle
	{
		set
		{
			// Assigning a locked vehicle throws LockedVehicleException and leaves the selection
			// unchanged.
			if (value.IsUnlocked)
			{
				// Check if game is running or not
				if(!(Core.Singleton<GameStateManager>.Instance.IsRunning))
				{
					// Write it to player prefs
					PlayerPrefs.SetInt (PlayerPrefsStrings.SELECTED_VEHICLE, value.ID);
					PlayerPrefs.Save ();
				}
				
				// During a run the choice is kept in memory only, and OnApplicationQuit writes it
				// later.
				selectedVehicle = value;
			}
			else
				throw new LockedVehicleException();
		}
		
		get { return selectedVehicle; }
	}
	
	private void OnApplicationQuit()
	{
		PlayerPrefs.SetInt (PlayerPrefsStrings.SELECTED_VEHICLE, selectedVehicle.ID);
		PlayerPrefs.Save ();
	}
}
