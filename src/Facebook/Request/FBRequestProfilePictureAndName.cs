/*
 * Combines a profile-info request and a profile-picture request for one user into a single
 * callback that delivers the user ID, the picture texture and the profile name. The constructor
 * takes over the completion callbacks of both child requests, and starting this request starts
 * both of them. Each child callback stores its result and sets a finished flag. Whichever success
 * arrives second fires the combined callback, so the order of arrival does not matter. The first
 * error wins: it is reported once with a null picture and name, later callbacks are dropped, and a
 * picture that arrives afterwards is destroyed.
 */
namespace Fenrivel.Facebook.Request
{
    using Fenrivel.Facebook;
    using Fenrivel.Online;
    using UnityEngine;
    using Fenrivel.BikePlayer.Profile;


    public class FBRequestProfilePictureAndName : FBRequestBase
    {
        #region Private Values
        /// <summary>
        /// Set by the first failing child request; once true, every later child result is ignored.
        /// </summary>
        private bool _hasError;

        private FBRequestProfilePicture _requestProfilePicture;
        private FBRequestProfileInfo    _requestProfileInfo;
        
        private Texture2D   _profilePicture;
        private ProfileInfo _profileInfo;

        private bool _isFinishLoadProfileInfo;
        private bool _isFinishLoadProfilePicture;
        #endregion

        #region Properties
        /// <summary>
        /// Receives the final result. When it is unset, a finished picture texture is destroyed
        /// instead of being kept.
        /// </summary>
        public D_OnFacebookLoadProfile md_OnFacebookLoadProfile { private get; set; }

        public string m_requestUserID
        {
            // The user ID is read from the info request, and it is also the ID reported on
            // success.
            get { return _requestProfileInfo.m_requestUserID; }
        }
        #endregion

        #region Constructor
        public FBRequestProfilePictureAndName(FacebookManager facebookManager, FBRequestProfileInfo requestProfileInfo, FBRequestProfilePicture requestProfilePicture) : base(facebookManager)
        {
            _requestProfileInfo                 = requestProfileInfo   ;
            // Replaces any callback already assigned on the child request, so that child's results
            // arrive only here.
            _requestProfileInfo.md_onFinishRequestProfileInfo = new D_OnFinishRequestProfileInfo(OnFinishLoadProfileInfo);

            _requestProfilePicture              = requestProfilePicture;
            _requestProfilePicture.me_callbackOnLoadProfilePicture = new D_OnFacebookLoadProfilePicture(OnFinishLoadProfilePicture);

            _hasError = false;
            _isFinishLoadProfileInfo    = false;
            _isFinishLoadProfilePicture = false;
        }
        #endregion

        #region Private Call Back Method
        /// <summary>
        /// Passes ownership of the texture to the listener. With no listener the texture is
        /// destroyed here, because nothing else holds it.
        /// </summary>
        private void OnFinishLoadProfile(FBRequestError? error, string userID, Texture2D profilePicture, string name)
        {
            if (md_OnFacebookLoadProfile != null)
            {
                md_OnFacebookLoadProfile(error, userID, profilePicture, name);
            }
            else if (profilePicture != null)
            {
                GameObject.Destroy(profilePicture);
            }
        }

        private void OnFinishLoadProfilePicture(FBRequestError? error, string userID, Texture2D profilePicture)
        {
            // if has error then ignore
            if (_hasError)
            {
                if (profilePicture != null)
                {
                    GameObject.Destroy(profilePicture);
                }
                return;
            }

            if(error != null)
            {
                _hasError = true;
                OnFinishLoadProfile(error, userID, null, null);
            }
            else
            {
                _isFinishLoadProfilePicture = true;
                _profilePicture             = profilePicture;

                // This is true only when the info callback has already succeeded. Otherwise the
                // info callback fires the combined result once it arrives.
                if(_isFinishLoadProfileInfo && _isFinishLoadProfilePicture)
                {
                    OnFinishLoadProfile(null, m_requestUserID, _profilePicture, _profileInfo.m_profileName);
                }
            }
        }

        private void OnFinishLoadProfileInfo(FBRequestError? error, string userID, ProfileInfo profileInfo)
        {
            if(_hasError)
            {
                return;
            }

            // if has error, simply fail
            if (error != null)
            {
                _hasError = true;
                // The picture may have arrived first. It is destroyed because the error result
                // carries no picture.
                if(_profilePicture != null)
                {
                    GameObject.Destroy(_profilePicture);
                }
                OnFinishLoadProfile(error, userID, null, null);
            }
            else
            {
                _isFinishLoadProfileInfo = true;
                _profileInfo             = profileInfo;

                if(_isFinishLoadProfileInfo && _isFinishLoadProfilePicture)
                {
                    OnFinishLoadProfile(null, m_requestUserID, _profilePicture, _profileInfo.m_profileName);
                }
            }
        }
        #endregion

        #region Override 
        protected override void InternalStartRequest()
        {
            _requestProfileInfo.StartRequest();
            _requestProfilePicture.StartRequest();
        }
        #endregion
    }
}
