/*
 * Screen where the player picks the HUD or the tilting input type. Either button stores and saves
 * the choice. It then records from the inverted checkbox whether to show this screen again, saves,
 * fades the panel and shows the loading screen. Once that screen's fade-in finishes, the game
 * scene is loaded.
 */
using UnityEngine;
using Fenrivel.HUD;
using Fenrivel.Setting;
using Fenrivel.Scene;
using Fenrivel.HUD.Loading;

namespace Fenrivel.HUD.ChoosingControlHUD {
	using Factory = Fenrivel.Factory.ApplicationFactory;
	public class ChoosingControlHUD : MonoBehaviour {
		public PopupManager m_popupManager;
		public LoadingSceneHUD m_loadingSceneHUD;
	
		[SerializeField]
		private UIPanel _gameControlPanel;
		[SerializeField]
		private ButtonCallBack _chooseGamePadButtonCallback;
		[SerializeField]
		private ButtonCallBack _chooseTiltAndTouchButtonCallback;
		[SerializeField]
		private UICheckbox _doNotShowScreenCheckBox;
		
		private InputSetting _inputSetting;

		void Start () {
           // Set up before the checkbox can ask it for a dialog.
           m_popupManager.Initialize();
		
			_inputSetting = Factory.GetInputSetting();
			m_loadingSceneHUD.me_onFinishFadeIn += OnFinishLoadingFadeIn;
			
			_chooseGamePadButtonCallback.m_OnClick += OnClickHUDInputType;
			_chooseTiltAndTouchButtonCallback.m_OnClick += OnClickTiltInputType;
			
			// The dialog hook exists only if the checkbox carries a ButtonCallBack.
			ButtonCallBack checkBoxCallback = _doNotShowScreenCheckBox.GetComponent(typeof(ButtonCallBack)) as ButtonCallBack;
			if (checkBoxCallback != null) {
				checkBoxCallback.m_OnClick += OnDoNotShowCheckBoxClick;
			}
		}
		
		private void OnControlSelectFinished() {
			TweenAlpha alphaTweener = _gameControlPanel.GetComponent(typeof(TweenAlpha)) as TweenAlpha;
			if (alphaTweener != null) {
				alphaTweener.Reset();
				alphaTweener.Play(true);
			}
			// Checked means "do not show", hence the negation.
			_inputSetting.m_alwaysShowControlScreen = !_doNotShowScreenCheckBox.isChecked;
			_inputSetting.SaveSettingToLocalStorage();
			m_loadingSceneHUD.Show();
		}
		
		private void OnFinishLoadingFadeIn() {
			// Unsubscribed first so this handler loads the scene only once.
			m_loadingSceneHUD.me_onFinishFadeIn -= OnFinishLoadingFadeIn;
			Application.LoadLevel(SceneCollection.GameScene);
		}
		
		private void OnDoNotShowCheckBoxClick() {
			// The dialog appears only when the box reads checked at click time; unchecking shows
			// nothing.
			if (_doNotShowScreenCheckBox.isChecked) {
			    m_popupManager.ShowPopup(typeof(DialogPopUp));
			}
		}
		
		private void OnClickHUDInputType() {
			_inputSetting.m_inputType = EInputType.HUD;
			_inputSetting.SaveSettingToLocalStorage();
			OnControlSelectFinished();
		}
		
		private void OnClickTiltInputType() {
			_inputSetting.m_inputType = EInputType.TILTING;
			_inputSetting.SaveSettingToLocalStorage();
			OnControlSelectFinished();
		}
	}	
}
