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
namespace Fenrivel.Facebook
{
    public enum ELoginResult
    {
        SUCCESS,
        ALREADY_LOGIN,
        ERROR
    }

    public enum EValidateLogin
    {
        SUCCESS,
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
