/*
 * Startup entry point that runs the shared Core.Init setup first and then reads Instance on each
 * game singleton, so all of them are in place from the start.
 */
using UnityEngine;
using Core;


public class Init : Core.Init
{
    void Awake()
    {
        base.Awake();

        //Initializing Singleton Objects
        GameStateManager gameStateManager = GameStateManager.Instance;
        AchievementManager achievementManager = AchievementManager.Instance;
        Wallet wallet = Wallet.Instance;
        Metrics metrics = Metrics.Instance;
        PowerUpManager powerUpManager = PowerUpManager.Instance;
        UserInfo userInfo = UserInfo.Instance;
        LevelManager levelManager = LevelManager.Instance;
        RideIndiaConfig rideIndiaConfig = RideIndiaConfig.Instance;
        LocalNotificationManager localNotificationManager = LocalNotificationManager.Instance;
        MissionManager missionManager = MissionManager.Instance;
        AdManager adManager = AdManager.Instance;
        AdPolicyManager adPolicyManager = AdPolicyManager.Instance;

        CharacterManager characterManager = CharacterManager.Instance;
        VehicleManager vehicleManager = VehicleManager.Instance;
        HelmetManager helmetManager = HelmetManager.Instance;
    }
}
