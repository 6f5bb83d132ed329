/*
 * Me is set to -1, so the friend backgrounds start at 0 and 1 while Me lies outside that range;
 * the zero default is FriendBackground1, not Me.
 */
using Fenrivel.Facebook;
using Fenrivel.Facebook.Request;
using Fenrivel.Online;
using UnityEngine;

namespace Fenrivel.HUD.NewMainMenuHUD
{
    public enum ENewMainMenuRankBackground
    {
        Me = -1,
        FriendBackground1 = 0,
        FriendBackground2,
    }
}
