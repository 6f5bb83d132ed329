/*
 * Declares success and error callbacks for a profile picture request. Both pass the requesting
 * collection and the Facebook ID, then either the picture or a non-nullable FBRequestError.
 */
using UnityEngine;
using VoxelBusters.NativePlugins;

using Fenrivel.Facebook;
using Fenrivel.Utility;

namespace Fenrivel.Online
{
    public delegate void OnResquestProfilePictureSuccess(OnlineProfilePictureCollection profilePictureCollection, string fbID, Texture2D profilePicture);
    public delegate void OnRequestProfilePictureError(OnlineProfilePictureCollection profilePictureCollection, string fbID, FBRequestError err);
}
