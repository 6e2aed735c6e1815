namespace Com.Google.Android.Gms.Common.Api
{
    /// <summary>
    /// Basic result type
    /// </summary>
    public interface Result
    {
        /// <summary>
        /// Retrieves the Status object for the Result.
        /// </summary>
        Status getStatus();
    }
}
