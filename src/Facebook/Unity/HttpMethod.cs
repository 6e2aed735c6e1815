namespace Facebook.Unity
{
    /// <summary>
    /// Specifies the HTTP method used in a Facebook Graph API call.
    /// </summary>
    public enum HttpMethod
    {
        /// <summary>
        /// HTTP GET method.
        /// </summary>
        GET,

        /// <summary>
        /// HTTP POST method.
        /// </summary>
        POST,

        /// <summary>
        /// HTTP DELETE method.
        /// </summary>
        DELETE,
    }
}
