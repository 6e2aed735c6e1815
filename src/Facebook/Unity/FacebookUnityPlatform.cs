/*
 * Lists the platforms Facebook Unity code distinguishes, Unknown being the zero default.
 */
namespace Facebook.Unity
{
    public enum FacebookUnityPlatform
    {
        Unknown,
        Android,
        IOS,
        WebGL,
        WebPlayer,
    }

}
