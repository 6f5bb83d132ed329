using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.Brooster;
using Fenrivel.Customization;
using Fenrivel.Factory;
using Fenrivel.HUD;
using Fenrivel.HUD.NewMainMenuHUD;
using Fenrivel.IGP;
using Fenrivel.IGP.VirtualEconomic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Host;
using UnityEngine.Purchasing;
using Xunit;
using static Fenrivel.Tests.MenuTests;

namespace Fenrivel.Tests
{
	/// <summary>
	/// The main menu's game-services popup (from the host), its remove-ads button and its video-ad reward.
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
			string output = HostTests.RunClean(HostTests.NewDataFolder(), HostTests.Examples("menu-gameservices"), "--scene", "NewMainMenuScene");
			string achievements = output.Substring(output.IndexOf("> click _achievementButtonCallback"));
			Assert.Contains("achievements UI", achievements.Substring(0, achievements.IndexOf("> click _leaderboardButtonCallback")));
			Assert.Contains("leaderboard UI com.lorroria.xcitemountainbike.101 TODAY", output.Substring(output.IndexOf("> click _leaderboardButtonCallback")));
			Assert.DoesNotContain("GameCenterPopUp (", output.Substring(output.IndexOf("> tree GameCenterPopUp")));
		}

		[Fact]
		public void TheAdDisableButtonBuysTheRemoveAdsProductOnlyWhenPaid()
		{
			StandInStore.Reset();
			FieldInfo managerField = typeof(ApplicationFactory).GetField("_inGamePurchaseManager", BindingFlags.Static | BindingFlags.NonPublic);
			object original = managerField.GetValue(null);
			VirtualEconomicManager shop = ((InGamePurchaseManager)original).m_virtualEconomicManager;
			InGamePurchaseManager manager = new GameObject("InGamePurchaseManager").AddComponent<InGamePurchaseManager>();
			manager.Initialize((PlayerVirtualMoney)Get(shop, "_playerVirtualMoney"), (PurchaseSerializeInfo)Get(shop, "_purchaseSerializeInfo"), ApplicationFactory.GetLocalPlayerProfile(), new CustomizeAssetCollection());
			managerField.SetValue(null, manager);
			try
			{
				GameObject go = new GameObject("AdDisableButton", typeof(ButtonCallBack));
				go.SetActive(false);
				Set(go.AddComponent<AdDisableButton>(), "_buttonCallback", go.GetComponent<ButtonCallBack>());
				go.SetActive(true);
				Engine.Step(0.02f);

				go.SendMessage("OnClick");
				Engine.Step(0.02f);
				Assert.False(ApplicationFactory.ShouldDisableAd());
				StandInStore.PayNextPurchase();
				go.SendMessage("OnClick");
				Engine.Step(0.02f);
				Assert.True(ApplicationFactory.ShouldDisableAd());
				Assert.True(ApplicationFactory.GetIAPManager().GetProduct(ApplicationFactory.REMOVE_AD_ID).m_hasReceipt);
			}
			finally
			{
				managerField.SetValue(null, original);
			}
		}

		[Fact]
		public void AWatchedVideoAdGrantsABoosterAndNoVideoGrantsNothing()
		{
			try
			{
				AdvertisementStandIn.VideoAvailable = true;
				List<BroosterInfo.EBroosterType> granted = WatchVideo();
				Assert.Single(granted);
				Assert.Contains(granted[0], new[] { BroosterInfo.EBroosterType.EBT_SECOND_CHANCE, BroosterInfo.EBroosterType.EBT_DOUBLE_XP, BroosterInfo.EBroosterType.EBT_POWER_UP_TIME });

				AdvertisementStandIn.VideoAvailable = false;
				Assert.Empty(WatchVideo());
			}
			finally
			{
				AdvertisementStandIn.VideoAvailable = false;
			}
		}

		/// <summary>
		/// A fresh ad network, set up once the country code is known and cached as the main menu does; then the
		/// menu's video-ad center plays its reward video.
		/// </summary>
		private static List<BroosterInfo.EBroosterType> WatchVideo()
		{
			typeof(ApplicationFactory).GetMethod("SetUpAdNetworkCenter", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
			Engine.Step(0.02f);
			typeof(Fenrivel.Online.GameOnlineManager).GetProperty("m_countryCode").SetValue(ApplicationFactory.GetGameOnlineManager(), "TH");
			Engine.Step(0.02f);
			ApplicationFactory.GetAdNetworkCenter().TryToStartCache();
			NewMainMenuVideoAdCenter center = new NewMainMenuVideoAdCenter(ApplicationFactory.GetAudioSetting(), ApplicationFactory.GetNGUIHelper());
			List<BroosterInfo.EBroosterType> granted = new List<BroosterInfo.EBroosterType>();
			center.me_onRewardBrooster += granted.Add;
			center.ShowRewardVideo();
			center.OnDestroy();
			return granted;
		}
	}
}
