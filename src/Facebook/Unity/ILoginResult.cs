namespace Facebook.Unity
{
    /// <summary>
    /// Result for authentication.
    /// </summary>
    public interface ILoginResult : IResult
    {
        /// <summary>
        /// Gets the access token in the results just returned from the login.
        /// </summary>
        /// <value>The access token.</value>
        AccessToken AccessToken { get; }
    }
}
