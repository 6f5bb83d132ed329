/*
 * Exercises the in-process engine's event bus, localisation lookup and scene-to-scene messages
 * against static engine state. Every test starts from a reset Engine with its own temporary
 * persistent data folder. The class joins the "Engine" collection, so xUnit does not run it in
 * parallel with other tests that touch that state.
 */
using System.IO;
using System.Reflection;
using Fenrivel.Events;
using Fenrivel.GameLocalization;
using Fenrivel.HUD.WhilePlayHUD;
using Fenrivel.Scene;
using Fenrivel.Setting;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

namespace Fenrivel.Tests
{
	/// <summary>
	/// The framework the game's start rests on: the event bus, scene messages and localisation.
	/// </summary>
	[Collection("Engine")]
	public class FrameworkTests
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so every test gets a reset Engine and a fresh
		/// data folder.
		/// </summary>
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
			// The frame is stepped before sending; the first assertion relies on the listener
			// being ready by then.
			Engine.Step(0.02f);

			sender.SendEvent(EMTBEventType.SCORE_COLLECTED_ANIM_FIN);
			Assert.True(tween.enabled);

			tween.enabled = false;
			UnityEngine.Object.Destroy(shake);
			// In Unity, Object.Destroy takes effect at the end of the frame, so this step is
			// needed before the second send can show the listener is gone.
			Engine.Step(0.02f);
			sender.SendEvent(EMTBEventType.SCORE_COLLECTED_ANIM_FIN);
			Assert.False(tween.enabled);
		}

		[Fact]
		public void TextsFollowTheChosenLanguage()
		{
			GameLocalizationManager.ChangeLanguage("BAHASA MELAYU");
			Assert.Equal("Memuatkan...", GameLocalizationManager.GetTranslateText("Loading"));
			GameLocalizationManager.ChangeLanguage("ENGLISH");
			Assert.Equal("Loading...", GameLocalizationManager.GetTranslateText("Loading"));
			// An unknown key comes back as the key itself.
			Assert.Equal("NoSuchKey", GameLocalizationManager.GetTranslateText("NoSuchKey"));
		}

		[Fact]
		public void BeforeAnyChoiceTheSavedLanguageIsUsed()
		{
			string path = SettingDefaultSavePathInfo.m_settingFolderPath + Path.AltDirectorySeparatorChar + SettingDefaultSavePathInfo.m_otherSettingFileName;
			Directory.CreateDirectory(SettingDefaultSavePathInfo.m_settingFolderPath);
			File.WriteAllText(path, "{\"Language\": \"BAHASA MELAYU\"}");
			// Clearing the private static _texts by reflection makes the next lookup start from
			// nothing, so the saved setting file written above decides the language.
			typeof(GameLocalizationManager).GetField("_texts", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			try
			{
				Assert.Equal("Versi", GameLocalizationManager.GetTranslateText("Version"));
			}
			finally
			{
				File.Delete(path);
				// English is restored even on failure, so later tests in the collection see the
				// default language.
				GameLocalizationManager.ChangeLanguage("ENGLISH");
			}
		}

		[Fact]
		public void AStoredMessageReachesTheNextSceneOnly()
		{
			// An empty scene builder lets LoadScene switch scenes without creating any objects.
			Engine.SceneBuilder = name => { };
			Engine.LoadScene(SceneCollection.GameScene);
			SceneManager sceneManager = new GameObject("SceneManager").AddComponent<SceneManager>();
			Assert.Null(sceneManager.m_previousScene);

			sceneManager.StoreMessage("ScoreSummary", SceneCollection.NewScoreSummary, 42);
			Engine.LoadScene(SceneCollection.NewScoreSummary);
			Assert.Equal(42, sceneManager.GetMessage("ScoreSummary"));
			Assert.Equal(SceneCollection.GameScene, sceneManager.m_previousScene);

			// The message was stored for NewScoreSummary only, so after a further load it is gone.
			Engine.LoadScene(SceneCollection.NewMainMenuScene);
			Assert.Null(sceneManager.GetMessage("ScoreSummary"));
		}
	}
}
