/*
 * Runs the host on named scenes with new data folders and checks both its printed tree dumps and
 * the files it saves. The tests cover buying a colour in customisation, the shop offer when money
 * is short, the old menu's weekly notices and scene buttons, and what resetting the player does to
 * owned goods.
 */
using System.IO;
using Xunit;

namespace Fenrivel.Tests
{
	/// <summary>
	/// The old main menu (MainMenuScene, which no screen loads: the host builds it by name), its
	/// test helpers and the customisation scene, run from the host. A new profile has 100 coins.
	/// </summary>
	[Collection("Engine")]
	public class OtherScreensTests
	{
		private static string Run(string data, string scene, string script)
		{
			// Passes the scene with --scene, so each script starts inside it.
			return HostTests.RunClean(data, script, "--scene", scene);
		}

		[Fact]
		public void CustomisationBuysAColourWithTheAddedCoinsSavesAndExitsToTheMainMenu()
		{
			string data = HostTests.NewDataFolder();
			string output = Run(data, "MainMenuScene", "wait 0.5\nclick AddCoinsButton\nclick CustomizationButton\nuntil-scene CustomizationScene 5\nwait 0.5\n"
				+ "click ColorButton(Clone) 3\nclick m_buyUseButton\nwait 0.5\ntree PopupManager\nclick m_buttonConfirmCallBack\nwait 0.5\n"
				+ "click _saveCallback\nwait 0.5\nclick _actionButtonCallback\nwait 0.5\nclick _exitCallback\nuntil-scene NewMainMenuScene 5\n");
			// The third colour costs 200 coins. The saved 9900 is the starting 100, plus the coins
			// AddCoinsButton must add (10000), minus 200. Escaped quotes in the prefs file are
			// unescaped before the match.
			Assert.Contains("m_nutPrice (UILabel) \"200\"", output);
			Assert.Contains("\"Coin\":9900", File.ReadAllText(Path.Combine(data, "PlayerPrefs.json")).Replace("\\\"", "\""));
		}

		[Fact]
		public void ALockedColourWithoutTheMoneyOffersTheShop()
		{
			// Without the added coins, the same buy opens the popup that leads to the shop.
			string output = Run(HostTests.NewDataFolder(), "CustomizationScene", "wait 0.5\nclick ColorButton(Clone) 3\nclick m_buyUseButton\nwait 0.5\ntree PopupManager\n");
			Assert.Contains("VirtualEconomicGoToIAPPopup (", output);
		}

		[Fact]
		public void TheOldMenuShowsLastWeeksWinnersOnceAWeekAndItsButtonsLoadTheirScenes()
		{
			string data = HostTests.NewDataFolder();
			// The script logs in through Facebook on the title scene before loading MainMenuScene.
			// The week stamp file then records the logged-in uid GP1.
			string output = Run(data, "TitleScene", "wait 2\nclick _fbLoginButtons[0]\nuntil-object _enterGameButton 30\nload MainMenuScene\nwait 3\ntree PopupManager\n"
				+ "click _okButtonCallback\nwait 1\ntree NewVersionNoticeHUD\nclick _closeCallback\nwait 1\nclick ShopButton\nuntil-scene ShopScene 5\n");
			Assert.Contains("_messageLabel (UILabel) \"No winners last week.\"", output);
			Assert.Contains("_newVersionNumber (UILabel) \"2\"", output);
			Assert.Contains("\"uid\":\"GP1\"", File.ReadAllText(Path.Combine(data, "lastPlayWeekstamp")));
		}

		[Fact]
		public void ResetPlayerWipesTheOwnedGoodsSoTheCustomisationListIsEmpty()
		{
			var run = HostTests.RunHost(HostTests.NewDataFolder(), "wait 0.5\nclick ResetPlayerButton\nclick CustomizationButton\nuntil-scene CustomizationScene 5\nwait 0.5\ntree OutfitPanel\n", "--scene", "MainMenuScene");
			Assert.Equal(0, run.Code);
			// Only the OutfitPanel dump is searched, and no VirtualGoodHud clone may appear there.
			Assert.DoesNotContain("VirtualGoodHud(Clone)", run.Output.Substring(run.Output.IndexOf("> tree OutfitPanel")));
		}
	}
}
