/*
 * Drives the main-menu leaderboard panel: it is wired once by Initialize, then redraws whenever
 * the leaderboards become ready, a profile finishes loading, the season tab or leaderboard type
 * changes, or the user logs out. Every trigger funnels into the same steps: update the login and
 * board visibility, request the scorers' profiles, set the status message, and rebuild the rows.
 * Rows come from a pool of rank HUD instances under the grid that grows but never shrinks; surplus
 * rows are hidden. Show-profile and add-heart handlers reach every pooled row whenever subscribers
 * change. The host must forward Update and OnDestroy.
 */
using System;
using System.Collections.ObjectModel;
using Fenrivel.Scene;
using Fenrivel.Online;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.GameLocalization;
using Fenrivel.HUD.Online;
using UnityEngine;

namespace Fenrivel.HUD.NewMainMenuHUD {
    using Camera = UnityEngine.Camera;
    /// <summary>
    /// Serializable plain class, so its fields are filled in the Inspector on the object that
    /// embeds it; it has no Unity lifecycle of its own.
    /// </summary>
    [Serializable]
    public class NewMainMenuLeaderboardHUD {
        /// <summary>
        /// Shown only while the Facebook manager reports a login, independent of the game login.
        /// </summary>
        [SerializeField]
        Transform _addFriendButtonTransform;

        /// <summary>
        /// Reference point: its screen position centres the band used to pick visible rows in
        /// OnDragFinished, and it is the origin for scrolling to the player's row.
        /// </summary>
        [SerializeField]
        Transform _resetTransform;

        [SerializeField]
        UIGrid _uiGrid;

        [SerializeField]
        UIDraggablePanel _dragPanel;

        [SerializeField]
        ButtonCallBack _loginButton;

        [SerializeField]
        LeaderboardTab _tabs;

        [SerializeField]
        UILabel _message;

        [SerializeField]
        Color _messageThisWeekColor;

        [SerializeField]
        Color _messageLastWeekColor;

        /// <summary>
        /// Template cloned once per pool row by CreateRankHUD.
        /// </summary>
        [SerializeField]
        NewMainMenuRankHUD _prefabRank;

        /// <summary>
        /// Picture for the single offline row built from the local high score.
        /// </summary>
        [SerializeField]
        Texture2D _defaultProfilePicture;

        /// <summary>
        /// Active only while the game login is completed.
        /// </summary>
        [SerializeField]
        GameObject _topLeaderboardGO;

        [SerializeField]
        UILabel _leaderboardNameLabel;

        [SerializeField]
        ButtonCallBack _leftArrowButtonCallback;

        [SerializeField]
        ButtonCallBack _rightArrowButtonCallback;

        OnlineLeaderboardManager _leaderboardManager;
        ProfileManager _profileManager;
        GameOnlineManager _gameOnlineManager;
        /// <summary>
        /// Makes Initialize run once, and makes OnDestroy unhook events only if they were hooked.
        /// </summary>
        bool _initialize;

        GameLogInPopupManager _gameLogInPopupManager;

        /// <summary>
        /// Created lazily by GetOrCreatePools; sized to the larger of the two seasons' score counts
        /// seen so far.
        /// </summary>
        NewMainMenuRankHUD[] _rankPool;
        LocalScore _localScore;

        Action<OnlineScoreObj> _onPressShowProfile;
        Action<OnlineScoreObj> _onPressAddingHeart;

        int _profileLoadCount;

        /// <summary>
        /// The accessors also push the combined delegate into rows that already exist, so late
        /// subscribers reach them; rows built later get the delegates through Setting.
        /// </summary>
        public event Action<OnlineScoreObj> me_onClickShowProfile {
            add {
                _onPressShowProfile += value;
                UpdateRankPoolDelegate();
            }
            remove {
                _onPressShowProfile -= value;
                UpdateRankPoolDelegate();
            }
        }

        public event Action<OnlineScoreObj> me_onClickAddingHeart {
            add {
                _onPressAddingHeart += value;
                UpdateRankPoolDelegate();
            }
            remove {
                _onPressAddingHeart -= value;
                UpdateRankPoolDelegate();
            }
        }

        /// <summary>
        /// Later calls are ignored. The managers are stored before the update calls below because
        /// every one of those reads them; the final switch to GB_MONTHLY requests a refresh and
        /// repeats the same updates.
        /// </summary>
        public void Initialize(GameOnlineManager gameOnlineManager, OnlineLeaderboardManager leaderboardManager, GameLogInPopupManager gameLogInPopupManager, ProfileManager profileManager, LocalScore localScore) {
            if (_initialize == false) {
                _initialize = true;
                _gameLogInPopupManager = gameLogInPopupManager;
                _loginButton.m_OnPress += new Action<bool>(OnLoginPress);

                _gameOnlineManager = gameOnlineManager;
                _gameOnlineManager.me_onFinishedLogOut += new Action(OnLogout);

                _leftArrowButtonCallback.m_OnClick += new Action(OnNextLeaderboard);
                _rightArrowButtonCallback.m_OnClick += new Action(OnPrevLeaderboard);

                _dragPanel.onDragFinished += OnDragFinished;

                _leaderboardManager = leaderboardManager;
                _leaderboardManager.me_onBothLeaderboardReady += new Action(OnBothLeaderboardReady);

                _tabs.me_onTabChange += new Action<bool>(OnTabChange);

                _localScore = localScore;

                _profileManager = profileManager;
                _profileManager.me_onFinishLoadingEachProfile += OnFinishLoadingEachProfile;

                UpdateButtonVisibility();
                LoadProfilesForScore();

                UpdateLeaderboardHUD(_tabs.m_currentSeason);
                UpdateMessage();
                UpdateMessageColor();
                ChangeToLeaderboard(ELeaderboardType.GB_MONTHLY);
            }
        }

        /// <summary>
        /// Lazy-loads pictures only for rows near the view. A row qualifies when its screen y is
        /// within half of the panel's clipRange.z of the reset point's screen y. For example, with
        /// the reset point at y 400 and clipRange.z 300, rows from y 250 to 550 load.
        /// </summary>
        void OnDragFinished () {
            UIPanel p = _dragPanel.GetComponent<UIPanel>();
            float clipRange = p.clipRange.z;
            Camera uiCamera = NGUITools.FindCameraForLayer(_dragPanel.gameObject.layer);
            Vector3 resetScreenPos = uiCamera.WorldToScreenPoint(_resetTransform.position);

            NewMainMenuRankHUD[] rankPools = _dragPanel.GetComponentsInChildren<NewMainMenuRankHUD>();
            for (int i = 0; i < rankPools.Length; i++) {
                Vector3 targetItemScreenPos = uiCamera.WorldToScreenPoint(rankPools[i].transform.position);
                if (targetItemScreenPos.y <= resetScreenPos.y + clipRange / 2f && targetItemScreenPos.y >= resetScreenPos.y - clipRange / 2f) {
                    rankPools[i].ShowFBPicture();
                }
            }
        }

        /// <summary>
        /// Rebuilds only when no profile is still loading and this load included gameplay info. The
        /// list is then redrawn once loading settles, not after every profile.
        /// </summary>
        void OnFinishLoadingEachProfile (string err, EProfileAWSDataFlag awsDataStatus, EProfileLoadingFlag loadingStatus, PlayerProfile playerProfile) {
            _profileLoadCount--;

            if (_profileManager.m_isThereAnyProfileLoading == false && ((int)awsDataStatus & (int)EProfileAWSDataFlag.GAMEPLAY_INFO) > 0) {
                UpdateMessage();
                UpdateLeaderboardHUD(_tabs.m_currentSeason);
            }
            
        }

        /// <summary>
        /// Steps through enum values 0 and 1 only. Going forward from 1 wraps to 0.
        /// </summary>
        void OnNextLeaderboard () {
            int leaderboardType = (int)_leaderboardManager.m_leaderboardType;
            int maxLeaderboardType = 2;
            leaderboardType++;
            if (leaderboardType >= maxLeaderboardType) {
                leaderboardType = 0;
            }
            ChangeToLeaderboard((ELeaderboardType)leaderboardType);
        }

        /// <summary>
        /// Going backward from 0 wraps to 1.
        /// </summary>
        void OnPrevLeaderboard () {
            int leaderboardType = (int)_leaderboardManager.m_leaderboardType;
            int maxLeaderboardType = 2;
            leaderboardType--;
            if (leaderboardType < 0) {
                leaderboardType = maxLeaderboardType - 1;
            }
            ChangeToLeaderboard((ELeaderboardType)leaderboardType);
        }

        /// <summary>
        /// Any type other than the two named ones gets the literal title "Event". UpdateMessage
        /// runs before UpdateLeaderboardHUD so that the "No Entries" text set while rebuilding is
        /// not overwritten.
        /// </summary>
        void ChangeToLeaderboard (ELeaderboardType leaderboardType) {
            _leaderboardManager.ChangeToLeaderboardType(leaderboardType);
            _leaderboardManager.Refresh();
            if (leaderboardType == ELeaderboardType.GB_MONTHLY) {
                _leaderboardNameLabel.text = GameLocalizationManager.GetTranslateText("LeaderboardGP");
            } else if (leaderboardType == ELeaderboardType.FB_WEEKLY) {
                _leaderboardNameLabel.text = GameLocalizationManager.GetTranslateText("LeaderboardFB");
            } else {
                _leaderboardNameLabel.text = "Event";
            }

            UpdateButtonVisibility();
            LoadProfilesForScore();
            UpdateMessage();
            UpdateLeaderboardHUD(_tabs.m_currentSeason);
        }

        /// <summary>
        /// Only the message colour and the rows follow the tab; the message text is left as it is.
        /// </summary>
        void OnTabChange (bool currentSeason) {
            UpdateMessageColor();
            UpdateLeaderboardHUD(currentSeason);
        }

        void OnBothLeaderboardReady () {
            UpdateButtonVisibility();
            LoadProfilesForScore();
            UpdateMessage();
            UpdateLeaderboardHUD(_tabs.m_currentSeason);
        }

        void OnFBHUDLoginResult (EFBLoginResult result) {
            if (result == EFBLoginResult.SUCCESS) {
                UpdateButtonVisibility();
                UpdateMessage();
            }
        }

        /// <summary>
        /// Acts on release (isPress false) and leaves for the title scene to log in.
        /// </summary>
        void OnLoginPress (bool isPress) {
            if (isPress == false) {
                UnityEngine.SceneManagement.SceneManager.LoadScene(SceneCollection.TitleScene);
            }
        }

        void Assert () {
        }

        /// <summary>
        /// Hides the logged-in parts and shows the login guide. UpdateMessage then keeps the
        /// message visible, and UpdateLeaderboardHUD falls into its logged-out branch.
        /// </summary>
        void OnLogout () {
            _loginButton.gameObject.SetActive(true);
            _topLeaderboardGO.SetActive(false);
            _message.text = GameLocalizationManager.GetTranslateText("LoginGuide");
            _addFriendButtonTransform.gameObject.SetActive(false);
            UpdateMessage();
            UpdateLeaderboardHUD(_tabs.m_currentSeason);
        }

        void UpdateMessageColor () {
            if (_tabs.m_currentSeason == true) {
                _message.color = _messageThisWeekColor;
            } else {
                _message.color = _messageLastWeekColor;
            }
        }

        void UpdateButtonVisibility () {
            _loginButton.gameObject.SetActive(_gameOnlineManager.m_logInCompleted == false);
            _topLeaderboardGO.SetActive(_gameOnlineManager.m_logInCompleted);
            if (_gameOnlineManager.m_logInCompleted == false) {
                _message.text = GameLocalizationManager.GetTranslateText("LoginGuide");
            }
            _addFriendButtonTransform.gameObject.SetActive(_gameOnlineManager.m_facebookManager.m_isLogin);
        }

        /// <summary>
        /// True only when nothing is loading, scores are ready, and each scorer's gameplay info is
        /// loaded. An empty score list counts as ready.
        /// </summary>
        bool IsProfilesReadyForScore () {
            if (_profileManager.m_isThereAnyProfileLoading == false && _leaderboardManager.IsScoreReady()) {
                ReadOnlyCollection<OnlineScoreObj> scores = _leaderboardManager.GetCurrentScores();
                for (int i = 0; i < scores.Count; ++i) {
                    if (_profileManager.IsProfileDataReady(scores[i].m_userID, EProfileAWSDataFlag.GAMEPLAY_INFO) == false) {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Requests every data section for each current scorer; profiles already held are expected
        /// to come back from GetOrLoadProfile.
        /// </summary>
        void LoadProfilesForScore () {
            if (_leaderboardManager.IsScoreReady()) {
                ReadOnlyCollection<OnlineScoreObj> scores = _leaderboardManager.GetCurrentScores();
                for (int i = 0; i < scores.Count; ++i) {
                    _profileManager.GetOrLoadProfile(scores[i].m_userID, EProfileAWSDataFlag.ALL, 600);
                    ++_profileLoadCount;
                }
            }
        }

        /// <summary>
        /// Three cases: logged in with data ready gives the full list; logged out on the current
        /// season gives one local row; anything else hides all rows.
        /// </summary>
        void UpdateLeaderboardHUD (bool currentSeason) {
            if (_gameOnlineManager.m_logInCompleted && IsProfilesReadyForScore() && _leaderboardManager.IsScoreReady()) {
                ReadOnlyCollection<OnlineScoreObj> thisWeekScores = _leaderboardManager.GetCurrentScores();
                ReadOnlyCollection<OnlineScoreObj> lastWeekScores = _leaderboardManager.GetPreviousScores();
                // Sized for the larger season, so switching tabs reuses the rows without growing
                // the pool.
                NewMainMenuRankHUD[] pool = GetOrCreatePools(thisWeekScores.Count, lastWeekScores.Count);
                ReadOnlyCollection<OnlineScoreObj> targetScores = null;
                if (currentSeason) {
                    targetScores = thisWeekScores;
                } else {
                    targetScores = lastWeekScores;
                }
                // Alternates 0,1,0… across other players' rows and skips the player's own row. For
                // rows A, me, B this gives A 0, me Me, B 1.
                int colorIndex = 0;
                int meIndex = -1;
                for (int i = 0; i < pool.Length; ++i) {
                    if (i < targetScores.Count) {
                        pool[i].gameObject.SetActive(true);
                        OnlineScoreObj scoreObj = targetScores[i];
                        PlayerProfile profile = _profileManager.GetOrLoadProfile(scoreObj.m_userID, EProfileAWSDataFlag.GAMEPLAY_INFO, 600);
                        
                        if (scoreObj.m_userID == _gameOnlineManager.m_gameUserID) {
                            meIndex = i;
                            // Rebuilt with the current user's own name and picture in place of the
                            // leaderboard copy.
                            OnlineScoreObj newScoreObj = new OnlineScoreObj(scoreObj.m_score, scoreObj.m_rank, scoreObj.m_userID, _gameOnlineManager.GetUserName(), _gameOnlineManager.GetUserPicture());
                            pool[i].Setting(newScoreObj, profile, ENewMainMenuRankBackground.Me, _onPressShowProfile, _onPressAddingHeart);
                        } else {
                            pool[i].Setting(scoreObj, profile, colorIndex, _onPressShowProfile, _onPressAddingHeart);
                            colorIndex = (colorIndex + 1) % 2;
                        }

                    } else {
                        pool[i].gameObject.SetActive(false);
                    }
                }
                _uiGrid.Reposition();
                _dragPanel.ResetPosition();
                // Scrolls only when the player is listed and there are more than three rows. If
                // the player is among the last three (count 10, meIndex 7 gives 3), the list jumps
                // to the bottom. Otherwise (meIndex 2) it moves by the row's offset from the reset
                // point, with y flipped.
                if (meIndex != -1 && targetScores.Count > 3) {
                    if (targetScores.Count - meIndex <= 3) {
                        _dragPanel.SetDragAmount(0, 1, false);
                    } else {
                        Vector3 meReleativePos = _resetTransform.InverseTransformPoint(pool[meIndex].transform.position);
                        meReleativePos.y = -meReleativePos.y;
                        meReleativePos.x = meReleativePos.z = 0;
                        _dragPanel.MoveRelative(meReleativePos);
                    }
                }

                if (targetScores.Count == 0) {
                    _message.text = "No Entries";
                    _message.gameObject.SetActive(true);
                } else {
                    _message.gameObject.SetActive(false);
                }

                // Repositioning changed which rows are on screen, so the visible pictures are
                // recomputed.
                OnDragFinished();
            } else if (_gameOnlineManager.m_logInCompleted == false && currentSeason) {
                // Local-only row: local high score, rank 1, no user id, name "Player", default
                // picture, no button callbacks.
                NewMainMenuRankHUD[] pool = GetOrCreatePools(1, 0);
                OnlineScoreObj scoreObj = new OnlineScoreObj(_localScore.GetLocalHighScore(), 1, null, "Player", _defaultProfilePicture);
                PlayerProfile profile = _profileManager.m_ownerProfile;
                pool[0].gameObject.SetActive(true);
                pool[0].Setting(scoreObj, profile, ENewMainMenuRankBackground.Me, null, null, false);

                for (int i = 1; i < pool.Length; ++i) {
                    pool[i].gameObject.SetActive(false);
                }
            } else {
                // With no pool yet this creates an empty array, so the loop does nothing.
                NewMainMenuRankHUD[] pool = GetOrCreatePools(0, 0);
                for (int i = 0; i < pool.Length; ++i) {
                    pool[i].gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Logged in with data pending shows "Loading". Logged in with data ready hides the
        /// message. Logged out shows it, keeping the login guide text set elsewhere.
        /// </summary>
        void UpdateMessage () {
            if (_gameOnlineManager.m_logInCompleted) {
                if (IsProfilesReadyForScore() == false || _leaderboardManager.IsScoreReady() == false) {
                    if (_message != null) {
                        _message.gameObject.SetActive(true);
                        _message.text = GameLocalizationManager.GetTranslateText("Loading");
                    }
                    return; 
                }
            }

            if (_message != null) {
                _message.gameObject.SetActive(_gameOnlineManager.m_logInCompleted == false);
            }
        }

        /// <summary>
        /// Parented under the grid with an identity local transform, so UIGrid.Reposition lays it
        /// out from a known state.
        /// </summary>
        NewMainMenuRankHUD CreateRankHUD (NewMainMenuRankHUD prefab, Transform uiGridTransform) {
            NewMainMenuRankHUD rankHUD = (NewMainMenuRankHUD)GameObject.Instantiate(prefab);
            Transform t = rankHUD.transform;
            t.parent = uiGridTransform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            return rankHUD;
        }

        /// <summary>
        /// The first call allocates exactly the larger count; later calls copy the existing rows
        /// and add only the shortfall. With a pool of 5, (8,3) adds 3 rows and (2,4) changes
        /// nothing.
        /// </summary>
        NewMainMenuRankHUD[] GetOrCreatePools (int thisWeekScoresCount, int lastWeekScoresCount) {
            int maxCount = Mathf.Max(thisWeekScoresCount, lastWeekScoresCount);
            if (_rankPool == null) {
                Transform uiGridTransform = _uiGrid.transform;
                _rankPool = new NewMainMenuRankHUD[maxCount];
                for (int i = 0; i < _rankPool.Length; ++i) {
                    _rankPool[i] = CreateRankHUD(_prefabRank, uiGridTransform);
                }
                _uiGrid.Reposition();
            } else {
                if (_rankPool.Length < maxCount) {
                    Transform uiGridTransform = _uiGrid.transform;
                    NewMainMenuRankHUD[] newPools = new NewMainMenuRankHUD[maxCount];
                    for (int i = 0; i < _rankPool.Length; ++i) {
                        newPools[i] = _rankPool[i];
                    }
                    for (int i = _rankPool.Length; i < newPools.Length; ++i) {
                        newPools[i] = CreateRankHUD(_prefabRank, uiGridTransform);
                    }
                    _rankPool = newPools;
                    _uiGrid.Reposition();
                }
            }
            return _rankPool;
        }

        /// <summary>
        /// Rows built later get the delegates through Setting, so only existing rows need updating
        /// here.
        /// </summary>
        void UpdateRankPoolDelegate () {
            if (_rankPool != null) {
                for (int i = 0; i < _rankPool.Length; ++i) {
                    _rankPool[i].SetButtonCallback(_onPressShowProfile, _onPressAddingHeart);
                }
            }
        }

        /// <summary>
        /// Ticks the login popup manager, which has no update of its own; it stays null until
        /// Initialize.
        /// </summary>
        public void Update () {
            if (_gameLogInPopupManager != null) {
                _gameLogInPopupManager.Update();
            }
        }

        public void OnDestroy () {
            if (_initialize) {
                _leaderboardManager.me_onBothLeaderboardReady -= new Action(OnBothLeaderboardReady);

                _gameOnlineManager.me_onFinishedLogOut -= new Action(OnLogout);

                _profileManager.me_onFinishLoadingEachProfile -= OnFinishLoadingEachProfile;
            }
        }
    }
}
