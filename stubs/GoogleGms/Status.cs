// Stand-in for the Google Play services type Com.Google.Android.Gms.Common.Api.Status.
namespace Com.Google.Android.Gms.Common.Api
{
	public class Status
	{
	}
}
