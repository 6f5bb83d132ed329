/*
 * Displays one leaderboard row of the race HUD, made of a profile texture and a score label.
 * Setting m_profilePicture to null shows _defaultTexture instead, and m_score caches the value
 * while writing it to the label.
 */
using UnityEngine;
using Fenrivel.Online;

namespace Fenrivel.HUD.WhilePlayHUD
{
    public class WhilePlayRacingRankRow : MonoBehaviour 
    {
        public UITexture m_uiProfilePicture;
        public UILabel m_scoreLabel;
        private int _cachScore = 0;
        [SerializeField]
        private Texture _defaultTexture;
        
        public Texture2D m_profilePicture
        {
            get
            {
                // Returns null when the displayed texture is not a Texture2D, which includes a
                // default texture of another Texture type.
                return m_uiProfilePicture == null ? null : m_uiProfilePicture.mainTexture as Texture2D;
            }
            set
            {
                if(m_uiProfilePicture != null)
                {
                    m_uiProfilePicture.mainTexture = value != null ? value : _defaultTexture;
                }
            }
        }
        
        public int m_score
        {
            get
            {
                return _cachScore;
            }
            set
            {
                _cachScore = value;
                // m_scoreLabel must be assigned, unlike the texture, which is null-checked.
                m_scoreLabel.text = value.ToString();
            }
        }
    }
}
