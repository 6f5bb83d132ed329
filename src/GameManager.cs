/*
 * Runs one play session of a bike-riding scene as a per-frame state machine in Update (loading,
 * countdown, run, pause, delayed transitions, revive, end), while event callbacks registered in
 * Start change counters, the trick time-scale state and the next state. Awake resets counters and
 * builds helper objects. Start wires events and the HUD, loads difficulty and environment data,
 * restores saved tutorial and item-placement data, and either begins the countdown at once or
 * waits for the loading screen's fade-out. Coins, wrenches and score items gathered during play
 * are combined into the score, and OnGameEnd reports them, credits the profile, writes the save
 * file and loads the summary scene after a delay. Time.timeScale is eased toward a target chosen
 * from trick and boost state on every frame that is not paused or counting down.
 */
#define UNITY_ANDROID

using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

using Fenrivel.Factory;
using Fenrivel.BikePlayer;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.BikePlayer.GameEffect;
using Fenrivel.Background;
using Fenrivel.Brooster;
using Fenrivel.Camera;
using Fenrivel.Enviroment;
using Fenrivel.Events;
using Fenrivel.Facebook;
using Fenrivel.HUD;
using Fenrivel.HUD.NewSummaryScoreHUD;
using Fenrivel.HUD.Loading;
using Fenrivel.HUD.WhilePlayHUD;
using Fenrivel.Items;
using Fenrivel.Level;
using Fenrivel.Online;
using Fenrivel.Scene;
using Fenrivel.Trick;
using Fenrivel.Utility;

namespace Fenrivel
{
	/// <summary>
	/// Game manager.
	/// </summary>
	public class GameManager : EventMonoBehavior, IAutoPlayerController, IGameInformation
	{
		/// <summary>
		/// Reasons are kept in a set so that a menu pause and a tutorial pause can overlap; play
		/// resumes only after every active reason has been removed.
		/// </summary>
		public enum EPauseReason
		{
			EPR_IN_GAME_MENU = 0,
			EPR_TUTORIAL = 1,
		}
		
		/// <summary>
		/// ECD type.
		/// </summary>
		public enum ECountDownType
		{
			/// <summary>
			/// Stored in _countDownType when a countdown begins. Update reads it once the HUD
			/// reports the countdown finished and then runs the game, resumes the cached state, or
			/// starts a tutorial or revived run.
			/// </summary>
			ECDT_START_GAME = 0,
			ECDT_RESUME = 1,
			ECDT_START_TUTORIAL = 2,
			ECDT_START_REVIVE_GAME = 3,
		}

		/// <summary>
		/// Update switches on this value each frame. DELAY_FOR_NEXT_STATE counts
		/// _generalUsedDelayTime down and then moves to _nextStateAfterDelay. COUNT_DOWN_REVIVE and
		/// CHECK_POINT_RETRY are only reached that way, and FINISH_COUNT_DOWN_REVIVE ends the game
		/// on the frame it is seen.
		/// </summary>
		public enum EState
		{
			LOADING = 0,
			COUNT_DOWN = 1,
			PAUSE = 2,
			RUN = 3,
			COUNT_DOWN_REVIVE = 4,
			FINISH_COUNT_DOWN_REVIVE = 5,
			CHECK_POINT_RETRY = 6,
			DELAY_FOR_NEXT_STATE = 7,
			END = 8,
		}



		#region FieldValue
		/// <summary>
		/// Besides being the fast-forward time scale, this 1.5 also serves as the upper bound of
		/// the GOOD band in ShowTrickPerformanceText.
		/// </summary>
		private const float FAST_FORWARD_EFFECT_TIME_SCALE = 1.5f;
		private const float FAST_START_EFFECT_TIME_SCALE = 2.0f;
		/// <summary>
		/// Shared duration for all three effects applied in OnActivateFastStart: fast start, magnet
		/// and invincibility.
		/// </summary>
		private const float FAST_START_DURATION = 60.0f;
		/// <summary>
		/// Passed to the HUD countdown. Update does not time it itself and instead polls
		/// IsCountDownStartGameFinished.
		/// </summary>
		private const float COUNT_DOWN_TIME = 3.0f;
		/// <summary>
		/// How long the second-chance booster button stays offered, counted down in
		/// DELAY_FOR_NEXT_STATE, before FINISH_COUNT_DOWN_REVIVE ends the game.
		/// </summary>
		private const float COUNT_DOWN_REVIVE_TIME = 3.0f;
		private ECountDownType _countDownType;


		private AutoPlayerManager _autoPlayerManager = null;
		/// <summary>
		/// -1 means unset. Any other value is copied into the difficulty manager's debug level in
		/// Start, before that manager is reset.
		/// </summary>
		public int m_debugDifficutly = -1;
		/// <summary>
		/// Set to 1 by Reset and doubled by each ReviveGame, so successive revives give 1, 2, 4 and
		/// so on.
		/// </summary>
		private int _wrenchNumberToContinue;
		/// <summary>
		/// Grows only in the RUN state. Time sped up by the level's own time scale is converted
		/// back to real time, while boost-driven speed-ups still count faster; see the RUN case in
		/// Update.
		/// </summary>
		private float _playedTime;
		public bool m_changeLevelByScoreValue = false;

		/// <summary>
		/// A set, so pausing twice for the same reason records it once and a single resume for that
		/// reason clears it.
		/// </summary>
		private HashSet<EPauseReason> _pauseReasonSet = new HashSet<EPauseReason>();

		/// <summary>
		/// GetCurrentTargetTimeScale maps these to a target scale: NORMAL depends on boosts or the
		/// level, WAIT_FOR_TRICK_INPUT gives 0, and PLAYING_TRICK gives 0.25. FAST_FORWARD has no
		/// case in that switch, so it yields the default of 1.
		/// </summary>
		private enum ETimeScaleStates
		{
			ETSS_NORMAL = 0,
			ETSS_WAIT_FOR_TRICK_INPUT = 1,
			ETSS_PLAYING_TRICK = 2,
			ETSS_FAST_FORWARD = 3,
		};
		private ETimeScaleStates _timeScaleState = ETimeScaleStates.ETSS_NORMAL;

		/// <summary>
		/// The value Time.timeScale is eased toward by UpdateTimeScale, at a rate of 2 per real
		/// second.
		/// </summary>
		private float _targetTimeScale { get; set; }

		/// <summary>
		/// An empty name falls back to a built-in default in Start.
		/// </summary>
		[SerializeField]
		private string _difficultyFileName;
		/// <summary>
		/// An empty name falls back to a built-in default in Start.
		/// </summary>
		[SerializeField]
		private string _environmentFileName;
		/// <summary>
		/// Passed to LoadPackXML as it stands, with no fallback.
		/// </summary>
		[SerializeField]
		private string _patternPackFileName;
		[SerializeField]
		private string _itemDataFileName;

		/// <summary>
		/// Handed to the tutorial manager in Start and handed again on every checkpoint retry.
		/// </summary>
		public Trick.ETrick[] m_tricksForTutorial;
		
		public Level.LevelConstructor m_levelConstructor;

		public BikePlayer.Player m_player;
		public BikePlayer.AutoPlayer m_autoPlayer;
		public ElephentBehaviour m_elephentPrefab;
		public float m_delayGoToSummaryScene = 2.0f;
		public uint m_life = 0;
		public Camera.DynamicCamera m_dynamicCamera;
		public Background.DonutFollowscript m_donutFollowscript;
		
		public HUD.Loading.LoadingSceneHUD m_loadingSceneHUD;
		
		
		
		/// <summary>
		/// Forwarded to the tutorial manager's Initialize call in Start.
		/// </summary>
		public bool m_tutorialDisabled = false;

		
		/// <summary>
		/// Copied into the environment manager when Start creates it.
		/// </summary>
		public int m_startGameLevel = 0;
		
		
		[SerializeField]
		private PerformanceTextPanel _performanceTextPanel;
		
		/// <summary>
		/// The anti-cheat ObscuredUInt keeps the value encoded in memory. It is cast to uint
		/// wherever the code does arithmetic or comparisons with it.
		/// </summary>
		public CodeStage.AntiCheat.ObscuredTypes.ObscuredUInt m_coinCount { get; private set; }
		/// <summary>
		/// Counts collected score items plus trick score bonuses. m_score multiplies it by
		/// _scoreItemScoreValue.
		/// </summary>
		public int m_scoreItemScore { get; set; }
		/// <summary>
		/// Wrenches gained during this run. ConsumeWrenches can push it below zero for a moment
		/// before moving the shortfall onto the profile and setting it back to 0.
		/// </summary>
		public int m_wrenchCount { get; set; }
		public uint m_playerLifeCount { get; private set; }

		public UnityEngine.Vector3 m_currentPlayerPosition { get { return m_player.transform.position; } }
		/// <summary>
		/// Returns 0 when no player is assigned, rather than reading through a missing reference.
		/// </summary>
		public float m_totalDistance { get { if (m_player) { return m_player.m_totalDistanceExcludeTutorialDistance; } else { return 0f; } } }

		/// <summary>
		/// Set by the turn and trick input-request events and cleared to null by END_REQUEST_INPUT.
		/// </summary>
		public string m_eventRequestMessage { get; private set; }



		#region IGameInformation
		public float m_speed { get { if (m_player) { return m_player.m_Speed; } else { return 0.0f; } } }
		/// <summary>
		/// Floors the player's accelerator value before the cast, so 2.9 becomes 2.
		/// </summary>
		public int m_speedUpAccelator { get { if (m_player) { return (int)(Mathf.Floor(m_player.m_speedUpAccelator)); } else { return 0; } } }
		public float m_energyValue
		{ get { return m_player.m_playerEnergy.m_currentRealEnergy; } }
		public float m_energyPercentage
		{ get { if (m_player) { return m_player.m_playerEnergy.m_currentShownEnergyPercentage; } else { return 0.0f; } } }
		public IGameDifficultyInfo m_difficultyInfo { get { return _gameDifficultyManager; } }

		/// <summary>
		/// Fills a list through the player's out parameter. Returns null when no player is
		/// assigned.
		/// </summary>
		public List<Trick.ETrick> m_availableTricks { get {
				if (m_player)
				{
					List<Trick.ETrick> tricks;
					m_player.GetNextAvailableTrick(out tricks);
					return tricks;
				}
				else
				{
					return null;
				}

			} 
		}
		public float m_extraEnergy
		{ get {
				return PlayerProgressionInfo.GetExtraHealthFromUpgrade(_playerProfile.m_currentEnergyLevel);
		} }
		public float m_trickDurationMax { get { return m_player.m_trickDurationMax; } }
		/// <summary>
		/// Sum of saved and run wrenches, for example 5 in the profile plus 2 collected gives 7.
		/// ConsumeWrenches checks requests against this total.
		/// </summary>
		public uint m_totalWrenchCounts { get { return _playerProfile.m_wrenchCoin + (uint)m_wrenchCount; } }
		public int m_wrenchNumberToContinue { get { return _wrenchNumberToContinue; } }
		public float m_playedTime { get { return _playedTime; } }
		public Enviroment.EnvironmentManager m_environmentManager { get { return _environmentManager; } }
		public GameManager.EState m_gameManagerState { get { return _state; } }
		public int m_gameLevelIndex { get { return _environmentManager.m_currentLevelIndex; } }
		public int m_trickComboMax { get { return _environmentManager.m_currentTrickComboMax; } }
		public bool m_changeLevelByScore { get { return m_changeLevelByScoreValue; } }

		public UnityEngine.Vector3 m_currentTangentDirection { get { return m_player.m_CurrentRoadTangent; } }
		/// <summary>
		/// Each pool is weighted separately and the sum is floored. For example, 10 score items at
		/// value 5 plus 20 coins at value 1 gives 70. The weights are set by
		/// InitializeValueFromPlayerProgression.
		/// </summary>
		public ObscuredInt m_score { get { return (ObscuredInt)Mathf.FloorToInt((m_scoreItemScore * _scoreItemScoreValue) + ((uint)m_coinCount * _coinItemScoreValue)); } }
		public int m_scoreItemScoreValue { get { return _scoreItemScoreValue; } }
		public int m_coinItemScoreValue { get { return _coinItemScoreValue; } }
		/// <summary>
		/// A countdown counts as pausing here, which matches UpdateTimeScale leaving the time scale
		/// untouched in both states.
		/// </summary>
		public bool m_isPausing { get { return _state == EState.PAUSE || _state == EState.COUNT_DOWN; } }
		public bool m_isPausedByInGameMenu { get { return _pauseReasonSet.Contains(EPauseReason.EPR_IN_GAME_MENU); } }
		public bool m_isCountingDown { get { return _state == EState.COUNT_DOWN; } }
		public bool m_haveInvincibleEffect { get { return m_player.m_IsInvincible; } }
		public bool m_haveFastStartEffect { get { return m_player.m_IsFastStart; } }
		public ISkillManager m_skillManager { get { return _skillManager; } }
		public TutorialManager m_tutorialManager { get { return _tutorialManager; } }
		public AutoPlayerManager m_autoPlayerManager { get { return _autoPlayerManager; } }



		/// <summary>
		/// Formats the item placement manager's energy spawn duration and its min and max play
		/// times for placing items, each to two digits.
		/// </summary>
		public string m_debugString
		{
			get
			{
				ItemPlacementManager itemPlacementManager = m_levelConstructor.m_itemPlacementManager;
				return string.Format("Energy SpawnDuration[{0:00}]\nPowerItem {1:00} to {2:00}",
				                     itemPlacementManager.m_energySpawnDuration, itemPlacementManager.m_minimumPlayTimeForPlaceItem,
				                     itemPlacementManager.m_maximumPlayTimeForPlaceItem);
			}
		}

		
		
		#endregion


		
		/// <summary>
		/// Written both by Update and by event callbacks. A callback can overwrite it within a
		/// frame: OnBikeFailed sets END and then replaces it with DELAY_FOR_NEXT_STATE in the same
		/// call.
		/// </summary>
		private EState _state;
		/// <summary>
		/// The state of after delay.
		/// </summary>
		private EState _nextStateAfterDelay;
		/// <summary>
		/// The HUD manager.
		/// </summary>
		private HUDManager _hudManager;
		/// <summary>
		/// The game difficulty manager.
		/// </summary>
		private GameDifficultyManager _gameDifficultyManager;
		/// <summary>
		/// The environment manager.
		/// </summary>
		private Enviroment.EnvironmentManager _environmentManager;

		/// <summary>
		/// The state of the cache while pause.
		/// </summary>
		private EState _cachStateWhenPause;
		/// <summary>
		/// The time of the cache scale while pause.
		/// </summary>
		private float _cachTimeScaleWhenPause;
		
		/// <summary>
		/// Created in Awake, shared with the camera, updated at the end of every Update, and
		/// destroyed from OnDestroy.
		/// </summary>
		private Utility.PhoneRotation _phoneRotation;

		private ElephentSpawner _elephenSpawner;
		
		private TutorialManager _tutorialManager;

		/// <summary>
		/// True from BEGIN_TRICK_EVENT until END_TRICK_EVENT. While it is set, ResumeGameFromPause
		/// restores play directly instead of starting a resume countdown.
		/// </summary>
		private bool _isPlayingTrick = false;



		/// <summary>
		/// The skill manager.
		/// </summary>
		private SkillManager _skillManager;
		

		#region managers
		/// <summary>
		/// The leaderboard manager.
		/// </summary>
		private OnlineLeaderboardManager _leaderboardManager;
		/// <summary>
		/// The facebook manager.
		/// </summary>
		private FacebookManager _facebookManager;
		/// <summary>
		/// The game online manager.
		/// </summary>
		private GameOnlineManager _gameOnlineManager;
		/// <summary>
		/// The player profile.
		/// </summary>
		private PlayerProfile _playerProfile;



		#endregion

		#region PrivateFieldValue

		/// <summary>
		/// Per-item score weights. They stay 0 until InitializeValueFromPlayerProgression runs near
		/// the end of Start.
		/// </summary>
		private int _coinItemScoreValue = 0;
		private int _scoreItemScoreValue = 0;
		/// <summary>
		/// Seconds remaining in DELAY_FOR_NEXT_STATE. Update lowers it by scaled deltaTime and
		/// switches state once it falls below zero.
		/// </summary>
		private float _generalUsedDelayTime;
		
		#endregion
		#endregion
		
		
		#region HandleMessage
		
		/// <summary>
		/// Consumes the wrenches.
		/// </summary>
		/// <param name="num">Number.</param>
		public void ConsumeWrenches(int num)
		{
			// Wrenches from the current run are spent first, and only the shortfall comes from the
			// profile. With 2 collected and num 5, m_wrenchCount becomes -3, the profile gives up
			// 3 and the run count returns to 0. If the combined total is too small, nothing
			// changes.
			if (m_totalWrenchCounts >= num)
			{
				m_wrenchCount -= num;
				
				if (m_wrenchCount < 0)
				{
					_playerProfile.ConsumeWrenches((uint)(-m_wrenchCount));					
					m_wrenchCount = 0;
				}
			}
		}


		
		#endregion
		
		#region AutoPlayerFunction
		public void SetAutoPlayerUserID(string userID, Texture playerPicture)
		{
			m_autoPlayer.SetPlayerUserID(userID, playerPicture);
		}
		
		public void StartAutoPlayer()
		{
			// Activates the auto player and puts it on the main block's road spline at the real
			// player's current speed, then signals the start of play.
			m_autoPlayer.gameObject.SetActive(true);
			m_autoPlayer.StartOnRoad(m_levelConstructor.GetMainBlockPath().m_roadSpline, m_player.m_Speed, 30.0f);
			m_autoPlayer.OnStartPlay();
		}
		
		public void RemoveAutoPlayer(bool immediately)
		{
			m_autoPlayer.OnLoseToPlayer(immediately);
		}
		#endregion 


		
		/// <summary>
		/// Reset this instance.
		/// </summary>
		private void Reset()
		{
			// Returns counters, pause reasons and the time scale to a fresh-run state and sets
			// LOADING. When called from Awake, the managers and HUD are still null and are
			// skipped. A reload through OnFinishLoadFadeIn resets every manager that exists.
			_timeScaleState = ETimeScaleStates.ETSS_NORMAL;
			_wrenchNumberToContinue = 1;
			m_coinCount = 0;
			m_wrenchCount = 0;
			m_scoreItemScore = 0;
			_pauseReasonSet.Clear();
			_isPlayingTrick = false;
			_targetTimeScale = 1.0f;
			// Applied at once instead of eased, so a new run does not inherit a frozen or slowed
			// scale from a trick or pause.
			Time.timeScale = _targetTimeScale;
			_playedTime = 0f;
			_state = EState.LOADING;

			if (null != _gameDifficultyManager)
			{
				_gameDifficultyManager.Reset();
			}
			
			if (null != _environmentManager)
			{
				_environmentManager.Reset();
			}
			
			if (m_levelConstructor != null)
			{
				m_levelConstructor.Reset();
			}
			
			if (_hudManager != null)
			{
				_hudManager.Reset();
			}
			
			m_player.Reset();
		}
		
		/// <summary>
		/// Raises the score collected event.
		/// </summary>
		private void OnScoreCollected()
		{
			// One per collected item. The item's score weight is applied later, in m_score.
			m_scoreItemScore += 1;
		}
		
		#region TrickEvent
		
		/// <summary>
		/// Determines what kind of performance the specified trickCount timeLeft is.
		/// </summary>
		/// <param name="trickCount">Trick count.</param>
		/// <param name="timeLeft">Time left.</param>
		private void ShowTrickPerformanceText(int trickCount, float timeLeft)
		{
			// Divides the time used (max duration minus time left) by the combo max. With max 4
			// and combo max 2: 3 s left gives 0.5 (IMPOSSIBLE), 1.5 s left gives 1.25 (GREAT), 1 s
			// left gives 1.5 (GOOD), and 0 s left gives 2 (OKAY).
			float percent = (m_player.m_trickDurationMax - timeLeft) / m_trickComboMax;
			
			
			if (percent <= 0.75f)
			{
				_performanceTextPanel.ShowPerformanceText(PerformanceTextPanel.EPerformanceTextType.EPTT_IMPOSSIBLE);
			}
			else if (percent <= 1.25f)
			{
				_performanceTextPanel.ShowPerformanceText(PerformanceTextPanel.EPerformanceTextType.EPTT_GREAT);
			}
			else if (percent <= FAST_FORWARD_EFFECT_TIME_SCALE)
			{
				_performanceTextPanel.ShowPerformanceText(PerformanceTextPanel.EPerformanceTextType.EPTT_GOOD);
			}
			else
			{
				_performanceTextPanel.ShowPerformanceText(PerformanceTextPanel.EPerformanceTextType.EPTT_OKAY);

			}
			
		}
		
		/// <summary>
		/// Does the trick bonus.
		/// </summary>
		/// <param name="trickID">Trick I.</param>
		/// <param name="timeLeft">Time left.</param>
		private void DoTrickBonus(int trickID, float timeLeft)
		{
			// Looks up the trick's gesture pattern. An id with no pattern grants nothing. Every
			// bonus kind is scaled by the remaining time.
			TrickDataManager trickManager = ApplicationFactory.GetTrickDataManager();
			GesturePattern gesturePattern = trickManager.GetGesturePattern((Trick.ETrick)trickID);
			
			if (gesturePattern != null)
			{
				// Clamped so that a late input grants a zero bonus instead of subtracting.
				timeLeft = Mathf.Max(timeLeft, 0.0f);
				
				// Grant bonus.
				ObjectUpgradeElement skillBonus = gesturePattern.m_skillBonus;
				
				if (skillBonus.m_key == EUpgradeType.EUK_SCORE)
				{
					// For example, 1.4 s left with a bonus value of 10 rounds to 14 extra score
					// items.
					int bonusScore = Mathf.RoundToInt(timeLeft * skillBonus.m_value);
					m_scoreItemScore += bonusScore;
				}
				else if (skillBonus.m_key == EUpgradeType.EUK_XP)
				{
					
					// Distance bonus is the bonus value times the remaining time.
					m_player.AddBonusDistance(skillBonus.m_value * timeLeft);
					
				}
				else if (skillBonus.m_key == EUpgradeType.EUK_ENERGY)
				{
					// Energy granted is the player's consume rate times the bonus value times the
					// remaining time, so the bonus follows the player's drain speed.
					float energy = m_player.m_playerEnergy.m_energyConsumeRate * skillBonus.m_value * timeLeft;
					m_player.AddEnergy(energy);
				}
				else if (skillBonus.m_key == EUpgradeType.EUK_COIN)
				{
					// Rounded before the uint cast. With 0.6 s left and value 5, this adds 3
					// coins.
					m_coinCount += (uint)Mathf.RoundToInt(timeLeft * skillBonus.m_value);
				}
			}
			
			
			
			
		}
		#endregion TrickEvent
		
		/// <summary>
		/// Raises the nut coin collected event.
		/// </summary>
		private void OnCoinCollected(int count)
		{				
			// Scales the collected count by the player's multiplier, so 3 coins at multiplier 2
			// add 6.
			int score = count * m_player.m_coinCollectedMultiply;			
			m_coinCount += (uint)score;
		}
		
		/// <summary>
		/// Raises the wrench collected event.
		/// </summary>
		private void OnWrenchCollected()
		{
			m_wrenchCount  += 1;						
		}

		/// <summary>
		/// This and the next three handlers only set or clear m_eventRequestMessage, which is
		/// exposed through the public property.
		/// </summary>
		private void OnRequestTurnLeft()
		{
			m_eventRequestMessage = "Turn Left Now!!";
		}

		private void OnRequestTurnRight()
		{
			m_eventRequestMessage = "Turn Right Now!!";
		}

		private void OnRequestTrickStart()
		{
			m_eventRequestMessage = "Jump Now!!";
		}

		private void OnEndRequest()
		{
			m_eventRequestMessage = null;
		}





		#region SystemEvent
		
		/// <summary>
		/// Awake this instance.
		/// </summary>
		private void Awake()
		{
			// Runs first so that counters and the time scale are valid before anything else. The
			// managers it would reset do not exist yet.
			Reset();

			_phoneRotation = new PhoneRotation(8.0f);

			m_dynamicCamera.SetIPhoneRotation(_phoneRotation);
			
			// The spawner holds the level constructor, the player and the prefab. Update ticks it,
			// and the environment events start and stop it.
			_elephenSpawner = new ElephentSpawner(m_levelConstructor, m_player, m_elephentPrefab);
			
			// The level constructor gets this object both as its game-information source and as
			// its auto-player controller.
			m_levelConstructor.SetGameInformation(this);
			m_levelConstructor.SetAutoPlayerController(this);

			
			// The skill manager is taken from this same GameObject, and the as-cast yields null if
			// no such component is attached.
			_skillManager = this.GetComponent(typeof(SkillManager)) as SkillManager;
			
			this._facebookManager = ApplicationFactory.GetFacebookManager();
			this._gameOnlineManager = ApplicationFactory.GetGameOnlineManager();
			this._leaderboardManager = ApplicationFactory.GetOnlineLeaderboardManager();
			
			
			// Refreshes the leaderboard only if its last refresh is older than the given threshold
			// of 300.
			_leaderboardManager.RefreshIfLastRefreshTimeAgo(300);
			
			_playerProfile = ApplicationFactory.GetLocalPlayerProfile();
			
			_autoPlayerManager = new AutoPlayerManager();
			// This object is passed twice, as the auto-player controller and as the
			// game-information source, along with the online managers.
			_autoPlayerManager.Initialize(this, this, _leaderboardManager, _facebookManager);
			
		}

		/// <summary>
		/// Start this instance.
		/// </summary>
		private void Start()
		{
			// Sets up the event client ahead of the callback registrations below.
			InitializeEventClient();
			
			RegisterCallBackForEvent(OnWrenchCollected, EMTBEventType.WRENCH_COLLECTED);
			
			RegisterCallBackForEvent(OnRequestTurnLeft, EMTBEventType.REQUEST_INPUT_TURN_LEFT);
			RegisterCallBackForEvent(OnRequestTurnRight, EMTBEventType.REQUEST_INPUT_TURN_RIGHT);
			RegisterCallBackForEvent(OnRequestTrickStart, EMTBEventType.REQUEST_INPUT_TRICK_START);
			RegisterCallBackForEvent(OnEndRequest, EMTBEventType.END_REQUEST_INPUT);

			// Bike death goes to OnBikeFailed, which chooses between a checkpoint retry and the
			// revive flow.
			RegisterCallBackForIntEvent(OnBikeFailed, EMTBEventType.BIKE_DEAD); 
			
			RegisterCallBackForEvent(RestartGame, EMTBEventType.GAME_RESET);
			RegisterCallBackForEvent(PauseGameByInGameMenu, EMTBEventType.GAME_PAUSE);
			RegisterCallBackForEvent(PauseGameByTutorial, EMTBEventType.TUTORIAL_PAUSE);
			
			RegisterCallBackForEvent(OnResumeGameFromInGameMenu, EMTBEventType.GAME_RESUME_FROM_PAUSE);
			RegisterCallBackForEvent(OnResumeGameFromTutorial, EMTBEventType.TUTORIAL_RESUME);
			
			RegisterCallBackForEvent(OnStartSpawnElephant, EMTBEventType.ELEPHANT_START_SPAWN);
			RegisterCallBackForEvent(OnStopSpawnElephant, EMTBEventType.ELEPHANT_STOP_SPAWN);
			
			
			RegisterCallBackForEvent(OnNewEnvironment, EMTBEventType.NEW_ENVIRONMENT);
			
			RegisterCallBackForEvent(OnCameraLightShakeRequest, EMTBEventType.CAMERA_LIGHT_SHAKE_REQUEST);
			RegisterCallBackForEvent(OnCameraHeavyShakeRequest, EMTBEventType.CAMERA_HEAVY_SHAKE_REQUEST);
			
			RegisterCallBackForEvent(OnBeginTrickEvent, EMTBEventType.BEGIN_TRICK_EVENT);
			RegisterCallBackForEvent(OnTrickAnimFinished, EMTBEventType.TICK_ANIM_FINISHED);
			RegisterCallBackForEvent(OnEnterTrickArea, EMTBEventType.ENTER_TRICK_AREA);
			RegisterCallBackForEvent(OnEndTrickEvent, EMTBEventType.END_TRICK_EVENT);			
			RegisterCallBackForIntEvent(OnCoinCollected, EMTBEventType.COIN_COLLECTED);
			RegisterCallBackForEvent(OnTrickFailed, EMTBEventType.TRICK_EVENT_FAILED);			
			RegisterCallBackForEvent(OnScoreCollected, EMTBEventType.SCORE_COLLECTED);
			
			RegisterCallBackForEvent(OnGameQuitRequest, EMTBEventType.GAME_QUIT_REQUEST);
			RegisterCallBackForEvent(OnTutorialSuccess, EMTBEventType.TURTORIAL_SUCCESSFUL);
			
			RegisterCallBackForEvent(OnActivateFastStart, EMTBEventType.BROOSTER_FAST_START_ACTIVATE);
			RegisterCallBackForEvent(OnActivateSecondChance, EMTBEventType.BROOSTER_SECOND_CHANCE_ACTIVATE);
			
			// Int-float events carry the trick id or count plus the time left, which both handlers
			// use to scale or grade the result.
			RegisterCallBackForIntFloatEvent(DoTrickBonus, EMTBEventType.TRICK_BONUS_REQUEST);			
			RegisterCallBackForIntFloatEvent(ShowTrickPerformanceText, EMTBEventType.TRICK_BONUS_SHOW_TEXT);
			
			
			RegisterCallBackForIntEvent(OnHurt, EMTBEventType.PLAYER_HURT);
			
		

			// Requires a scene object named HUDManager. GameObject.Find returns null otherwise,
			// and the next line would throw.
			GameObject hudManager = GameObject.Find("HUDManager");
			_hudManager = hudManager.GetComponent(typeof(HUDManager)) as HUDManager;			
			_hudManager.SetHudInformation(this);
			_hudManager.SetGameOnlineManager(_gameOnlineManager, _leaderboardManager);
			_hudManager.Initialize();
			
			// The environment and difficulty managers are only created here, after Awake's Reset,
			// which is why Reset checks them for null.
			_environmentManager = new EnvironmentManager(this, m_levelConstructor, m_player.transform, this);
			_environmentManager.m_startGameLevel = m_startGameLevel;
			_gameDifficultyManager = new GameDifficultyManager(this, this);
			
			// Only an empty string takes the default. A null name does not equal string.Empty and
			// is passed to LoadXML as it is.
			if (_difficultyFileName == string.Empty)
			{
				_difficultyFileName = "test_difficulty_data";
			}
			
			_gameDifficultyManager.LoadXML(_difficultyFileName);
			
			m_levelConstructor.SetGameDifficultyInfo(_gameDifficultyManager);
			
			
			m_player.SetLevelInfo(m_levelConstructor);
			m_player.SetGameDifficultyInfo(_gameDifficultyManager);
			
			
			m_autoPlayer.SetLevelInfo(m_levelConstructor);
			m_autoPlayer.SetSplineInfoFromRealPlayer(m_player);
			m_autoPlayer.SetGameDifficultyInfo(_gameDifficultyManager);
			m_autoPlayer.SetGameInfomation(this);
			m_autoPlayer.gameObject.SetActive(false);
			
			if (m_debugDifficutly != -1)
			{
				_gameDifficultyManager.m_debugDifficultyLevel = m_debugDifficutly;
			}
			
			
			// Reset runs after the optional debug difficulty level has been set.
			_gameDifficultyManager.Reset();
			
			if (_environmentFileName == string.Empty)
			{
				_environmentFileName = "test_environment_data";
			}
			
			// Loads the pattern pack before the environment data, then resets the manager before
			// it is handed to the level constructor.
			_environmentManager.LoadPackXML(_patternPackFileName);
			_environmentManager.LoadXML(_environmentFileName);
			
			_environmentManager.Reset();
			
			
			m_levelConstructor.SetEnvironmentManager(_environmentManager);
			
			// Deserialize creates _tutorialManager through its out parameter, so it has to run
			// before the tutorial manager is used just below.
			Deserialize();			
			_tutorialManager.Initialize(m_difficultyInfo, m_levelConstructor, this, ApplicationFactory.GetInputSetting(), m_tutorialDisabled);
			_tutorialManager.SetTutorialTricks(m_tricksForTutorial);
			m_player.SetTutorialManager(_tutorialManager);			
			// RestartGame shows the loading screen. When it finishes fading in, the run is reset
			// and rebuilt. When it finishes fading out, StartGame begins the countdown.
			m_loadingSceneHUD.me_onFinishFadeOut += OnFinishLoadFadeOut;
			m_loadingSceneHUD.me_onFinishFadeIn += OnFinishLoadFadeIn;
			
			
			SetUpSceneForStarting();
			
			// Initialize based on the player progression data from selected bike
			
			InitializeValueFromPlayerProgression();

			// With no loading screen shown on start, the countdown begins immediately. Otherwise
			// StartGame waits for the fade-out callback.
			if (!m_loadingSceneHUD.m_showOnStart)
			{
				StartGame();
			}
		}
		
		private void InitializeBroosters()
		{
		}

		private void InitializeValueFromPlayerProgression()
		{
			// The score item weight depends on the profile's score upgrade level, while the coin
			// weight is a fixed constant.
			_scoreItemScoreValue = PlayerProgressionInfo.GetScoreItemScoreValueFromUpgrade(_playerProfile.m_currentScoreLevel);
			_coinItemScoreValue = PlayerProgressionInfo.COIN_ITEM_SCORE;
		}
		
		private float GetCurrentTargetTimeScale()
		{
			// In NORMAL, fast start outranks fast forward (2.0 over 1.5), and without either boost
			// the current level's own time scale applies.
			float targetTimeScale = 1.0f;

			switch (_timeScaleState)
			{
			case ETimeScaleStates.ETSS_NORMAL:
				if (m_player.m_IsFastStart)
				{
					targetTimeScale = FAST_START_EFFECT_TIME_SCALE;
				}
				else if (m_player.m_IsFastForward)
				{
					targetTimeScale = FAST_FORWARD_EFFECT_TIME_SCALE;
				}
				else
				{
					targetTimeScale = _environmentManager.m_currentLevelTimeScale;
				}
				break;
			case ETimeScaleStates.ETSS_PLAYING_TRICK:
				targetTimeScale = 0.25f;
				break;
			case ETimeScaleStates.ETSS_WAIT_FOR_TRICK_INPUT:
				targetTimeScale = 0.0f;
				break;
			}
			return targetTimeScale;
		}
		
		#region TrickEvent
		/// <summary>
		/// Raises the enter trick area event.
		/// </summary>
		private void OnEnterTrickArea()
		{
			m_player.OnEnterTrickArea();
		}
		
		
		/// <summary>
		/// Raises the being trick event event.
		/// </summary>
		private void OnBeginTrickEvent()
		{
			// The target becomes 0. UpdateTimeScale eases toward it, so a scale of 1.0 reaches a
			// full stop after half a real second.
			_isPlayingTrick = true;
			_timeScaleState = ETimeScaleStates.ETSS_WAIT_FOR_TRICK_INPUT;
			_targetTimeScale = GetCurrentTargetTimeScale();
			_hudManager.OnTrickStart();
			
		}
		public void OnPlayTrickAnimation()
		{			
			// Public entry point that moves from the frozen input wait to 0.25 slow motion while
			// the trick plays.
			_timeScaleState = ETimeScaleStates.ETSS_PLAYING_TRICK;			
			_targetTimeScale = GetCurrentTargetTimeScale();
		}
		private void OnTrickAnimFinished()
		{
		}
		
		private void OnEndTrickEvent()
		{
			// Recomputed instead of set to 1, so a boost that is still active brings back its
			// faster scale.
			_timeScaleState = ETimeScaleStates.ETSS_NORMAL;
			_targetTimeScale = GetCurrentTargetTimeScale();
			_isPlayingTrick = false;
			
			m_player.OnEndTrickEvent();
			
		}
		#endregion
		
		private void OnNewEnvironment()
		{
			// Passes the new environment, and the difficulty of its current pattern entry, to the
			// level constructor and difficulty manager.
			EnvironmentInfo currentEnvironmentInfo = _environmentManager.GetCurrentEnvironmentInfo();
			m_levelConstructor.SetNewEnvironment(currentEnvironmentInfo);
			
			EnvironmentPatternInfo.PatternInfoEntry patternInfoEntry;
			_environmentManager.GetCurrentEnvironmentPatternInfoEntry(out patternInfoEntry);			
			
			_gameDifficultyManager.m_currentDifficultyLevel = patternInfoEntry.m_difficultyLevel;

			DifficultyInfo difficultyInfo = _gameDifficultyManager.GetDifficultyInfo(patternInfoEntry.m_difficultyLevel);
			
			m_levelConstructor.SetNewDifficultyLevel(difficultyInfo);
			
			// Spawner speed and interval are only refreshed when it is already spawning and the
			// new environment is the elephant grass-field category.
			if (true == _elephenSpawner.m_isSpawning
			    && BlockInfo.EBlockCategory.GRASS_FIELD_ELEPHANT == m_environmentManager.GetCurrentEnvironmentInfo().m_environmentCategory)
			{
				_elephenSpawner.SetSpawnInfo(difficultyInfo.m_elephantSpeed, difficultyInfo.m_elephantInterval);
			}
			
			// During a trick the target is left alone, so the freeze or slow motion is not
			// overridden.
			if (ETimeScaleStates.ETSS_NORMAL == _timeScaleState)
			{
				_targetTimeScale = GetCurrentTargetTimeScale();
			}
		}
		
		private void OnStopSpawnElephant()
		{
			// Leaving an elephant section restores the default camera mode and stops spawning.
			m_dynamicCamera.ChangeCameraMode(ECameraMode.DEFAULT);
			_elephenSpawner.StopSpawn();
		}
		
		private void OnStartSpawnElephant()
		{
			// Entering one switches to the behind camera and spawns at the difficulty manager's
			// current elephant speed and interval.
			m_dynamicCamera.ChangeCameraMode(ECameraMode.BEHIND);
			_elephenSpawner.SetSpawnInfo(_gameDifficultyManager.m_currentElephantSpeed, _gameDifficultyManager.m_currentElephantInterval);
			_elephenSpawner.StartSpawn();
		}
		
		private void UpdateTimeScale()
		{		
			// Moves the scale toward the target by twice the unscaled delta each frame and clamps
			// at the target. Going from 1.0 to 0.25 takes 0.375 real seconds. Unscaled time is
			// used because scaled delta shrinks toward zero along with the scale.
			_targetTimeScale = GetCurrentTargetTimeScale();
			// Skipped in PAUSE and COUNT_DOWN, so the 0 scale set by PauseGame stays in place.
			if (_targetTimeScale != Time.timeScale && _state != EState.PAUSE && _state != EState.COUNT_DOWN)
			{
				if (Time.timeScale > _targetTimeScale)
				{
					float newTimeScale = Time.timeScale - Time.unscaledDeltaTime * 2.0f;
					if (newTimeScale < _targetTimeScale)
					{
						newTimeScale = _targetTimeScale;
					}
					
					Time.timeScale = newTimeScale;
					
				}
				else
				{    
					float newTimeScale = Time.timeScale + Time.unscaledDeltaTime * 2.0f;
					if (newTimeScale > _targetTimeScale)
					{
						newTimeScale = _targetTimeScale;
					}
					
					Time.timeScale = newTimeScale;
					
				}
			}
		}
		
		private void OnTrickFailed()
		{
			// Only checkpoint mode reacts, scheduling a retry after 0.5 s. Otherwise a failed
			// trick changes no state here.
			if (m_levelConstructor.IsCheckPointModeEnabled())
			{
				_state = GameManager.EState.DELAY_FOR_NEXT_STATE;
				_nextStateAfterDelay = EState.CHECK_POINT_RETRY;
				_generalUsedDelayTime = 0.5f;
			}
		}
		
		private void OnHurt(int instanceID) // player instance id
		{
			if (m_levelConstructor.IsCheckPointModeEnabled())
			{
				// In checkpoint mode, a hit refills energy and schedules a checkpoint retry after
				// 1 s.
				m_player.m_playerEnergy.RefillFullEnergy();
				_nextStateAfterDelay = EState.CHECK_POINT_RETRY;
				_state = GameManager.EState.DELAY_FOR_NEXT_STATE;					
				_generalUsedDelayTime = 1f;
			}
		}
		
		private void OnBikeFailed(int intValue)
		{
			// END is set first, but both branches replace it with a timed delay. The later
			// OnGameEnd call therefore passes its END guard.
			_state = EState.END;
			if (m_levelConstructor.IsCheckPointModeEnabled())
			{
				m_player.m_playerEnergy.RefillFullEnergy();
				_nextStateAfterDelay = EState.CHECK_POINT_RETRY;
				_state = GameManager.EState.DELAY_FOR_NEXT_STATE;					
				_generalUsedDelayTime = 1f;
			}
			else
			{
				// Outside checkpoint mode, the revive flow starts after 2 s: Update then offers
				// the second-chance booster or ends the game.
				_nextStateAfterDelay = EState.COUNT_DOWN_REVIVE;
				_state = GameManager.EState.DELAY_FOR_NEXT_STATE;				
				_generalUsedDelayTime = 2f;
				
			}
		}
		
		private void OnGameQuitRequest()
		{
			// A quit request ends with a 0.25 s delay instead of the default 2 s.
			OnGameEnd(0.25f);
		}
		
		private void OnGameEnd(float delayTime = 2f)
		{
			// Guarded by END, which this method sets itself, so the scoring, saving and scene
			// change run only once until the state changes again.
			if (_state != EState.END)
			{				
				int finalScore = PlayerProgressionInfo.CalculateFinalScoreWithBonus(m_score);

				GameAnalyticsSDK.Events.GA_Design.NewEvent("PlayerNutCoins", m_coinCount);
				GameAnalyticsSDK.Events.GA_Design.NewEvent("PlayerDistance", m_totalDistance);				
				GameAnalyticsSDK.Events.GA_Design.NewEvent("PlayerScore", finalScore);
				GameAnalyticsSDK.Events.GA_Design.NewEvent("PlayTime", _playedTime);
				// The score-item analytics event is derived from the final score divided by the
				// per-item score weight.
				GameAnalyticsSDK.Events.GA_Design.NewEvent(AnalyticTranslator.TranslateScoreItem(finalScore / _scoreItemScoreValue));
				GameAnalyticsSDK.Events.GA_Design.NewEvent(AnalyticTranslator.TranslateStage(m_environmentManager.m_currentLevelIndex));
								
				// Credits this run's coins and wrenches to the profile and increments both play
				// counters.
				_playerProfile.AddCoins(m_coinCount, (uint)m_wrenchCount);
				_playerProfile.m_notSavePlaySessionCount++;
				_playerProfile.m_playCount++;
				
				GameService.GameServiceManager gameServiceManager = ApplicationFactory.GetGameServiceManager();
				if (gameServiceManager != null)
				{
					gameServiceManager.ReportScore(finalScore);
				}
				
				GameService.AchievementTracker achievementTracker = ApplicationFactory.GetAchievementTracker();
				
				if (achievementTracker != null)
				{
					achievementTracker.TestScore(finalScore);
					achievementTracker.TestCoin(m_coinCount);
					achievementTracker.TestDistance(m_totalDistance);
				}
				
				// WaitForSeconds counts scaled time, so the delay follows Time.timeScale.
				// Serialize writes the tutorial and item-placement save right away.
				StartCoroutine(GoToNewSummaryScene(delayTime));
				Serialize();
				
				_state = EState.END;
				Scene.SceneManager sceneManager = ApplicationFactory.GetSceneManager();			
				
				BikePlayer.EUpgradeType skillType;
				float skillValue;
				
				m_player.GetBikeSpecialSkill(out skillType, out skillValue);
				
				uint coin = m_coinCount;
				
				ScoreSummary score;
				score = new ScoreSummary();
				
				// When logged in, the weekly leaderboard score read before the update becomes the
				// old score, or 0 when there is no entry. Otherwise the local high score plays
				// that role.
				if (_gameOnlineManager.m_logInCompleted)
				{
					OnlineScoreObj? oldScorePtr = _leaderboardManager.GetCurrentUserScore(ELeaderboardTimestamp.THIS_WEEK);
					
					int oldScore = oldScorePtr != null ? oldScorePtr.Value.m_score : 0;
					_leaderboardManager.UpdateScore(finalScore);
					
					score = new ScoreSummary(oldScore, m_score, finalScore, (int)coin, m_totalDistance, skillType, skillValue);
				}
				else
				{
					LocalScore localScore = ApplicationFactory.GetLocalScore();
					int oldScore = localScore.GetLocalHighScore();
					localScore.SetLocalHighScore(finalScore);
					
					score = new ScoreSummary(oldScore, m_score, finalScore, (int)coin, m_totalDistance, skillType, skillValue);
				}
				
				// The summary is stored under a key for the summary scene that GoToNewSummaryScene
				// loads.
				sceneManager.StoreMessage("ScoreSummary", SceneCollection.NewScoreSummary, score);
			}
		}
		
		private IEnumerator GoToNewSummaryScene(float delay)
		{
			yield return new WaitForSeconds(delay);
			Application.LoadLevel(SceneCollection.NewScoreSummary);
		}
		
		private void OnFinishLoadFadeOut()
		{
			StartGame();
		}
		
		private void OnFinishLoadFadeIn()
		{
			// Resets counters and rebuilds the level and player start before hiding the loading
			// screen.
			Reset();
			SetUpSceneForStarting();
			m_loadingSceneHUD.Hide();
		}
		
		private void OnTutorialSuccess()
		{
			// Clears coins and score items earned during the tutorial before the real start
			// countdown.
			m_coinCount = 0;
			m_scoreItemScore = 0;
			
			_hudManager.StartGameStartCountDown(0.0f, true);
		}
		
		private void OnActivateSecondChance()
		{
			// Stops the HUD retry countdown and uses up the booster. ReviveGame then sets
			// COUNT_DOWN, which cancels the pending FINISH_COUNT_DOWN_REVIVE.
			_hudManager.EndRetryCountDown();
			_playerProfile.OnActivatedBrooster(BroosterInfo.EBroosterType.EBT_SECOND_CHANCE);
			
			ReviveGame();
		}
		
		private void OnActivateFastStart()
		{
			
			// Fast start, magnet and invincibility all last FAST_START_DURATION. While fast start
			// is active, GetCurrentTargetTimeScale targets 2.0.
			float fastStartDuration = FAST_START_DURATION;
			FastStartEffect fastStartEffect = new FastStartEffect(fastStartDuration, null);			
			m_player.ApplyGameEffect(fastStartEffect);
			
			MagnetEffect magnetEffect = new MagnetEffect(m_player.transform, m_player.m_magnetRenderer, fastStartDuration, 1, null);
			m_player.ApplyGameEffect(magnetEffect);

			Dictionary<Items.ItemCoin.ENutCoinType, int> addInfo = new Dictionary<ItemCoin.ENutCoinType, int>();
			InvincibleEffect invEffect = new InvincibleEffect(m_player.m_PlayerCollider, m_player.m_FrontWheelCollider, m_player.m_RearWheelCollider, m_player.m_invincibleRenderer, m_player.m_fastForwardRenderer, fastStartDuration, false, addInfo, null);
			m_player.ApplyGameEffect(invEffect);

			_playerProfile.OnActivatedBrooster(BroosterInfo.EBroosterType.EBT_FAST_START);
		}
		
		
		
		/// <summary>
		/// Restarts the game.
		/// </summary>
		private void RestartGame()
		{
			m_loadingSceneHUD.Show();
		}
		
		
		private void StartGame()
		{
			// The tutorial path hides the phone input HUD and the normal path shows it. Both paths
			// set COUNT_DOWN.
			if (_tutorialManager.m_isPlayingTutorial)
			{
				
				SetTutorialStartCountDown();
				SendEvent(EMTBEventType.TUTORIAL_PHONE_HUD_INPUT_HIDE_ALL);
			}
			else
			{
				SetGameStartCountDown();
				SendEvent(EMTBEventType.TUTORIAL_PHONE_HUD_INPUT_SHOW_ALL);
			}
		}
		
		
		private void SetUpSceneForStarting()
		{
			// Rebuilds the level before placing the player on its main road, using the same
			// arguments as revive and checkpoint retry. The camera and follower are snapped only
			// if assigned.
			m_levelConstructor.Initialize();
			
			m_player.StartOnRoad(m_levelConstructor.GetMainBlockPath().m_roadSpline, 0.5f, 0.0f);
			
			if (m_dynamicCamera != null)
			{
				m_dynamicCamera.SnapCamera();
			}
			
			if (m_donutFollowscript != null)
			{
				m_donutFollowscript.Snap();
			}
		}

		private void OnCameraLightShakeRequest()
		{
			m_dynamicCamera.LightShake();
		}

		private void OnCameraHeavyShakeRequest()
		{
			m_dynamicCamera.HeavyShake();
		}
		
		private void ReviveGame()
		{

			// This sets COUNT_DOWN, and the call further down then replaces the countdown type
			// with ECDT_START_REVIVE_GAME. Update therefore runs the game with no booster checks.
			SetGameStartCountDown();
			m_levelConstructor.OnRevived();
			
			m_player.Reset();
			m_player.Revive();
			m_player.StartOnRoad(m_levelConstructor.GetMainBlockPath().m_roadSpline, 0.5f, 0.0f);
			// Syncs the level constructor's point index with the player's new position on the
			// spline.
			m_levelConstructor.m_currentPointIndex = m_player.m_currentIndexOnSpline;
			// Each revive doubles the wrench count shown as needed to continue.
			_wrenchNumberToContinue *= 2;
			
			if (m_dynamicCamera != null)
			{
				m_dynamicCamera.SnapCamera();
			}
			
			if (m_donutFollowscript != null)
			{
				m_donutFollowscript.Snap();
			}
			
			SetGameStartReivedGameCountDown();
			
			
			// Restarts elephant spawning if the revive lands in an elephant section and the
			// spawner is not already spawning.
			if (false == _elephenSpawner.m_isSpawning && BlockInfo.EBlockCategory.GRASS_FIELD_ELEPHANT == m_environmentManager.GetCurrentEnvironmentInfo().m_environmentCategory)
			{
				_elephenSpawner.StartSpawn();
			}
		}
		
		private void RunGame()
		{
			// The only place that enters RUN.
			m_player.StartRunning();
			_state = EState.RUN;
		}
		
		private void PauseGameByInGameMenu()
		{
			PauseGame(EPauseReason.EPR_IN_GAME_MENU);
		}

		private void PauseGameByTutorial()
		{
			PauseGame(EPauseReason.EPR_TUTORIAL);
		}

		private void PauseGame(EPauseReason reason)
		{
			_pauseReasonSet.Add(reason);
			
			// Only RUN or COUNT_DOWN actually pause. In other states the reason is recorded and
			// nothing else changes.
			if (_state == EState.RUN || _state == EState.COUNT_DOWN)
			{
				// Pausing during a countdown keeps whatever state was cached earlier, so the
				// countdown state itself is never restored.
				if (_state != EState.COUNT_DOWN)
				{
					_cachStateWhenPause = _state;
				}
				_cachTimeScaleWhenPause = Time.timeScale;
				_state = EState.PAUSE;
				// The scale set here holds because UpdateTimeScale does nothing in PAUSE.
				Time.timeScale = 0.0f;
			}
		}

		private void SetGameStartCountDown()
		{
			_state = EState.COUNT_DOWN;
			_countDownType = ECountDownType.ECDT_START_GAME;
			// Only the start-game countdown passes true as the second argument. The resume,
			// tutorial and revive countdowns pass false.
			_hudManager.StartGameStartCountDown(COUNT_DOWN_TIME, true);
		}
		
		private void SetGameResumeCountDown()
		{
			_state = EState.COUNT_DOWN;
			_countDownType = ECountDownType.ECDT_RESUME;			
			_hudManager.StartGameStartCountDown(COUNT_DOWN_TIME, false);
		}

		private void SetTutorialStartCountDown()
		{
			_state = EState.COUNT_DOWN;
			_countDownType = ECountDownType.ECDT_START_TUTORIAL;			
			_hudManager.StartGameStartCountDown(COUNT_DOWN_TIME, false);
		}
		
		private void SetGameStartReivedGameCountDown()
		{
			_state = EState.COUNT_DOWN;
			_countDownType = ECountDownType.ECDT_START_REVIVE_GAME;						
			_hudManager.StartGameStartCountDown(COUNT_DOWN_TIME, false);
		}
		
		private void ResumeGameFromPause(EPauseReason reason)
		{
			if (_state == EState.PAUSE)
			{
				// Resume requests outside PAUSE are ignored, and the reason stays in the set.
				_pauseReasonSet.Remove(reason);
				
				// Other reasons keep play paused. For example, closing the menu during a tutorial
				// pause leaves the game paused.
				if (_pauseReasonSet.Count == 0)
				{
					// Tutorial resumes, a cached state other than RUN, and paused tricks restore
					// play immediately. Closing the menu during normal running instead gets a
					// countdown, after which Update's ECDT_RESUME case calls PrivateResume.
					if (reason == EPauseReason.EPR_TUTORIAL || _cachStateWhenPause != EState.RUN || _isPlayingTrick)
					{
						PrivateResume();
					}
					else
					{
						SetGameResumeCountDown();
					}
				}
			}
		}

		private void OnResumeGameFromInGameMenu()
		{
			ResumeGameFromPause(EPauseReason.EPR_IN_GAME_MENU);
		}

		private void OnResumeGameFromTutorial()
		{
			ResumeGameFromPause(EPauseReason.EPR_TUTORIAL);
		}

		private void PrivateResume()
		{
			// Restores the scale and state cached by PauseGame. UpdateTimeScale then eases on from
			// there.
			Time.timeScale = _cachTimeScaleWhenPause;
			_state = _cachStateWhenPause;
		}

		private string GetSavePath()
		{
			// Single save file in Unity's persistent data folder, shared by Serialize and
			// Deserialize.
			return Application.persistentDataPath + Path.AltDirectorySeparatorChar + "global.json";
		}
		
		private void Serialize()
		{
			string filePath = GetSavePath();
			
			// The tutorial manager and item placement manager both write into one dictionary.
			// FileMode.Create then replaces any earlier file.
			Dictionary<string, object> jsonData = new Dictionary<string, object>();
			
			TutorialManager.Serialize(_tutorialManager, jsonData);
			
			m_levelConstructor.m_itemPlacementManager.Serialize(jsonData);
			
			using (var stream = new FileStream(filePath, FileMode.Create))
			{
				using (StreamWriter sw = new StreamWriter(stream))
				{
					sw.WriteLine(JsonFx.Json.JsonWriter.Serialize(jsonData));
				}
			}
			Debug.Log(string.Concat("Serialize File to ", filePath));
		}
		
		private void Deserialize()
		{
			string filePath = GetSavePath();
			
			// With no file, the tutorial manager is still created from null, so Start can rely on
			// it.
			if (!File.Exists(filePath))
			{
				Debug.Log("<<<<<<<<  GameManager::Deserialize() No File  >>>>>>>>>>>>>");
				TutorialManager.Deserialize(null, out _tutorialManager);
				return;
			}
			
			Dictionary<string, object> jsonData = null;
			
			using (var stream = new FileStream(filePath, FileMode.OpenOrCreate))
			{
				using (StreamReader sr = new StreamReader(stream))
				{
					// The as-cast gives null when the JSON top level is not an object. The
					// tutorial manager is then built from null and item placement is left
					// unchanged.
					jsonData = JsonFx.Json.JsonReader.Deserialize(sr.ReadToEnd()) as Dictionary<string, object>;
				}
			}
			
			TutorialManager.Deserialize(jsonData, out _tutorialManager);
			
			if (null != jsonData)
			{				
				m_levelConstructor.m_itemPlacementManager.Deserialize(jsonData);
			}
		}
		
		private void OnDrawGizmos()
		{
			// Gizmos can be drawn before Start creates the environment manager, hence the null
			// check.
			if (_environmentManager != null)
			{
				_environmentManager.OnDrawGizmos();
			}
		}
		
		public override void OnDestroy()
		{
			base.OnDestroy();
			_phoneRotation.OnDestroy();
		}
		
		public bool ShouldSpeedUpPlayTime()
		{
			// Boost-driven speed-ups count toward played time at the faster rate.
			return m_player.m_IsFastForward || m_player.m_IsFastStart;
		}
		
		private void Update()
		{
			switch (_state)
			{
			case EState.LOADING:
				break;
			case EState.COUNT_DOWN:
				// Polls the HUD countdown each frame. When it finishes, the action depends on the
				// stored countdown type.
				if (_hudManager.IsCountDownStartGameFinished())
				{
					switch (_countDownType)
					{
					case ECountDownType.ECDT_START_GAME:
						// The fast-start booster is only offered as a button, while the
						// power-up-time booster is used up automatically at every game start.
						if (_playerProfile.IsBroosterAvailable(BroosterInfo.EBroosterType.EBT_FAST_START))
						{
							_hudManager.ShowWhilePlayBroosterButtonsPanel(BroosterInfo.EBroosterType.EBT_FAST_START);
						}
						
						if (_playerProfile.IsBroosterAvailable(BroosterInfo.EBroosterType.EBT_POWER_UP_TIME))
						{
							_playerProfile.OnActivatedBrooster(BroosterInfo.EBroosterType.EBT_POWER_UP_TIME);
						}
						
						RunGame();
						
						break;
					case ECountDownType.ECDT_RESUME:
						PrivateResume();
						break;
					case ECountDownType.ECDT_START_TUTORIAL:
						RunGame();
						break;
					case ECountDownType.ECDT_START_REVIVE_GAME:
						RunGame();
						break;
					default:
						break;
					}
				}
				break;
			case EState.FINISH_COUNT_DOWN_REVIVE:
				// OnGameEnd sets END, so this case runs for a single frame.
				OnGameEnd();
				SendEvent(EMTBEventType.GAME_CONTINUE_TIMEOUT);
				break;
			case EState.DELAY_FOR_NEXT_STATE:
				
				// Scaled time, so a slowed or frozen scale stretches the delay.
				_generalUsedDelayTime -= Time.deltaTime;
				
				if (_generalUsedDelayTime < 0)
				{
					_state = _nextStateAfterDelay;
					// On revive, an available second-chance booster is shown and the delay
					// restarts for COUNT_DOWN_REVIVE_TIME, ending in FINISH_COUNT_DOWN_REVIVE.
					// Otherwise the game finishes on the next frame.
					if (_state == EState.COUNT_DOWN_REVIVE)
					{
						if (_playerProfile.IsBroosterAvailable(BroosterInfo.EBroosterType.EBT_SECOND_CHANCE))
						{
							_hudManager.ShowWhilePlayBroosterButtonsPanel(BroosterInfo.EBroosterType.EBT_SECOND_CHANCE);
							_nextStateAfterDelay = EState.FINISH_COUNT_DOWN_REVIVE;
							_generalUsedDelayTime = COUNT_DOWN_REVIVE_TIME;
							_state = EState.DELAY_FOR_NEXT_STATE;
						}
						else
						{
							_state = EState.FINISH_COUNT_DOWN_REVIVE;
						}
					}
					else if (_state == EState.CHECK_POINT_RETRY)
					{
						// A checkpoint retry rebuilds the path from the checkpoint, resets and
						// re-places the player, and runs straight away with no countdown.
						SendEvent(EMTBEventType.RETRY_AT_CHECK_POINT);
						
						_tutorialManager.SetTutorialTricks(m_tricksForTutorial);
						
						
						m_levelConstructor.ReconstructPathWithCheckPoint();
						m_player.Reset();
						m_player.StartOnRoad(m_levelConstructor.GetMainBlockPath().m_roadSpline, 0.5f, 0.0f);
						
						RunGame();
					}
					
				}
				
				break;
			case EState.PAUSE:
				break;
			case EState.RUN:
				
				int currentBlockIndex = m_levelConstructor.GetCurrentBlockIndex();
				// Once the player is past block index 1, a new block is added and the oldest one
				// removed, keeping a sliding window of blocks around the player.
				if (currentBlockIndex > 1)
				{
					m_levelConstructor.AddNewBlockThenRemoveLastBlock();
				}
				
				// Safety types at or above ETYPE_LOW_ON_AIR put the player on the safe spline, and
				// lower ones on the normal road. The swap only happens when the current spline
				// differs.
				if ((int)m_player.m_safetyType >= (int)SafetyFlag.ETYPE_LOW_ON_AIR)
				{
					if (m_player.m_playerRoadSpline != m_levelConstructor.GetMainBlockPath().m_safeRoadSpline)
					{
						m_player.SwapRoad(m_levelConstructor.GetMainBlockPath().m_safeRoadSpline);
					}
				}
				else
				{
					if (m_player.m_playerRoadSpline != m_levelConstructor.GetMainBlockPath().m_roadSpline)
					{
						m_player.SwapRoad(m_levelConstructor.GetMainBlockPath().m_roadSpline);
					}
				}
				
				m_levelConstructor.m_currentPointIndex = m_player.m_currentIndexOnSpline;
				
				// deltaTime is already scaled. At scales above 1 with no boost, dividing by the
				// scale gives real time: scale 1.25 with a 0.016 s frame gives deltaTime 0.02 and
				// adds 0.016. Under a 2.0 boost the full 0.032 is added.
				if (Time.timeScale <= 1f)
				{
					_playedTime += Time.deltaTime;
				}
				else if (ShouldSpeedUpPlayTime())
				{
					_playedTime += Time.deltaTime;
				}
				else
				{
					_playedTime += Time.deltaTime / Time.timeScale;
				}
				
				_autoPlayerManager.Update();
				
				break;
			case EState.END:
				break;
			}
			
			// These run in every state, including PAUSE and END.
			_phoneRotation.Update();
			
			_environmentManager.Update();
			
			UpdateTimeScale();
			
			_elephenSpawner.Update();
		}
		
		#endregion
	}
}
