namespace Facebook.Unity
{
    using System.Collections.Generic;

    /// <summary>
    /// Result for the app request call.
    /// </summary>
    public interface IAppRequestResult : IResult
    {
        /// <summary>
        /// Gets the request id.
        /// </summary>
        /// <value>The request id.</value>
        string RequestID { get; }

        /// <summary>
        /// Gets the list of users to which the request was sent.
        /// </summary>
        /// <value>The users to which the request was sent.</value>
        IEnumerable<string> To { get; }
    }
}
