/*
 * Unity asset exposing two leaderboard identifiers, which are set in the inspector, read-only to
 * code, and each default to an empty string.
 */
using UnityEngine;

namespace Fenrivel.GameService
{
	public class GameServiceConfig : ScriptableObject
	{
        public string m_appleLeaderBoardID
        {
            get { return _appleLeaderBoardID; }
        }

        [SerializeField]
        string _appleLeaderBoardID = string.Empty;

        public string m_googleLeaderBoardID
        {
            get { return _googleLeaderBoardID; }
        }

        [SerializeField]
        string _googleLeaderBoardID = string.Empty;
	}
}
