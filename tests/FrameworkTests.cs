using System;
using System.IO;
using System.Reflection;
using Fenrivel.Config;
using Fenrivel.Events;
using Fenrivel.GameLocalization;
using Fenrivel.HUD.WhilePlayHUD;
using Fenrivel.Scene;
using Fenrivel.Setting;
using Fenrivel.Utility;
using Fenrivel.Version;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

namespace Fenrivel.Tests
{
	/// <summary>
	/// The framework the game's start rests on: the event bus, scene messages, localisation,
	/// application callbacks, the config asset and the date rules.
	/// </summary>
	[Collection("Engine")]
	public class FrameworkTests
	{
		public FrameworkTests()
		{
			Engine.Reset();
			Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), "fenrivel-framework-" + Path.GetRandomFileName());
			Directory.CreateDirectory(Engine.PersistentDataPath);
		}

		[Fact]
		public void AnEventSentByOneBehaviourReachesAnotherUntilItIsDestroyed()
		{
			GameObject icon = new GameObject("NutIcon");
			TweenScale tween = icon.AddComponent<TweenScale>();
			tween.enabled = false;
			NutUIShake shake = icon.AddComponent<NutUIShake>();
			shake.m_tweenScale = tween;
			EventMonoBehavior sender = new GameObject("Sender").AddComponent<EventMonoBehavior>();
			Engine.Step(0.02f);

			sender.SendEvent(EMTBEventType.SCORE_COLLECTED_ANIM_FIN);
			Assert.True(tween.enabled);

			tween.enabled = false;
			UnityEngine.Object.Destroy(shake);
			Engine.Step(0.02f);
			sender.SendEvent(EMTBEventType.SCORE_COLLECTED_ANIM_FIN);
			Assert.False(tween.enabled);
		}

		[Fact]
		public void EventArgumentsReachTheCallbacksOfTheirShape()
		{
			EventMonoBehavior receiver = new GameObject("Receiver").AddComponent<EventMonoBehavior>();
			int noArgument = 0;
			int intValue = 0;
			float floatValue = 0f;
			Vector3 vector = Vector3.zero;
			receiver.RegisterCallBackForEvent(() => noArgument++, EMTBEventType.BIKE_DEAD);
			receiver.RegisterCallBackForIntEvent(i => intValue = i, EMTBEventType.BIKE_DEAD);
			receiver.RegisterCallBackForIntFloatEvent((i, f) => floatValue = f, EMTBEventType.TRICK_BONUS_REQUEST);
			receiver.RegisterCallBackForVector3fEvent(v => vector = v, EMTBEventType.GENERATE_ITEMS_ON_SMASHED);

			receiver.SendEvent(EMTBEventType.BIKE_DEAD, 7);
			receiver.SendEvent(EMTBEventType.TRICK_BONUS_REQUEST, 2, 1.5f);
			receiver.SendEvent(EMTBEventType.GENERATE_ITEMS_ON_SMASHED, new Vector3(1f, 2f, 3f));

			Assert.Equal(1, noArgument);
			Assert.Equal(7, intValue);
			Assert.Equal(1.5f, floatValue);
			Assert.Equal(new Vector3(1f, 2f, 3f), vector);
		}

		[Fact]
		public void TextsFollowTheChosenLanguage()
		{
			GameLocalizationManager.ChangeLanguage("BAHASA MELAYU");
			Assert.Equal("Memuatkan...", GameLocalizationManager.GetTranslateText("Loading"));
			GameLocalizationManager.ChangeLanguage("ENGLISH");
			Assert.Equal("Loading...", GameLocalizationManager.GetTranslateText("Loading"));
			Assert.Equal("NoSuchKey", GameLocalizationManager.GetTranslateText("NoSuchKey"));
		}

		[Fact]
		public void BeforeAnyChoiceTheSavedLanguageIsUsed()
		{
			string path = SettingDefaultSavePathInfo.m_settingFolderPath + Path.AltDirectorySeparatorChar + SettingDefaultSavePathInfo.m_otherSettingFileName;
			Directory.CreateDirectory(SettingDefaultSavePathInfo.m_settingFolderPath);
			File.WriteAllText(path, "{\"Language\": \"BAHASA MELAYU\"}");
			typeof(GameLocalizationManager).GetField("_texts", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			try
			{
				Assert.Equal("Versi", GameLocalizationManager.GetTranslateText("Version"));
			}
			finally
			{
				File.Delete(path);
				GameLocalizationManager.ChangeLanguage("ENGLISH");
			}
		}

		[Fact]
		public void TheConfigAssetLoadsWithTheServersOfThisMachine()
		{
			ConfigProxy proxy = (ConfigProxy)Resources.Load("GameConfig/configProxy", typeof(ConfigProxy));
			GameConfig config = proxy.m_gameConfig;

			AssetOnServerConfig assets = config.m_assetOnServerConfig;
			Assert.Equal("ap-southeast-1", assets.m_awsS3Region);
			Assert.Equal(config.m_awsConfig.m_defaultRegion, assets.m_awsS3Region);
			Assert.False(string.IsNullOrEmpty(assets.m_awsS3BucketName));
			Assert.False(string.IsNullOrEmpty(assets.m_statusFilePath));
			Assert.True(((IAWSRetryConfig)config.m_awsConfig).m_maxRetry > 0);
			Assert.Contains(SceneCollection.GameScene, config.m_gameReviewConfig.m_playingScenes);
			Assert.False(string.IsNullOrEmpty(config.m_chartboostConfig.GetAppID()));
			Assert.Equal("1", BundleVersion.LoadBundleVersionFromResources().m_version);
		}

		[Fact]
		public void AStoredMessageReachesTheNextSceneOnly()
		{
			Engine.SceneBuilder = name => { };
			Engine.LoadScene(SceneCollection.GameScene);
			SceneManager sceneManager = new GameObject("SceneManager").AddComponent<SceneManager>();
			Assert.Null(sceneManager.m_previousScene);

			sceneManager.StoreMessage("ScoreSummary", SceneCollection.NewScoreSummary, 42);
			Engine.LoadScene(SceneCollection.NewScoreSummary);
			Assert.Equal(42, sceneManager.GetMessage("ScoreSummary"));
			Assert.Equal(SceneCollection.GameScene, sceneManager.m_previousScene);

			Engine.LoadScene(SceneCollection.NewMainMenuScene);
			Assert.Null(sceneManager.GetMessage("ScoreSummary"));
		}

		[Fact]
		public void ApplicationQuitAndPauseReachTheSubscribers()
		{
			MonoCallback callback = new GameObject("MonoCallback").AddComponent<MonoCallback>();
			int quits = 0;
			bool paused = false;
			callback.me_onApplicationQuit += () => quits++;
			callback.me_onApplicationPause += p => paused = p;

			Engine.SendApplicationPause(true);
			Engine.SendApplicationQuit();

			Assert.True(paused);
			Assert.Equal(1, quits);
		}

		[Fact]
		public void DaysAreCountedInCalendarDays()
		{
			DateTime lateSixDaysAgo = DateTime.Now.Date.AddDays(-6).AddHours(23.5);
			Assert.Equal(6, DateTimeUtility.DaysSince(lateSixDaysAgo));
			Assert.False(DateTimeUtility.IsTodayPassForDays(lateSixDaysAgo, 7));
			Assert.True(DateTimeUtility.IsTodayPassForDays(DateTime.Now.Date.AddDays(-7), 7));
		}
	}
}
