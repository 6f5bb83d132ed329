using Xunit;

namespace Fenrivel.Tests
{
	/// <summary>The new-rank screen from the host, on its own board when no one is logged in.</summary>
	public class NewRankTests
	{
		[Fact]
		public void TheNewRankScreenCountsThePassedFriendsShowsTheRankAfterTheDropAndNextGoesToTheMainMenu()
		{
			var run = HostTests.RunHost(HostTests.NewDataFolder(), "watch _surpassedNumber UILabel.text\nwatch _rankOrder UILabel.text\nwait 4\nclick _nextButton\nuntil-scene NewMainMenuScene 3\n", "--scene", "NewRankScene");
			Assert.True(run.Code == 0, run.Output);
			Assert.Contains("_surpassedNumber UILabel.text = 5 ", run.Output);
			Assert.Contains("_rankOrder UILabel.text = nd ", run.Output);
			Assert.Contains("[scene] NewMainMenuScene", run.Output);
		}
	}
}
