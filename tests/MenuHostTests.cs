using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine.Host;
using Xunit;

namespace Fenrivel.Tests
{
	/// <summary>
	/// The main menu's jobs as the player runs them from the host: the scene the host builds, the
	/// clicks of the example scripts (host/examples/menu-*.txt) and what is saved in the data
	/// folder. A new profile has 5 hearts, 100 coins and 5 diamonds.
	/// </summary>
	[Collection("Engine")]
	public class MenuHostTests
	{
		private static string Run(string data, string script, params string[] options)
		{
			return HostTests.RunClean(data, script, new[] { "--scene", "NewMainMenuScene" }.Concat(options).ToArray());
		}

		private static string Example(string data, string job)
		{
			return Run(data, HostTests.Examples("menu-" + job));
		}

		private static string Saved(string data, string file = "PlayerPrefs.json")
		{
			return File.ReadAllText(Path.Combine(data, file)).Replace("\\\"", "\"");
		}

		private static string After(string output, string command)
		{
			return output.Substring(output.IndexOf("> " + command));
		}

		/// <summary>A saved profile with the given hearts, the next one due in the given minutes.</summary>
		private static string ProfileWithHearts(int hearts, double minutesToNext)
		{
			string data = HostTests.NewDataFolder();
			Run(data, "wait 0.5\nclick HeartBar/_plusButton\nwait 0.5\nclick ItemBuyHUD(Clone)/_buyButton\n");
			string prefs = Path.Combine(data, "PlayerPrefs.json");
			string text = Regex.Replace(File.ReadAllText(prefs), @"HeartCount\\"":\d+", "HeartCount\\\":" + hearts);
			text = Regex.Replace(text, @"NextHeartTimestamp\\"":\\""[^\\]*", "NextHeartTimestamp\\\":\\\"" + DateTime.UtcNow.AddMinutes(minutesToNext).ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
			File.WriteAllText(prefs, text);
			return data;
		}

		[Fact]
		public void ReadyOpensThePreRunScreenAndEscapeClosesThePopupThenStepsBackToTheTitle()
		{
			string output = Example(HostTests.NewDataFolder(), "shell");
			Assert.Contains("Upgrade (NewMainMenuBroostAndUpgradeManager)", After(output, "tree Upgrade"));
			Assert.Contains("_readyButton (ButtonCallBack", After(output, "tree _readyButton"));
			Assert.DoesNotContain("SettingMainMenuPopup (", After(output, "tree SettingMainMenuPopup"));
			Assert.Contains("[scene] TitleScene", After(output, "tree SettingMainMenuPopup"));
		}

		[Fact]
		public void ARunIsSavedToTheServerAndAfterALogOutAndAResetALogInBackOnTheTitleBringsItBack()
		{
			var run = HostTests.RunHost(HostTests.NewDataFolder(), HostTests.Examples("start", "cloud-profile"), "--seed", "1", "--seconds", "600");
			Assert.True(run.Code == 0, run.Output);
			string[] levels = RunTests.Watched(run.Output, "NewMainMenuCoinBar._playerProfile.m_currentLevel").Where(v => v != "null").ToArray();
			string[] xp = RunTests.Watched(run.Output, "NewMainMenuCoinBar._playerProfile.m_currentXP").Where(v => v != "null").ToArray();
			Assert.NotEqual("1", levels[1]);
			Assert.Equal(new[] { "1", levels[1], "1", levels[1] }, levels);
			Assert.Equal(new[] { "0", xp[1], "0", xp[1] }, xp);
		}

		[Fact]
		public void PlaySpendsAHeartAndGoesToTheControlChoice()
		{
			string output = Example(HostTests.NewDataFolder(), "play");
			Assert.Contains("\"Next in 4:5", After(output, "tree HeartBar"));
			Assert.Contains("[scene] ChoosingControlScene", output);
		}

		[Fact]
		public void PlayWithoutAHeartOnlyShowsTheWait()
		{
			string output = Run(ProfileWithHearts(0, 4.5), "wait 0.5\nclick _readyButton\nclick _playButton\nwait 1.5\ntree NotEnoughCoinsPopUp\n");
			Assert.Contains("m_okButtonCallback", After(output, "tree NotEnoughCoinsPopUp"));
			Assert.Contains("\"Next in 4:2", After(output, "tree NotEnoughCoinsPopUp"));
			Assert.DoesNotContain("[scene] ChoosingControlScene", output);
		}

		[Fact]
		public void TheHeartBarRefillsTheMissedHeartsAndCountsDownToTheNext()
		{
			string output = Run(ProfileWithHearts(0, -12), "wait 0.5\ntree HeartBar/_nextHeartTimeLeft\n");
			Assert.Matches("\"Next in 2:5\\d\"", After(output, "tree HeartBar"));
		}

		[Fact]
		public void LoggedOutTheLeaderboardShowsTheLocalHighScoreThisWeekOnly()
		{
			string data = HostTests.NewDataFolder();
			Engine.Reset();
			Engine.PersistentDataPath = data;
			new LocalScore().SetLocalHighScore(4321);
			string output = Example(data, "leaderboard");
			Assert.Contains("_scoreLabel (UILabel) \"4,321\"", After(output, "tree _uiGrid"));
			Assert.DoesNotContain("RankRow", After(output, "click _lastWeekButtonCallBack"));
			Assert.Contains("\"Friends Leaderboard\"", After(output, "tree _leaderboardNameLabel"));
			Assert.Contains("_okButtonCallback", After(output, "tree GoPlayAddFriendPopUp"));
		}

		[Fact]
		public void LoggedInAFriendsRowOpensHerProfileTheResetCountsDownAndAddFriendSendsAnAppRequest()
		{
			string output = HostTests.RunClean(HostTests.NewDataFolder(), HostTests.Examples("menu-friends"));
			Assert.Contains("_nameLabel (UILabel) \"Ann\"", After(output, "tree _uiGrid"));
			Assert.Matches("\"Resets in \\d+d \\d+h \\d+m \\d+s\"", After(output, "tree ResetCountdown"));
			Assert.Contains("_scoreLabel (UILabel) \"30,000\"", After(output, "tree Profile"));
			Assert.Contains("_state = LEADERBOARD at", After(output, "key Escape"));
			Assert.Contains("[Facebook stand-in] app request", After(output, "click AddFriend"));
		}

		[Fact]
		public void ARedeemCodeFromTheSettingsCreditsItsDiamondsOnceIsRefusedWhenUsedAndLogOutGoesToTheTitle()
		{
			string output = HostTests.RunClean(HostTests.NewDataFolder(), HostTests.Examples("start", "menu-redeem"));
			Assert.Contains("_countLabel (UILabel) \"55\"", After(output, "tree DiamondBar"));
			Assert.Contains("_itemName (UILabel) \"50 Diamonds\"", After(output, "tree RedeemItemPopUp"));
			Assert.Contains("m_warningLabel (UILabel) \"This code has already been used.\"", After(output, "tree GameLoginWarningPopup"));
			Assert.Contains("[scene] TitleScene", After(output, "click m_facebookLogoutButton"));
		}

		[Fact]
		public void SettingsCancelDropsTheChangeOkSavesItAndThePrivacyLinkOpens()
		{
			string data = HostTests.NewDataFolder();
			string output = Example(data, "settings");
			Assert.Contains("\"MuteMusic\":false,\"MuteSoundEffect\":true", Saved(data, "audioSetting.json"));
			Assert.Contains("[host] opened http://www.studio.example/privacypolicy", output);
		}

		[Fact]
		public void SettingsClosedOnTheCreditsShowTheGraphicsPanelAgainWhenReopened()
		{
			string output = Run(HostTests.NewDataFolder(), "watch SettingMainMenuPopup SettingMainMenuPopup.m_graphicSettingHUD.activeSelf\nwait 0.5\nclick _settingButtons\nwait 0.5\n" +
				"click m_creditButtonPress\nclick m_cancleButtonPress\nwait 0.5\nclick _settingButtons\nwait 0.5\n");
			Assert.Equal(new[] { "null", "True", "False", "null", "True" }, RunTests.Watched(output, "SettingMainMenuPopup.m_graphicSettingHUD.activeSelf"));
		}

		[Fact]
		public void TheItemShopSellsAHeartForDiamondsRefusesWhenShortAndCreditsNoUnpaidDiamondsLeavingTheShopOpen()
		{
			string data = HostTests.NewDataFolder();
			string output = Example(data, "itemshop");
			Assert.Contains("\"Diamond\":3,", Saved(data));
			Assert.Contains("\"HeartCount\":6,", Saved(data));
			Assert.Contains("declined", output);
			Assert.Contains("_countLabel (UILabel) \"3\"", After(output, "tree DiamondBar"));
			Assert.Contains("\"Diamond Shop\"", After(output, "tree ItemShopPopup"));
		}

		[Fact]
		public void TheOutfitterRefusesASetTooDearSellsOneForDiamondsAndSavesItWorn()
		{
			string data = HostTests.NewDataFolder();
			string output = Example(data, "outfitter");
			Assert.Contains("\"Not enough coins. Get more?\"", After(output, "tree NotEnoughCoinsPopUp"));
			Assert.Contains("\"Owned\"", After(output, "tree Outfitter"));
			Assert.Contains("\"Diamond\":1,", Saved(data));
			Assert.Contains("\"HELMET\":\"Rider_Collector_Helmet_Male\"", Saved(data));
		}

		[Fact]
		public void TheBikeInUseIsUpgradedForCoins()
		{
			string data = HostTests.NewDataFolder();
			string output = Example(data, "bikeupgrade");
			Assert.Contains("\"Lv. 2\"", After(output, "tree OutfitBuyHUD"));
			Assert.Contains("\"Bike_Default_Frame\":1", Saved(data));
			Assert.Contains("\"Coin\":425,", Saved(data));
		}

		[Fact]
		public void OnAMenuStartedOnTheBikeTheRiderTabAndThenTheBikeTabBringBackTheBikeShop()
		{
			string output = Run(HostTests.NewDataFolder(), "wait 0.5\nclick _humanCheckBox\nwait 0.2\nclick _bikeCheckBox\nwait 0.2\ntree RightButtons\n", "--seed", "1");
			Assert.Contains("_bikeShopButton", After(output, "tree RightButtons"));
		}

		[Fact]
		public void ACardOfTheBasicDeckIsLearntForItsPrice()
		{
			string data = HostTests.NewDataFolder();
			string output = Example(data, "trickshop");
			Assert.Contains("_trickName (UILabel) \"Trick 1\"", After(output, "tree TrickGetPopUp"));
			Assert.Contains("\"Coin\":0,", Saved(data));
			Assert.Contains("\"OwnTricks\":[\"TRICK1\"]", Saved(data));
		}

		[Fact]
		public void BeforeTheRunAnUpgradeIsBoughtAndABoosterHoldsItsPrice()
		{
			string data = HostTests.NewDataFolder();
			string output = Example(data, "prerun");
			Assert.Contains("\"HealthLevel\":2,", Saved(data));
			Assert.Contains("\"Coin\":300,", Saved(data));
			Assert.Contains("\"1\"", After(output, "tree _broosterButtons"));
			Assert.Contains("\"200\"", After(output, "tree CoinBar"));
		}

		[Fact]
		public void TheSettingsSaveTheControlScreenBoxAndTheListsChoicesAndMuteTheSourcesAlsoAfterARestart()
		{
			string data = HostTests.NewDataFolder();
			string output = Example(data, "controls");
			Assert.Contains("\"InputType\":1,\"IsSetInputForFirstTime\":true,\"IsSetAlwaysShowControlScreen\":false", Saved(data, "inputSetting.json"));
			Assert.Contains("\"GraphicLevel\":0", Saved(data, "graphicSetting.json"));
			Assert.Contains("[host] UIAudioManager AudioSource.mute = True", output);
			Assert.DoesNotContain("[scene] ChoosingControlScene", output);
			string next = Run(data, "watch MusicMenu AudioSource.mute\nwatch UIAudioManager AudioSource.mute\nwait 0.5\nclick _settingButtons\nwait 0.5\nclick _alwaysShowControlScreenCheckBox\nclick m_okButtonPress\nclick _readyButton\nclick _playButton\nuntil-scene ChoosingControlScene 5\n");
			Assert.Contains("[host] MusicMenu AudioSource.mute = True at 0.0 s", next);
			Assert.Contains("[host] UIAudioManager AudioSource.mute = True at 0.0 s", next);
		}

		[Fact]
		public void TheLanguageIsChangedFromTheSettingsAndTheUpgradeAndBoosterLabelsAreInMalay()
		{
			string output = Example(HostTests.NewDataFolder(), "language");
			Assert.Contains("_itemName (UILabel) \"Tenaga 2\"", output);
			Assert.Contains("_descUpper (UILabel) \"Mulakan larian dengan pecutan.\"", output);
		}

		[Fact]
		public void AfterTheFirstRunTheMenuOffersToRemoveAdsAndTheUnpaidPurchaseIsDeclined()
		{
			string output = HostTests.RunClean(HostTests.NewDataFolder(), HostTests.Examples("run-offer"), "--scene", "GameScene", "--seed", "1");
			Assert.Contains("_titleLabel (UILabel) \"Remove Ads\"", output);
			Assert.Contains("removeadvert declined", After(output, "click SpecialOfferPopUp/_buyButton"));
		}

		[Fact]
		public void TheOlderMainMenusFriendsPanelShowsTheFriendAndItsLogOutLogsThePlayerOut()
		{
			string output = HostTests.RunClean(HostTests.NewDataFolder(), HostTests.Examples("menu-friends", "mainmenu-friends"));
			Assert.Contains("m_nameLabel (UILabel) \"Ann\"", After(output, "tree m_friendLeaderboardHUD"));
			Assert.Contains("m_logInCompleted = False", After(output, "click FacebookLogoutButton"));
		}
	}
}
