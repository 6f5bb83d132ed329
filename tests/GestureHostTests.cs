using System.Linq;
using Xunit;

namespace Fenrivel.Tests
{
	/// <summary>
	/// The trick gesture HUD of the host's GameScene: a trick block's trigger freezes time and opens
	/// the HUD (with seed 1 its first pattern is TRICK7, points 2-4-6, drawn on screen from (833,531)
	/// to (447,183)); the drawn pattern grants the trick's coin bonus, a wrong one fails the trick.
	/// </summary>
	public class GestureHostTests
	{
		private const string Watches = "watch GameManager GameManager._timeScaleState\nwatch m_gestureHUD GestureHUD._gestureState\nwatch GameManager GameManager.m_coinCount\nwait 16.5\n";

		[Fact]
		public void ADrawnPatternInATrickAreaIsRecognisedAndItsBonusGranted()
		{
			var run = HostTests.RunHost(HostTests.NewDataFolder(), Watches + "drag 833 531 447 183 0.4\nwait 3\n", "--scene", "GameScene", "--seed", "1");
			Assert.True(run.Code == 0, run.Output);
			Assert.Equal("ETSS_WAIT_FOR_TRICK_INPUT", RunTests.Watched(run.Output, "GameManager._timeScaleState").Last());
			Assert.Equal(new[] { "EHGS_IDLE", "EHGS_WAIT_FOR_FIRST_PRESSED", "EHGS_DURING_DRAG", "EHGS_PLAY_SUCCESS_HUD_ANIMATION", "EHGS_WAIT_FOR_FIRST_PRESSED", "EHGS_IDLE" },
				RunTests.Watched(run.Output, "GestureHUD._gestureState"));
			string[] coins = RunTests.Watched(run.Output, "GameManager.m_coinCount");
			Assert.True(int.Parse(coins.Last()) >= int.Parse(coins[coins.Length - 2]) + 2, run.Output);
		}

		[Fact]
		public void AWrongPatternFailsTheTrickAndTimeRunsAgain()
		{
			var run = HostTests.RunHost(HostTests.NewDataFolder(), Watches + "drag 833 531 833 183 0.4\nwait 3\n", "--scene", "GameScene", "--seed", "1");
			Assert.True(run.Code == 0, run.Output);
			Assert.Equal(new[] { "ETSS_NORMAL", "ETSS_WAIT_FOR_TRICK_INPUT", "ETSS_NORMAL" }, RunTests.Watched(run.Output, "GameManager._timeScaleState"));
			Assert.Contains("EHGS_PLAY_FAILED_HUD_ANIMATION", RunTests.Watched(run.Output, "GestureHUD._gestureState"));
		}
	}
}
