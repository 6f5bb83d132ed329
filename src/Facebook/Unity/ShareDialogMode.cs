namespace Facebook.Unity
{
    /// <summary>
    /// Mode for share dialogs.
    /// </summary>
    public enum ShareDialogMode
    {
        /// <summary>
        /// AUTOMATIC is 0, the value an unset mode field holds.
        /// </summary>
        AUTOMATIC,
        NATIVE,
        WEB,
        FEED,
    }
}
