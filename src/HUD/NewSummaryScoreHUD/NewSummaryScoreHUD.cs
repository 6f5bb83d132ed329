/*
 * Runs the end-of-run summary screen as a per-frame state machine. Start reads the run's
 * ScoreSummary from the scene manager, or the debug fields, then lays out the buttons and shows
 * ads. Update counts score, coins and XP up along an animation curve, applies bonuses and pauses,
 * then counts up to the bonus totals. XP and level-up rewards are granted in
 * OnFinishedScoreAnimation, called either directly from Update or from the finish event of
 * _animation. The flag it sets, together with a closed level-up popup, releases the buttons and
 * the booster charge, and OnDestroy saves the profile.
 */
using UnityEngine;

using Fenrivel.BikePlayer;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.GameLocalization;
using Fenrivel.Scene;
using Fenrivel.Online;
using Fenrivel.Brooster;
using Fenrivel.Factory;
using Fenrivel.Audios;

namespace Fenrivel.HUD.NewSummaryScoreHUD
{
	public class NewSummaryScoreHUD : MonoBehaviour 
	{
		/// <summary>
		/// Update walks these in order. ES_DELAY is a generic timed pause whose target state is
		/// held in _nextStateAfterDelay.
		/// </summary>
		private enum EState
		{
			ES_BASIC_SCORE,
			ES_DELAY,
			ES_LEVEL_BONUS_SCORE,
			ES_SHOW_BUTTONS,
			ES_DONE
		}

		[SerializeField]
		private UILabel _scoreNumberLabel;
		[SerializeField]
		private UILabel _coinNutNumberLabel;
		[SerializeField]
		private UILabel _xpNumberLabel;

		/// <summary>
		/// Slot 0 marks the double-XP booster and slot 1 the XP upgrade, so CalculateScoreWithBonus
		/// needs at least two entries here.
		/// </summary>
		[SerializeField]
		private UISprite[] _xpBonusSprites;
		/// <summary>
		/// Slot 0 marks the coin upgrade.
		/// </summary>
		[SerializeField]
		private UISprite[] _coinBonusSprites;

		[SerializeField]
		private UILabel _name;
		[SerializeField]
		private UITexture _profilePicture;

		[SerializeField]
		private UILabel _levelBonusNumber;

		private Texture _defaultProfilePicture;

		[SerializeField]
		private ButtonCallBack _onNextButtonCallBack;

		[SerializeField]
		private ButtonCallBack _onBragButtonCallBack;

		[SerializeField]
		private ButtonCallBack _onEveryplayButtonCallBack;

		/// <summary>
		/// Evaluated with elapsed seconds as its time. Mathf.Lerp clamps its factor and the int
		/// cast truncates, so a count-up reaches its target only once the curve returns 1 or more.
		/// </summary>
		[SerializeField]
		private AnimationCurve _scoreRunANimationCurve;

		[SerializeField]
		private UIPanel _levelBonusPanel;
		[SerializeField]
		private UIPanel _buttonsPanel;
		
		[SerializeField]
		private BroosterInfo[] _broosterInfoList;

		public PopupManager m_popupManager;

		[SerializeField]
		private NewSummaryScoreAnimation _animation;

		private GameOnlineManager _gameOnlineManager;
		private OnlineLeaderboardManager _onlineLeaderboardManager;

		private ScoreSummary _scoreSummary;

		/// <summary>
		/// The four final values hold base amounts from Start; CalculateScoreWithBonus raises XP
		/// and coins and fills the level-bonus score.
		/// </summary>
		private int _finalXPValue;
		private int _finalBasicScoreValue;
		private int _finalScoreWithLevelBonus;
		private int _finalCoinsValue;
		private float _levelBonusRatio;

		/// <summary>
		/// Values currently written to the labels; Update overwrites them every frame while
		/// counting.
		/// </summary>
		private int _currentShowXP;
		private int _currentShowScore;
		private int _currentShowNut;
		private float _currentDuration;

		private PlayerProfile _playerProfile;

		/// <summary>
		/// When set, the Get* methods return the m_debug* values instead of the run's summary;
		/// m_debugLevelBonus is a percentage.
		/// </summary>
		public bool m_debugMode;
		public int m_debugScore;
		public int m_debugLevelBonus;
		public int m_debugXP;
		public int m_debugCoin;
		public EUpgradeType m_debugUpgradeType;
		public float m_debugUpgradeValue;

		private float _delayTime;

		private BragManager _bragManager;

		private UIAudioManager _uiAudioManager;
		private EState _nextStateAfterDelay;
		private EState _state;
		/// <summary>
		/// Set only in OnFinishedScoreAnimation; ES_SHOW_BUTTONS waits on it.
		/// </summary>
		private bool _rewardGranted;

		void Awake()
		{
			// PopupManager.Initialize ignores repeat calls, so calling it here makes the popups
			// ready even if this Awake runs before the manager's own.
			m_popupManager.Initialize();

			// All bonus markers start hidden; CalculateScoreWithBonus turns on only those that
			// apply.
			for (int i = 0; i < _xpBonusSprites.Length; ++i)
			{
				_xpBonusSprites[i].gameObject.SetActive(false);
			}
			for (int i = 0; i < _coinBonusSprites.Length; ++i)
			{
				_coinBonusSprites[i].gameObject.SetActive(false);
			}
		}

		public float GetLevelBonusRatio()
		{
			if (m_debugMode)
			{
				// A debug value of 25 gives a ratio of 0.25.
				return m_debugLevelBonus / 100f ;
			}

			return PlayerProgressionInfo.GetLevelBonusRatio(_playerProfile.m_currentLevel);
		}

		public int GetBaseScore()
		{
			if (m_debugMode)
			{
				return m_debugScore;
			}
			return _scoreSummary.m_baseScore;
		}

		public int GetBaseCoin()
		{
			if (m_debugMode)
			{
				return m_debugCoin;
			}
			return _scoreSummary.m_nutCoin;
		}

		public int GetBaseXP()
		{
			if (m_debugMode)
			{
				return Mathf.FloorToInt(m_debugXP);
			}
			// XP comes from the run distance rounded down, so 123.9 gives 123.
			return Mathf.FloorToInt(_scoreSummary.m_distance);
		}

		public EUpgradeType GetUpgradeType()
		{
			if (m_debugMode)
			{
				return m_debugUpgradeType;
			}
			return _scoreSummary.m_upgradeType;
		}

		public float GetUpgradeValue()
		{
			if (m_debugMode)
			{
				return m_debugUpgradeValue;
			}
			return _scoreSummary.m_upgradeValue;
		}

		public int GetFinalXPValue()
		{
			return _finalXPValue;
		}

		public int GetFinalScore()
		{
			return _scoreSummary.m_finalScore;
		}

		public int GetFinalCoinValue()
		{
			return _finalCoinsValue;
		}

		public string GetUserName()
		{
			if (_gameOnlineManager.m_logInCompleted)
			{
				return _gameOnlineManager.GetUserName();
			}

			// Placeholder returned while not logged in.
			return "Name";
		}

		public int GetRank()
		{
			if (_gameOnlineManager.m_logInCompleted)
			{
				var score = _onlineLeaderboardManager.GetCurrentUserScore(ELeaderboardTimestamp.THIS_WEEK);
				return score.Value.m_rank;
			}

			// Rank 1 is returned while not logged in.
			return 1;
		}

		void ShowAd()
		{
			// When ads are allowed, the banner is shown and then an interstitial, the latter only
			// if an ad network center exists.
			if (!ApplicationFactory.ShouldDisableAd())
			{
				ApplicationFactory.ShowAdmobBanner();

				var helper = ApplicationFactory.GetAdNetworkCenter();
				if (helper != null)
				{
					helper.ShowInterstial();
				}
			}
		}

		void HideAdmobBanner()
		{
			GoogleMobileAds.Api.BannerView banner = ApplicationFactory.GetAdMobBanner();
			if (banner != null)
			{
				banner.Hide();
			}
		}

		// Use this for initialization
		void Start () 
		{
			_playerProfile = ApplicationFactory.GetLocalPlayerProfile();
			_gameOnlineManager = ApplicationFactory.GetGameOnlineManager();
			_onlineLeaderboardManager = ApplicationFactory.GetOnlineLeaderboardManager();

			_state = EState.ES_BASIC_SCORE;

			_onNextButtonCallBack.m_OnClick += OnNextButton;
			_onBragButtonCallBack.m_OnClick += OnBragButton;
			_onEveryplayButtonCallBack.m_OnClick += OnEveryplayButton;

			// Buttons are placed left to right as Next, then Everyplay if a recording is in
			// progress, then Brag, 220 units apart and centred on zero. With three buttons the
			// first x is -(2)*220/2 = -220, giving -220, 0 and 220; with two it gives -110 and
			// 110.
			var buttonPositions = new System.Collections.Generic.List<Transform>();
			buttonPositions.Add(_onNextButtonCallBack.transform);
			
			if (!Everyplay.IsSupported() || !Everyplay.IsRecording())
			{
				_onEveryplayButtonCallBack.gameObject.SetActive(false);
			}
			else
			{
				buttonPositions.Add(_onEveryplayButtonCallBack.transform);
			}

			buttonPositions.Add(_onBragButtonCallBack.transform);
			Vector3 currentLocalPosition = new Vector3(0.0f, 0.0f, 0.0f);

			currentLocalPosition.x = -(buttonPositions.Count - 1) * 220 / 2;
			foreach (var button in buttonPositions)
			{
				button.localPosition = currentLocalPosition;
				currentLocalPosition.x += 220;
			}
			
			var sceneManager = ApplicationFactory.GetSceneManager();
			var summary = sceneManager.GetMessage("ScoreSummary");

			GameObject uiAudioManager = GameObject.Find("UIAudioManager");
			if (uiAudioManager != null)
			{
				_uiAudioManager = uiAudioManager.GetComponent(typeof(UIAudioManager)) as UIAudioManager;
			}

			// A missing or wrong-type message gives an all-zero summary. The screen then counts to
			// zero, and no high score is reported because 0 < 0 is false.
			if (summary == null || !(summary is ScoreSummary))
			{
				_scoreSummary = new ScoreSummary(0, 0, 0, 0, 0, EUpgradeType.EUK_INVALID, 0);
			}
			else
			{
				_scoreSummary = (ScoreSummary) summary;
			}

			// The finals start at the base amounts; bonuses are added only after the first
			// count-up finishes.
			_finalBasicScoreValue = GetBaseScore();
			_finalXPValue = GetBaseXP();
			_finalCoinsValue = GetBaseCoin();
			_levelBonusRatio = GetLevelBonusRatio();

			_currentShowXP = 0;
			_currentShowScore = 0;
			_currentShowNut = 0;

			_scoreNumberLabel.text = "0";
			_coinNutNumberLabel.text = "0";
			_xpNumberLabel.text = "0";
			
			_defaultProfilePicture = _profilePicture.mainTexture;

			if (_gameOnlineManager.m_logInCompleted)
			{
				_name.text = _gameOnlineManager.GetUserName();
				if (_gameOnlineManager.GetUserPicture() != null)
				{
					_profilePicture.mainTexture = _gameOnlineManager.GetUserPicture();
				}
			}
			else
			{
				_name.text = string.Empty;
				_profilePicture.mainTexture = _defaultProfilePicture;
			}

			_currentDuration = 0.0f;

			// A ratio of 0.25 shows "25%".
			_levelBonusNumber.text = string.Format("{0}%", _levelBonusRatio * 100);

			_animation.me_onFinishAnimaiton += OnFinishedScoreAnimation;

			// Buttons stay hidden until ES_SHOW_BUTTONS.
			_buttonsPanel.gameObject.SetActive(false);

			_bragManager = new BragManager(this, _gameOnlineManager, m_popupManager);
			ShowAd();
		}

		/// <summary>
		/// For each configured booster that is active and not granted by an ad, its nut price is
		/// taken from the player's coins and logged; the profile is then told the summary is
		/// finished. Update calls this once, on leaving ES_SHOW_BUTTONS.
		/// </summary>
		private void DoBroosterTransaction()
		{
			foreach (var broosterInfo in _broosterInfoList)
			{
				if (_playerProfile.IsBroosterActivated(broosterInfo.m_broosterType) && !_playerProfile.IsBroosterAdReward(broosterInfo.m_broosterType))
				{
					var nutCoinToConsume = Fenrivel.IGP.VirtualEconomic.VirtualEconomicManager.GetNutsPrice(broosterInfo.m_priceTier);
					_playerProfile.ConsumeCoins(nutCoinToConsume);

					GameAnalyticsSDK.Events.GA_Business.NewEvent("Coin", (int) nutCoinToConsume, "Booster", broosterInfo.m_broosterType.ToString(), "GameplayCart");
				}
			}

			_playerProfile.OnFinishScoreSummary();
		}

		private bool DoWeGetNewHighScore()
		{
			return _scoreSummary.m_DoWeGetNewHighScore;
		}

		/// <summary>
		/// True when leaderboard scores are ready and either there is no previous weekly rank or
		/// the new rank number is lower. For example, a previous rank of 12 and a current rank of 9
		/// gives true; a missing current rank with a previous one present gives false.
		/// </summary>
		private bool DoWeOutrankPeople()
		{
			if (_onlineLeaderboardManager.IsScoreReady())
			{
				var prevRank = _onlineLeaderboardManager.GetPreviousUserScore(ELeaderboardTimestamp.THIS_WEEK);
				var curRank = _onlineLeaderboardManager.GetCurrentUserScore(ELeaderboardTimestamp.THIS_WEEK);

				return prevRank == null || (curRank != null && prevRank.Value.m_rank > curRank.Value.m_rank);
			}
			return false;
		}

		void OnNextButton()
		{
			// The new-rank screen needs someone on its board now below the player's new score; a missing
			// previous rank alone counts as outranking.
			Application.LoadLevel(DoWeOutrankPeople() && _onlineLeaderboardManager.GetCurrentScores()[_onlineLeaderboardManager.GetCurrentScores().Count - 1].m_score < _scoreSummary.m_finalScore ? SceneCollection.NewRankScene : SceneCollection.NewMainMenuScene);
		}

		void OnEveryplayButton()
		{
			GameAnalyticsSDK.Events.GA_Design.NewEvent("SummaryEveryPlay");

			// The shared score includes the level bonus.
			Everyplay.SetMetadata("score", _finalScoreWithLevelBonus);
			Everyplay.SetMetadata("level", _playerProfile.m_currentLevel);
			Everyplay.PlayLastRecording();
		}

		void OnBragButton()
		{
			GameAnalyticsSDK.Events.GA_Design.NewEvent("SummaryBrag:FB");
			
			_bragManager.StartBrag(); 
		}

		void OnDestroy()
		{
			// Saves the profile changed by rewards and booster charges, hides the banner from
			// ShowAd and stops any recording still running.
			_playerProfile.SaveProfile();

			HideAdmobBanner();

			if (Everyplay.IsRecordingSupported() && Everyplay.IsRecording())
			{
				Everyplay.StopRecording();
			}
		}

		void OnFinishedScoreAnimation()
		{
			bool doWeLevelUp = false;
			int preLevel = _playerProfile.m_currentLevel;
			// Set first; ES_SHOW_BUTTONS still waits while the level-up popup below is showing.
			_rewardGranted = true;

			// A first-ever run (level 1 with zero XP) logs the level-1 event before any XP is
			// added.
			if (_playerProfile.m_currentXP == 0 && _playerProfile.m_currentLevel == 1)
			{
				GameAnalyticsSDK.Events.GA_Design.NewEvent(AnalyticTranslator.TranslateLevel(_playerProfile.m_currentLevel));
			}
			_playerProfile.m_newPlayCount = true;
			_playerProfile.AddXP(_finalXPValue, out doWeLevelUp);

			if (doWeLevelUp)
			{
				// On a new-high-score run the high-score sound has already played, so the music is
				// only played otherwise.
				if (!DoWeGetNewHighScore() && _uiAudioManager != null)
				{
					// Like the later high-score sound, _uiAudioManager is null-checked here.
					_uiAudioManager.PlayHighScoreMusic();
				}

				int nutReward;
				int coinReward;
				float levelBonusRatio;
				// Rewards cover every level between the old and new level. Negative amounts are
				// clamped to 0 before the uint cast for AddCoins, while the popup receives the
				// values as returned.
				PlayerProgressionInfo.GetLevelUpReward(preLevel, _playerProfile.m_currentLevel, out nutReward, out coinReward, out levelBonusRatio);
				_playerProfile.AddCoins((uint) Mathf.Max(coinReward, 0), (uint) Mathf.Max(nutReward, 0));
				m_popupManager.ShowPopup(typeof(LevelUpRewardPopUp), nutReward, coinReward, levelBonusRatio * 100.0f);
				_playerProfile.m_newLeveledUp = true;
				// One analytics event per level gained, so going from level 3 to 5 logs 4 and 5.
				for (int doAnalyticLevel = preLevel + 1; doAnalyticLevel <= _playerProfile.m_currentLevel; ++doAnalyticLevel)
				{
					GameAnalyticsSDK.Events.GA_Design.NewEvent(AnalyticTranslator.TranslateLevel(doAnalyticLevel));
				}
			}
		}

		/// <summary>
		/// Runs once, when the basic count-up ends, so the bonus count-up can lerp from the base
		/// amounts to these raised finals. A base score of 1000 with ratio 0.25 gives 1000 + 250 =
		/// 1250.
		/// </summary>
		private void CalculateScoreWithBonus()
		{
			_finalScoreWithLevelBonus = _finalBasicScoreValue + Mathf.FloorToInt(_finalBasicScoreValue * _levelBonusRatio);

			EUpgradeType upgradeType = GetUpgradeType();
			float upgradeValue = GetUpgradeValue();

			if (_playerProfile.IsBroosterAvailable(BroosterInfo.EBroosterType.EBT_DOUBLE_XP))
			{
				// Consumes the double-XP booster through the profile while adding its XP.
				_playerProfile.OnActivatedBrooster(BroosterInfo.EBroosterType.EBT_DOUBLE_XP);
				_xpBonusSprites[0].gameObject.SetActive(true);
				_finalXPValue += GetBaseXP() * 2;
			}

			switch (upgradeType)
			{
			case EUpgradeType.EUK_XP:
				_xpBonusSprites[1].gameObject.SetActive(true);
				// The upgrade value is a percentage: 20 on a base of 500 XP adds 100.
				_finalXPValue += Mathf.FloorToInt(GetBaseXP() * (upgradeValue / 100.0f));
				break;
			case EUpgradeType.EUK_COIN:
				_coinBonusSprites[0].gameObject.SetActive(true);
				_finalCoinsValue += Mathf.FloorToInt(GetBaseCoin() * (upgradeValue / 100.0f));
				// Only the extra coins are credited here. A base of 50 with 10% gives a final of
				// 55, so 5 coins are added.
				_playerProfile.AddCoins((uint)(_finalCoinsValue - GetBaseCoin()), 0);
				break;
			}
		}
		
		// Update is called once per frame
		void Update () 
		{
			// Last frame's shown score, checked in the bonus state so the count only ends on a
			// frame where it did not go down.
			int currentScore = _currentShowScore;
			switch (_state)
			{
				case EState.ES_BASIC_SCORE:
					// A zero duration marks the first frame of the count, so the sound plays once,
					// and only for a positive score.
					if (_currentDuration == 0.0f)
					{
						if (_finalBasicScoreValue > 0 && _uiAudioManager != null)
						{
							_uiAudioManager.PlayScoreCountSound();
						}
					}

					_currentDuration += Time.deltaTime;
					float animationValue = _scoreRunANimationCurve.Evaluate(_currentDuration);
					_currentShowNut = (int) Mathf.Lerp(0, _finalCoinsValue, animationValue);

					_currentShowScore = (int) Mathf.Lerp(0, _finalBasicScoreValue, animationValue);
					_currentShowXP = (int) Mathf.Lerp(0, _finalXPValue, animationValue);
				
					// All three counters must reach their targets before the bonuses are applied.
					// The duration is reset for the bonus count, and the bonus panel appears
					// before a one-second pause.
					if (_currentShowNut >= _finalCoinsValue && _currentShowScore >= _finalBasicScoreValue && _currentShowXP >= _finalXPValue)
					{
						CalculateScoreWithBonus();
						_currentDuration = 0.0f;
						_state = EState.ES_DELAY;
						_nextStateAfterDelay = EState.ES_LEVEL_BONUS_SCORE;
						_delayTime = 1.0f;
						_levelBonusPanel.gameObject.SetActive(true);
					}
					break;
				case EState.ES_DELAY:
					_delayTime -= Time.deltaTime;

					if (_delayTime <= 0.0f)
					{
						_state = _nextStateAfterDelay;
						if (_state == EState.ES_LEVEL_BONUS_SCORE)
						{
							if (_levelBonusRatio > 0.0f && _finalBasicScoreValue > 0 && _uiAudioManager != null)
							{
								_uiAudioManager.PlayShortScoreCountSound();
							}
						}
					}
					break;
				case EState.ES_LEVEL_BONUS_SCORE:
					// Time runs at double speed, so the bonus count-up covers the same curve in
					// half the time.
					_currentDuration += Time.deltaTime * 2;
					animationValue = _scoreRunANimationCurve.Evaluate(_currentDuration);

				_currentShowXP = (int) Mathf.Lerp(GetBaseXP(), _finalXPValue, animationValue);
					_currentShowNut = (int) Mathf.Lerp(GetBaseCoin(), _finalCoinsValue, animationValue);
					_currentShowScore = (int) Mathf.Lerp(_finalBasicScoreValue, _finalScoreWithLevelBonus, animationValue);
				
					if (currentScore <= _currentShowScore && _currentShowScore >= _finalScoreWithLevelBonus)
					{
						// On a new high score, the reward waits for the finish event of
						// _animation. Otherwise it is granted at once.
						if (DoWeGetNewHighScore())
						{
							_animation.PlayAnimation(0.0f);
							_state = EState.ES_SHOW_BUTTONS;

							if (_uiAudioManager != null)
							{
								_uiAudioManager.PlayUISound(UIAudioManager.ESoundType.EST_NEW_HIGH_SCORE);
							}
						}
						else
						{
							OnFinishedScoreAnimation();
							_state = EState.ES_SHOW_BUTTONS;
						}
					}
					break;
				case EState.ES_SHOW_BUTTONS:
					// Buttons and the booster charge wait until the run's XP is granted and the
					// level-up reward popup is closed.
					if (_rewardGranted && !m_popupManager.IsShow(typeof(LevelUpRewardPopUp)))
					{
						// Recording is stopped before the buttons appear, so the Everyplay button
						// replays a finished recording.
						if (Everyplay.IsRecordingSupported() && Everyplay.IsRecording())
						{
							Everyplay.StopRecording();
						}
						
						_buttonsPanel.gameObject.SetActive(true);
						DoBroosterTransaction();

						_state = EState.ES_DONE;
					}
					break;
				case EState.ES_DONE:
					break;
			}

			// "#,0" adds digit grouping, so 12345 shows as "12,345" in cultures that use commas.
			string formatString = "#,0";
			_scoreNumberLabel.text = _currentShowScore.ToString(formatString);
			_coinNutNumberLabel.text = _currentShowNut.ToString(formatString);
			_xpNumberLabel.text = _currentShowXP.ToString(formatString);
			
			// Escape acts as Next only after the screen reaches ES_DONE.
			if (Input.GetKeyDown(KeyCode.Escape) && _state == EState.ES_DONE)
			{
				OnNextButton();
			}
		}
	}
}
