/*
 * Holds constant ad game-ID settings for the ad manager, one per platform.
 */
namespace Core
{
    public class Config
    {
        public class AdManager
        {
           public const string unityiOSGameID = "UNITY_IOS_GAME_ID";
           public const string unityAndroidGameID = "UNITY_ANDROID_GAME_ID";
        }
    }
}
