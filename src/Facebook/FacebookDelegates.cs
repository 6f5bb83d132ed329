/*
 * Declares callback signatures for Facebook work. Initialization reports whether a login already
 * exists. Profile, picture and score requests pass a nullable FBRequestError first, with the user
 * ID and the loaded data after it.
 */
using System.Collections.Generic;

using UnityEngine;

using Fenrivel.Level;
using Fenrivel.Customization;
using Fenrivel.Facebook;
using Fenrivel.Online;
using Fenrivel.Facebook.Request;
using Fenrivel.HUD.NewMainMenuHUD;

namespace Fenrivel.Facebook
{
    public delegate void D_OnFacebookInitialize(bool isFBAlreadyLoginFromExternal);
    /// <summary>
    /// FacebookManager's handler of this shape keeps the picture and name only when error has no
    /// value and the ID matches its own user.
    /// </summary>
    public delegate void D_OnFacebookLoadProfile(FBRequestError? error, string userID, Texture2D profilePicture, string name);
}

namespace Fenrivel.Facebook.Request
{
    public delegate void D_OnFinishRequestProfileInfo(FBRequestError? error, string userID, ProfileInfo profileInfo);
    public delegate void D_OnFinishRequestScores(FBRequestError? error, List<OnlineScoreObj> noProfilePicturesScores);
    public delegate void D_OnFacebookLoadProfilePicture(FBRequestError? error, string userID, Texture2D profilePicture);
}
