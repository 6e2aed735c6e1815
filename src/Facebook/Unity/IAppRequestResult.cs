namespace Facebook.Unity
{
    using System.Collections.Generic;

    /// <summary>
    /// Interface for Facebook application request results.
    /// </summary>
    public interface IAppRequestResult : IResult
    {
        /// <summary>
        /// Gets the request ID.
        /// </summary>
        /// <value>The request ID.</value>
        string RequestID { get; }

        /// <summary>
        /// Gets the filters used.
        /// </summary>
        /// <value>The filters.</value>
        IEnumerable<string> To { get; }
    }
}
