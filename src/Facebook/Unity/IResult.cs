namespace Facebook.Unity
{
    using System.Collections.Generic;

    /// <summary>
    /// Basic result interface.
    /// </summary>
    public interface IResult
    {
        /// <summary>
        /// Gets the error, if any.
        /// </summary>
        /// <value>The error.</value>
        string Error { get; }

        /// <summary>
        /// Gets the result dictionary.
        /// </summary>
        /// <value>The dictionary.</value>
        IDictionary<string, object> ResultDictionary { get; }

        /// <summary>
        /// Gets the raw result, only to be used when all other options are not viable.
        /// </summary>
        /// <value>The raw result.</value>
        string RawResult { get; }

        /// <summary>
        /// Gets a value indicating if the result was cancelled.
        /// </summary>
        /// <value>If the result was cancelled <c>true</c>; otherwise, <c>false</c>.</value>
        bool Cancelled { get; }
    }
}
