/*
 * End-to-end tests that start the host with a script of commands, then check its printed output
 * and the preference files it saves. The first class shares one lazily started host run. That run
 * ends a seeded run on the score summary, closes the level-up popup, brags, and moves on to the
 * main menu. Four of its tests read that output, and the fifth reuses its saved profile for a
 * second run. The second class drives the game's classes in-process under the Engine collection
 * and swaps scenes by hand.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Fenrivel.Config;
using Fenrivel.GameReview;
using Fenrivel.GameService;
using Fenrivel.HUD;
using Fenrivel.HUD.GameReview;
using Fenrivel.Setting;
using UnityEngine;
using UnityEngine.Host;
using VoxelBusters.NativePlugins;
using Xunit;

namespace Fenrivel.Tests
{
	/// <summary>
	/// After a run, from the host: the summary screen with its level-up popup, the brag share, Next
	/// to the main menu; the score, analytics and saved profile that go with it (one host run).
	/// </summary>
	public class AfterRunTests
	{
		/// <summary>
		/// Lazy makes the host run start once, on the first test that reads it; every later test in
		/// the class reads the same output and data folder.
		/// </summary>
		private static readonly Lazy<(string Data, int Code, string Output)> s_Run = new Lazy<(string, int, string)>(() =>
		{
			string data = HostTests.NewDataFolder();
			// The watch lines print each value as it changes, so the output holds the coins both
			// before and after the level-up reward is paid.
			var run = HostTests.RunHost(data, "until-scene NewScoreSummary 250\nwatch LevelUpRewardPopUp LevelUpRewardPopUp.m_show\nwatch m_coinCountLabel UILabel.text\nwatch NewSummaryScoreHUD NewSummaryScoreHUD._playerProfile.m_nutCoin\nwait 5\n" +
				"click m_closeButton\nwait 1\nclick _onBragButtonCallBack\nwait 3\nclick _onNextButtonCallBack\nuntil-scene NewMainMenuScene 3\n", "--scene", "GameScene", "--seed", "5", "--seconds", "300");
			return (data, run.Code, run.Output);
		});

		private static string After(string marker)
		{
			// Passing the output as the message puts the whole host log in the failure report when
			// the run itself failed.
			Assert.True(s_Run.Value.Code == 0, s_Run.Value.Output);
			string output = s_Run.Value.Output;
			// A missing marker makes IndexOf return -1 and Substring throw, which fails the test.
			return output.Substring(output.IndexOf(marker));
		}

		[Fact]
		public void TheSummaryAddsTheRunsXPWithTheLevelUpRewardSavesTheProfileAndNextGoesToTheMainMenu()
		{
			string summary = After("[scene] NewScoreSummary");
			// Regex.Match takes the first match after the summary starts, which is the coin count
			// before the reward.
			int coinsBefore = int.Parse(Regex.Match(summary, @"_playerProfile.m_nutCoin = (\d+)").Groups[1].Value);
			// Invariant culture keeps the decimal point parseable on any locale; the cast
			// truncates, e.g. 1234.7 gives 1234.
			int distance = (int)float.Parse(Regex.Match(s_Run.Value.Output, @"Design PlayerDistance = ([0-9.]+)").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
			Assert.Contains("LevelUpRewardPopUp.m_show = True", summary);
			Assert.Contains("UILabel.text = 1500", summary);
			Assert.Contains("[scene] NewMainMenuScene", summary);
			// The profile is saved as a JSON string inside the file, so its quotes appear escaped;
			// with a distance of 1234 the XP expected is 334.
			string saved = File.ReadAllText(Path.Combine(s_Run.Value.Data, "PlayerPrefs.json"));
			// Level 1 needs 900 XP: the rest of the run's distance stays as XP on level 2.
			Assert.Contains("\\\"Level\\\":2,\\\"XP\\\":" + (distance - 900) + ",", saved);
			Assert.Contains("\\\"Coin\\\":" + (coinsBefore + 1500) + ",", saved);
			// Only the part before the main menu is checked, so exceptions logged after the scene
			// change do not count.
			Assert.DoesNotContain("Exception", summary.Substring(0, summary.IndexOf("[scene] NewMainMenuScene")));
		}

		[Fact]
		public void TheNextRunAtLevelTwoGetsAOnePercentLevelBonusAndIsCheckedAgainstTheSavedHighScore()
		{
			Assert.True(s_Run.Value.Code == 0, s_Run.Value.Output);
			string data = HostTests.NewDataFolder();
			// Copying the first run's PlayerPrefs starts this run at level 2, with its high score
			// saved.
			File.Copy(Path.Combine(s_Run.Value.Data, "PlayerPrefs.json"), Path.Combine(data, "PlayerPrefs.json"));
			var run = HostTests.RunHost(data, "watch SceneManager SceneManager.GetMessage(ScoreSummary).m_baseScore\nwatch SceneManager SceneManager.GetMessage(ScoreSummary).m_oldHighScore\nuntil-scene NewScoreSummary 250\n" +
				"watch NewSummaryScoreHUD NewSummaryScoreHUD._levelBonusNumber.text\nwatch NewSummaryScoreHUD NewSummaryScoreHUD._scoreNumberLabel.text\nwait 4\n", "--scene", "GameScene", "--seed", "1", "--seconds", "300");
			Assert.True(run.Code == 0, run.Output);
			// [1-9] refuses a zero base score, so an empty run fails here.
			int baseScore = int.Parse(Regex.Match(run.Output, @"m_baseScore = ([1-9]\d*)").Groups[1].Value);
			Assert.Contains("_levelBonusNumber.text = 1%", run.Output);
			// The trailing space stops a shorter score from matching as a prefix, e.g. 1234 inside
			// 12345.
			Assert.Contains("m_oldHighScore = " + Regex.Match(s_Run.Value.Output, @"Design PlayerScore = (\d+)").Groups[1].Value + " ", run.Output);
			// The bonus uses integer division, e.g. base 12345 gives 12345 + 123 = 12468, shown as
			// "12,468"; the last label value is the final one.
			Assert.Equal((baseScore + baseScore / 100).ToString("#,0"), Regex.Matches(run.Output, @"_scoreNumberLabel.text = (\S+)").Last().Groups[1].Value);
		}

		[Fact]
		public void BragTakesAScreenshotAndSharesItWithTheScore()
		{
			string score = Regex.Match(s_Run.Value.Output, @"Design PlayerScore = (\d+)").Groups[1].Value;
			// The share text carries the run's score in grouped digits, so the brag click must
			// have used this run's score.
			Assert.Contains("share sheet: \"I just score " + int.Parse(score).ToString("#,0") + ". Can you beat mine?\" with image", After("> click _onBragButtonCallBack"));
		}

		[Fact]
		public void TheRunsScoreGoesToTheGameServicesLeaderboardAfterSignIn()
		{
			string output = After("[scene] GameScene");
			string score = Regex.Match(output, @"Design PlayerScore = (\d+)").Groups[1].Value;
			// signIn > 0 also rules out a missing line (-1), and the submission must come after
			// it.
			int signIn = output.IndexOf("game services: signed in");
			Assert.True(signIn > 0 && signIn < output.IndexOf("leaderboard com.lorroria.xcitemountainbike.101 score " + score), output);
		}

		[Fact]
		public void TheRunAndTheSummaryReachTheAnalytics()
		{
			string output = After("[scene] GameScene");
			foreach (string e in new[] { "Design PlayerScore", "Design Stage:", "Design ScreenVisits:NewScoreSummary", "Design Level:2", "Design SummaryBrag:FB" })
			{
				Assert.Contains("[GameAnalytics stand-in] " + e, output);
			}
		}
	}

	/// <summary>Achievements and the rate prompt through the game's own classes.</summary>
	[Collection("Engine")]
	public class AfterRunRuleTests
	{
		[Fact]
		public void AchievementsReportEveryMilestoneReachedToTheSignedInGameServices()
		{
			// One distance of 3000 must report all three milestone achievements as complete.
			new AchievementTracker().TestDistance(3000f);
			Assert.True(NPBinding.GameServices.LocalUser.IsAuthenticated);
			foreach (string id in new[] { "004", "005", "006" })
			{
				Assert.Equal(1.0, NPBinding.GameServices.AchievementProgress["com.lorroria.xcitemountainbike." + id]);
			}
		}

		private static void Set(object o, string field, object value)
		{
			// Private instance fields only; a wrong name yields a null FieldInfo and the call
			// throws.
			o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(o, value);
		}

		/// <summary>A review popup prefab with its three buttons.</summary>
		private static GameReviewPopup PopupPrefab()
		{
			GameObject go = new GameObject("GameReviewPopup", typeof(UIPanel));
			GameReviewPopup popup = go.AddComponent<GameReviewPopup>();
			foreach (string f in new[] { "_reviewCallback", "_remindCallback", "_dontShowAgainCallback" })
			{
				// Each button is a child named after the popup field it fills, so the test can
				// later find it by that name.
				GameObject b = new GameObject(f, typeof(ButtonCallBack));
				b.transform.SetParent(go.transform, false);
				Set(popup, f, b.GetComponent<ButtonCallBack>());
			}
			Engine.MarkAsPrefab(go);
			return popup;
		}

		[Fact]
		public void AfterTenMinutesPlayedTheMenuAsksForAReviewWhichOpensTheStorePageAndIsNotAskedAgain()
		{
			string data = HostTests.NewDataFolder();
			// The longer 900-second run gives the scripted play time enough room to reach the
			// review prompt.
			var run = HostTests.RunHost(data, HostTests.Examples("run-review"), "--scene", "GameScene", "--seed", "1", "--seconds", "900");
			Assert.True(run.Code == 0, run.Output);
			// Stripping carriage returns lets the two consecutive lines match on any newline
			// style.
			Assert.Contains("[host] opened market://details?id=com.example.bikegame\n[host] opened https://play.google.com/store/apps/details?id=com.example.bikegame", run.Output.Replace("\r", ""));
			Assert.Contains("\"DontShowAgain\":true", File.ReadAllText(Path.Combine(data, "gameReviewSetting.json")));
		}

		[Fact]
		public void TheReviewPromptShowsAfterThePlayTimeInItsSceneAndRemindWaitsAWeek()
		{
			Engine.Reset();
			Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), "fenrivel-review-" + Path.GetRandomFileName());
			Directory.CreateDirectory(Engine.PersistentDataPath);
			Engine.SceneNames.Clear();
			Engine.SceneNames.AddRange(new[] { "GameScene", "NewMainMenuScene" });
			// The builder runs on every scene load and gives each scene a UI camera and the menu
			// popups.
			Engine.SceneBuilder = name =>
			{
				new GameObject("UI Camera", typeof(UnityEngine.Camera), typeof(UICamera));
				MenuTests.Popups();
			};
			Engine.LoadScene("GameScene");
			string file = Path.Combine(Engine.PersistentDataPath, "gameReviewSetting.json");
			GameReviewConfig config = new GameReviewConfig { m_playingScenes = new[] { "GameScene" }, m_showingReviewPopupScene = "NewMainMenuScene", m_playTimeSecondCondition = 10f, m_popupPref = PopupPrefab() };
			GameReviewManager manager = new GameObject("GameReviewManager", typeof(GameReviewManager)).GetComponent<GameReviewManager>();
			UnityEngine.Object.DontDestroyOnLoad(manager.gameObject);
			manager.Initialize(config, GameReviewSetting.Deserialize(file));

			// 8 seconds is under the 10-second condition, so the menu shows no popup; the next 3
			// seconds bring the total to 11 and it shows.
			Engine.Run(8f, 0.25f);
			Engine.LoadScene("NewMainMenuScene");
			Engine.Run(1f, 0.25f);
			Assert.Null(UnityEngine.Object.FindObjectOfType<GameReviewPopup>());
			Engine.LoadScene("GameScene");
			Engine.Run(3f, 0.25f);
			Engine.LoadScene("NewMainMenuScene");
			Engine.Run(1f, 0.25f);
			GameReviewPopup shown = UnityEngine.Object.FindObjectOfType<GameReviewPopup>();
			Assert.True(shown != null && shown.m_show);

			shown.transform.Find("_remindCallback").SendMessage("OnClick");
			Assert.False(shown.m_show);
			// Remind must save its timestamp right away, to disk, not only in memory.
			Assert.True((DateTime.Now - GameReviewSetting.Deserialize(file).m_remindTimestamp).TotalMinutes < 1);
			Engine.LoadScene("GameScene");
			// 20 more seconds pass the play-time condition again, yet no popup may show while the
			// remind timestamp is this recent.
			Engine.Run(20f, 0.25f);
			Engine.LoadScene("NewMainMenuScene");
			Engine.Run(1f, 0.25f);
			Assert.Null(UnityEngine.Object.FindObjectsOfType<GameReviewPopup>().FirstOrDefault(p => p.m_show));
		}
	}
}
