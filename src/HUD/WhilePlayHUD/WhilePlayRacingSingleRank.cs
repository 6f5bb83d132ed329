/*
 * Shows, during a race, how many points the player still needs to pass the next leaderboard entry,
 * using a state machine that Update drives once Initialize has moved it out of NONE. INITIALIZE
 * waits for the score helper and the Facebook login, then fills m_nextRank and fades the panel in.
 * RACING counts the gap down each frame. Passing the target goes through SURPASS to
 * GET_NEXT_SCORE, or to REACHING_TOP when the helper reports rank one reached; in REACHING_TOP the
 * panel fades out. _cachNextScore carries the target from GET_NEXT_SCORE to RACING.
 */
using UnityEngine;

namespace Fenrivel.HUD.WhilePlayHUD
{
    using Online = Fenrivel.Online;
    using Facebook = Fenrivel.Facebook;
    public class WhilePlayRacingSingleRank : MonoBehaviour
    {
        private enum EState
        {
            NONE,
            INITIALIZE,
            RACING,
            SURPASS,
            GET_NEXT_SCORE,
            REACHING_TOP
        }

        public WhilePlayRacingRankRow m_nextRank;
        public Texture2D m_defaultProfilePicture;
        public UIPanel m_whilePlayPanel;

        private bool _isInitialize;
        private IGameInformation _gameInfo;
        private Online.OnlineLeaderboardManager _leaderboardManager;
        private Facebook.FacebookManager _facebookManager;

        /// <summary>
        /// Starts as NONE, the first enum value, so Update does nothing until Initialize sets
        /// INITIALIZE.
        /// </summary>
        private EState _state;
        private WhilePlayRacingRankScoreHelper _scoreHelper;
        /// <summary>
        /// The entry the user is currently chasing; written by OnGetNextScore and read every RACING
        /// frame by OnRacing.
        /// </summary>
        private Online.OnlineScoreObj _cachNextScore;

        public void Initialize(IGameInformation gameInfo, Facebook.FacebookManager facebookManager, Online.OnlineLeaderboardManager leaderboardManager)
        {
            if (!_isInitialize)
            {
                _gameInfo = gameInfo;
                _leaderboardManager = leaderboardManager;
                _facebookManager = facebookManager;
                _isInitialize = false;
                _state = EState.INITIALIZE;
                _scoreHelper = new WhilePlayRacingRankScoreHelper(_gameInfo, _leaderboardManager, facebookManager);
                m_whilePlayPanel.alpha = 0f;
            }
        }

        public void Reset()
        {
            _state = EState.INITIALIZE;
            m_whilePlayPanel.alpha = 0f;
        }

        /// <summary>
        /// Both the leaderboard scores and the Facebook login must be ready; until then
        /// OnInitialize keeps the panel hidden and the state stays INITIALIZE, so the check repeats
        /// every frame.
        /// </summary>
        bool CanInitialize()
        {
            return (_scoreHelper.IsScoreReadyToProcess() && _facebookManager.m_isLogin);
        }

        void OnInitialize()
        {
            if (CanInitialize())
            {
                // With no scores from the server there is nobody to chase, so it goes straight to
                // REACHING_TOP.
                if (_scoreHelper.DoesServerReturnEmptyScores())
                {
                    TweenAlpha.Begin(m_whilePlayPanel.gameObject, 0.5f, 1f);
                    _state = EState.REACHING_TOP;
                }
                else
                {
                    Online.OnlineScoreObj? next = _scoreHelper.GetNextOnlineScoreObj();
                    if (next != null)
                    {
                        m_nextRank.m_score = next.Value.m_score;
                        if (next.Value.m_profilePicture != null)
                        {
                            m_nextRank.m_profilePicture = next.Value.m_profilePicture;
                        }
                        else
                        {
                            Texture2D cachedPicture;
                            // A score without its own picture falls back to the leaderboard's
                            // cached picture, then to m_defaultProfilePicture.
                            if (_leaderboardManager.m_profilePictureCollection.TryGetProfilePicture(next.Value.m_userID, out cachedPicture))
                            {
                                m_nextRank.m_profilePicture = cachedPicture;
                            }
                            else
                            {
                                m_nextRank.m_profilePicture = m_defaultProfilePicture;
                            }
                        }

                        TweenAlpha.Begin(m_whilePlayPanel.gameObject, .5f, 1f);
                        _state = EState.RACING;
                    }
                    else
                    {
                        m_whilePlayPanel.alpha = 0f;
                    }
                }
            }
            else
            {
                m_whilePlayPanel.alpha = 0f;
            }
        }

        void OnRacing()
        {
            // Shows the remaining gap, floored at zero: chasing 1200 with 900 shows 300, and with
            // 1250 shows 0.
            m_nextRank.m_score = Mathf.Max(0, _cachNextScore.m_score - _scoreHelper.GetCurrentUserScore());
            // Strictly greater, so a tie at 1200 shows 0 but stays in RACING.
            if (_scoreHelper.GetCurrentUserScore() > _cachNextScore.m_score)
            {
                _state = EState.SURPASS;
            }
        }

        void OnSurpass()
        {
            // Nothing runs between the two calls, so SURPASS lasts a single frame before moving
            // on.
            OnFinishSurpass();
        }

        void OnFinishSurpass()
        {
            if (_scoreHelper.IsUserScoreReachNumberOneRank())
            {
                _state = EState.REACHING_TOP;
            }
            else
            {
                _state = EState.GET_NEXT_SCORE;
            }
        }

        void OnGetNextScore()
        {
            Online.OnlineScoreObj? next = _scoreHelper.GetNextOnlineScoreObj();
            // When no entry is returned the state is left as it is, so GET_NEXT_SCORE asks again
            // next frame.
            if (next != null)
            {
                _cachNextScore = next.Value;
                // Leaves racing only when the entry is rank one and the user already has at least
                // its score; any other entry becomes the new target.
                if (_cachNextScore.m_rank != 1 || _cachNextScore.m_score > _scoreHelper.GetCurrentUserScore())
                {
                    m_nextRank.m_score = next.Value.m_score - _scoreHelper.GetCurrentUserScore();
                    if (next.Value.m_profilePicture == null)
                    {
                        Texture2D nextProfilePicture = null;
                        // Unlike OnInitialize, there is no fallback to m_defaultProfilePicture
                        // here; the picture is whatever TryGetProfilePicture writes.
                        _leaderboardManager.m_profilePictureCollection.TryGetProfilePicture(next.Value.m_userID, out nextProfilePicture);
                        m_nextRank.m_profilePicture = nextProfilePicture;
                    }
                    else
                    {
                        m_nextRank.m_profilePicture = next.Value.m_profilePicture;
                    }
                    OnFinishGetNextScore();
                }
                else
                {
                    _state = EState.REACHING_TOP;
                }
            }
        }

        void OnFinishGetNextScore()
        {
            _state = EState.RACING;
        }

        void OnReachingTop()
        {
        }

        void Update()
        {
            switch (_state)
            {
                case EState.INITIALIZE:
                    OnInitialize();
                    // Runs in the same frame whether or not OnInitialize succeeded, and its
                    // outcome can set RACING or REACHING_TOP on top of what OnInitialize chose.
                    OnGetNextScore();
                    break;
                case EState.RACING:
                    OnRacing();
                    break;
                case EState.SURPASS:
                    OnSurpass();
                    break;
                case EState.GET_NEXT_SCORE:
                    OnGetNextScore();
                    break;
                case EState.REACHING_TOP:
                    if (m_whilePlayPanel.alpha > 0)
                    {
                        // Moves alpha a fraction deltaTime*4 of the way to zero each frame: at 60
                        // fps about 6.7%, so 1 becomes roughly 0.93, then 0.87.
                        float alpha = Mathf.Lerp(m_whilePlayPanel.alpha, 0f, Time.deltaTime * 4f);
                        m_whilePlayPanel.alpha = alpha;
                    }
                    OnReachingTop();
                    break;
            }
        }
    }
}
