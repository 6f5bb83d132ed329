/*
 * Sends a Graph API picture request for one user at a requested size and reports either an error
 * or the texture, always with that user's id. FBRequestFactory builds the request with its
 * callback already set, and StartRequest must still be called.
 */
namespace Fenrivel.Facebook.Request
{
    using global::Facebook.Unity;

    /// <summary>
    /// Asks for a user's picture of a given size; the texture goes to me_callbackOnLoadProfilePicture.
    /// </summary>
    public class FBRequestProfilePicture : FBRequestBase
    {
        private readonly string _userID;
        private readonly int _width;
        private readonly int _height;

        public D_OnFacebookLoadProfilePicture me_callbackOnLoadProfilePicture;

        public FBRequestProfilePicture(FacebookManager facebookManager, int width, int height, string userID) : base(facebookManager)
        {
            _userID = userID;
            _width = width;
            _height = height;
        }

        protected override void InternalStartRequest()
        {
            // With width 128 and height 64, the path reads <user id>/picture?width=128&height=64.
            pm_facebookManager.API(string.Format("{0}/picture?width={1}&height={2}", _userID, _width, _height), HttpMethod.GET, OnResult);
        }

        private void OnResult(IGraphResult result)
        {
            // Without a callback, the result is dropped.
            if (me_callbackOnLoadProfilePicture == null)
            {
                return;
            }
            // An empty error without a texture also counts as a failure, and its FBRequestError
            // then carries the result's error text as it is.
            if (string.IsNullOrEmpty(result.Error) && result.Texture != null)
            {
                me_callbackOnLoadProfilePicture(null, _userID, result.Texture);
            }
            else
            {
                me_callbackOnLoadProfilePicture(new FBRequestError(result.Error, "Facebook:Picture", (int)EFBRequestErrorType.Unknown), _userID, null);
            }
        }
    }

    public static class FBRequestFactory
    {
        public static FBRequestProfilePicture BuildFBRequestProfilePicture(FacebookManager facebookManager, int width, int height, string userID, D_OnFacebookLoadProfilePicture callback)
        {
            return new FBRequestProfilePicture(facebookManager, width, height, userID) { me_callbackOnLoadProfilePicture = callback };
        }
    }
}
