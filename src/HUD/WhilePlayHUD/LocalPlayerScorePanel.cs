/*
 * Shows the local player's profile picture and a score label that counts toward the current game
 * score instead of jumping to it. Initialize hands over the game information and online manager,
 * and until it runs Update does nothing. Each frame Update swaps in a newly available picture and
 * steps the shown score toward the target. While the gap exceeds 1000 it plays the label's colour
 * and scale tweens forward, and it plays them back once the gap falls under 1000.
 */
using Fenrivel;
using Fenrivel.Online;
using UnityEngine;

namespace Fenrivel.HUD.WhilePlayHUD
{

    public class LocalPlayerScorePanel : EventMonoBehavior
    {
        [SerializeField]
        private UILabel m_scoreNumberLabel;
        [SerializeField]
        private UITexture m_uiProfilePicture;

        /// <summary>
        /// Set by Initialize; Update treats null as not yet initialized.
        /// </summary>
        private IGameInformation _gameInfo;
        private GameOnlineManager _gameOnlineManager;

        private const float SCORE_SPEED = 500.0f;
        private int _currentShowScore;
        /// <summary>
        /// Fetched in Start with an as-cast; the label is expected to carry both tweens, since
        /// Update plays them directly.
        /// </summary>
        private TweenColor _tweenColor;
        private TweenScale _tweenScale;
        /// <summary>
        /// True while the forward tweens are in effect; it stops the tweens being replayed every
        /// frame while the gap stays on one side of the threshold.
        /// </summary>
        private bool _showColorGreen;
        private const int SCORE_DIFF_TO_GREEN_COLOR = 1000;
        private const int SCORE_DIFF_TO_NORMAL_COLOR = 1000;

        private void Start()
        {
            _tweenColor = m_scoreNumberLabel.GetComponent(typeof(TweenColor)) as TweenColor;
            _tweenScale = m_scoreNumberLabel.GetComponent(typeof(TweenScale)) as TweenScale;
        }

        public void Initialize(IGameInformation gameInfo, GameOnlineManager gameOnlineManager)
        {
            _gameInfo = gameInfo;
            _gameOnlineManager = gameOnlineManager;
            if (_gameOnlineManager.GetUserPicture() != null)
            {
                m_uiProfilePicture.mainTexture = _gameOnlineManager.GetUserPicture();
            }
            // Counting restarts from 0, so a game that already has a score counts up from zero.
            _currentShowScore = 0;
        }

        /// <summary>
        /// Returns the larger of the gap and 500, so large gaps close in proportion to their size
        /// and small ones at a steady minimum rate: a gap of 2000 gives 2000, a gap of 100 gives
        /// 500.
        /// </summary>
        private float GetScoreSpeed()
        {
            float diff = Mathf.Abs(_currentShowScore - (int)_gameInfo.m_score);
            return diff > SCORE_SPEED ? diff : SCORE_SPEED;
        }

        private void Update()
        {
            if (_gameInfo == null)
            {
                return;
            }

            // The picture may not exist yet when Initialize runs, so it is checked every frame and
            // swapped in once it appears or changes.
            if (_gameOnlineManager.GetUserPicture() != null && m_uiProfilePicture.mainTexture != _gameOnlineManager.GetUserPicture())
            {
                m_uiProfilePicture.mainTexture = _gameOnlineManager.GetUserPicture();
            }

            bool updateText = false;
            if (_currentShowScore > (int)_gameInfo.m_score)
            {
                // The step is speed times frame time times three, rounded up so it is at least 1:
                // a gap of 2000 at 0.016 s gives ceil(96) = 96, a gap of 100 gives ceil(500 ×
                // 0.016 × 3) = 24.
                _currentShowScore -= Mathf.CeilToInt((GetScoreSpeed() * Time.deltaTime) * 3);
                // Clamps so a large step never carries the shown score past the target.
                if (_currentShowScore < (int)_gameInfo.m_score)
                {
                    _currentShowScore = (int)_gameInfo.m_score;
                }

                updateText = true;

            }
            else if (_currentShowScore < (int)_gameInfo.m_score)
            {
                _currentShowScore += Mathf.CeilToInt((GetScoreSpeed() * Time.deltaTime) * 3);
                if (_currentShowScore > (int)_gameInfo.m_score)
                {
                    _currentShowScore = (int)_gameInfo.m_score;
                }

                updateText = true;
            }

            if (updateText)
            {
                m_scoreNumberLabel.text = _currentShowScore.ToString();
                // A gap of exactly 1000 changes neither state. This runs only while the shown
                // score moves, so the frame that reaches the target (gap 0) is the one that plays
                // the tweens back.
                if (Mathf.Abs(_currentShowScore - (int)_gameInfo.m_score) > SCORE_DIFF_TO_GREEN_COLOR && !_showColorGreen)
                {
                    _showColorGreen = true;
                    _tweenColor.Play(true);
                    _tweenScale.Play(true);
                }
                else if (Mathf.Abs(_currentShowScore - (int)_gameInfo.m_score) < SCORE_DIFF_TO_NORMAL_COLOR && _showColorGreen)
                {
                    _showColorGreen = false;
                    _tweenColor.Play(false);
                    _tweenScale.Play(false);
                }
            }

        }
    }

}
