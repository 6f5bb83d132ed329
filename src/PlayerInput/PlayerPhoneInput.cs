using UnityEngine;

using Fenrivel.BikePlayer;
using Fenrivel.HUD.WhilePlayHUD;

namespace Fenrivel.PlayerInput
{
	/// <summary>
	/// Tilt input: tilting the phone sideways (accelerometer x) steers; outside a trick a swipe
	/// up jumps, down ducks and sideways side-steps. Neither acts in the in-game menu's pause or a
	/// countdown; a tutorial step's pause waits for them. The first touch also drives the HUD, as
	/// the other inputs do, for the trick gestures.
	/// </summary>
	public class PlayerPhoneInput : MonoBehaviour, IPlayerInput
	{
		private const float TILT_DEAD_ZONE = 0.15f;
		private const float SWIPE_SCREEN_RATIO = 0.05f;

		private HUDManager _hudManager;
		private GameManager _gameManager;
		private Player _player;
		private int _fingerID = -1;
		private Vector2 _touchStart;
		private Vector2 _touchLast;

		public void Initialize(PlayerInputManager inputManager)
		{
			_player = inputManager.m_player;
			_hudManager = inputManager.m_hudManager;
			_gameManager = inputManager.m_gameManager;
		}

		void Update()
		{
			bool canRide = !_player.IsDuringTrick() && !_gameManager.m_isPausedByInGameMenu && !_gameManager.m_isCountingDown;
			float tilt = canRide ? Input.acceleration.x : 0.0f;
			_player.MoveOffSetX(tilt > TILT_DEAD_ZONE ? EOffSetX.RIGHT : (tilt < -TILT_DEAD_ZONE ? EOffSetX.LEFT : EOffSetX.NONE));

			if (Input.touchCount > 0)
			{
				for (int i = 0; i < Input.touchCount; ++i)
				{
					Touch touch = Input.GetTouch(i);
					if (_fingerID == touch.fingerId)
					{
						_touchLast = touch.position;
						_hudManager.OnFirstTouchDragged(touch.position);
					}
					else if (_fingerID == -1)
					{
						_fingerID = touch.fingerId;
						_touchStart = _touchLast = touch.position;
						_hudManager.OnFirstTouchPressed(touch.position);
					}
				}
			}
			else if (_fingerID != -1)
			{
				_fingerID = -1;
				_hudManager.OnFirstTouchReleased();
				if (canRide)
				{
					OnSwipe(_touchLast - _touchStart);
				}
			}
		}

		private void OnSwipe(Vector2 swipe)
		{
			if (swipe.magnitude < SWIPE_SCREEN_RATIO * Screen.height)
			{
				return;
			}
			if (Mathf.Abs(swipe.y) >= Mathf.Abs(swipe.x))
			{
				if (swipe.y > 0.0f)
				{
					_player.Jump();
				}
				else
				{
					_player.Bend();
					_player.EndBend();
				}
			}
			else
			{
				_player.SideStepping(swipe.x > 0.0f ? ESideStepDir.RIGHT : ESideStepDir.LEFT);
			}
		}
	}
}
