namespace Facebook.Unity
{
    using System.Collections.Generic;

    /// <summary>
    /// Result for a app link request.
    /// </summary>
    public interface IAppLinkResult : IResult
    {
        /// <summary>
        /// Gets the target url.
        /// </summary>
        /// <value>The target url.</value>
        string Url
        {
            get;
        }

        /// <summary>
        /// Gets the target url.
        /// </summary>
        /// <value>The target url.</value>
        string TargetUrl
        {
            // Declared as a separate member from Url and read on its own.
            get;
        }

        /// <summary>
        /// Gets the ref value.
        /// </summary>
        /// <value>The ref value.</value>
        string Ref
        {
            get;
        }

        /// <summary>
        /// Gets the dictionary of extras.
        /// </summary>
        /// <value>The extras.</value>
        IDictionary<string, object> Extras
        {
            // Values are typed object, so callers must cast each entry to its runtime type before
            // use.
            get;
        }
    }
}
