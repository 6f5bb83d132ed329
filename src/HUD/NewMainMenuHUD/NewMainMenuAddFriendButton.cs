/*
 * Invite button: for a Facebook-logged-in player it sends an app request limited to friends who do
 * not use the app, and otherwise it opens GoPlayAddFriendPopUp.
 */
using Fenrivel.Facebook;
using Fenrivel.Factory;
using Fenrivel.Online;
using System.Collections.Generic;
using UnityEngine;

namespace Fenrivel.HUD.NewMainMenuHUD
{
    public class NewMainMenuAddFriendButton : MonoBehaviour
    {
        private FacebookManager 			_facebookManager;
        private NGUIHelper					_nguiHelper;
        [SerializeField]
        private PopupManager				_popupManager;

        void Start()
        {
            _facebookManager = ApplicationFactory.GetFacebookManager();
            _nguiHelper = ApplicationFactory.GetNGUIHelper();
        }

        void OnClick()
        {
            GameOnlineManager onlineManager = ApplicationFactory.GetGameOnlineManager();
            // Login state comes from the online manager's own Facebook manager, not from
            // _facebookManager.
            if (onlineManager.m_facebookManager.m_isLogin)
            {
                var list = new List<object>();
                // The "app_non_users" filter limits recipients to friends who do not use the app.
                list.Add("app_non_users");
                _facebookManager.AppRequest("Invite You To Play Xcite Mountain bike",
                    null, list, null, null, null, "Invites", OnFBAppRequestResult);
            }
            else 
            {
                _popupManager.ShowPopup(typeof(GoPlayAddFriendPopUp));
            }
        }

        void OnFBAppRequestResult(global::Facebook.Unity.IAppRequestResult resultCallback)
        {
            // Re-enables the UI mask whatever the request result is.
            _nguiHelper.EnableUIRecieveMask(true);
        }
    }
}
