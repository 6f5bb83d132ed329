namespace Facebook.Unity
{
    /// <summary>
    /// Surfaced in the Init method as a way to get back into middleware.
    /// </summary>
    public delegate void InitDelegate();

    /// <summary>
    /// Result container for result passing.
    /// </summary>
    /// <typeparam name="T">Type of the result expected.</typeparam>
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    /// <summary>
    /// Delegate wrapping on unity hide callback for Unity Web Player.
    /// </summary>
    /// <param name='isUnityShown'>If set to <c>true</c> is unity shown.</param>
    public delegate void HideUnityDelegate(bool isUnityShown);
}
