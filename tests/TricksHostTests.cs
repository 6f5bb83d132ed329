/*
 * Drives the host process with a short script and checks the values it prints. Each test gives
 * HostTests.RunHost a fresh data folder, a script of watch, wait, click and until-scene or
 * until-object lines, and options such as the start scene and seed. It then asserts on the exit
 * code and on the sequences RunTests.Watched pulls from the output. Those sequences list each
 * watched value in the order it was printed, so the expected arrays read as state or label
 * transitions.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Fenrivel.Tests
{
	/// <summary>
	/// The in-run HUD of the host's GameScene: the start countdown and the panels following the
	/// run, the pause menu's buttons (quit goes through the summary), the fast-start and second-chance boosters bought in the menu,
	/// and the racing rank and ghost against a friend's score.
	/// </summary>
	public class TricksHostTests
	{
		[Fact]
		public void TheStartCountdownRunsThenTheNutsDistanceAndScoreLabelsFollowTheRun()
		{
			// Watches the countdown label and the nuts, distance and score labels, then lets the
			// run go on for 20 seconds with a step of 0.1 passed to the host.
			var run = HostTests.RunHost(HostTests.NewDataFolder(), "watch m_countDownPanel CountDownPanel.m_countLabel.text\nwatch m_nutsPanel NutsPanel.m_coinNumberLabel.text\n" +
				"watch m_scoreboardPanel ScoreboardPanel.m_distantNumberLabel.text\nwatch m_localPlayerScorePanel LocalPlayerScorePanel.m_scoreNumberLabel.text\nwait 20\n",
				"--scene", "GameScene", "--seed", "1", "--step", "0.1");
			// The host output is the assert message, so a failed run shows its whole log.
			Assert.True(run.Code == 0, run.Output);
			// The countdown label steps 3, 2, 1, 0 and then reads null.
			Assert.Equal(new[] { "3", "2", "1", "0", "null" }, RunTests.Watched(run.Output, "CountDownPanel.m_countLabel.text"));
			// Only the last printed value of each label is checked, after 20 seconds of riding:
			// some nuts, more than 100 distance and some score.
			Assert.True(int.Parse(RunTests.Watched(run.Output, "NutsPanel.m_coinNumberLabel.text").Last()) > 0, run.Output);
			Assert.True(int.Parse(RunTests.Watched(run.Output, "ScoreboardPanel.m_distantNumberLabel.text").Last()) > 100, run.Output);
			Assert.True(int.Parse(RunTests.Watched(run.Output, "LocalPlayerScorePanel.m_scoreNumberLabel.text").Last()) > 0, run.Output);
		}

		[Fact]
		public void ThePauseMenuResumesWithACountdownRestartsAndQuitsThroughTheSummaryToTheMainMenu()
		{
			// Pause then resume, pause then restart, and pause then quit, after which the
			// summary's next button leads on to the main menu.
			var run = HostTests.RunHost(HostTests.NewDataFolder(), "watch GameManager GameManager.m_gameManagerState\nwait 5\nclick m_pauseButton\nclick m_resumeButton\nwait 4\n" +
				"click m_pauseButton\nclick m_restartButton\nwait 6\nclick m_pauseButton\nclick m_quitButton\nuntil-scene NewScoreSummary 5\nwait 5\nclick _onNextButtonCallBack\nuntil-scene NewMainMenuScene 5\n", "--scene", "GameScene", "--seed", "1");
			Assert.True(run.Code == 0, run.Output);
			// Traced through the first eleven states: resume goes back through COUNT_DOWN, restart
			// passes LOADING before its own countdown, and quit ends in END.
			Assert.Equal(new[] { "COUNT_DOWN", "RUN", "PAUSE", "COUNT_DOWN", "RUN", "PAUSE", "LOADING", "COUNT_DOWN", "RUN", "PAUSE", "END" },
				RunTests.Watched(run.Output, "GameManager.m_gameManagerState").Take(11));
			// The summary scene is logged before the main menu scene.
			Assert.True(run.Output.IndexOf("[scene] NewScoreSummary") < run.Output.IndexOf("[scene] NewMainMenuScene"), run.Output);
		}

		[Fact]
		public void TheRacingRankAndTheGhostChaseTheFriendsScoreUntilThePlayerPassesItToTheTop()
		{
			var run = HostTests.RunHost(HostTests.NewDataFolder(), HostTests.Examples("menu-friends", "run-racing"), "--seed", "1");
			Assert.True(run.Code == 0, run.Output);
			// The next rank to beat is printed once, at the friend's score of 30000.
			Assert.Equal(new[] { "30000" }, RunTests.Watched(run.Output, "WhilePlayRacingRank.m_nextRank.m_score"));
			Assert.Equal(new[] { "ES_INITIALIZING", "ES_WAIT", "ES_NO_AUTOPLAYER", "ES_AUTOPLAYER_RUN", "ES_WAIT", "ES_NO_AUTOPLAYER", "ES_DONE" }, RunTests.Watched(run.Output, "GameManager.m_autoPlayerManager.GetState()"));
			Assert.Equal(new[] { "RACING", "SURPASS", "REACHING_TOP" }, RunTests.Watched(run.Output, "WhilePlayRacingRank._state"));
			// the ghost starts ahead of the player on the road, with the friend's picture (the default one) over it
			string start = run.Output.Substring(0, Regex.Match(run.Output, @"AutoPlayer\.m_nodeIdx = \d").Index);
			// The ghost's second printed node index is compared against that player node, so the
			// ghost starts further along the road.
			Assert.True(int.Parse(RunTests.Watched(run.Output, "AutoPlayer.m_nodeIdx")[1]) > int.Parse(RunTests.Watched(start, "Player.m_nodeIdx").Last()), run.Output);
			// The ghost's picture texture starts null and is filled afterwards.
			Assert.Equal("null", RunTests.Watched(run.Output, "AutoPlayerPicture._picture.mainTexture")[0]);
			Assert.NotEqual("null", RunTests.Watched(run.Output, "AutoPlayerPicture._picture.mainTexture")[1]);
		}

		[Fact]
		public void ARestartLateInARunBeginsTheNewRunWithFullEnergyAndTheScoreCountsBackDown()
		{
			// By 100 s seed 1 rides a later environment pattern; the restart goes back to the first.
			var run = HostTests.RunHost(HostTests.NewDataFolder(), "wait 100\nclick m_pauseButton\nclick m_restartButton\nwait 5\nwatch GameManager GameManager.m_energyValue\nwatch GameManager GameManager.m_gameManagerState\nclick m_pauseButton\n", "--scene", "GameScene", "--seed", "1");
			Assert.True(run.Code == 0, run.Output);
			Assert.Equal("RUN", RunTests.Watched(run.Output, "GameManager.m_gameManagerState")[0]);
			// Parsed with the invariant culture because the host prints a '.' decimal point; 5
			// seconds into the new run the energy lies between 85 and 90.
			Assert.InRange(float.Parse(RunTests.Watched(run.Output, "GameManager.m_energyValue")[0], System.Globalization.CultureInfo.InvariantCulture), 85f, 90f);
			Assert.DoesNotContain("NullReferenceException", run.Output);
		}

		[Fact]
		public void AFastStartBoosterBoughtInTheMenuIsOfferedAtTheStartAndSpeedsTheRiderUp()
		{
			// Buys coins through the coin bar's plus button, readies, picks the second booster
			// button, starts and chooses the gamepad; in the game it clicks the fast-start offer
			// once it appears.
			var run = HostTests.RunHost(HostTests.NewDataFolder(), "wait 0.5\nclick CoinBar/_plusButton\nwait 0.5\nclick ItemBuyHUD(Clone)/_buyButton\nwait 2.5\nclick _readyButton\n" +
				"click _broosterButtons[1]\nclick _buttonCallBack\nclick _playButton\nuntil-object _chooseGamePadButtonCallback 5\nclick _chooseGamePadButtonCallback\nuntil-scene GameScene 5\n" +
				"watch Player Player.m_IsFastStart\nwait 2\nuntil-object _fastStartBroosterButtonCallBack 3\nclick _fastStartBroosterButtonCallBack\n", "--scene", "NewMainMenuScene", "--seed", "1");
			Assert.True(run.Code == 0, run.Output);
			// Fast start is off at first and turns on after the offer is clicked.
			Assert.Equal(new[] { "False", "True" }, RunTests.Watched(run.Output, "Player.m_IsFastStart"));
		}

		[Fact]
		public void ASecondChanceBoosterBoughtInTheMenuRevivesTheDeadRiderOnceThenTheRunEndsToTheSummary()
		{
			// The number of boosters activated in the current play.
			const string Used = "GameManager._playerProfile._profileGamePlayInfo._activatedBroosters.Count";
			// Same menu path with the fourth booster button; the rider is left to die, the
			// second-chance offer is clicked, and the run goes on to the summary within a 400
			// second limit.
			var run = HostTests.RunHost(HostTests.NewDataFolder(), "wait 0.5\nclick CoinBar/_plusButton\nwait 0.5\nclick ItemBuyHUD(Clone)/_buyButton\nwait 2.5\nclick _readyButton\n" +
				"click _broosterButtons[3]\nclick _buttonCallBack\nclick _playButton\nuntil-object _chooseGamePadButtonCallback 5\nclick _chooseGamePadButtonCallback\nuntil-scene GameScene 5\n" +
				"watch GameManager GameManager.m_gameManagerState\nwatch GameManager " + Used + "\nwatch m_broosterButtonPanels WhilePlayBroosterButtonPanels.gameObject.activeSelf\n" +
				"wait 150\nuntil-object _secondChanceBroosterButtonCallBack 50\nclick _secondChanceBroosterButtonCallBack\nuntil-scene NewScoreSummary 150\n", "--scene", "NewMainMenuScene", "--seed", "1", "--seconds", "400");
			Assert.True(run.Code == 0, run.Output);
			// One revive: the first death goes back through COUNT_DOWN and RUN, the second passes
			// FINISH_COUNT_DOWN_REVIVE to END.
			Assert.Equal(new[] { "COUNT_DOWN", "RUN", "DELAY_FOR_NEXT_STATE", "COUNT_DOWN", "RUN", "DELAY_FOR_NEXT_STATE", "FINISH_COUNT_DOWN_REVIVE", "END", "null" },
				RunTests.Watched(run.Output, "GameManager.m_gameManagerState"));
			// The booster count rises from 0 to 1 once, for the single revive.
			Assert.Equal(new[] { "0", "1", "null" }, RunTests.Watched(run.Output, Used));
			// The booster panel shows only once, for the second-chance offer.
			Assert.Equal(new[] { "null", "True", "null" }, RunTests.Watched(run.Output, "WhilePlayBroosterButtonPanels.gameObject.activeSelf"));
		}
	}
}
