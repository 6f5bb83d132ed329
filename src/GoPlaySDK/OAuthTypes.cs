/*
 * Lists OAuth actions and social platforms, each with None as its zero default.
 */
namespace GoPlaySDK
{
    public enum OAuthTypes
    {
        None,
        Login,
        Connect,
        Disconnect,
        CheckOAuth
    }

    public enum SocialPlatforms
    {
        None,
        FaceBook
    }
}
