/*
 * Shows the rank summary panel. Setting writes the player's name, the number of passed entries and
 * the rank with its English ordinal suffix. Show reveals the panel and scales in the next and brag
 * buttons, and Awake keeps all of it hidden until then. Button listeners attach through two events
 * that forward to the buttons.
 */
using UnityEngine;
using Fenrivel.Online;
using System;

namespace Fenrivel.HUD.NewRank
{
    public class NewRankInfoHUD : MonoBehaviour
    {
        [SerializeField]
        private ButtonCallBack _nextButton;

        [SerializeField]
        private ButtonCallBack _bragButton;

        [SerializeField]
        private UILabel _nameLabel;

        [SerializeField]
        private UILabel _surpassedNumber;

        [SerializeField]
        private UILabel _rankNumber;

        [SerializeField]
        private UILabel _rankOrder;

        [SerializeField]
        private UIPanel _rankPanel;

        [SerializeField]
        private AnimationCurve _curve;

        [SerializeField]
        private int _nameLength = 20;


        /// <summary>
        /// Add and remove go straight to the button's m_OnPress, so handlers receive a bool for
        /// both press and release.
        /// </summary>
        public event Action<bool> me_NextButtonPress
        {
            add
            {
                _nextButton.m_OnPress += value;
            }
            remove
            {
                _nextButton.m_OnPress -= value;
            }
        }

        public event Action<bool> me_BragButtonPress
        {
            add
            {
                _bragButton.m_OnPress += value;
            }
            remove
            {
                _bragButton.m_OnPress -= value;
            }
        }

        void Awake()
        {
            _rankPanel.alpha = 0;
            _nextButton.gameObject.SetActive(false);
            _bragButton.gameObject.SetActive(false);
        }

        public void Setting(OnlineScoreObj score, int surpassNumber)
        {
            string name = score.m_userName;
            // Names longer than _nameLength are cut to that many characters plus an ellipsis, so
            // the default of 20 gives at most 23 characters.
            if(name.Length > _nameLength)
            {
                name = name.Substring(0, _nameLength) + "...";
            }
            _nameLabel.text = name;
            _surpassedNumber.text = surpassNumber.ToString();
            _rankNumber.text = score.m_rank.ToString();

            // The hundreds check runs first, so 11, 12, 13, 111 and 212 get "th". Otherwise the
            // last digit picks the suffix, e.g. 21 gives "st", 102 gives "nd" and 43 gives "rd".
            int rankTens = score.m_rank % 10;
            int rankHundreds = score.m_rank % 100;
            if(rankHundreds >= 11 && rankHundreds <= 13)
            {
                _rankOrder.text = "th";
            }
            else if(rankTens == 1)
            {
                _rankOrder.text = "st";
            }
            else if(rankTens == 2)
            {
                _rankOrder.text = "nd";
            }
            else if(rankTens == 3)
            {
                _rankOrder.text = "rd";
            }
            else
            {
                _rankOrder.text = "th";
            }
        }

        public void Show()
        {
            _nextButton.gameObject.SetActive(true);
            _bragButton.gameObject.SetActive(true);

            // Both buttons scale from zero to full size over one second along _curve, while the
            // panel fades in from its Awake alpha of 0.
            TweenScale ts = TweenScale.Begin(_bragButton.gameObject, 1, Vector3.one);
            ts.from = Vector3.zero;
            ts.to = Vector3.one;
            ts.animationCurve = _curve;

            ts = TweenScale.Begin(_nextButton.gameObject, 1, Vector3.one);
            ts.from = Vector3.zero;
            ts.to = Vector3.one;
            ts.animationCurve = _curve;

            TweenAlpha ta = TweenAlpha.Begin(_rankPanel.gameObject, 1, 1);
        }

    }
}
