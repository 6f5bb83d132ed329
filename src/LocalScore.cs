/*
 * Stores the local high score in PlayerPrefs next to a check value built from the device
 * identifier and the score. A score whose check value does not match reads as 0. Also keeps the
 * high score that stood before the last new record.
 */
using UnityEngine;


namespace Fenrivel
{
    public class LocalScore
    {
        private int _oldHighScore;

        public LocalScore()
        {
            _oldHighScore = GetLocalHighScore();
        }

        public int GetLocalHighScore()
        {
            if (PlayerPrefs.HasKey("localScore") &&
                PlayerPrefs.HasKey("localScoreSecurity"))
            {
                int localScore = PlayerPrefs.GetInt("localScore");
                int localScoreSecurity = PlayerPrefs.GetInt("localScoreSecurity");
                // A missing key or a mismatched check value gives 0.
                if (localScoreSecurity == GetScoreSecurityCode(localScore))
                {
                    return localScore;
                }
            }
            return 0;
        }

        public int GetOldLocalHighScore()
        {
            return _oldHighScore;
        }

        public void SetLocalHighScore(int score)
        {
            int localHighScore = GetLocalHighScore();

            // Only a higher score is stored: with 120 saved, 150 is written and 120 becomes the
            // old high score.
            if(score > localHighScore)
            {
                _oldHighScore = localHighScore;
                PlayerPrefs.SetInt("localScore", score);
                PlayerPrefs.SetInt("localScoreSecurity", GetScoreSecurityCode(score));
            }
        }

        private int GetScoreSecurityCode(int score)
        {
            // The MD5 of the device identifier plus the score text seeds System.Random, whose
            // first Next() is the code, so a given score on a given device always yields the same
            // value.
            System.Random rnd = new System.Random(System.BitConverter.ToInt32(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(SystemInfo.deviceUniqueIdentifier + score)), 0));
            return rnd.Next();
        }
    }
}
