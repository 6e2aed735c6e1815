/*
 * Describes one helmet, with its price, optional bonus perks and an unlocked flag stored in
 * PlayerPrefs under a key built from its ID. The constructor reads the flag once. Unlock spends
 * wallet coins and hearts, saves the flag, grants the bonus and raises OnHelmetUnlock. Select only
 * writes the helmet's ID as the saved selection.
 */
using UnityEngine;
public class Helmet
{
    public class PlayerPrefsStrings
    {
        public const string SELECTED_HELMET = "HelmetManager.SelectedHelmet";

        /// <summary>
        /// These key values are the same as in HelmetManager.PlayerPrefsStrings, so both classes
        /// read and write the same entries.
        /// </summary>
        public const string IS_HELMET_UNLOCKED = "HelmetManager.IsHelmetUnlocked.";
    }

    public class NotEnoughResources : System.Exception
    {

    }

    public delegate void HelmetEvent(Helmet helmet);

    public event HelmetEvent OnHelmetUnlock;

    private int id;

    private string name;

    private Cost price;

    private Perks bonus;

    private bool isUnlocked;

    public Helmet(int id, string name, Cost cost, Perks bonus)
    {
        this.id = id;
        this.name = name;
        this.price = cost;
        this.bonus = bonus;
        // Only a stored 1 counts as unlocked; a missing key reads as 0.
        isUnlocked = (PlayerPrefs.GetInt(PlayerPrefsStrings.IS_HELMET_UNLOCKED + id.ToString()) == 1) ? true : false;
    }

    //====================================================
    //========================PROPERTIES==================
    //====================================================
    public int ID
    {
        get
        {
            return id;
        }
    }

    public string Name
    {
        get
        {
            return name;

        }
    }

    public Cost Price
    {
        get
        {
            return price;
        }
    }

    public Perks Bonus
    {
        get { return bonus; }
    }

    public bool IsUnlocked
    {
        get
        {
            return isUnlocked;
        }
        private set
        {
            isUnlocked = value;
            PlayerPrefs.SetInt(PlayerPrefsStrings.IS_HELMET_UNLOCKED + id.ToString(), isUnlocked ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    //====================================================
    //=====================METHODS========================
    //====================================================

    public bool Unlock()
    {
        // A helmet that is already unlocked returns true without charging again.
        if (isUnlocked)
        {
            return true;
        }
        else if (Wallet.Instance.CoinCount >= price.Coins && Wallet.Instance.HeartCount >= price.Hearts)
        {
            Wallet.Instance.CoinCount -= price.Coins;
            Wallet.Instance.HeartCount -= price.Hearts;
            IsUnlocked = true;
            // Grant helmet bonus
            if (bonus != null)
            {
                bonus.Grant();
            }
            if (OnHelmetUnlock != null)
            {
                OnHelmetUnlock(this);
            }
            return true;
        }
        else
        {
            throw new NotEnoughResources();
        }
    }

    /// <summary>
    /// This does not check IsUnlocked and does not change HelmetManager's selected field.
    /// </summary>
    public void Select()
    {
        PlayerPrefs.SetInt(PlayerPrefsStrings.SELECTED_HELMET, id);
        PlayerPrefs.Save();
    }
}
