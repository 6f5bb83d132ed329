/*
 * Runs the host as a separate process with a fresh data folder, a scripted input file and
 * command-line flags, then checks the text it prints. Each test starts from ChoosingControlScene
 * with seed 1 and --tutorial and compares the logged sequences of state changes, watched values
 * and tutorial check points. The first test reuses its data folder for a second run, so only the
 * setting saved by the first run can turn the tutorial off there.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Fenrivel.Tests
{
	/// <summary>
	/// The tutorial of a new profile's first run from the host (--tutorial, run-tutorial script).
	/// </summary>
	public class TutorialHostTests
	{
		[Fact]
		public void TheFirstRunPausesAtEachTeachingStepUntilItsControlIsUsedThenTheFinishStartsTheRealRunAndTheNextRunHasNoTutorial()
		{
			string data = HostTests.NewDataFolder();
			var run = HostTests.RunHost(data, HostTests.Examples("run-tutorial"), "--scene", "ChoosingControlScene", "--seed", "1", "--tutorial");
			Assert.True(run.Code == 0, run.Output);
			// One regex matches both logged states and the echoed script commands in output order.
			// Group 1 holds a state and group 2 a drag or click, so each PAUSE must be followed by
			// its input before the next RUN.
			Assert.Equal("COUNT_DOWN RUN PAUSE drag RUN PAUSE click _jumpButton RUN PAUSE click _duckButton RUN PAUSE END null", string.Join(" ",
				Regex.Matches(run.Output, @"m_gameManagerState = (\w+)|\n> (drag|click _(?:jump|duck)Button)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value)));
			Assert.Equal(new[] { "ECPN_TURNING", "ECPN_JUMPING", "ECPN_DUCKING", "ECPN_SUCCESS" }, Regex.Matches(run.Output, @"Design Tutorial:(\w+)").Select(m => m.Groups[1].Value));
			Assert.Equal(new[] { "True", "False", "null" }, RunTests.Watched(run.Output, "GameManager.m_tutorialManager.m_isPlayingTutorial"));
			// Level blocks switch from the TUTORIAL category to FOREST_FLAT, which shows the
			// finish started the real run.
			Assert.Equal(new[] { "TUTORIAL", "FOREST_FLAT", "null" }, RunTests.Watched(run.Output, "LevelConstructor.m_lastInstanceBlockCategory"));
			Assert.Contains("\"PlayTutorialHUD\":false", File.ReadAllText(Path.Combine(data, "global.json")));
			// This run passes --tutorial again with a short inline script, so only the saved
			// PlayTutorialHUD value keeps the tutorial off. The wait lets the countdown reach RUN.
			var next = HostTests.RunHost(data, "watch GameManager GameManager.m_tutorialManager.m_isPlayingTutorial\nwatch GameManager GameManager.m_gameManagerState\nwait 10\n", "--scene", "GameScene", "--tutorial");
			Assert.True(next.Code == 0, next.Output);
			Assert.Equal(new[] { "False" }, RunTests.Watched(next.Output, "GameManager.m_tutorialManager.m_isPlayingTutorial"));
			// No PAUSE appears, so no teaching step ran.
			Assert.Equal(new[] { "COUNT_DOWN", "RUN" }, RunTests.Watched(next.Output, "GameManager.m_gameManagerState"));
		}

		[Fact]
		public void WithTricksTheTutorialsTrickStepOpensATrickAreaWithTheTutorialsTrickAndPlaysTheDrawnTrick()
		{
			var run = HostTests.RunHost(HostTests.NewDataFolder(), HostTests.Examples("run-tutorial-tricks"), "--scene", "ChoosingControlScene", "--seed", "1", "--tutorial", "--tricks");
			Assert.True(run.Code == 0, run.Output);
			Assert.Equal(new[] { "ECPN_TURNING", "ECPN_JUMPING", "ECPN_DUCKING", "ECPN_TRICK", "ECPN_SUCCESS" }, Regex.Matches(run.Output, @"Design Tutorial:(\w+)").Select(m => m.Groups[1].Value));
			// Index 1 is the second watched value, the pattern set when the trick area opens.
			Assert.Equal("TRICK6", RunTests.Watched(run.Output, "GestureHUD._currentPattern.m_trick")[1]);
			// Time scale waits for trick input, plays the trick, then returns to normal.
			Assert.Equal(new[] { "ETSS_NORMAL", "ETSS_WAIT_FOR_TRICK_INPUT", "ETSS_PLAYING_TRICK", "ETSS_NORMAL" }, RunTests.Watched(run.Output, "GameManager._timeScaleState"));
			Assert.DoesNotContain("Exception", run.Output);
		}

		[Fact]
		public void AJumpMadeTooEarlyHitsTheBarAndIsRetriedAtTheJumpingCheckPointThenTheTutorialFinishes()
		{
			// --collisions lets the early jump hit the bar instead of passing it.
			var run = HostTests.RunHost(HostTests.NewDataFolder(), HostTests.Examples("run-tutorial-retry"), "--scene", "ChoosingControlScene", "--seed", "1", "--tutorial", "--collisions");
			Assert.True(run.Code == 0, run.Output);
			// DELAY_FOR_NEXT_STATE follows the hit. The run then pauses again at the jumping check
			// point before the ducking step and the finish.
			Assert.Equal(new[] { "COUNT_DOWN", "RUN", "PAUSE", "RUN", "DELAY_FOR_NEXT_STATE", "RUN", "PAUSE", "RUN", "PAUSE", "RUN", "PAUSE", "END", "null" }, RunTests.Watched(run.Output, "GameManager.m_gameManagerState"));
			// The check point resets to False for the retry and triggers again.
			Assert.Equal(new[] { "False", "True", "False", "True", "null" }, RunTests.Watched(run.Output, "TriggerCheckPointEvent._isTriggered"));
			Assert.Contains("Design Tutorial:ECPN_SUCCESS", run.Output);
			Assert.DoesNotContain("Exception", run.Output);
		}

		[Fact]
		public void WithTheTiltControlATiltAndSwipesGoOnFromTheTeachingSteps()
		{
			var run = HostTests.RunHost(HostTests.NewDataFolder(), HostTests.Examples("run-tutorial-tilt"), "--scene", "ChoosingControlScene", "--seed", "1", "--tutorial");
			Assert.True(run.Code == 0, run.Output);
			// The sequence has three pauses and ends in RUN, with no END.
			Assert.Equal(new[] { "COUNT_DOWN", "RUN", "PAUSE", "RUN", "PAUSE", "RUN", "PAUSE", "RUN" }, RunTests.Watched(run.Output, "GameManager.m_gameManagerState"));
			Assert.Equal(new[] { "True", "False" }, RunTests.Watched(run.Output, "GameManager.m_tutorialManager.m_isPlayingTutorial"));
		}
	}
}
