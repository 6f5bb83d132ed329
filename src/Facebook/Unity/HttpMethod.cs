namespace Facebook.Unity
{
    /// <summary>
    /// Http method used for Graph API calls.
    /// </summary>
    public enum HttpMethod
    {
        /// <summary>
        /// GET is 0, so it is the default for an unset field.
        /// </summary>
        GET,
        POST,
        DELETE,
    }
}
