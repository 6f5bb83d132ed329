namespace Facebook.Unity
{
    /// <summary>
    /// OG action types.
    /// </summary>
    public enum OGActionType
    {
        /// <summary>
        /// SEND is 0, the value an unset action type holds.
        /// </summary>
        SEND,
        ASKFOR,
        TURN,
    }
}
