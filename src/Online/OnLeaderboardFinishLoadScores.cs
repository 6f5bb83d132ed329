/*
 * Callback for a finished leaderboard load, with an error flag and the loaded leaderboard.
 */
using VoxelBusters.NativePlugins;

using Fenrivel.Facebook;
using Fenrivel.Facebook.Request;
using Fenrivel.Utility;
using Fenrivel.Version;

namespace Fenrivel.Online
{
    public delegate void OnLeaderboardFinishLoadScores(bool hasError, OnlineLeaderboard leaderboard);
}
