using System.Linq;
using Xunit;

namespace Fenrivel.Tests
{
	/// <summary>
	/// The trick gesture HUD of the host's GameScene: a trick block's trigger freezes time and opens
	/// the HUD, also for a rider swiped to a side lane (with seed 1 the first trick block, 20 s in, opens at
	/// 31.3 s; its first pattern is TRICK7, points 2-4-6, drawn on screen from (833,531) to (447,183)); the drawn pattern grants the trick's coin bonus and the trick plays in slow
	/// motion, then time runs normally and the run goes on; a wrong one fails the trick.
	/// </summary>
	public class GestureHostTests
	{
		private const string Watches = "watch GameManager GameManager._timeScaleState\nwatch m_gestureHUD GestureHUD._gestureState\nwatch GameManager GameManager.m_coinCount\nwait 10\ndrag 700 300 300 300 0.2\nwait 21.4\n";

		[Fact]
		public void ADrawnPatternInATrickAreaIsRecognisedAndItsBonusGranted()
		{
			var run = HostTests.RunHost(HostTests.NewDataFolder(), Watches + "watch m_scoreboardPanel ScoreboardPanel.m_distantNumberLabel.text\ndrag 833 531 447 183 0.4\nwait 12\n",
				"--scene", "GameScene", "--seed", "1", "--tricks");
			Assert.True(run.Code == 0, run.Output);
			Assert.Equal(new[] { "ETSS_NORMAL", "ETSS_WAIT_FOR_TRICK_INPUT", "ETSS_PLAYING_TRICK", "ETSS_NORMAL" }, RunTests.Watched(run.Output, "GameManager._timeScaleState"));
			string[] after = RunTests.Watched(run.Output.Substring(run.Output.LastIndexOf("ETSS_NORMAL")), "ScoreboardPanel.m_distantNumberLabel.text");
			Assert.True(int.Parse(after.Last()) > int.Parse(after.First()) + 30, run.Output);
			Assert.Equal(new[] { "EHGS_IDLE", "EHGS_WAIT_FOR_FIRST_PRESSED", "EHGS_DURING_DRAG", "EHGS_PLAY_SUCCESS_HUD_ANIMATION", "EHGS_WAIT_FOR_FIRST_PRESSED", "EHGS_IDLE" },
				RunTests.Watched(run.Output, "GestureHUD._gestureState"));
			string[] coins = RunTests.Watched(run.Output, "GameManager.m_coinCount");
			Assert.True(coins.Zip(coins.Skip(1), (a, b) => int.Parse(b) - int.Parse(a)).Max() >= 2, run.Output);
		}

		[Fact]
		public void AWrongPatternFailsTheTrickAndTimeRunsAgain()
		{
			var run = HostTests.RunHost(HostTests.NewDataFolder(), Watches + "drag 833 531 833 183 0.4\nwait 3\n", "--scene", "GameScene", "--seed", "1", "--tricks");
			Assert.True(run.Code == 0, run.Output);
			Assert.Equal(new[] { "ETSS_NORMAL", "ETSS_WAIT_FOR_TRICK_INPUT", "ETSS_NORMAL" }, RunTests.Watched(run.Output, "GameManager._timeScaleState"));
			Assert.Contains("EHGS_PLAY_FAILED_HUD_ANIMATION", RunTests.Watched(run.Output, "GestureHUD._gestureState"));
		}
	}
}
