/*
 * Shows an in-race leaderboard strip in which the player's row chases the next higher score. Each
 * Update first copies the live game score into the player's row, then runs a state machine.
 * INITIALIZE waits until scores are ready and the user is logged in, then either shows only the
 * player at the top of an empty board or loads the row to chase and enters RACING. RACING moves to
 * SURPASS once that score is beaten, and SURPASS tweens the rows past each other. The tween
 * callback then leads to REACHING_TOP or GET_NEXT_SCORE, which loads the next row and tweens back
 * into RACING.
 */
using UnityEngine;
using Fenrivel.Online;
using Fenrivel.Facebook;
using Fenrivel.Factory;

namespace Fenrivel.HUD.WhilePlayHUD
{
    public class WhilePlayRacingRank : MonoBehaviour
    {
        /// <summary>
        /// Stays at NONE until Initialize, so Update does nothing but the guarded score copy.
        /// </summary>
        private enum EState
        {
            NONE,
            INITIALIZE,
            RACING,
            SURPASS,
            GET_NEXT_SCORE,
            REACHING_TOP,
        }

        public WhilePlayRacingRankRow m_nextRank;
        public WhilePlayRacingRankRow m_currentRank;
        public GameObject m_numberOneSymbol;
        private UIWidget[] _numberOneWidgets;

        /// <summary>
        /// Slots the rows tween between: above the chased slot, the chased slot, the player's slot,
        /// and the slot an overtaken row drops to.
        /// </summary>
        public Vector3 m_nextNextRankPos;
        public Vector3 m_nextRankPos;
        public Vector3 m_currentRankPos;
        public Vector3 m_dropRankPos;
        
        public Texture2D m_defaultProfilePicture; 
        public UIPanel m_whilePlayPanel;
        private bool _isInitialize = false;
        private IGameInformation _gameInfo = null;
        private OnlineLeaderboardManager _leaderboardManager = null;
        private FacebookManager _facebookManager = null;
        
        private Transform _nextRankTransform;
        private EState _state = EState.NONE;
        private WhilePlayRacingRankScoreHelper _scoreHelper;
        /// <summary>
        /// True while a position tween whose onFinished drives the next state is running; OnSurpass
        /// and OnGetNextScore start nothing while it is set.
        /// </summary>
        private bool _isTweening = false;
        /// <summary>
        /// The row being chased; an m_rank of 1 means it is the top of the leaderboard.
        /// </summary>
        private OnlineScoreObj _cachNextScore;
        
        /// <summary>
        /// Requires m_nextRank and m_numberOneSymbol to be assigned. The UIWidgets under the
        /// rank-one symbol are collected once here, and later fades act on them.
        /// </summary>
        public void Initialize(IGameInformation gameInfo, FacebookManager facebookManager, OnlineLeaderboardManager leaderboardManager)
        {
            if(!_isInitialize)
            {
                _gameInfo = gameInfo;
                _leaderboardManager = leaderboardManager;
                _facebookManager = facebookManager;
                _isInitialize = false;
                _nextRankTransform = m_nextRank.transform;
                _state = EState.INITIALIZE;
                _scoreHelper = new WhilePlayRacingRankScoreHelper(_gameInfo, _leaderboardManager, facebookManager);
                _isTweening = false;
                Component[] widgets = m_numberOneSymbol.GetComponentsInChildren(typeof(UIWidget));
                _numberOneWidgets = new UIWidget[widgets.Length];
                
                for(int i = 0; i < widgets.Length; ++i)
                {
                    _numberOneWidgets[i] = widgets[i] as UIWidget;
                }
                
                // Duration 0 hides the symbol immediately instead of tweening.
                ShowNumberOneRank(false, 0.0f, null);
            }
        }
        
        /// <summary>
        /// The next Update reruns the initialize flow, and the panel stays invisible until that
        /// flow succeeds.
        /// </summary>
        public void Reset()
        {
            _state = EState.INITIALIZE;
            m_whilePlayPanel.alpha = 0;
        }
        
        private bool CanInitialize()
        {
            return _scoreHelper.IsScoreReadyToProcess() && _facebookManager.m_isLogin;
        }
        
        /// <summary>
        /// Runs every frame while in INITIALIZE, and the panel stays hidden until scores are ready
        /// and the user is logged in.
        /// </summary>
        private void OnInitialize()
        {
            _isTweening = false;
            
            // Make sure the scores are ready and the user is logged in.
            if(CanInitialize())
            {
                // Current version only show current user rank and profile when server returns
                // No score in this week leaderboard
                if(_scoreHelper.DoesServerReturnEmptyScores())
                {
                    // A duration of three frame times makes this a near-instant snap: the player's
                    // row takes the chased slot and the unused next row moves above it.
                    TweenPosition.Begin(this.m_nextRank.gameObject, 3.0f * Time.deltaTime, this.m_nextNextRankPos);
                    TweenPosition.Begin(this.m_currentRank.gameObject, 3.0f * Time.deltaTime, this.m_nextRankPos);
                    
                    this.m_currentRank.m_score = _scoreHelper.GetCurrentUserScore();
                    this.m_currentRank.m_profilePicture = _scoreHelper.GetCurrentLeaderboardUserProfilePicture();
                    
                    TweenAlpha.Begin(m_whilePlayPanel.gameObject, 0.5f, 1.0f);
                    
                    ShowNumberOneRank(true, 0.0f, null);
                    
                    _state = EState.REACHING_TOP;
                }
                else
                {
                    // Null when scores are not ready or no row sits above the player's score; the
                    // state then stays INITIALIZE and this is retried on the next frame.
                    OnlineScoreObj? nextScoreObj = _scoreHelper.GetNextOnlineScoreObj();
                    if(nextScoreObj != null)
                    {
                        _cachNextScore = nextScoreObj.Value;
                        
                        TweenPosition.Begin(this.m_currentRank.gameObject, 3.0f * Time.deltaTime, this.m_currentRankPos);
                        TweenPosition.Begin(this.m_nextRank.gameObject, 3.0f * Time.deltaTime, this.m_nextRankPos);
                        
                        this.m_nextRank.m_score = nextScoreObj.Value.m_score;
                        this.m_nextRank.m_profilePicture = nextScoreObj.Value.m_profilePicture;
                        
                        this.m_currentRank.m_score = _scoreHelper.GetCurrentUserScore();
                        this.m_currentRank.m_profilePicture = _scoreHelper.GetCurrentLeaderboardUserProfilePicture();
                        
                        // The rank-one symbol appears immediately when the row being chased is the
                        // top of the board.
                        if(_cachNextScore.m_rank == 1)
                        {
                            ShowNumberOneRank(true, 0.0f, null);
                        }
                        else
                        {
                            ShowNumberOneRank(false, 0.0f, null);
                        }
                        
                        TweenAlpha.Begin(m_whilePlayPanel.gameObject, 0.5f, 1.0f);
                        
                        _state = EState.RACING;
                    }
                    else
                    {
                        m_whilePlayPanel.alpha = 0;
                    }       
                }
            }                 
            else
            {
                m_whilePlayPanel.alpha = 0;
            }             
        }
        
        /// <summary>
        /// Only the first widget's alpha decides, so a fade counts as shown once it passes halfway;
        /// this needs at least one widget under the symbol.
        /// </summary>
        private bool IsShowingNumberOneRank()
        {
            return _numberOneWidgets[0].alpha > 0.5f;
        }
        
        /// <summary>
        /// Duration 0 sets the active flag and alphas immediately. Otherwise the symbol is
        /// activated and every widget tweens to the target alpha, with the callback attached only
        /// to the first widget's tween, so a fade-out leaves the object active at alpha 0.
        /// </summary>
        private void ShowNumberOneRank(bool show, float duration, UITweener.OnFinished callback)
        {
            if(duration == 0.0f)
            {
                if(show)
                {
                    m_numberOneSymbol.SetActive(true);
                    for(int i = 0; i < _numberOneWidgets.Length; ++i)
                    {
                        _numberOneWidgets[i].alpha = 1.0f;
                    }
                }
                else
                {
                    m_numberOneSymbol.SetActive(false);
                    for(int i = 0; i < _numberOneWidgets.Length; ++i)
                    {
                        _numberOneWidgets[i].alpha = 0.0f;
                    }
                }
            }
            else
            {
                m_numberOneSymbol.SetActive(true);
                float alpha = show == true ? 1.0f : 0.0f;

                TweenAlpha bgTween = TweenAlpha.Begin(_numberOneWidgets[0].gameObject, duration, alpha);
                bgTween.onFinished = callback;
                
                for(int i = 1; i < _numberOneWidgets.Length; ++i)
                {
                    TweenAlpha.Begin(_numberOneWidgets[i].gameObject, duration, alpha);
                }
            }
        }
        
        
        /// <summary>
        /// Strictly greater, so a tied score keeps the row racing.
        /// </summary>
        private void OnRacing()
        {
            if(_scoreHelper.GetCurrentUserScore() > _cachNextScore.m_score)
            {
                _state = EState.SURPASS;
            }
        }
        
        /// <summary>
        /// The first SURPASS frame starts the swap: the player's row moves to the chased slot and
        /// the old next row drops to m_dropRankPos. Later frames wait on _isTweening.
        /// </summary>
        private void OnSurpass()
        {
            if(!_isTweening)
            {
                _isTweening = true;
                TweenPosition tween1 = TweenPosition.Begin(this.m_currentRank.gameObject, 1.0f, this.m_nextRankPos);
                tween1.onFinished = OnFinishSurpass;
                TweenPosition.Begin(this.m_nextRank.gameObject, 1.0f, this.m_dropRankPos);
            }
        }
        
        /// <summary>
        /// After the swap, the helper's rank-one check decides between showing the top symbol and
        /// chasing the next row.
        /// </summary>
        private void OnFinishSurpass(UITweener tweener)
        {
            this._isTweening = false;
            
            if(_scoreHelper.IsUserScoreReachNumberOneRank())
            {
                _state = EState.REACHING_TOP;
            }
            else
            {
                _state = EState.GET_NEXT_SCORE;
            }
        }
        
        /// <summary>
        /// Snaps the next row above the chased slot with the new score, then tweens both rows back
        /// into racing slots. Example: with the player at 900 and scores [1000 rank 1, 800], the
        /// next row is the 1000 entry, and since 1000 &gt; 900 it is chased. With no next row, this
        /// retries every frame.
        /// </summary>
        private void OnGetNextScore()
        {
            if(!_isTweening)
            {
                OnlineScoreObj? nextScoreObj = _scoreHelper.GetNextOnlineScoreObj();
                if(nextScoreObj != null)
                {
                    _cachNextScore = nextScoreObj.Value;
                    
                    if(_cachNextScore.m_rank != 1 || _cachNextScore.m_score > _scoreHelper.GetCurrentUserScore())
                    {
                        this.m_nextRank.m_score = nextScoreObj.Value.m_score;
                        this.m_nextRank.m_profilePicture = nextScoreObj.Value.m_profilePicture;
                        
                        this._nextRankTransform.localPosition = this.m_nextNextRankPos;
                        _isTweening = true;
                        TweenPosition tween = TweenPosition.Begin(this.m_currentRank.gameObject, 1.0f, this.m_currentRankPos);
                        tween.onFinished = OnFinishGetNextScore;
                        TweenPosition.Begin(this.m_nextRank.gameObject, 1.0f, this.m_nextRankPos);
                    }
                    else
                    {
                        _state = EState.REACHING_TOP;
                    }
                }
            }
        }
        
        /// <summary>
        /// Returns to RACING; the symbol fades in over 0.5 s once the chased row is rank 1.
        /// </summary>
        private void OnFinishGetNextScore(UITweener tweener)
        {
            this._isTweening = false;
            
            _state = EState.RACING;
            
            if(_cachNextScore.m_rank == 1)
            {
                ShowNumberOneRank(true, 0.5f, null);
            }
        }
        
        /// <summary>
        /// Until the first widget passes 0.5 alpha, the fade is begun again on each frame.
        /// </summary>
        private void OnReachingTop()
        {
            if(!IsShowingNumberOneRank())
            {
                ShowNumberOneRank(true, 0.5f, null);
            }
        }
        
        void Update()
        {
            if(_scoreHelper != null)
            {
                // The player's score is copied every frame in every state once Initialize has
                // created the helper.
                this.m_currentRank.m_score = _scoreHelper.GetCurrentUserScore();
            }
            
            switch(_state)
            {
                case EState.INITIALIZE:
                OnInitialize();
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
                OnReachingTop();
                break;
            }
        }
    }
}
