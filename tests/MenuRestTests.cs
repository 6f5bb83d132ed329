using System;
using System.IO;
using Fenrivel.Factory;
using UnityEngine.Host;
using Xunit;

namespace Fenrivel.Tests
{
	/// <summary>
	/// The main menu's game-services popup, opened from the host.
	/// </summary>
	[Collection("Engine")]
	public class MenuRestTests
	{
		public MenuRestTests()
		{
			Engine.Reset();
			Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), "fenrivel-menurest-" + Path.GetRandomFileName());
			Directory.CreateDirectory(Engine.PersistentDataPath);
			ApplicationFactory.GetLocalPlayerProfile();
		}

		[Fact]
		public void TheGameServicesPopupOpensTheAchievementsThenTheLeaderboard()
		{
			var run = HostTests.RunHost(HostTests.NewDataFolder(), File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "examples", "menu-gameservices.txt")), "--scene", "NewMainMenuScene");
			Assert.True(run.Code == 0 && !run.Output.Contains("Exception"), run.Output);
			string achievements = run.Output.Substring(run.Output.IndexOf("> click _achievementButtonCallback"));
			Assert.Contains("achievements UI", achievements.Substring(0, achievements.IndexOf("> click _leaderboardButtonCallback")));
			Assert.Contains("leaderboard UI com.lorroria.xcitemountainbike.101 TODAY", run.Output.Substring(run.Output.IndexOf("> click _leaderboardButtonCallback")));
			Assert.DoesNotContain("GameCenterPopUp (", run.Output.Substring(run.Output.IndexOf("> tree GameCenterPopUp")));
		}
	}
}
