using System.Collections.Generic;
using System.IO;
using CodeStage.AntiCheat.ObscuredTypes;
using Fenrivel.Brooster;
using Fenrivel.Events;
using Fenrivel.Facebook;
using Fenrivel.Factory;
using Fenrivel.HUD;
using Fenrivel.HUD.WhilePlayHUD;
using Fenrivel.Online;
using Fenrivel.Trick;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

namespace Fenrivel.Tests
{
	/// <summary>
	/// The in-run HUD: tricks drawn on the gesture grid, the resume countdown, the booster buttons,
	/// the continue offer and the racing rank, on a stand-in run (GameInfo).
	/// </summary>
	[Collection("Engine")]
	public class TricksHudTests
	{
		/// <summary>
		/// Serves as both the game information and the real-time source that the HUDs take; nearly
		/// every member returns a constant, and only the public fields below change between steps.
		/// </summary>
		private class GameInfo : IGameInformation, IRealTimeData
		{
			/// <summary>
			/// A combo limit of 1 and one wrench to continue unless a test sets them otherwise.
			/// </summary>
			public int ComboMax = 1, Score, WrenchesToContinue = 1;
			public uint Wrenches;

			public float m_totalDistance { get { return 0f; } }
			public ObscuredUInt m_coinCount { get { return 0u; } }
			public string m_eventRequestMessage { get { return null; } }
			public float m_speed { get { return 10f; } }
			public int m_speedUpAccelator { get { return 0; } }
			public float m_energyValue { get { return 100f; } }
			public float m_energyPercentage { get { return 1f; } }
			public List<ETrick> m_availableTricks { get { return null; } }
			public float m_trickDurationMax { get { return 5f; } }
			public float m_extraEnergy { get { return 0f; } }
			public float m_playedTime { get { return 0f; } }
			public IGameDifficultyInfo m_difficultyInfo { get { return null; } }
			public uint m_playerLifeCount { get { return 1; } }
			/// <summary>
			/// The wrench count the continue offer compares against m_wrenchNumberToContinue.
			/// </summary>
			public uint m_totalWrenchCounts { get { return Wrenches; } }
			public int m_wrenchNumberToContinue { get { return WrenchesToContinue; } }
			public ObscuredInt m_score { get { return Score; } }
			public int m_scoreItemScoreValue { get { return 150; } }
			public int m_coinItemScoreValue { get { return 250; } }
			public GameManager.EState m_gameManagerState { get { return GameManager.EState.RUN; } }
			public Vector3 m_currentTangentDirection { get { return Vector3.forward; } }
			public Vector3 m_currentPlayerPosition { get { return Vector3.zero; } }
			public bool m_isPausing { get { return false; } }
			public bool m_isPausedByInGameMenu { get { return false; } }
			public ISkillManager m_skillManager { get { return null; } }
			public bool m_haveInvincibleEffect { get { return false; } }
			public bool m_haveFastStartEffect { get { return false; } }
			public bool m_changeLevelByScore { get { return false; } }
			public int m_gameLevelIndex { get { return 0; } }
			public TutorialManager m_tutorialManager { get { return null; } }
			public AutoPlayerManager m_autoPlayerManager { get { return null; } }
			public int m_trickComboMax { get { return ComboMax; } }
			public string m_debugString { get { return null; } }
			/// <summary>
			/// Real time comes from the engine's Time, so HUD timers keyed to real time keep going
			/// while Time.timeScale is 0, as the lifted-finger test relies on.
			/// </summary>
			public float m_realTime { get { return Time.realtimeSinceStartup; } }
			public float m_realTimeDelta { get { return Time.unscaledDeltaTime; } }
		}

		/// <summary>
		/// A loaded friends' board, best score first.
		/// </summary>
		private class Board : OnlineLeaderboard
		{
			/// <summary>
			/// Ranks follow argument order: Board(900, 500, 200) gives ranks 1, 2 and 3 for
			/// friend0, friend1 and friend2.
			/// </summary>
			public Board(params int[] scores) : base(ApplicationFactory.GetGameOnlineManager(), null, new OnlineProfilePictureCollection(ApplicationFactory.GetGameOnlineManager()))
			{
				for (int i = 0; i < scores.Length; i++)
				{
					pm_topScoreList.Add(new OnlineScoreObj(scores[i], i + 1, "friend" + i, "Friend " + i, null));
				}
				// Set through reflection so the board reads as already loaded without any request.
				typeof(OnlineLeaderboard).GetProperty("m_isScoresReady").SetValue(this, true);
			}

			/// <summary>
			/// Empty overrides, so the board never sends or receives online requests.
			/// </summary>
			protected override void InternalRequestUpdateCurrentUserScore(int score)
			{
			}

			protected override void InternalRequestNewLeaderboard(int localFriendScoreCount, int topFriendScoreCount)
			{
			}

			protected override void OnGotScores(Dictionary<string, object> scoreJsonDict)
			{
			}
		}

		private readonly GameInfo _game = new GameInfo();
		/// <summary>
		/// Every event heard by the listener, in firing order; tests clear it between phases.
		/// </summary>
		private readonly List<EMTBEventType> _events = new List<EMTBEventType>();
		/// <summary>
		/// The wrench number label on the continue button, kept so the retry test can read its
		/// text.
		/// </summary>
		private UILabel _wrenchLabel;

		public TricksHudTests()
		{
			Engine.Reset();
			Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), "fenrivel-tricks-" + Path.GetRandomFileName());
			Directory.CreateDirectory(Engine.PersistentDataPath);
			Engine.SetScreen(1280, 720);
			// One listener for all event types; each callback adds its own copied type so events
			// are logged by kind.
			EventMonoBehavior listener = new GameObject("Listener").AddComponent<EventMonoBehavior>();
			foreach (EMTBEventType type in System.Enum.GetValues(typeof(EMTBEventType)))
			{
				EMTBEventType heard = type;
				listener.RegisterCallBackForEvent(() => _events.Add(heard), type);
			}
		}

		/// <summary>
		/// Creates a named GameObject, parents it when a parent is given, and returns the new
		/// component.
		/// </summary>
		private static T Child<T>(GameObject parent, string name) where T : Component
		{
			GameObject go = new GameObject(name);
			if (parent != null)
			{
				go.transform.parent = parent.transform;
			}
			return go.AddComponent<T>();
		}

		private static GesturePattern Pattern(ETrick trick, params int[] points)
		{
			GesturePattern pattern = ScriptableObject.CreateInstance<GesturePattern>();
			pattern.m_trick = trick;
			pattern.m_patterns = points;
			return pattern;
		}

		/// <summary>
		/// A UI camera over a UIRoot holding the gesture HUD with its recogniser; the 3x3 grid
		/// then lies 193 px apart from (447, 531) on the 1280x720 screen.
		/// </summary>
		private GestureHUD BuildGestureHUD(bool advancedMode, params GesturePattern[] patterns)
		{
			// The trick mode is read from the shared other setting, so it must be set before the
			// HUD is built.
			ApplicationFactory.GetOtherSetting().m_advanceTrickMode = advancedMode;
			UnityEngine.Camera camera = Child<UnityEngine.Camera>(null, "UICamera");
			camera.orthographic = true;
			camera.orthographicSize = 1f;
			GameObject root = Child<UIRoot>(null, "UIRoot").gameObject;
			GestureHUD hud = Child<GestureHUD>(root, "GestureHUD");
			// The recogniser sits on the HUD's own object.
			hud.gameObject.AddComponent<GestureRegconizer>();
			GameObject point = new GameObject("GesturePoint");
			point.SetActive(false);
			hud.m_prefabGesturePoint = point.AddComponent<GesturePoint>();
			hud.m_prefabGesturePoint.m_sprite = point.AddComponent<UISprite>();
			hud.m_prefabGesturePoint.m_tweenScale = point.AddComponent<TweenScale>();
			// Gives the point template a 100 by 100 box collider.
			point.AddComponent<BoxCollider>().size = new Vector3(100f, 100f, 1f);
			hud.m_prefabGuideLine = Child<GestureLineRenderer>(null, "Line");
			// One line template serves for the plain, failed and success guide lines.
			hud.m_prefabFailedGuideLine = hud.m_prefabGuideLine;
			hud.m_prefabSuccessGuideLine = hud.m_prefabGuideLine;
			hud.m_progressBar = Child<UISlider>(hud.gameObject, "ProgressBar");
			Child<UISprite>(hud.m_progressBar.gameObject, "Foreground");
			hud.m_tutorialPanel = Child<UIPanel>(hud.gameObject, "Tutorial");
			// One engine step lets the newly added components start before Initialize.
			Engine.Step(0.02f);
			// The 3x3 grid numbers the points 0 to 8 row by row, with a spacing of 193 across and
			// 174 down; _game is passed as both information sources.
			hud.Initialize(new int[3, 3] { { 0, 1, 2 }, { 3, 4, 5 }, { 6, 7, 8 } }, new Vector3(193f, 174f, 0f), new List<GesturePattern>(patterns), _game, _game);
			return hud;
		}

		private static Vector2 PointOnScreen(int id)
		{
			// Column is id % 3, row is id / 3: id 5 gives column 2 and row 1, so (447 + 386, 531.2
			// - 174) = (833, 357.2).
			return new Vector2(447f + 193f * (id % 3), 531.2f - 174f * (id / 3));
		}

		private static void Draw(params int[] ids)
		{
			foreach (int id in ids)
			{
				// One moved touch per point, each followed by a 0.02 second step so the HUD sees
				// them one at a time.
				Engine.SetTouches(new Touch(0, PointOnScreen(id), TouchPhase.Moved));
				Engine.Step(0.02f);
			}
		}

		private static void Release()
		{
			// Stepping with no touches lifts the finger.
			Engine.SetTouches();
			Engine.Step(0.02f);
		}

		/// <summary>
		/// The ids of every GesturePoint under the HUD, sorted so they can be compared as sets.
		/// </summary>
		private static List<int> ActivePoints(GestureHUD hud)
		{
			List<int> ids = new List<int>();
			foreach (GesturePoint point in hud.GetComponentsInChildren<GesturePoint>())
			{
				ids.Add(point.m_ID);
			}
			ids.Sort();
			return ids;
		}

		[Fact]
		public void ADrawnPatternIsRecognisedAndAWrongOneFailsTheTrick()
		{
			// A combo limit of 3 with advanced mode on.
			_game.ComboMax = 3;
			GestureHUD hud = BuildGestureHUD(true, Pattern(ETrick.TRICK1, 0, 1, 2), Pattern(ETrick.TRICK2, 0, 4, 8));
			hud.ShowHUD();
			// 0, 4, 5 matches neither pattern, so the trick fails on release and the trick event
			// ends within 1.1 seconds.
			Draw(0, 4, 5);
			Release();
			Assert.Contains(EMTBEventType.TRICK_EVENT_FAILED, _events);
			Engine.Run(1.1f, 0.05f);
			Assert.Contains(EMTBEventType.END_TRICK_EVENT, _events);

			_events.Clear();
			hud.ShowHUD();
			Draw(0, 4, 8);
			Release();
			// The exact pattern 0, 4, 8 fires one hit per point, then success.
			Assert.Equal(new[] { EMTBEventType.TRICK_INPUT_TARGET_HIT, EMTBEventType.TRICK_INPUT_TARGET_HIT, EMTBEventType.TRICK_INPUT_TARGET_HIT, EMTBEventType.TRICK_INPUT_SUCESS }, _events);
		}

		[Fact]
		public void NormalModeWantsThePatternPointsInOrderAndSkipsOthers()
		{
			_game.ComboMax = 3;
			GestureHUD hud = BuildGestureHUD(false, Pattern(ETrick.TRICK1, 0, 1, 2));
			hud.ShowHUD();
			// In normal mode only the points of the current pattern are shown.
			Assert.Equal(new List<int> { 0, 1, 2 }, ActivePoints(hud));

			// Traced: 1 is not the next point and is skipped, 0 hits, 2 is skipped, then 1 and 2
			// hit, so three hits and one success.
			Draw(1, 0, 2, 1, 2);
			Assert.Single(_events.FindAll(e => e == EMTBEventType.TRICK_INPUT_SUCESS));
			Assert.Equal(3, _events.FindAll(e => e == EMTBEventType.TRICK_INPUT_TARGET_HIT).Count);
		}

		[Fact]
		public void LiftingTheFingerMidPatternEndsTheTrickEventOnRealTimeWhileTheGameIsFrozen()
		{
			// The game clock is frozen; the trick end must come from real time.
			Time.timeScale = 0f;
			GestureHUD hud = BuildGestureHUD(false, Pattern(ETrick.TRICK1, 0, 1, 2));
			hud.ShowHUD();
			Draw(0, 1);
			Release();
			// The trick event ends between 0.9 and 1.1 seconds after the finger lifts, with no
			// success.
			Engine.Run(0.9f, 0.05f);
			Assert.DoesNotContain(EMTBEventType.END_TRICK_EVENT, _events);
			Engine.Run(0.2f, 0.05f);
			Assert.Contains(EMTBEventType.END_TRICK_EVENT, _events);
			Assert.DoesNotContain(EMTBEventType.TRICK_INPUT_SUCESS, _events);
		}

		[Fact]
		public void BelowTheComboLimitTheNextPatternFollowsASuccess()
		{
			// With a limit of 2, one success leaves room for a second pattern.
			_game.ComboMax = 2;
			GestureHUD hud = BuildGestureHUD(false, Pattern(ETrick.TRICK1, 0, 1, 2), Pattern(ETrick.TRICK2, 6, 7, 8));
			hud.ShowHUD();
			List<int> first = ActivePoints(hud);
			Draw(first.ToArray());
			Release();
			// After 0.6 seconds a different set of three points is shown and the trick event is
			// still running.
			Engine.Run(0.6f, 0.05f);
			List<int> second = ActivePoints(hud);
			Assert.Equal(3, second.Count);
			Assert.NotEqual(first, second);
			Assert.DoesNotContain(EMTBEventType.END_TRICK_EVENT, _events);
		}

		/// <summary>
		/// Builds and wires every panel HUDManager uses; with no leaderboard given it takes the
		/// factory's manager.
		/// </summary>
		private HUDManager BuildHUD(OnlineLeaderboardManager leaderboard = null)
		{
			HUDManager hud = Child<HUDManager>(null, "HUDManager");
			hud.m_countDownPanel = Child<CountDownPanel>(hud.gameObject, "CountDown");
			hud.m_countDownPanel.m_countLabel = Child<UILabel>(hud.m_countDownPanel.gameObject, "Count");
			hud.m_countDownPanel.m_finishSprite = Child<UISprite>(hud.m_countDownPanel.gameObject, "Go").gameObject;
			hud.m_scoreboardPanel = Child<ScoreboardPanel>(hud.gameObject, "Scoreboard");
			hud.m_scoreboardPanel.m_coinNumberLabel = Child<UILabel>(hud.m_scoreboardPanel.gameObject, "Coins");
			hud.m_scoreboardPanel.m_distantNumberLabel = Child<UILabel>(hud.m_scoreboardPanel.gameObject, "Distance");
			hud.m_scoreboardPanel.m_distantFracNumberLabel = Child<UILabel>(hud.m_scoreboardPanel.gameObject, "DistanceFrac");
			hud.m_nutsPanel = Child<NutsPanel>(hud.gameObject, "Nuts");
			hud.m_nutsPanel.m_coinNumberLabel = Child<UILabel>(hud.m_nutsPanel.gameObject, "Count");
			hud.m_localPlayerScorePanel = Child<LocalPlayerScorePanel>(hud.gameObject, "Score");
			UILabel score = Child<UILabel>(hud.m_localPlayerScorePanel.gameObject, "Label");
			// The score label carries colour and scale tweens.
			score.gameObject.AddComponent<TweenColor>();
			score.gameObject.AddComponent<TweenScale>();
			// These panel fields are not public, so they are set by reflection.
			SetField(hud.m_localPlayerScorePanel, "m_scoreNumberLabel", score);
			SetField(hud.m_localPlayerScorePanel, "m_uiProfilePicture", Child<UITexture>(hud.m_localPlayerScorePanel.gameObject, "Picture"));
			hud.m_pausePanel = Child<PausePanel>(hud.gameObject, "Pause");
			hud.m_pausePanel.m_pauseButton = Child<ButtonCallBack>(hud.m_pausePanel.gameObject, "PauseButton");
			hud.m_pauseMenuPanel = Child<PauseMenuPanel>(hud.gameObject, "PauseMenu");
			hud.m_pauseMenuPanel.m_menu = new GameObject("Menu");
			hud.m_pauseMenuPanel.m_menu.transform.parent = hud.m_pauseMenuPanel.transform;
			hud.m_pauseMenuPanel.m_resumeButton = Child<ButtonCallBack>(hud.m_pauseMenuPanel.m_menu, "Resume");
			hud.m_pauseMenuPanel.m_restartButton = Child<ButtonCallBack>(hud.m_pauseMenuPanel.m_menu, "Restart");
			hud.m_pauseMenuPanel.m_quitButton = Child<ButtonCallBack>(hud.m_pauseMenuPanel.m_menu, "Quit");
			GameObject retry = new GameObject("Retry");
			// The retry panel starts inactive.
			retry.SetActive(false);
			retry.transform.parent = hud.transform;
			hud.m_retryPanel = retry.AddComponent<RetryPanel>();
			hud.m_retryPanel.m_countDownPanel = Child<CountDownPanel>(retry, "CountDown");
			hud.m_retryPanel.m_countDownPanel.m_countLabel = Child<UILabel>(hud.m_retryPanel.m_countDownPanel.gameObject, "Count");
			hud.m_retryPanel.m_countDownPanel.m_finishSprite = new GameObject("Go");
			hud.m_retryPanel._continueButtonCallback = Child<ButtonCallBack>(retry, "ContinueButton");
			// The wrench label sits on a sprite under the continue button.
			_wrenchLabel = Child<UILabel>(Child<UISprite>(hud.m_retryPanel._continueButtonCallback.gameObject, "WrenchPanel").gameObject, "WrenchNumber");
			hud.m_broosterButtonPanels = Child<WhilePlayBroosterButtonPanels>(hud.gameObject, "Boosters");
			// Each button is named after the private field it fills, which the booster test reads
			// back through the names.
			foreach (string name in new[] { "_fastStartBroosterButtonCallBack", "_secondChanceBroosterButtonCallBack" })
			{
				SetField(hud.m_broosterButtonPanels, name, Child<ButtonCallBack>(hud.m_broosterButtonPanels.gameObject, name));
			}
			hud.m_racingRank = Child<WhilePlayRacingRank>(hud.gameObject, "RacingRank");
			hud.m_racingRank.m_nextRank = Child<WhilePlayRacingRankRow>(hud.m_racingRank.gameObject, "Next");
			hud.m_racingRank.m_nextRank.m_scoreLabel = Child<UILabel>(hud.m_racingRank.m_nextRank.gameObject, "Score");
			hud.m_racingRank.m_dropRankPos = new Vector3(0f, -100f, 0f);
			hud.m_racingRank.m_currentRank = Child<WhilePlayRacingRankRow>(hud.m_racingRank.gameObject, "Current");
			hud.m_racingRank.m_currentRank.m_scoreLabel = Child<UILabel>(hud.m_racingRank.m_currentRank.gameObject, "Score");
			hud.m_racingRank.m_numberOneSymbol = Child<UISprite>(hud.m_racingRank.gameObject, "NumberOne").gameObject;
			hud.m_racingRank.m_whilePlayPanel = Child<UIPanel>(hud.m_racingRank.gameObject, "Panel");
			hud.m_gestureHUD = Child<GestureHUD>(hud.gameObject, "GestureHUD");
			hud.m_gestureHUD.m_tutorialPanel = Child<UIPanel>(hud.m_gestureHUD.gameObject, "Tutorial");
			// Information and online managers are set before Initialize, then one step runs.
			hud.SetHudInformation(_game);
			hud.SetGameOnlineManager(ApplicationFactory.GetGameOnlineManager(), leaderboard ?? ApplicationFactory.GetOnlineLeaderboardManager());
			hud.Initialize();
			Engine.Step(0.02f);
			return hud;
		}

		private static void SetField(object target, string name, object value)
		{
			// Looks up only non-public instance fields; a misspelled name gives a null field and a
			// NullReferenceException.
			target.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(target, value);
		}

		private static void Press(Component button, bool down)
		{
			// Sends OnPress to the button's object, as a touch down or release would.
			button.gameObject.SendMessage("OnPress", down);
		}

		[Fact]
		public void TheResumeCountdownRunsWhilePausedWithoutTheFinishSpriteAndAZeroCountdownEndsAtOnce()
		{
			HUDManager hud = BuildHUD();
			// The resume countdown runs with the game clock stopped.
			Time.timeScale = 0f;
			hud.StartGameStartCountDown(3f, false);
			Engine.Run(3.05f, 0.05f);
			Assert.True(hud.IsCountDownStartGameFinished());
			// With false as the second argument the finish sprite stays hidden.
			Assert.False(hud.m_countDownPanel.m_finishSprite.activeSelf);

			// A zero countdown is finished as soon as it starts.
			hud.StartGameStartCountDown(0f, true);
			Assert.True(hud.IsCountDownStartGameFinished());
		}

		[Fact]
		public void ABoosterButtonIsOfferedForThreeSecondsOfGameTime()
		{
			HUDManager hud = BuildHUD();
			Assert.False(hud.m_broosterButtonPanels.gameObject.activeSelf);
			hud.ShowWhilePlayBroosterButtonsPanel(BroosterInfo.EBroosterType.EBT_FAST_START);
			Engine.Step(0.02f);
			ButtonCallBack[] buttons = hud.m_broosterButtonPanels.GetComponentsInChildren<ButtonCallBack>();
			Assert.Equal("_fastStartBroosterButtonCallBack", Assert.Single(buttons).name);
			// The press alone fires nothing; the event comes on release, and the panel hides at
			// once.
			Press(buttons[0], true);
			Assert.Empty(_events);
			Press(buttons[0], false);
			Assert.Equal(new[] { EMTBEventType.BROOSTER_FAST_START_ACTIVATE }, _events);
			Assert.False(hud.m_broosterButtonPanels.gameObject.activeSelf);

			// Left alone, the second-chance offer is still shown at 2.9 seconds and gone by 3.1.
			hud.ShowWhilePlayBroosterButtonsPanel(BroosterInfo.EBroosterType.EBT_SECOND_CHANCE);
			Engine.Run(2.9f, 0.1f);
			Assert.Equal("_secondChanceBroosterButtonCallBack", Assert.Single(hud.m_broosterButtonPanels.GetComponentsInChildren<ButtonCallBack>()).name);
			Engine.Run(0.2f, 0.1f);
			Assert.False(hud.m_broosterButtonPanels.gameObject.activeSelf);
			// The lapsed offer adds no event to the one fast-start activation.
			Assert.Single(_events);
		}

		[Fact]
		public void TheContinueIsGrantedOnlyWithEnoughWrenchesAndLapsesAtTheEndOfItsCountdown()
		{
			HUDManager hud = BuildHUD();
			RetryPanel retry = hud.m_retryPanel;
			// Two wrenches owned and two needed, so the label reads X2.
			_game.Wrenches = 2;
			_game.WrenchesToContinue = 2;
			retry.StartCountDown(3f);
			Assert.Equal("X2", _wrenchLabel.text);
			// Pressing down is enough: with enough wrenches the retry succeeds and the panel
			// closes.
			Press(retry._continueButtonCallback, true);
			Assert.Equal(RetryPanel.EState.ES_RETRY_SUCCESS, retry.m_state);
			Assert.False(retry.gameObject.activeSelf);

			// Four needed against two owned, so the press fails.
			_game.WrenchesToContinue = 4;
			retry.StartCountDown(3f);
			Press(retry._continueButtonCallback, true);
			Assert.Equal(RetryPanel.EState.ES_RETRY_FAILED, retry.m_state);

			retry.StartCountDown(3f);
			// Untouched, the countdown still runs at 2.9 seconds and fails by 3.1.
			Engine.Run(2.9f, 0.1f);
			Assert.Equal(RetryPanel.EState.ES_COUNT_DOWN, retry.m_state);
			Engine.Run(0.2f, 0.1f);
			Assert.Equal(RetryPanel.EState.ES_RETRY_FAILED, retry.m_state);
			Assert.False(retry.gameObject.activeSelf);
		}

		[Fact]
		public void TheNextFriendScoreToBeatIsShownThenPassedUpToFirstPlace()
		{
			// A fresh leaderboard manager with last week empty and this week 900, 500, 200.
			OnlineLeaderboardManager leaderboard = new GameObject("Leaderboard").AddComponent<OnlineLeaderboardManager>();
			SetField(leaderboard, "_lastWeekLeaderboard", new Board());
			SetField(leaderboard, "_currentWeekLeaderboard", new Board(900, 500, 200));
			FacebookManager facebook = ApplicationFactory.GetFacebookManager();
			// The racing rank needs a logged-in Facebook manager; it is taken from the factory, so
			// the finally block logs it out again.
			typeof(FacebookManager).GetProperty("m_isLogin").SetValue(facebook, true);
			try
			{
				// Score 300 sits between 200 and 500, so 500 is the next score to beat.
				_game.Score = 300;
				HUDManager hud = BuildHUD(leaderboard);
				WhilePlayRacingRank rank = hud.m_racingRank;
				Engine.Step(0.05f);
				Assert.Equal("500", rank.m_nextRank.m_scoreLabel.text);
				Assert.False(rank.m_numberOneSymbol.activeSelf);

				// At 600 the next score is 900, the top one, and the number-one symbol shows.
				_game.Score = 600;
				Engine.Run(2.5f, 0.05f);
				Assert.Equal("900", rank.m_nextRank.m_scoreLabel.text);
				Assert.True(rank.m_numberOneSymbol.activeSelf);

				// At 1000 the player has passed every friend: the next row moves to the drop
				// position and the current row shows 1000.
				_game.Score = 1000;
				Engine.Run(1.5f, 0.05f);
				Assert.Equal(rank.m_dropRankPos, rank.m_nextRank.transform.localPosition);
				Assert.Equal("1000", rank.m_currentRank.m_scoreLabel.text);
			}
			finally
			{
				typeof(FacebookManager).GetProperty("m_isLogin").SetValue(facebook, false);
			}
		}
	}
}
