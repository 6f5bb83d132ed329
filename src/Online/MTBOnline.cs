/*
 * Declares leaderboard enums for score kind, board, time window and paging direction.
 */
using UnityEngine;
using VoxelBusters.NativePlugins;

using Fenrivel.Facebook.Request;
using Fenrivel.Facebook;

namespace Fenrivel.Online
{
    public enum EScoreType
    {
        /// <summary>
        /// NONE is -1, so SCORE is 0, and an unset field defaults to SCORE, not NONE.
        /// </summary>
        NONE = -1,
        SCORE,
        NUT,
        DISTANCE
    }

    public enum ELeaderboardType
    {
        FB_WEEKLY = 0,
        GB_MONTHLY,

        /// <summary>
        /// MAX equals 2, the number of boards listed before it.
        /// </summary>
        MAX
    }

    public enum ELeaderboardTimestamp
    {
        THIS_WEEK = 0,
        LAST_WEEK,
        GLOBAL_THIS_MONTH,
        GLOBAL_LAST_MONTH,
    }

    public enum ENextScoreDirection
    {
        FORWARD = 0,
        BACKWARD
    }
}
