using Fenrivel.Facebook;
using Fenrivel.Facebook.Request;
using Fenrivel.HUD.Controls;
using Fenrivel.NetworkInteraction.File;
using Fenrivel.Online;
using Fenrivel.Framework.App;
using Fenrivel.Framework.Online;
using Fenrivel.Framework.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace Fenrivel.HUD.NewMainMenuHUD
{
    /// <summary>
    /// Me is -1 and the friend backgrounds are 0 and 1, so default(ENewMainMenuRankBackground) is
    /// FriendBackground1, not Me.
    /// </summary>
    public enum ENewMainMenuRankBackground
    {
        Me = -1,
        FriendBackground1 = 0,
        FriendBackground2,
    }
}
