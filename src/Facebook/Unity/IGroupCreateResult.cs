namespace Facebook.Unity
{
    /// <summary>
    /// Result for group creation.
    /// </summary>
    public interface IGroupCreateResult : IResult
    {
        /// <summary>
        /// Gets the group id in the results.
        /// </summary>
        /// <value>The group id.</value>
        string GroupId { get; }
    }
}
