using UnityEngine;
using Fenrivel.HUD.Friend;

namespace Fenrivel.HUD.WhilePlayHUD
{
    /// <summary>
    /// A friends' leaderboard row filled from one score: picture, score, rank badge and name (cut
    /// to the row's length).
    /// </summary>
    public class FacebookLeaderboardRowHUD : FriendLeaderboardRowHUD
    {
        public void SetHUDInfo(Texture2D profilePicture, int score, int rank, string userName)
        {
            m_profilePicture = profilePicture;
            m_score = score;
            m_rank = rank;
            m_name = userName ?? string.Empty;
        }
    }
}
