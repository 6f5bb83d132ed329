using System.IO;
using Fenrivel.IGP.IAP;
using UnityEngine;
using UnityEngine.Host;
using UnityEngine.Purchasing;
using Xunit;

namespace Fenrivel.Tests
{
	/// <summary>
	/// The player's profile, money, goods and store purchases, one fresh save folder per test.
	/// </summary>
	[Collection("Engine")]
	public partial class ProfileTests
	{
		public ProfileTests()
		{
			Engine.Reset();
			StandInStore.Reset();
			Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), "fenrivel-profile-" + Path.GetRandomFileName());
			Directory.CreateDirectory(Engine.PersistentDataPath);
		}

		[Fact]
		public void LocalHighScoreIsKeptAcrossStartsWithTheSameCheckInEveryProcess()
		{
			Engine.DeviceUniqueIdentifier = "device-1";
			new LocalScore().SetLocalHighScore(1234);
			new LocalScore().SetLocalHighScore(1000);

			Engine.Reset();
			LocalScore nextStart = new LocalScore();
			Assert.Equal(1234, nextStart.GetLocalHighScore());
			// The check value was worked out once, in another process.
			Assert.Equal(1421682067, PlayerPrefs.GetInt("localScoreSecurity"));

			PlayerPrefs.SetInt("localScore", 99999);
			Assert.Equal(0, nextStart.GetLocalHighScore());
			Engine.DeviceUniqueIdentifier = null;
		}

		[Fact]
		public void PurchaseRefusedByTheBillingStandInGivesNoReceipt()
		{
			IIAPProvider store = new UnityIAPProvider(Resources.Load<UnityProductIDList>("IAPItems/SEAUnityProductIDList"));
			store.Initialize();
			string result = null;
			IProduct resultProduct = null;
			store.me_onPurchaseResult += (error, product) => { result = error; resultProduct = product; };

			store.StartPurchaseProcess("diamond_pack_10");
			Engine.Step(0.02f);

			Assert.Equal("PaymentDeclined", result);
			Assert.Equal("diamond_pack_10", resultProduct.m_mainID);
			Assert.False(resultProduct.m_hasReceipt);
			Assert.False(store.HasAnyPurchase());
		}
	}
}
