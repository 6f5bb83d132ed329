/*
 * Drives the host program with line scripts and checks what it prints for the new-rank screen. It
 * covers the screen opened directly with --scene, the screen after a logged-in run that passes a
 * friend, and no screen after a run that passes nobody. Each test starts from a new data folder,
 * so no saved state carries from one test to the next.
 */
using Xunit;

namespace Fenrivel.Tests
{
	/// <summary>The new-rank screen from the host, on its own board when no one is logged in, after a run that passed a friend, and none after a run that passed nobody.</summary>
	public class NewRankTests
	{
		[Fact]
		public void TheNewRankScreenCountsThePassedFriendsShowsTheRankAfterTheDropAndNextGoesToTheMainMenu()
		{
			// The script prints both labels through watch lines, waits four seconds, presses next
			// and allows three seconds for the main menu. Each asserted text ends in a space, so
			// "= 5 " cannot also match a longer value such as 50.
			var run = HostTests.RunHost(HostTests.NewDataFolder(), "watch _surpassedNumber UILabel.text\nwatch _rankOrder UILabel.text\nwait 4\nclick _nextButton\nuntil-scene NewMainMenuScene 3\n", "--scene", "NewRankScene");
			Assert.True(run.Code == 0, run.Output);
			Assert.Contains("_surpassedNumber UILabel.text = 5 ", run.Output);
			Assert.Contains("_rankOrder UILabel.text = nd ", run.Output);
			Assert.Contains("[scene] NewMainMenuScene", run.Output);
		}

		[Fact]
		public void LoggedInARunPassingAFriendOpensTheNewRankScreenWithTheRankOfTheMenusBoardWhichHoldsThePlayerAboveHer()
		{
			// Cara is added right after Ann with 900000, a friend score the run is not expected to
			// pass. The checks below then expect one friend passed, the HUD rank label at 3 and
			// the rank number at 2.
			string script = HostTests.Examples("menu-friends", "run-racing", "after-run-friends").Replace("friend Ann 30000\n", "friend Ann 30000\nfriend Cara 900000\n");
			var run = HostTests.RunHost(HostTests.NewDataFolder(), script, "--seconds", "400");
			Assert.True(run.Code == 0, run.Output);
			// The search starts at the NewRankHUD tree dump so labels printed earlier cannot
			// satisfy the checks. Carriage returns are stripped before the multi-line match so it
			// holds with either line ending.
			string board = run.Output.Substring(run.Output.IndexOf("> tree NewRankHUD"));
			Assert.Contains("_rankHUDPrefab(Clone) (PlayerNewRankHUD)\n      _profilePicture (UITexture)\n      _rankLabel (UILabel) \"3\"", board.Replace("\r", ""));
			Assert.Contains("_surpassedNumber (UILabel) \"1\"", board);
			Assert.Contains("_rankNumber (UILabel) \"2\"", board);
			// The search starts at the first _uiGrid dump after next is clicked. The pattern needs
			// the player's cut-off name with rank 2 before Ann with rank 3.
			string menu = run.Output.Substring(run.Output.IndexOf("> tree _uiGrid", run.Output.IndexOf("> click _nextButton")));
			Assert.Matches("_nameLabel \\(UILabel\\) \"facebook_s...\"(.|\\n)*_rankLabel \\(UILabel\\) \"2\"(.|\\n)*_nameLabel \\(UILabel\\) \"Ann\"(.|\\n)*_rankLabel \\(UILabel\\) \"3\"", menu);
		}

		[Fact]
		public void LoggedInARunPassingNobodyGoesFromTheSummaryToTheMainMenu()
		{
			// Starting from "start" rather than "menu-friends" gives the run no friends to pass.
			// After the summary is closed and next pressed, the host must reach the main menu
			// without ever printing a NewRankScene load.
			string script = HostTests.Examples("start", "run-racing") + "until-scene NewScoreSummary 250\nwait 5\nclick m_closeButton\nwait 1\nclick _onNextButtonCallBack\nuntil-scene NewMainMenuScene 3\n";
			string output = HostTests.RunClean(HostTests.NewDataFolder(), script, "--seconds", "400");
			Assert.DoesNotContain("[scene] NewRankScene", output);
		}
	}
}
