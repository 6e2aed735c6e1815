/*
 * Main menu controller. On enable it starts the mystery-box chain, may show the forced-update
 * screen and a one-off tutorial panel, and sets the helmet icon. Every frame it refreshes the
 * free-gift countdown, the coin, heart and helmet counts, and the reward-ad icon. Most other
 * public methods are button handlers that only log analytics events; AddHelmet buys a helmet and
 * reports the purchase to missions.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Core;
using GameAnalyticsSDK;

public class MainScreen : MonoBehaviour
{
    private const int HELMET_ADD_COST = 300;
    public GameObject drone;
    public GameObject TapToPlay, HighScore;
    float width;
    float height;
    public GameObject GamePanel;
    public GameObject TutorialPanel;
    public GameObject TutorialPanel2;
    public GameObject rationAddedToWalletPopUp;
    public GameObject forcedUpdateScreen;
    public GameObject freeGift;
    private bool isFreeGiftAvailable;
    public Text freeGiftTimer;
    public Text coinCount;
    public Text heartCount;
    public GameObject adIcon;
    public GameObject helmetIcon;
    public Sprite[] helmetIconList;
    public Text helmetCount;
    public GameObject notEnoughResources;
    /// <summary>
    /// Reused every frame for the countdown text; Length is reset to 0 before each rebuild.
    /// </summary>
    System.Text.StringBuilder timerDisplay = new System.Text.StringBuilder(string.Empty);
    void OnEnable()
    {
        
        MysteryBoxManager.Instance.TriggerMysteryBoxChainReaction();

        
        if (null == forcedUpdateScreen)
        {
            throw new System.NullReferenceException("forcedUpdateScreen");
        }
        if (ForceUpdate.Instance.ShouldUpdateBeForced())
        {
            forcedUpdateScreen.SetActive(true);
        }

        GameAnalytics.NewDesignEvent("Events:UI Flows:Main:Flows:UI_MainScreen", 1f);
        // A MainScreen value of 1 requests the second tutorial panel once, and the flag is cleared
        // as soon as the panel is shown.
        if (PlayerPrefs.GetInt("MainScreen", 0) == 1)
        {
            TutorialPanel2.SetActive(true);
            PlayerPrefs.SetInt("MainScreen", 0);
        }
        width = Screen.width;
        height = Screen.height;
        OnCoinCountChanged();
        OnHeartCountChanged();
        // The selected helmet's ID indexes helmetIconList, so the sprites must be in ID order.
        helmetIcon.GetComponent<Image>().sprite = helmetIconList[HelmetManager.Instance.SelectedHelmet.ID];
    }

    void Update() { 
        if (Core.Singleton<LocalNotificationManager>.Instance.IsFreeGiftAvailable())
        {
            freeGiftTimer.text = "COLLECT";
            freeGift.GetComponent<Button>().interactable = true; 
        }
        else
       {
            // Remaining time is the gift end time minus the current UTC ticks, so GiftEndTime is
            // compared as UTC.
            TimeSpan timer = new System.TimeSpan(Core.Singleton<LocalNotificationManager>.Instance.GiftEndTime.Ticks - System.DateTime.UtcNow.Ticks);
            timerDisplay.Length=0;
            // The parts are unpadded and days are dropped: 1 h 5 min 9 s shows as 1:5:9, and 1 day
            // 2 h shows as 2:0:0.
            timerDisplay.Append(timer.Hours).Append(":").Append(timer.Minutes).Append(":").Append(timer.Seconds);
            freeGiftTimer.text = timerDisplay.ToString();
            freeGift.GetComponent<Button>().interactable = false;
            
        }
        OnCoinCountChanged();
        OnHeartCountChanged();
        HandleOnHelmetCountChanged();
        // The ad icon appears only when the tutorial pref is 0 and a reward ad is ready.
        if (PlayerPrefs.GetInt("tutorial") == 0 && AdPolicyManager.Instance.IsRewardAdReady())
        {
            adIcon.SetActive(true);
        }
        else
        {
            adIcon.SetActive(false);
        }
    }

    void Start()
    {
        // The first tutorial panel opens automatically only while TutorialAutoRun is still 0;
        // saving 1 keeps it closed afterwards.
        if (PlayerPrefs.GetInt("TutorialAutoRun") == 0)
        {
            TutorialPanel.SetActive(true);
            PlayerPrefs.SetInt("TutorialAutoRun", 1);
        }
        else
        {
            TutorialPanel.SetActive(false);
            

        }
    }
    public void TutorialPanel2Deactivate()
    {
        TutorialPanel2.SetActive(false);
    }
    public void OnLeadersClicked()
    {
        Core.Singleton<LeaderBoardManager>.Instance.ShowLeaderboard();
        GameAnalytics.NewDesignEvent("Events:UI Flows:Main:Flows:UI_MainScreen_Leaders", 1f); 
    }

    public void OnMeClicked()
    {
        GameAnalytics.NewDesignEvent("Events:UI Flows:Main:Flows:UI_MainScreen_Me", 1f); 
    }

    public void OnTapToPlayClicked()
    {
        GameAnalytics.NewDesignEvent("Events:UI Flows:Main:Flows:UI_MainScreen_TapToPlay", 1f);
    }

    public void OnFreeGiftClick()
    {
        GameAnalytics.NewDesignEvent("Events:UI Flows:Main:Flows:UI_MainScreen_Gift", 1f);
        Core.Singleton<LocalNotificationManager>.Instance.OnGiftCollected();
    }

    private void OnHeartCountChanged()
    {
        heartCount.text = Wallet.Instance.HeartCount.ToString();
    }

    private void OnCoinCountChanged()
    {
        coinCount.text = Wallet.Instance.CoinCount.ToString();
    }

    private void HandleOnHelmetCountChanged()
    {
        helmetCount.text = Wallet.Instance.HelmetCount.ToString();
    }

    /// <summary>
    /// Mission progress is tracked only when the purchase returns normally. A
    /// NotEnoughResourcesException shows the shortage panel; any other exception propagates.
    /// </summary>
    public void AddHelmet()
    {
        try
        {
            HelmetManager.Instance.BuyHelmet();
            MissionManager.Instance.TrackBuyHelmet(1);
        }
        catch (Wallet.NotEnoughResourcesException)
        {
            notEnoughResources.SetActive(true);
        }
    }

    public void OnAddCoinsClicked()
    {
        GameAnalytics.NewDesignEvent("Events:UI Flows:Main:Flows:UI_MainScreen_AddCoins", 1f);
    }

    public void OnAddHeartsClicked()
    {
        GameAnalytics.NewDesignEvent("Events:UI Flows:Main:Flows:UI_MainScreen_AddHearts", 1f);
    }

    public void OnAdIconClicked()
    {
        AdPolicyManager.Instance.ShowRewardAd();
    }
}
