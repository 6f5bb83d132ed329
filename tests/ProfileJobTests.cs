/*
 * Tests profile, shop and store rules without the host. GameStart builds the profile manager,
 * virtual money and purchase manager as the game does, and Restart resets the engine before
 * building them again, so only what was saved to PlayerPrefs carries over. The tests cover the new
 * profile, hearts, XP and level rewards, buying goods and bike upgrades, paid store items and
 * content locks.
 */
using System;
using System.Collections.Generic;
using Fenrivel.AWS;
using Fenrivel.BikePlayer;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.Config;
using Fenrivel.ContentLock;
using Fenrivel.Customization;
using Fenrivel.Factory;
using Fenrivel.IGP;
using Fenrivel.IGP.IAP;
using Fenrivel.IGP.VirtualEconomic;
using Fenrivel.Online;
using Fenrivel.Trick;
using Fenrivel.Utility;
using UnityEngine;
using UnityEngine.Host;
using UnityEngine.Purchasing;
using Xunit;

namespace Fenrivel.Tests
{
	public partial class ProfileTests
	{
		/// <summary>
		/// One start of the game: the profile and shop objects as ApplicationFactory's static
		/// constructor builds them, with the saved profile loaded.
		/// </summary>
		private class GameStart
		{
			public readonly PlayerVirtualMoney m_money;
			public readonly ProfileManager m_profileManager;
			public readonly InGamePurchaseManager m_purchaseManager;

			/// <summary>
			/// Builds in the order the constructors need: money and purchase info go into
			/// ProfileManager, whose owner profile is then passed to the purchase manager's
			/// Initialize.
			/// </summary>
			public GameStart()
			{
				GameObject aws = new GameObject("AWSGo", typeof(AWSMonoBehaviour));
				ConfigProxy config = Resources.Load<ConfigProxy>("GameConfig/configProxy");
				AWSElasticBeanStalk beanStalk = new AWSElasticBeanStalk(config.m_gameConfig.m_awsConfig, aws.GetComponent<AWSMonoBehaviour>());
				GameOnlineManager online = new GameObject("GameOnlineManager", typeof(SeaGameOnlineManager)).GetComponent<SeaGameOnlineManager>();
				MonoCallback monoCallback = new GameObject("MonoCallback").AddComponent<MonoCallback>();

				m_money = new PlayerVirtualMoney(VirtualEconomicManager.GetNutsPrice(1), 5);
				PurchaseSerializeInfo purchases = new PurchaseSerializeInfo();
				m_profileManager = new ProfileManager(m_money, purchases, online, beanStalk, monoCallback);
				m_purchaseManager = new GameObject("InGamePurchaseManager", typeof(InGamePurchaseManager)).GetComponent<InGamePurchaseManager>();
				m_purchaseManager.Initialize(m_money, purchases, m_profileManager.m_ownerProfile, new CustomizeAssetCollection());
			}

			public PlayerProfile m_profile
			{
				get { return m_profileManager.m_ownerProfile; }
			}

			public VirtualEconomicManager m_shop
			{
				get { return m_purchaseManager.m_virtualEconomicManager; }
			}
		}

		/// <summary>
		/// Resets the engine before the new start, so only data that reached PlayerPrefs survives.
		/// </summary>
		private static GameStart Restart()
		{
			Engine.Reset();
			return new GameStart();
		}

		[Fact]
		public void FirstStartCreatesAProfileThatTheNextStartLoads()
		{
			PlayerProfile profile = new GameStart().m_profile;
			Assert.Equal(new[] { "Raider" }, profile.m_characterList);
			Assert.Equal(1, profile.m_currentLevel);
			Assert.Equal(5, profile.m_heartCount);
			Assert.Equal(100u, profile.m_nutCoin);
			Assert.Equal(5u, profile.m_wrenchCoin);

			// After 400 coins, 2 diamonds, 1000 XP and one heart used, the reload expects 500
			// coins, 7 diamonds, level 2 with 100 XP left over 900, and 4 hearts.
			profile.AddCoins(400, 2);
			bool leveledUp;
			profile.AddXP(1000, out leveledUp);
			profile.ConsumeHeart();
			CustomSerializeInfo look = CustomSerializeInfoFactory.CreateEmptySerializeInfo("Raider", EModelCategory.HUMANOID);
			look.SetElementKey(EPart.HELMET, "Rider_Racer_Helmet_Male");
			((CharacterSerializeInfo)look).ChangeGender(EModelGender.FEMALE, new CustomizeAssetCollection());
			profile.SetCustomSerializeInfoDict("Raider", new Dictionary<EModelCategory, CustomSerializeInfo> { { EModelCategory.HUMANOID, look } });
			profile.SaveProfile();
			Assert.True(PlayerPrefs.HasKey("PlayerProfile"));

			PlayerProfile loaded = Restart().m_profile;
			Assert.Equal(500u, loaded.m_nutCoin);
			Assert.Equal(7u, loaded.m_wrenchCoin);
			Assert.Equal(2, loaded.m_currentLevel);
			Assert.Equal(100, loaded.m_currentXP);
			Assert.Equal(4, loaded.m_heartCount);
			CustomSerializeInfo loadedLook = loaded.GetCustomSerializeInfoDict("Raider")[EModelCategory.HUMANOID];
			string helmet;
			Color32 color;
			Assert.Equal(EModelType.FEMALE, loadedLook.m_modelType);
			Assert.True(loadedLook.TryGetElementKey(EPart.HELMET, out helmet));
			Assert.Equal("Rider_Racer_Helmet_Female", helmet);
			Assert.True(loadedLook.TryGetColor(EPart.HELMET, EColorMask.RED, out color));
			Assert.Equal(new Color32(255, 255, 255, 255), color);
		}

		[Fact]
		public void HeartsRefillOneEveryFiveMinutesUpToFive()
		{
			PlayerProfile profile = new GameStart().m_profile;
			// From 1 heart with a time 12 minutes back, the refill is expected to give 4 hearts
			// and about 3 minutes to the next. From 3 hearts with a time two hours back, it stops
			// at the cap of 5.
			profile.SetHeartInfo(1, DateTime.Now.AddMinutes(-12));
			profile.RefillHearts();
			Assert.Equal(4, profile.m_heartCount);
			Assert.InRange(profile.m_timeLeftTillNextHeart.TotalMinutes, 2.9, 3.0);

			profile.SetHeartInfo(3, DateTime.Now.AddHours(-2));
			profile.RefillHearts();
			Assert.Equal(5, profile.m_heartCount);
			Assert.True(profile.IsHeartAtMax());
		}

		[Fact]
		public void XpLevelsTheProfileUpAndTheRewardGoesToItsMoney()
		{
			PlayerProfile profile = new GameStart().m_profile;
			int previousLevel = profile.m_currentLevel;
			bool leveledUp;
			// 1000 XP from level 1 crosses the 900 needed, leaving 100 at level 2.
			profile.AddXP(1000, out leveledUp);
			Assert.True(leveledUp);
			Assert.Equal(2, profile.m_currentLevel);
			Assert.Equal(100, profile.m_currentXP);

			// What the score summary does after a level-up.
			int diamonds;
			int coins;
			float bonusRatio;
			// The reward for level 1 to 2 is 1500 coins and 1 diamond: 100 + 1500 = 1600 and 5 + 1
			// = 6.
			PlayerProgressionInfo.GetLevelUpReward(previousLevel, profile.m_currentLevel, out diamonds, out coins, out bonusRatio);
			profile.AddCoins((uint)coins, (uint)diamonds);
			Assert.Equal(1600u, profile.m_nutCoin);
			Assert.Equal(6u, profile.m_wrenchCoin);

			// 100 more gives 200, well short of the 1800 that level 2 needs.
			profile.AddXP(100, out leveledUp);
			Assert.False(leveledUp);
		}

		[Fact]
		public void LevelUpRewardCountsEveryLevelCrossed()
		{
			PlayerProfile profile = new GameStart().m_profile;
			bool leveledUp;
			// 900 for level 1 and 1800 for level 2, with 50 left over, lands on level 3 with 50
			// XP. The reward over both levels is 2 diamonds and 3000 coins.
			profile.AddXP(900 + 1800 + 50, out leveledUp);
			Assert.Equal(3, profile.m_currentLevel);
			Assert.Equal(50, profile.m_currentXP);

			int diamonds;
			int coins;
			float bonusRatio;
			PlayerProgressionInfo.GetLevelUpReward(1, 3, out diamonds, out coins, out bonusRatio);
			Assert.Equal(2, diamonds);
			Assert.Equal(3000, coins);
		}

		[Fact]
		public void BoughtGoodsAreChargedSavedAndStillOwnedAfterARestart()
		{
			GameStart start = new GameStart();
			// The extra 2000 coins and 10 diamonds cover all four buys.
			start.m_profile.AddCoins(2000, 10);
			VirtualEconomicManager shop = start.m_shop;

			Assert.Equal(EBuyVirtualGoodErrorCode.SUCCESS, shop.BuyVirtualGood("Rider_Racer"));
			Assert.Equal(EBuyVirtualGoodErrorCode.SUCCESS, shop.BuyVirtualGood("Bike_Racer_Frame"));
			Assert.Equal(EBuyVirtualGoodErrorCode.SUCCESS, shop.BuyVirtualGood("RGBA(255, 0, 0, 255)"));
			Assert.Equal(EBuyVirtualGoodErrorCode.SUCCESS, shop.BuyVirtualGood("Rider_Pro"));
			// 800 for the rider set, 1000 for the frame, 200 and a diamond for the colour; the
			// locked set costs 7 diamonds.
			Assert.Equal(100u + 2000 - 800 - 1000 - 200, start.m_profile.m_nutCoin);
			Assert.Equal(5u + 10 - 1 - 7, start.m_profile.m_wrenchCoin);

			// The spent totals, 100 coins and 7 diamonds, come back from the save. The bought
			// frame is usable; the wheels that were not bought are not.
			GameStart next = Restart();
			Assert.True(next.m_shop.m_modelSetGood["Rider_Racer"].m_canUseWholeSet);
			Assert.True(next.m_shop.m_modelSetGood["Rider_Pro"].m_canUseWholeSet);
			Assert.True(next.m_shop.GetVirtualGoodPart("Bike_Racer_Frame").m_canUsed);
			Assert.False(next.m_shop.GetVirtualGoodPart("Bike_Racer_Wheels").m_canUsed);
			Assert.True(next.m_shop.GetVirtualGoodColor(new Color32(255, 0, 0, 255)).m_canUsed);
			Assert.Equal(100u, next.m_profile.m_nutCoin);
			Assert.Equal(7u, next.m_profile.m_wrenchCoin);
		}

		[Fact]
		public void AGoodIsPricedInTheCurrencyItsLockChoosesAndRefusedWhenShort()
		{
			GameStart start = new GameStart();
			VirtualEconomicManager shop = start.m_shop;
			// An unlocked set is priced only in coins (800) and a locked one only in diamonds (7).
			VirtualGoodSetInfo unlocked = shop.m_modelSetGood["Rider_Racer"];
			VirtualGoodSetInfo locked = shop.m_modelSetGood["Rider_Pro"];
			Assert.Equal(800u, unlocked.m_unownedTotalNutPrice);
			Assert.Equal(0u, unlocked.m_unownedTotalWrenchPrice);
			Assert.Equal(0u, locked.m_unownedTotalNutPrice);
			Assert.Equal(7u, locked.m_unownedTotalWrenchPrice);

			// 100 coins is short of 800. After 5000 more coins, 5 diamonds is still short of 7,
			// and a refused buy charges nothing, so 5100 and 5 remain.
			Assert.Equal(EBuyVirtualGoodErrorCode.NOT_ENOUGH_NUT_COIN, shop.BuyVirtualGood("Rider_Racer"));
			start.m_profile.AddCoins(5000, 0);
			Assert.Equal(EBuyVirtualGoodErrorCode.NOT_ENOUGH_WRENCH_COIN, shop.BuyVirtualGood("Rider_Pro"));
			Assert.False(locked.m_canUseWholeSet);
			Assert.Equal(5100u, start.m_profile.m_nutCoin);
			Assert.Equal(5u, start.m_profile.m_wrenchCoin);

			Assert.Equal(EBuyVirtualGoodErrorCode.CAN_BUY_WITH_VIRTUAL_CURRENCY, shop.CanBuyVirtualGood("Rider_Racer"));
			Assert.Equal(EBuyVirtualGoodErrorCode.REACH_MAXIMUM_LIMIT, shop.CanBuyVirtualGood("Rider_Default"));
		}

		[Fact]
		public void NonConsumableAmountsOnlyGoUp()
		{
			VirtualEconomicManager shop = new GameStart().m_shop;
			VirtualGood slot = shop.m_allVirtualGood["ExtraTrickSlot"];
			// Once ExtraTrickSlot holds 1, assigning 0 is ignored and buying it counts as at the
			// limit. PowerBoost accepts a drop from 3 to 1.
			slot.m_amount = 1;
			slot.m_amount = 0;
			Assert.Equal(1, slot.m_amount);
			Assert.Equal(EBuyVirtualGoodErrorCode.REACH_MAXIMUM_LIMIT, shop.CanBuyVirtualGood("ExtraTrickSlot"));

			VirtualGood boost = shop.m_allVirtualGood["PowerBoost"];
			boost.m_amount = 3;
			boost.m_amount = 1;
			Assert.Equal(1, boost.m_amount);
		}

		[Fact]
		public void BikeUpgradeStopsAtTheLastLevelOfTheTable()
		{
			GameStart start = new GameStart();
			// Bike levels are read from the factory's local profile, while coins are added to this
			// start's profile.
			PlayerProfile local = ApplicationFactory.GetLocalPlayerProfile();
			start.m_profile.AddCoins(100000, 0);
			// From level 6, one upgrade reaches 7. A second upgrade is refused and takes no coins.
			local.SetBikeLevel("Bike_Racer_Frame", 6);
			Assert.Equal(EBuyVirtualGoodErrorCode.SUCCESS, start.m_shop.BuyBikeUpgrade("Bike_Racer_Frame"));
			uint coins = start.m_profile.m_nutCoin;

			Assert.Equal(EBuyVirtualGoodErrorCode.REACH_MAXIMUM_LIMIT, start.m_shop.BuyBikeUpgrade("Bike_Racer_Frame"));
			Assert.Equal(7, local.GetBikeLevel("Bike_Racer_Frame"));
			Assert.Equal(coins, start.m_profile.m_nutCoin);

			local.SetBikeLevel("Bike_Default_Frame", 0);
			// With every coin spent, an upgrade from level 0 is refused and the level stays 0.
			start.m_profile.ConsumeCoins(start.m_profile.m_nutCoin);
			Assert.Equal(EBuyVirtualGoodErrorCode.NOT_ENOUGH_NUT_COIN, start.m_shop.BuyBikeUpgrade("Bike_Default_Frame"));
			Assert.Equal(0, local.GetBikeLevel("Bike_Default_Frame"));
		}

		[Fact]
		public void PaidStorePurchasesCreditDiamondsOrRemoveAds()
		{
			GameStart start = new GameStart();
			PlayerProfile profile = start.m_profile;
			IIAPProvider store = start.m_purchaseManager.m_iapManager;
			ShopItemAssetCollection shopItems = new ShopItemAssetCollection();
			// What the item shop does with a purchase result.
			store.me_onPurchaseResult += (error, product) =>
			{
				IAPShopItem item = string.IsNullOrEmpty(error) ? shopItems.GetIAPShopItemByID(product.m_mainID) : null;
				if (item != null)
				{
					if (product.m_mainID == ApplicationFactory.REMOVE_AD_ID)
					{
						profile.m_adDisabled = true;
					}
					else
					{
						profile.AddCoins(0, (uint)item.m_itemCountWithBonus);
					}
					profile.SaveProfile();
				}
			};

			// Started without PayNextPurchase, this purchase leaves the diamonds at 5.
			store.StartPurchaseProcess("diamond_pack_50");
			Engine.Step(0.02f);
			Assert.Equal(5u, profile.m_wrenchCoin);

			StandInStore.PayNextPurchase();
			store.StartPurchaseProcess("diamond_pack_50");
			Engine.Step(0.02f);
			Assert.Equal(5u + 55, profile.m_wrenchCoin);
			Assert.False(profile.m_adDisabled);

			StandInStore.PayNextPurchase();
			store.StartPurchaseProcess(ApplicationFactory.REMOVE_AD_ID);
			Engine.Step(0.02f);
			Assert.True(profile.m_adDisabled);
			Assert.True(store.HasAnyPurchase());

			PlayerProfile loaded = Restart().m_profile;
			// The handler saved 5 + 55 = 60 diamonds and the ad flag, so both survive the restart.
			Assert.Equal(60u, loaded.m_wrenchCoin);
			Assert.True(loaded.m_adDisabled);
		}

		[Fact]
		public void LockedSetsOpenOnceTheirLevelOrTrickCountIsReached()
		{
			GameStart start = new GameStart();
			Assert.True(start.m_shop.m_modelSetGood["Rider_Pro"].m_lock);
			bool leveledUp;
			// 900 + 1800 + 3000 + 4200 XP lands on level 5. After the restart, Rider_Pro is open
			// and priced at 1000 coins.
			start.m_profile.AddXP(900 + 1800 + 3000 + 4200, out leveledUp);
			Assert.Equal(5, start.m_profile.m_currentLevel);
			start.m_profile.SaveProfile();

			// The trick count is the game's local profile's.
			PlayerProfile local = ApplicationFactory.GetLocalPlayerProfile();
			TrickDataManager tricks = ApplicationFactory.GetTrickDataManager();
			// Rider_Collector is locked while fewer than 3 tricks are owned. The three tricks
			// added here open it on the next start.
			Assert.Equal(tricks.GetOwnedTrickCount() < 3, start.m_shop.m_modelSetGood["Rider_Collector"].m_lock);
			local.AddOwnTrick(ETrick.TRICK1);
			local.AddOwnTrick(ETrick.TRICK2);
			local.AddOwnTrick(ETrick.TRICK3);

			GameStart next = Restart();
			Assert.False(next.m_shop.m_modelSetGood["Rider_Pro"].m_lock);
			Assert.Equal(1000u, next.m_shop.m_modelSetGood["Rider_Pro"].m_unownedTotalNutPrice);
			Assert.False(next.m_shop.m_modelSetGood["Rider_Collector"].m_lock);
		}

		[Fact]
		public void ContentLocksHoldUntilTheirValueIsReached()
		{
			// A level lock reads the first argument and a play-count lock the second. Each opens
			// once its value reaches the unlock value (4 and 10), while a forever lock stays shut
			// even for 99 and 99.
			ContentLockInfo byLevel = ScriptableObject.CreateInstance<ContentLockInfo>();
			byLevel.m_lockType = EContentLockType.ECLT_LEVEL;
			byLevel.m_unlockValue = 4;
			Assert.True(byLevel.IsStillLocked(3, 100));
			Assert.False(byLevel.IsStillLocked(4, 0));

			ContentLockInfo byPlays = ScriptableObject.CreateInstance<ContentLockInfo>();
			byPlays.m_lockType = EContentLockType.ECLT_PLAY_COUNT;
			byPlays.m_unlockValue = 10;
			Assert.True(byPlays.IsStillLocked(50, 9));
			Assert.False(byPlays.IsStillLocked(1, 10));

			ContentLockInfo forever = ScriptableObject.CreateInstance<ContentLockInfo>();
			forever.m_lockType = EContentLockType.ECLT_FOREVER;
			Assert.True(forever.IsStillLocked(99, 99));
		}
	}
}
