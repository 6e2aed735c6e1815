// Stand-in for the Facebook SDK types the scripts use (Facebook.Unity FB, IResult, AccessToken):
// there is no Facebook sign-in here, so FB.IsLoggedIn is false.
namespace Facebook.Unity
{
	public static class FB
	{
		public static bool IsLoggedIn
		{
			get { return false; }
		}
	}

	public interface IResult
	{
	}

	public class AccessToken
	{
	}
}
