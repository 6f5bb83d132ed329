/*
 * Lists Facebook login outcomes for the HUD; CANCLE is zero, so an unset field reads as cancelled
 * rather than failed.
 */
using UnityEngine;

using VoxelBusters.Utility;

using Fenrivel.Facebook;
using Fenrivel.Online;
using Fenrivel.HUD.NewMainMenuHUD;
using Fenrivel.Facebook.Request;
namespace Fenrivel.HUD.Online
{
    public enum EFBLoginResult
    {
        CANCLE,
        SUCCESS,
        FAIL
    }
}
