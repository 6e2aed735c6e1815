/*
 * Schedules the game's local notifications and runs a free gift that can be claimed once every
 * four hours. Awake hooks the click handler, initializes the notification manager and restores the
 * gift start time from PlayerPrefs, and Start handles the first launch. Clicking the hearts
 * notification adds hearts and schedules it again. OnGiftCollected hands out a free mystery box,
 * restarts the four-hour window and schedules a reminder for when the window ends.
 */
using UnityEngine;
using Core;

public class LocalNotificationManager : Core.Singleton<LocalNotificationManager>
{
    //NEVER CHANGE THE ID
    // Notification IDs 1, 2 and 3 pair with these texts, and HandleClickedNotification dispatches
    // on the IDs.
    private const string LN_1 = "Log in now and collect a free gift!";
    private const string LN_2 = "Mumbai meri jaan! Take a ride through the city now!";
    private const string LN_3 = "10 Free hearts for you! Click to collect";

    private System.DateTime giftStartTime;
    private System.DateTime giftEndTime;

    public System.DateTime GiftStartTime
    {
        get
        {
            return giftStartTime;
        }
    }

    public System.DateTime GiftEndTime
    {
        get
        {
            return giftEndTime;
        }
    }

    /// <summary>
    /// Method to be called when gift is collected
    /// </summary>
    public void OnGiftCollected()
    {
        //Provide Free Gift
        MysteryBoxManager.Instance.OpenMysteryBox(MysteryBoxManager.Instance.GetFreeGift());

        //Setting Next Notification
        UTNotifications.Manager.Instance.ScheduleNotification(14400, "Rash Riders", LN_1, 1);

        //Setting Gift Time
        giftStartTime = System.DateTime.UtcNow;
        giftEndTime = System.DateTime.UtcNow.AddHours(4);
        // The time is stored as tick text so that Awake can parse it back with long.Parse.
        PlayerPrefs.SetString("LocalNotificationManager.GiftStartTime", giftStartTime.Ticks.ToString());
        PlayerPrefs.Save();
    }

    private void Awake()
    {
        UTNotifications.Manager.Instance.OnNotificationClicked += HandleClickedNotification;
        UTNotifications.Manager.Instance.Initialize();
        UTNotifications.Manager.Instance.HideAllNotifications();

        // Delays are in seconds: 172800 is 48 hours and 604800 is 7 days.
        UTNotifications.Manager.Instance.ScheduleNotification(172800, "Rash Riders", LN_2, 2);
        UTNotifications.Manager.Instance.ScheduleNotification(604800, "Rash Riders", LN_3, 3);

        //Load Gift Time
        giftStartTime = new System.DateTime(long.Parse(PlayerPrefs.GetString("LocalNotificationManager.GiftStartTime", System.DateTime.UtcNow.Ticks.ToString())));
        // Stores the gift start, the current time on the first launch, for the next launch.
        PlayerPrefs.SetString("LocalNotificationManager.GiftStartTime", giftStartTime.Ticks.ToString());
        PlayerPrefs.Save();
        giftEndTime = new System.DateTime(giftStartTime.Ticks).AddHours(4);
    }

    public bool IsFreeGiftAvailable()
    {
        // This measures only from the start time and never reads giftEndTime. For example, a
        // window started at 10:00 UTC returns true from 14:00.
        if(System.DateTime.UtcNow.Subtract(GiftStartTime).TotalHours >= 4)
        {
            return true;
        }

        return false;
    }

    private void Start()
    {
        // 1st time player launches the game --> setup notifications
        if (PlayerPrefs.GetInt("LocalNotificationManager.Installed", 0) == 0)
        {
            // This resets the in-memory gift window to now but writes nothing to PlayerPrefs;
            // Awake has already stored a start time.
            OnGameFirstLaunch();
            PlayerPrefs.SetInt("LocalNotificationManager.Installed", 1);
        }
    }

    void OnApplicationFocus(bool status)
    {
        // Notifications are scheduled only when the app gains focus; losing focus schedules
        // nothing.
        if (status)
        {
            UTNotifications.Manager.Instance.ScheduleNotification(172800, "Rash Riders", LN_2, 2);
            UTNotifications.Manager.Instance.ScheduleNotification(604800, "Rash Riders", LN_3, 3);
        }
    }

    private void OnGameFirstLaunch()
    {
        //Setting Gift Time
        giftStartTime = System.DateTime.UtcNow;
        giftEndTime = giftStartTime.AddHours(4);

        UTNotifications.Manager.Instance.ScheduleNotification(14400, "Rash Riders", LN_1, 1);
        UTNotifications.Manager.Instance.ScheduleNotification(172800, "Rash Riders", LN_2, 2);
        UTNotifications.Manager.Instance.ScheduleNotification(604800, "Rash Riders", LN_3, 3);
    }

    public void HandleClickedNotification(UTNotifications.ReceivedNotification notification)
    {
        // ID 1 takes the default branch, so clicking that notification changes nothing here.
        switch (notification.id)
        {
            case 2:
                //Reschedule notification
                UTNotifications.Manager.Instance.ScheduleNotification(172800, "Rash Riders", LN_2, 2);
                break;
            case 3:
                //Provide gift
                Wallet.Instance.HeartCount += 10;

                //Reschedule notification
                UTNotifications.Manager.Instance.ScheduleNotification(604800, "Rash Riders", LN_3, 3);
                break;
            default:
                break;
        }
    }
}
