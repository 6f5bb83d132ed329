/*
 * Shows a language picker, or skips it, then stores the chosen language and loads the next scene.
 * With no previous scene recorded, Start goes straight on if a language is already saved and
 * otherwise reveals the HUD. When a previous scene exists, the HUD is always shown and that scene
 * becomes the target. Each button handler writes its language string, saves the settings, switches
 * localization and then loads the target scene.
 */
using UnityEngine;
using Fenrivel.Scene;
using Fenrivel.Setting;
using Fenrivel.Factory;
using Fenrivel.Utility;
using Fenrivel.AWS;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.GameLocalization;

namespace Fenrivel.HUD.ChoosingLanguage
{
	public class ChoosingLanguageHUD : MonoBehaviour
	{
		[SerializeField] private GameObject 	_hudParent;
		[SerializeField] private ButtonCallBack _englishButton;
		[SerializeField] private ButtonCallBack _malayButton;
		
		private string 		_nextScene;
		private GameSetting _gameSetting;

		private void Start ()
		{
			_englishButton.m_OnClick  += OnEnglishButtonClick;
			_malayButton.m_OnClick 	  += OnMalayButtonClick;

			_gameSetting = ApplicationFactory.GetGameSetting();
			SceneManager sceneManager = ApplicationFactory.GetSceneManager();

			// Default target, which is replaced by the previous scene when one is recorded.
			_nextScene	= SceneCollection.SplashScene;
				
			if(sceneManager.m_previousScene == null)
			{
				if(ApplicationFactory.GetGameSetting().m_otherSetting.m_selectedLanguage != null)
					GotoNextScene();
				else
				{
					_hudParent.SetActive(true);
				}
			}
			else
			{
				_hudParent.SetActive(true);
				_nextScene = sceneManager.m_previousScene;
			}
		}
		
		private void GotoNextScene ()
		{
			UnityEngine.Application.LoadLevel(_nextScene);
		}

		private void OnEnglishButtonClick ()
		{
			_gameSetting.m_otherSetting.m_selectedLanguage = "ENGLISH";
			_gameSetting.SaveToLocalStorage();
			
			GameLocalizationManager.ChangeLanguage( _gameSetting.m_otherSetting.m_selectedLanguage );
			GotoNextScene();
		}

		private void OnMalayButtonClick ()
		{
			_gameSetting.m_otherSetting.m_selectedLanguage = "BAHASA MELAYU";
			_gameSetting.SaveToLocalStorage();

			GameLocalizationManager.ChangeLanguage( _gameSetting.m_otherSetting.m_selectedLanguage );
			GotoNextScene();
		}
	}
}
