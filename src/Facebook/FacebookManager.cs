#if UNITY_EDITOR 
using UnityEditor;
#endif

using UnityEngine;
using VoxelBusters.NativePlugins;
using VoxelBusters.ExtensionMethods;
using VoxelBusters.NativePlugins;
using VoxelBusters.Utility;
using VoxelBusters.Utility.UnityGUI.MENU;
using VoxelBusters.NativePlugins.DemoUtility;
using VoxelBusters.Utility;

using Fenrivel.Online;
using Fenrivel.Facebook.Request;
using System;
using System.Collections.Generic;
using Facebook.Unity;
namespace Fenrivel.Facebook
{
    /// <summary>
    /// Facebook sign-in: starts the SDK, logs in and out, loads the player's name and picture, and
    /// forwards Graph API calls and app requests.
    /// </summary>
    public class FacebookManager : MonoBehaviour
    {
        public event Action me_onStartLogIn;
        public event Action<GameOnlineManager.ELoginSystem> me_onFinishedLogIn;
        public event Action me_onFinishedLogOut;
        public event Action me_onInitializeCompleted;
        public event Action<ELoginResult, ILoginResult> me_onFacebookLogin;
        public event Action<EValidateLogin> me_onValidateLogin;

        public string m_AppID;

        public bool m_isInitialize { get; private set; }
        public bool m_isLogin { get; private set; }
        public bool m_isProfileReadyYet { get; private set; }
        public string m_userProfileName { get; private set; }
        public Texture2D m_userProfilePicture { get; private set; }
        public string m_AccessToken { get; private set; }
        public string m_UserID { get; private set; }

        /// <summary>
        /// Started here rather than in Awake, so that the owner has subscribed by the time the SDK
        /// answers; a session still open in the SDK is taken up without a log-in event.
        /// </summary>
        private void Start()
        {
            FB.Init(() =>
            {
                m_isInitialize = true;
                if (FB.IsLoggedIn)
                {
                    TakeUpSession();
                }
                if (me_onInitializeCompleted != null)
                {
                    me_onInitializeCompleted();
                }
            });
        }

        public void StartLogin()
        {
            if (me_onStartLogIn != null)
            {
                me_onStartLogIn();
            }
            FB.LogInWithReadPermissions(new List<string> { "public_profile", "user_friends" }, OnLogin);
        }

        private void OnLogin(ILoginResult result)
        {
            bool success = string.IsNullOrEmpty(result.Error) && !result.Cancelled && FB.IsLoggedIn;
            if (success)
            {
                TakeUpSession();
            }
            if (me_onFacebookLogin != null)
            {
                me_onFacebookLogin(success ? ELoginResult.SUCCESS : ELoginResult.ERROR, result);
            }
            if (success && me_onFinishedLogIn != null)
            {
                me_onFinishedLogIn(GameOnlineManager.ELoginSystem.ELS_FACEBOOK);
            }
        }

        private void TakeUpSession()
        {
            m_isLogin = true;
            m_AccessToken = AccessToken.CurrentAccessToken.TokenString;
            m_UserID = AccessToken.CurrentAccessToken.UserId;
            FBRequestProfilePictureAndName request = new FBRequestProfilePictureAndName(this,
                new FBRequestProfileInfo(this, m_UserID, new FBAutomateRequestHandle()),
                FBRequestFactory.BuildFBRequestProfilePicture(this, 128, 128, m_UserID, null));
            request.md_OnFacebookLoadProfile = (error, userID, picture, name) =>
            {
                if (!error.HasValue && userID == m_UserID)
                {
                    m_userProfilePicture = picture;
                    m_userProfileName = name;
                    m_isProfileReadyYet = true;
                }
            };
            request.StartRequest();
        }

        public void Logout()
        {
            FB.LogOut();
            m_isLogin = false;
            m_isProfileReadyYet = false;
            m_AccessToken = null;
            m_UserID = null;
            m_userProfileName = null;
            m_userProfilePicture = null;
            if (me_onFinishedLogOut != null)
            {
                me_onFinishedLogOut();
            }
        }

        /// <summary>
        /// CORRECT while the SDK still holds this session's token, ERROR once it holds another or
        /// none, NOT_LOGIN when the player is not logged in.
        /// </summary>
        public void ValidateLogin()
        {
            EValidateLogin result = EValidateLogin.NOT_LOGIN;
            if (m_isLogin)
            {
                result = AccessToken.CurrentAccessToken != null && AccessToken.CurrentAccessToken.TokenString == m_AccessToken ? EValidateLogin.CORRECT : EValidateLogin.ERROR;
            }
            if (me_onValidateLogin != null)
            {
                me_onValidateLogin(result);
            }
        }

        public void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            FB.AppRequest(message, to, filters, excludeIds, maxRecipients, data, title, callback);
        }

        public void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, Dictionary<string, string> formData = null)
        {
            FB.API(query, method, callback, formData);
        }
    }

    public enum ELoginResult
    {
        SUCCESS,
        ALREADY_LOGIN,
        ERROR
    }

    public enum EValidateLogin
    {
        CORRECT,
        ERROR,
        NOT_LOGIN
    }

    public enum EFBRequestErrorType
    {
        None,
        Unknown,
        OAuthException,
        APISession,
        APIUnknown,
        APIService,
        APITooManyCalls,
        APIUserTooManyCalls,
        APIPermissionDenied,
        APIPermissionError,
        APICallSuccessButReturnError,
        HttpError
    }
}
