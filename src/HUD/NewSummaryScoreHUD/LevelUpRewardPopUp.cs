/*
 * A popup listing a level-up reward of diamonds, coins and a percentage level bonus. It is filled
 * through the generic Setting call and hides when its close button is clicked.
 */
using UnityEngine;
using Fenrivel.Scene;

namespace Fenrivel.HUD.NewSummaryScoreHUD
{
    public class LevelUpRewardPopUp : Popup
    {
        [SerializeField]
        private UILabel m_diamondCountLabel;

        [SerializeField]
        private UILabel m_coinCountLabel;

        [SerializeField]
        private UILabel m_levelBonusLabel;

        [SerializeField]
        ButtonCallBack m_closeButton;

        protected override void OnInitialize()
        {           
            m_closeButton.m_OnClick += OnCloseButtonPress;
        }

        void OnCloseButtonPress()
        {
            Hide();
        }

        public override void Setting(params object[] input)
        {
            // Only exactly three values change the labels; any other count leaves them unchanged.
            // The values are unboxed, so they must be int, int, float or the cast throws. For
            // example, (50, 1200, 12.5f) shows 50, 1200 and 12.5%.
            if(input.Length == 3)
            {
                int diamondCount    = (int) input[0];
                int coinCount       = (int) input[1];
                float levelBonus    = (float) input[2];

                m_diamondCountLabel.text    = diamondCount.ToString();
                m_coinCountLabel.text       = coinCount.ToString();
                m_levelBonusLabel.text      = string.Format("{0}%",levelBonus.ToString());
            }
        }
    }
}
