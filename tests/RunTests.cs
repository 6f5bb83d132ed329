/*
 * Drives whole runs of the game through HostTests.RunHost. Each test passes a data folder, a
 * newline-separated script of host commands and scene or option arguments, then checks the exit
 * code and the printed output. Watched pulls one watched path's values out of that output in print
 * order, so most assertions compare the whole sequence a value took during the run. Some tests
 * also read files the run left in the data folder. The first test runs the host twice on one
 * folder, so the second run sees what the first saved.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Fenrivel.Tests
{
	/// <summary>
	/// A run as the player starts it from the host: the control choice, the game scene up to RUN,
	/// the road that keeps coming, and the end of the run with the summary scene.
	/// </summary>
	public class RunTests
	{
		/// <summary>The values a "watch OBJECT PATH" line of the host printed, in order.</summary>
		internal static string[] Watched(string output, string path)
		{
			// The path is escaped so dots and parentheses such as
			// "GetComponent(PlayerPhoneHUDInput)" match literally, and the object name may be any
			// non-space word. For "[host] Player Player.m_isMovingOffsetRight = True at 5.3 s" the
			// group is "True". The greedy group stops at the last " at N s" on the line, because
			// "." does not cross a newline.
			return Regex.Matches(output, @"\[host\] \S+ " + Regex.Escape(path) + " = (.*) at [0-9.]+ s").Select(m => m.Groups[1].Value).ToArray();
		}

		[Fact]
		public void ControlChoiceIsSavedThenTheGameSceneRidesWithItAndTheNextPlaySkipsTheChoice()
		{
			// This folder is kept for the second run, which must find the settings saved by the
			// first.
			string data = HostTests.NewDataFolder();
			var run = HostTests.RunHost(data, "until-object _doNotShowScreenCheckBox 5\nclick _doNotShowScreenCheckBox\nclick _closePopUpButtonCallBack\n" +
				"click _chooseGamePadButtonCallback\nuntil-scene GameScene 5\nwatch Player Player.GetComponent(PlayerPhoneHUDInput)\nwait 0.5\n" +
				"watch Player Player.m_isMovingOffsetRight\nwatch Player Player.m_isMovingOffsetLeft\nwait 5\ndrag 400 180 400 180 1\nwait 0.5\ndrag 100 180 100 180 1\nwait 0.5\n", "--scene", "ChoosingControlScene");
			// The whole output is the failure message, so a failing run shows its log.
			Assert.True(run.Code == 0, run.Output);
			// The choice and the cleared always-show checkbox must both have been written to
			// inputSetting.json in the data folder.
			string saved = File.ReadAllText(Path.Combine(data, "inputSetting.json"));
			Assert.Contains("\"InputType\":1", saved);
			Assert.Contains("\"IsSetAlwaysShowControlScreen\":false", saved);
			// Exactly one value may be printed, so the component must be found once and never
			// change.
			Assert.Equal(new[] { "Player (Fenrivel.PlayerInput.PlayerPhoneHUDInput)" }, Watched(run.Output, "Player.GetComponent(PlayerPhoneHUDInput)"));
			// the thumbstick's centre is at (208,180): a touch held right of it steers right, left of it left
			Assert.Equal(new[] { "False", "True", "False" }, Watched(run.Output, "Player.m_isMovingOffsetRight"));
			// Each sequence must match in full, so right has to go back to False before left turns
			// True, and any extra printed value fails it.
			Assert.Equal(new[] { "False", "True", "False" }, Watched(run.Output, "Player.m_isMovingOffsetLeft"));
			// From the main menu, ready and then play must reach GameScene. No "[scene]
			// ChoosingControlScene" line may appear, because the saved file turned the choice
			// screen off.
			var next = HostTests.RunHost(data, "wait 0.5\nclick _readyButton\nclick _playButton\nuntil-scene GameScene 5\n", "--scene", "NewMainMenuScene");
			Assert.True(next.Code == 0, next.Output);
			Assert.DoesNotContain("[scene] ChoosingControlScene", next.Output);
		}

		[Fact]
		public void TheTiltControlSteersTheWayTheDeviceIsTilted()
		{
			// The tilt vectors lean one way, then the other, then lie level at (0,0,-1). The level
			// reading has to clear both flags.
			var run = HostTests.RunHost(HostTests.NewDataFolder(), "until-object _chooseTiltAndTouchButtonCallback 5\nclick _chooseTiltAndTouchButtonCallback\nuntil-scene GameScene 5\n" +
				"watch Player Player.m_isMovingOffsetRight\nwatch Player Player.m_isMovingOffsetLeft\nwait 5\ntilt 0.4 0 -0.9\nwait 1\ntilt -0.4 0 -0.9\nwait 1\ntilt 0 0 -1\nwait 1\n", "--scene", "ChoosingControlScene");
			Assert.True(run.Code == 0, run.Output);
			Assert.Equal(new[] { "False", "True", "False" }, Watched(run.Output, "Player.m_isMovingOffsetRight"));
			Assert.Equal(new[] { "False", "True", "False" }, Watched(run.Output, "Player.m_isMovingOffsetLeft"));
		}

		[Fact]
		public void OnADesktopTheArrowKeysSteer()
		{
			// With the desktop platform and the game scene started directly, there is no control
			// choice. Holding and releasing each arrow key must raise and drop one flag.
			var run = HostTests.RunHost(HostTests.NewDataFolder(), "watch Player Player.m_isMovingOffsetRight\nwatch Player Player.m_isMovingOffsetLeft\nwait 5\n" +
				"key RightArrow down\nwait 1\nkey RightArrow up\nkey LeftArrow down\nwait 1\nkey LeftArrow up\nwait 1\n", "--scene", "GameScene", "--platform", "WindowsPlayer");
			Assert.True(run.Code == 0, run.Output);
			Assert.Equal(new[] { "False", "True", "False" }, Watched(run.Output, "Player.m_isMovingOffsetRight"));
			Assert.Equal(new[] { "False", "True", "False" }, Watched(run.Output, "Player.m_isMovingOffsetLeft"));
		}

		[Fact]
		public void TheGameSceneBuildsTheLevelFromTheDataAndCountsDownToRun()
		{
			var run = HostTests.RunHost(HostTests.NewDataFolder(), "watch GameManager GameManager.m_gameManagerState\nwatch GameManager GameManager.m_difficultyInfo.m_currentBikeSpeed\n" +
				"watch LevelConstructor LevelConstructor.GetMainBlockPath().m_activatedBlockCount\nwait 5\n", "--scene", "GameScene", "--step", "0.1");
			Assert.True(run.Code == 0, run.Output);
			// Only these two states may be printed, so the count-down has to hand over straight to
			// RUN within the 5 s.
			Assert.Equal(new[] { "COUNT_DOWN", "RUN" }, Watched(run.Output, "GameManager.m_gameManagerState"));
			Assert.Equal("12", Watched(run.Output, "GameManager.m_difficultyInfo.m_currentBikeSpeed")[0]);
			// Only the first printed count is checked: the level must start with at least 6 blocks
			// activated.
			Assert.True(int.Parse(Watched(run.Output, "LevelConstructor.GetMainBlockPath().m_activatedBlockCount")[0]) >= 6, run.Output);
			Assert.DoesNotContain("Exception", run.Output);
		}

		[Fact]
		public void AMinuteOfRidingAddsBlocksAheadRemovesThemBehindAndChangesTheEnvironment()
		{
			string path = "LevelConstructor.GetMainBlockPath().";
			var run = HostTests.RunHost(HostTests.NewDataFolder(), "watch LevelConstructor " + path + "m_firstInstanceBlock.m_blockTransform.position\n" +
				"watch LevelConstructor " + path + "m_lastInstanceBlock.m_blockTransform.position\nwatch GameManager GameManager.m_environmentManager.GetCurrentEnvironmentInfo().m_environmentCategory\n" +
				"wait 65\n", "--scene", "GameScene", "--step", "0.1", "--seed", "1");
			Assert.True(run.Code == 0, run.Output);
			// More than 25 printed positions for each end of the path means the first and last
			// blocks kept changing over the 65 s.
			Assert.True(Watched(run.Output, path + "m_firstInstanceBlock.m_blockTransform.position").Length > 25, run.Output);
			Assert.True(Watched(run.Output, path + "m_lastInstanceBlock.m_blockTransform.position").Length > 25, run.Output);
			// With seed 1 the environment takes exactly these three categories, in this order.
			Assert.Equal(new[] { "FOREST_FLAT", "FOREST_UPHILL", "FOREST_DOWNHILL" }, Watched(run.Output, "GameManager.m_environmentManager.GetCurrentEnvironmentInfo().m_environmentCategory"));
		}

		[Fact]
		public void APowerUpIsPlacedAndRiddenThroughItsEffectLastingTheBoostersLongerTime()
		{
			var run = HostTests.RunHost(HostTests.NewDataFolder(), HostTests.Examples("run-powerups"), "--scene", "NewMainMenuScene", "--seed", "6");
			Assert.True(run.Code == 0, run.Output);
			// The duration reads null until the item exists, 10 while it does, and null again
			// after. The gap from the first null to the 10 must exceed 45 s.
			Assert.Equal(new[] { "null", "10", "null" }, Watched(run.Output, "ItemFastForward._duration"));
			// The chance ramps up from 30 s of play, so the item is placed well after that.
			Assert.True(double.Parse(Regex.Match(run.Output, @"_duration = 10 at ([0-9.]+) s").Groups[1].Value, CultureInfo.InvariantCulture) -
				double.Parse(Regex.Match(run.Output, @"_duration = null at ([0-9.]+) s").Groups[1].Value, CultureInfo.InvariantCulture) > 45, run.Output);
			// The first True and the last False bound the whole effect, even if the flag toggles
			// in between.
			Match on = Regex.Match(run.Output, @"m_IsFastForward = True at ([0-9.]+) s"), off = Regex.Match(run.Output, @"m_IsFastForward = False at ([0-9.]+) s", RegexOptions.RightToLeft);
			// The precision argument rounds to one decimal, so the effect must last about 9.95 to
			// 10.05 s.
			Assert.Equal(10.0, double.Parse(off.Groups[1].Value, CultureInfo.InvariantCulture) - double.Parse(on.Groups[1].Value, CultureInfo.InvariantCulture), 1);
			Assert.DoesNotContain("Exception", run.Output);
		}

		[Fact]
		public void BlueAndRedNutsCountTwoAndThree()
		{
			// The coin skill is forced to ESL_4 before the run so that the dearer nuts can appear.
			var run = HostTests.RunHost(HostTests.NewDataFolder(), "set GameManager SkillManager.m_debugCoinSkillLevel ESL_4\nwatch GameManager GameManager.m_coinCount\nwait 20\n", "--scene", "GameScene", "--seed", "1");
			Assert.True(run.Code == 0, run.Output);
			int[] coins = Watched(run.Output, "GameManager.m_coinCount").Select(int.Parse).ToArray();
			// The steps between successive coin counts must be exactly {1,2,3}. For example,
			// counts 0,1,3,6 give steps 1,2,3. At least two printed counts are needed.
			Assert.Equal(new[] { 1, 2, 3 }, Enumerable.Range(1, coins.Length - 1).Select(i => coins[i] - coins[i - 1]).Distinct().OrderBy(d => d));
		}

		[Fact]
		public void ThePickupsOfABlockPlacedBeforeItsFirstFrameShowWhenTheRiderReachesIt()
		{
			// seed 1: the road's first score block is placed with its pickups at the start and reached at 8 s
			var run = HostTests.RunHost(HostTests.NewDataFolder(), "watch GameManager GameManager.m_scoreItemScore\nwait 10\n", "--scene", "GameScene", "--seed", "1");
			Assert.True(run.Code == 0, run.Output);
			// More than one printed score means it changed after its first value, so the pickups
			// were collected.
			Assert.True(Watched(run.Output, "GameManager.m_scoreItemScore").Length > 1, run.Output);
		}

		[Fact]
		public void ElephantsChargeOnTheElephantGroundAndStopAfterIt()
		{
			// The run is given 200 s so that it can reach the elephant ground and ride past it.
			var run = HostTests.RunHost(HostTests.NewDataFolder(), HostTests.Examples("run-elephants"), "--scene", "GameScene", "--seed", "9", "--step", "0.1", "--seconds", "200");
			Assert.True(run.Code == 0, run.Output);
			Assert.Equal(new[] { "False", "True", "False" }, Watched(run.Output, "GameManager._elephenSpawner.m_isSpawning"));
			// Null, then 9, then null: an elephant exists with speed 9 only while the spawner
			// runs.
			Assert.Equal(new[] { "null", "9", "null" }, Watched(run.Output, "ElephentBehaviour.m_speed"));
			Assert.DoesNotContain("Exception", run.Output);
		}

		[Fact]
		public void TheRunEndsWhenTheEnergyIsGoneAndTheSummarySceneGetsTheResult()
		{
			string data = HostTests.NewDataFolder();
			var run = HostTests.RunHost(data, "watch GameManager GameManager.m_gameManagerState\nwatch GameManager GameManager._playerProfile.m_nutCoin\n" +
				"watch SceneManager SceneManager.GetMessage(ScoreSummary).m_finalScore\nuntil-scene NewScoreSummary 200\n", "--scene", "GameScene", "--seed", "1", "--seconds", "200");
			Assert.True(run.Code == 0, run.Output);
			// Only the first five states are checked, so any state printed after END is ignored.
			Assert.Equal(new[] { "COUNT_DOWN", "RUN", "DELAY_FOR_NEXT_STATE", "FINISH_COUNT_DOWN_REVIVE", "END" }, Watched(run.Output, "GameManager.m_gameManagerState").Take(5));
			// The coins the run reports in "PlayerNutCoins = N" must be added to the profile.
			int coins = int.Parse(Regex.Match(run.Output, @"PlayerNutCoins = (\d+)").Groups[1].Value);
			string[] profileCoins = Watched(run.Output, "GameManager._playerProfile.m_nutCoin");
			Assert.True(coins > 0, run.Output);
			// The second printed profile total must equal the first plus those coins.
			Assert.Equal(int.Parse(profileCoins[0]) + coins, int.Parse(profileCoins[1]));
			// Index 1 is the second printed final score, the one the summary message carries.
			string finalScore = Watched(run.Output, "SceneManager.GetMessage(ScoreSummary).m_finalScore")[1];
			// The text is matched exactly, so the spacing and trailing comma of the saved JSON
			// must match too.
			Assert.Contains("\"localScore\": " + finalScore + ",", File.ReadAllText(Path.Combine(data, "PlayerPrefs.json")));
			Assert.Contains("[scene] NewScoreSummary", run.Output);
		}
	}
}
