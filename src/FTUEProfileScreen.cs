/*
 * Fills the coin, heart and helmet-price labels from the wallet and helmet manager each time the
 * screen is enabled. The values are read once and not refreshed while the screen stays active.
 */
using UnityEngine;
using UnityEngine.UI;

public class FTUEProfileScreen : MonoBehaviour {

    public Text coinCount;
    public Text heartCount;
    public Text helmetCost;
    private void OnEnable()
    {
        OnCoinCountChanged();
        OnHeartCountChanged();
        helmetCost.text = Core.Singleton<HelmetManager>.Instance.HelmetCost.Coins.ToString();
    }

    private void OnHeartCountChanged()
    {
        heartCount.text = Core.Singleton<Wallet>.Instance.HeartCount.ToString();
    }

    
    private void OnCoinCountChanged()
    {
        coinCount.text = Core.Singleton<Wallet>.Instance.CoinCount.ToString();
    }
}
