/*
 * Declares callback signatures for typed result handlers and Unity-visibility changes.
 */
namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result)
        where T : IResult;

    public delegate void HideUnityDelegate(bool isUnityShown);
}
