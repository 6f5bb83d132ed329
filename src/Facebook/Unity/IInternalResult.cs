namespace Facebook.Unity
{
    /// <summary>
    /// Result that carries the id of the callback it belongs to.
    /// </summary>
    internal interface IInternalResult : IResult
    {
        /// <summary>
        /// Gets the callback id.
        /// </summary>
        /// <value>The callback id.</value>
        string CallbackId { get; }
    }
}
