/*
 * Holds a fixed list of three helmets, the selected helmet and the price of a helmet, and stores
 * the selection in PlayerPrefs. Awake builds the helmets so that each ID equals its list position.
 * On first run it unlocks and selects the free helmet at index 1, moves legacy keys to the new
 * names and rebuilds itself. Unlock events from the helmets are passed on through the manager's
 * own OnHelmetUnlock. BuyHelmet is separate from unlocking: it spends coins on a helmet that the
 * wallet and metrics count.
 */
using System.Collections.Generic;
using UnityEngine;

public class HelmetManager: Core.Singleton<HelmetManager> {

    public class PlayerPrefsStrings
    {
        public const string SELECTED_HELMET = "HelmetManager.SelectedHelmet";
        public const string IS_HELMET_UNLOCKED = "HelmetManager.IsHelmetUnlocked.";
    }

    public delegate void HelmetEvent(Helmet helmet);

    public event HelmetEvent OnHelmetUnlock; 

    private Helmet selectedHelmet;

    /// <summary>
    /// This is the price of one helmet bought through BuyHelmet, 300 coins and no hearts. It is
    /// separate from the unlock Price of each helmet design.
    /// </summary>
    private Cost helmetCost = new Cost(300, 0);

    private List<Helmet> helmets = new List<Helmet>();
    
    //=============================================
    //==================PROPERTIES=================
    //=============================================
    public List<Helmet> Helmets
    {
        get
        {
            return helmets;
        }
    }

    /// <summary>
    /// The id is a list index; it equals Helmet.ID because Awake assigns IDs in list order.
    /// </summary>
    public Helmet this[int id]
    {
        get
        {
            return helmets[id];
        }
    }

    public Cost HelmetCost
    {
        get { return helmetCost; }
    }


    //=============================================
    //==================FUNCTIONS==================
    //=============================================

    private void Awake()
    {
        int ID = 0;
        // Clear stops the recursive first-run call from adding the three helmets a second time.
        helmets.Clear();
        helmets.Add(new Helmet(ID++, "Star Stripes", new Cost(5000, 0), null));
        helmets.Add(new Helmet(ID++, "Route 66", new Cost(0, 0), null));
        helmets.Add(new Helmet(ID++, "Flower Power", new Cost(5000, 0), null));
        
        if(PlayerPrefs.GetInt("HelmetManager.Installed") == 0)
        {
            // Unlock default helmet and upgrade previous settings
            Helmets[1].Unlock();
            SelectedHelmet = Helmets[1];
            // If a legacy "Helmet" key is present, it overwrites the selection that the setter
            // just saved.
            UpgradePreviousSettings();

            PlayerPrefs.SetInt("HelmetManager.Installed", 1);
            // Build the helmets again so they read the moved unlock flags
            Awake();
            return;
        }

        // A missing key reads as 0, which selects the first helmet in the list.
        selectedHelmet = this[PlayerPrefs.GetInt(PlayerPrefsStrings.SELECTED_HELMET)];

        // Register to helmet events to be unlocked
        foreach (Helmet helmet in helmets)
        {
            helmet.OnHelmetUnlock += HandleOnHelmetUnlock;
        }
    }

    void HandleOnHelmetUnlock(Helmet helmet)
    {
        if (OnHelmetUnlock != null)
        {
            OnHelmetUnlock(helmet);
        }
    }

    public int UnlockedHelmetsCount()
    {
        int i = 0;
        foreach (Helmet helmet in helmets)
        {
            if (helmet.IsUnlocked)
            {
                i++;
            }
        }
        return i;
    }

    private void UpgradePreviousSettings()
    {
        // Upgrade selected helmet preference
        if (PlayerPrefs.HasKey("Helmet"))
        {
            PlayerPrefs.SetInt(PlayerPrefsStrings.SELECTED_HELMET, PlayerPrefs.GetInt("Helmet"));
            PlayerPrefs.DeleteKey("Helmet");
        }

        // Legacy keys Helmet1 to Helmet3 map to IDs 0 to 2, and each one is deleted after it is
        // copied.
        for (int i = 0; i < 3; i++)
        {
            string previousString = "Helmet" + (i + 1);
            string currentString = PlayerPrefsStrings.IS_HELMET_UNLOCKED + i;
            if (PlayerPrefs.HasKey(previousString))
            {
                PlayerPrefs.SetInt(currentString, PlayerPrefs.GetInt(previousString));
                PlayerPrefs.DeleteKey(previousString);
            }
        }
    }

    public Helmet SelectedHelmet
    {
        get
        {
            return selectedHelmet;
        }

        set
        {
            if (value.IsUnlocked)
            {
                // During a run the selection is kept only in memory, and OnApplicationQuit writes
                // it later.
                if (!GameStateManager.Instance.IsRunning)
                {
                    PlayerPrefs.SetInt(PlayerPrefsStrings.SELECTED_HELMET, value.ID);
                    PlayerPrefs.Save();
                }
                selectedHelmet = value;
            }
            else
            {
                throw new LockedHelmetException();
            }
        }
    }

    public void BuyHelmet()
    {
        // Coins and hearts must both cover the cost. For example, with 250 coins the 300-coin
        // price fails, and the exception is thrown with nothing deducted.
        if (Wallet.Instance.CoinCount >= HelmetCost.Coins && Wallet.Instance.HeartCount >= helmetCost.Hearts)
        {
            Wallet.Instance.CoinCount -= HelmetCost.Coins;
            Wallet.Instance.HeartCount -= helmetCost.Hearts;
            Wallet.Instance.HelmetCount += 1;
            Metrics.Instance.HelmetsBought += 1;
        }
        else
        {
            throw new Wallet.NotEnoughResourcesException();
        }
    }

    private void OnApplicationQuit()
    {
        PlayerPrefs.SetInt(PlayerPrefsStrings.SELECTED_HELMET, selectedHelmet.ID);
        PlayerPrefs.Save();
    }
    
    public class LockedHelmetException : System.Exception
    {
    }
}
