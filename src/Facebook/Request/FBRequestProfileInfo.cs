/*
 * Builds a Graph API request for one user's name fields and routes its result through an
 * FBAutomateRequestHandle. It then reports either the error or a ProfileInfo, together with the
 * requested user id.
 */
namespace Fenrivel.Facebook.Request
{
    using System.Collections.Generic;
    using global::Facebook.Unity;

    public class ProfileInfo
    {
        public string m_profileName;
    }

    /// <summary>
    /// Asks for a user's name; the answer goes to md_onFinishRequestProfileInfo through the handle.
    /// </summary>
    public class FBRequestProfileInfo : FBRequestBase
    {
        private readonly FBAutomateRequestHandle _handle;

        public string m_requestUserID { get; private set; }

        public D_OnFinishRequestProfileInfo md_onFinishRequestProfileInfo { private get; set; }

        public FBRequestProfileInfo(FacebookManager facebookManager, string userID, FBAutomateRequestHandle handle) : base(facebookManager)
        {
            m_requestUserID = userID;
            _handle = handle;
            // The constructor takes over both of the handle's actions, so a handle shared with
            // another request reports only to the last request built.
            _handle.me_onSuccessRequest = OnSuccess;
            _handle.me_onFBRequestError = error => Finish(error, null);
        }

        protected override void InternalStartRequest()
        {
            pm_facebookManager.API(m_requestUserID + "?fields=name,first_name,last_name,email", HttpMethod.GET, _handle.OnFBResultCallBack);
        }

        private void OnSuccess(IGraphResult result, IDictionary<string, object> dict)
        {
            object name;
            // A missing or non-string name leaves m_profileName null, while the error stays null.
            dict.TryGetValue("name", out name);
            Finish(null, new ProfileInfo { m_profileName = name as string });
        }

        private void Finish(FBRequestError? error, ProfileInfo info)
        {
            // With no callback set, the result is dropped.
            if (md_onFinishRequestProfileInfo != null)
            {
                md_onFinishRequestProfileInfo(error, m_requestUserID, info);
            }
        }
    }
}
