namespace Facebook.Unity
{
    using System.Collections.Generic;

    /// <summary>
    /// Result for a Graph API call.
    /// </summary>
    public interface IGraphResult : IResult
    {
        /// <summary>
        /// Gets the result list.
        /// </summary>
        /// <value>The result list.</value>
        IList<object> ResultList { get; }

        /// <summary>
        /// Gets the texture in the results.
        /// </summary>
        /// <value>The texture.</value>
        UnityEngine.Texture2D Texture { get; }
    }
}
