namespace Facebook.Unity
{
    /// <summary>
    /// Result for a basic share dialog.
    /// </summary>
    public interface IShareResult : IResult
    {
        /// <summary>
        /// Gets the post id.
        /// </summary>
        /// <value>The post id.</value>
        string PostId { get; }
    }
}
