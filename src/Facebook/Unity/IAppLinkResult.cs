namespace Facebook.Unity
{
    using System.Collections.Generic;

    /// <summary>
    /// Interface for results from fetching deferred app links.
    /// All JSON in keys will be deserialized to
    /// Dictionary with key values as string types
    /// </summary>
    public interface IAppLinkResult : IResult
    {
        /// <summary>
        /// Gets the url.
        /// </summary>
        /// <value>The url.</value>
        string Url { get; }

        /// <summary>
        /// Gets the target url.
        /// </summary>
        /// <value>The target url.</value>
        string TargetUrl { get; }

        /// <summary>
        /// Gets the Ref.
        /// </summary>
        /// <value>The Ref.</value>
        string Ref { get; }

        /// <summary>
        /// Gets the extras.
        /// </summary>
        /// <value>The extras.</value>
        IDictionary<string, object> Extras { get; }
    }
}
