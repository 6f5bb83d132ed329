/*
 * Runs the login screen: Facebook and GToken login buttons, plus an enter-game button that appears
 * once login is complete. Awake subscribes the buttons and the online manager's popup request, and
 * OnDestroy removes the same subscriptions. Update polls the online manager every frame and
 * switches between a shown and a hidden login state on m_logInCompleted. It enables the login
 * buttons only while the server is online and IsAnyThirdPartyLogin is false.
 */
using Fenrivel.GameLocalization;
using Fenrivel.Online;
using UnityEngine;

namespace Fenrivel.HUD
{
    public class LoginPanel : MonoBehaviour
    {
        private enum EState
        {
            ES_SHOW,
            ES_HIDE
        }

        /// <summary>
        /// Records whether the login buttons are shown, so Update acts only when the login state
        /// changes.
        /// </summary>
        private EState _state;

        /// <summary>
        /// Always returns _goPlayLoginButtonPanel; this getter does not use
        /// _originalLoginButtonPanel.
        /// </summary>
        private GameObject _loginButtonPanel
        {
            get
            {
                return _goPlayLoginButtonPanel;
            }
        }

        [SerializeField]
        private GameObject _originalLoginButtonPanel;

        [SerializeField]
        private GameObject _goPlayLoginButtonPanel;

        [SerializeField]
        private EnterGameButton _enterGameButton;

        /// <summary>
        /// Several buttons can share one action, so every entry in each array gets the same
        /// handler.
        /// </summary>
        [SerializeField]
        private ButtonCallBack[] _fbLoginButtons;

        [SerializeField]
        private ButtonCallBack[] _gpLoginButtons;

        [SerializeField]
        private PopupManager _popUpManager;

        private GameOnlineManager _gameOnlineManager;

        private void Awake()
        {
            _gameOnlineManager = Factory.ApplicationFactory.GetGameOnlineManager();
            // Requests from the online manager open the same popup as the GToken buttons.
            _gameOnlineManager.me_onPopupMainLoginPanel += OnGTokenClick;

            for (int i = 0; i < _fbLoginButtons.Length; i++)
            {
                _fbLoginButtons[i].m_OnClick += OnFacebookLoginClick;
            }

            for (int i = 0; i < _gpLoginButtons.Length; i++)
            {
                _gpLoginButtons[i].m_OnClick += OnGTokenClick;
            }
        }

        // Use this for initialization
        private void Start()
        {
            // Starts in the shown state with the enter button hidden. If login is already
            // complete, Update moves to the hidden state on the first frame.
            _loginButtonPanel.SetActive(true);
            _enterGameButton.gameObject.SetActive(false);

            _state = EState.ES_SHOW;
        }

        void EnableEnterButton(bool enabled)
        {
            // Resets and replays every tweener on the enter button, so its animation restarts on
            // each state change, whether it is being shown or hidden.
            UITweener[] tweeners = _enterGameButton.GetComponents<UITweener>();
            foreach (UITweener tween in tweeners)
            {
                tween.Reset();
                tween.Play(true);
            }

            _enterGameButton.gameObject.SetActive(enabled);
        }

        void EnableLoginButtons(bool enabled)
        {
            // Both button sets are switched together, and each button needs a UIButton on the same
            // object.
            foreach (ButtonCallBack buttonCallBack in _fbLoginButtons)
            {
                UIButton button = buttonCallBack.GetComponent<UIButton>();
                button.isEnabled = enabled;
            }

            foreach (ButtonCallBack buttonCallBack in _gpLoginButtons)
            {
                UIButton button = buttonCallBack.GetComponent<UIButton>();
                button.isEnabled = enabled;
            }
        }

        private void OnFacebookLoginClick()
        {
            Fenrivel.Facebook.FacebookManager facebookManager = _gameOnlineManager.m_facebookManager;
            // Login starts only when the Facebook manager exists and has finished initializing;
            // otherwise the click does nothing.
            if (facebookManager != null && facebookManager.m_isInitialize)
            {
                facebookManager.StartLogin();
            }
        }

        private void OnGTokenClick()
        {
            _popUpManager.ShowPopup(typeof(GTokenLoginPopup));
        }

        // Update is called once per frame
        private void Update()
        {
            // Fetches the manager again each frame instead of using the one cached in Awake. A
            // null manager skips all updates.
            GameOnlineManager gameOnlineManager = Fenrivel.Factory.ApplicationFactory.GetGameOnlineManager();
            if (gameOnlineManager != null)
            {
                // Losing the login while hidden brings the login panel back and hides the enter
                // button. Completing login while shown does the reverse.
                if (_state == EState.ES_HIDE)
                {
                    if (!gameOnlineManager.m_logInCompleted)
                    {
                        _loginButtonPanel.SetActive(true);
                        _state = EState.ES_SHOW;
                        EnableEnterButton(false);
                    }
                }
                else if (_state == EState.ES_SHOW)
                {
                    if (gameOnlineManager.m_logInCompleted)
                    {
                        _loginButtonPanel.SetActive(false);
                        _state = EState.ES_HIDE;
                        EnableEnterButton(true);
                    }
                }

                // Runs every frame in either state. For example, with the server online and
                // IsAnyThirdPartyLogin false the buttons are enabled, and they are disabled once
                // it returns true.
                EnableLoginButtons(gameOnlineManager.IsServerOnline() && !gameOnlineManager.IsAnyThirdPartyLogin());
            }
        }

        /// <summary>
        /// Unsubscribes from the button callbacks. The me_onPopupMainLoginPanel subscription made
        /// in Awake is removed here as well.
        /// </summary>
        private void OnDestroy()
        {
            _gameOnlineManager.me_onPopupMainLoginPanel -= OnGTokenClick;

            for (int i = 0; i < _fbLoginButtons.Length; i++)
            {
                _fbLoginButtons[i].m_OnClick -= OnFacebookLoginClick;
            }

            for (int i = 0; i < _gpLoginButtons.Length; i++)
            {
                _gpLoginButtons[i].m_OnClick -= OnGTokenClick;
            }
        }
    }
}
