/*
 * Drives the player from on-screen controls. Initialize, called by PlayerInputManager, stores
 * references and binds the jump and duck button events. Start registers tutorial events that
 * switch the thumbstick and buttons on or off. Each Update hides the input HUD during tricks,
 * steers from the thumbstick only while no trick, pause or countdown is active, and follows one
 * finger as the HUD's first touch. Initialize must come before Start, because the tutorial
 * handlers use the references it sets.
 */
using UnityEngine;
using Fenrivel.HUD.WhilePlayHUD;
using Fenrivel.BikePlayer;
using Fenrivel.Events;

namespace Fenrivel.PlayerInput
{
	public class PlayerPhoneHUDInput : EventMonoBehavior, IPlayerInput
	{
		private HUDManager _hudManager;
		
		private GameManager _gameManager;
		
		private Player _player;
		
		private JumpAndDuckButtons _jumpAndDuckButtons;
		
		private bool _isLeftButtonPress;
		private bool _isRightButtonPress;
		
		/// <summary>
		/// -1 means no finger is being tracked.
		/// </summary>
		private int _firstFingerID = -1;
		
		private ThumbstickHUD _thumbstickHUD;
		
		private GameObject _inputHudGo;
		
		/// <summary>
		/// Makes the thumbstick reset run once per blocked period instead of every frame.
		/// </summary>
		private bool _alreadyResetHUD;
		
		public void Initialize(PlayerInputManager inputManager)
		{
			_player = inputManager.m_player;
			_hudManager = inputManager.m_hudManager;
			_gameManager = inputManager.m_gameManager;
			
			_jumpAndDuckButtons = inputManager.m_jumpAndDuckButtons;
            // Button events reach the player only once these handlers are bound here.
            _jumpAndDuckButtons.me_onDuckButtonPress += OnBendButtonPress;
            _jumpAndDuckButtons.me_onJumpButtonPress += OnJumpButtonPress;
			
			_thumbstickHUD = inputManager.m_thumbstickHUD;
			
			_inputHudGo = inputManager.m_inputHUDGo;
			
			_alreadyResetHUD =false;
		}
		
		void Start ()
		{
			InitializeEventClient();
			
			RegisterCallBackForEvent(OnShowAllHUD, EMTBEventType.TUTORIAL_PHONE_HUD_INPUT_SHOW_ALL);
			RegisterCallBackForEvent(OnHideAllHUD, EMTBEventType.TUTORIAL_PHONE_HUD_INPUT_HIDE_ALL);
			RegisterCallBackForEvent(OnShowDuckHUD, EMTBEventType.TUTORIAL_PHONE_HUD_INPUT_SHOW_DUCK);
			RegisterCallBackForEvent(OnShowJumpHUD, EMTBEventType.TUTORIAL_PHONE_HUD_INPUT_SHOW_JUMP);
			RegisterCallBackForEvent(OnShowThumbStick, EMTBEventType.TUTORIAL_PHONE_HUD_INPUT_SHOW_THUMB);
		}
		
		void OnShowAllHUD()
		{
			_thumbstickHUD.EnableInput(true);
			_jumpAndDuckButtons.EnableDuckInput(true);
			_jumpAndDuckButtons.EnableJumpInput(true);
		}
		
		void OnHideAllHUD()
		{
			_thumbstickHUD.EnableInput(false);
			_jumpAndDuckButtons.EnableDuckInput(false);
			_jumpAndDuckButtons.EnableJumpInput(false);
		}
		
		void OnShowDuckHUD()
		{
			_jumpAndDuckButtons.EnableDuckInput(true);
		}
		
		void OnShowJumpHUD()
		{
			_jumpAndDuckButtons.EnableJumpInput(true);
		}
		
		void OnShowThumbStick()
		{
			_thumbstickHUD.EnableInput(true);
		}
		
        private void OnJumpButtonPress(bool isPress)
        {
            // A jump is ignored during a trick, and a release does nothing.
            if (isPress && !_player.IsDuringTrick())
            {
                _player.Jump();
            }
        }

        private void OnBendButtonPress(bool isPress)
        {
            // A press during a trick is ignored, but a release always ends the bend, even
            // mid-trick.
            if (isPress && !_player.IsDuringTrick())
            {
                _player.Bend();
            }
            else if(!isPress)
            {
                _player.EndBend();
            }
        }
		
		void Update()
		{
            // The on-screen controls are hidden for the length of any trick.
            _inputHudGo.SetActive(!_player.IsDuringTrick());

            if (!_player.IsDuringTrick() && !_gameManager.m_isPausing && !_gameManager.m_isCountingDown)
            {
			    _alreadyResetHUD = false;
            	_player.MoveOffSetX(_thumbstickHUD.m_moveDirection);
            }
            else if (!_alreadyResetHUD)
            {
				_alreadyResetHUD = true;
                _thumbstickHUD.Reset();
                _player.MoveOffSetX(EOffSetX.NONE);
            }

			UpdateTouchData();
		}
		
		/// <summary>
		/// While untracked, the first touch in Input order reports a press and becomes tracked, and
		/// from then on that finger reports drags. Other fingers are ignored. A release is sent
		/// only when no touches remain. For example, if finger A starts, finger B joins and A
		/// lifts, nothing is sent until B also lifts.
		/// </summary>
		private void UpdateTouchData()
		{
			if (Input.touchCount > 0)
			{
				for (int i=0; i<Input.touchCount; ++i)
				{
					var touch = Input.GetTouch(i);
					
					if (_firstFingerID == touch.fingerId)
					{
						_hudManager.OnFirstTouchDragged(touch.position);
					}
					else if (_firstFingerID == -1)
					{
						_hudManager.OnFirstTouchPressed(touch.position);
						_firstFingerID = touch.fingerId;
					}
				}
			}
			else
			{
				if (_firstFingerID != -1)
				{
					_hudManager.OnFirstTouchReleased();
				}
				_firstFingerID = -1;
			}
		}
	}
}
