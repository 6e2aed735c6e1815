namespace Com.Google.Android.Gms.Common.Api
{
    /// <summary>
    /// Interface for receiving results asynchronously.
    /// </summary>
    public interface ResultCallback<R> where R : Result
    {
        /// <summary>
        /// Called upon completion of an operation on the Google API Client.
        /// </summary>
        /// <param name="result">The result of the requested operation.</param>
        void onResult(R result);
    }
}
