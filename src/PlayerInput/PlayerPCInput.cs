/*
 * Maps keyboard and mouse to player actions every frame. The horizontal axis steers with a rule
 * based on the previous frame. Z and C side-step, a negative vertical axis bends, Space jumps, and
 * 1 to 3 on the top row or keypad play tricks. The left mouse button is passed to the HUD as the
 * first touch. Initialize must run before the first Update, as PlayerInputManager does right after
 * adding the component.
 */
using UnityEngine;

using Fenrivel.Setting;
using Fenrivel.Factory;
using Fenrivel.Trick;
using Fenrivel.BikePlayer;
using Fenrivel.HUD.WhilePlayHUD;

namespace Fenrivel.PlayerInput
{
    public class PlayerPCInput : MonoBehaviour, IPlayerInput
    {
        private HUDManager _hudManager;
        private Player _player;

        /// <summary>
        /// True while the left button is held, so drag events are sent only between a press and a
        /// release.
        /// </summary>
        private bool _mousePressed;

        public void Initialize(PlayerInputManager inputManager)
        {
            _hudManager = inputManager.m_hudManager;
            _player = inputManager.m_player;

            _mousePressed = false;
        }

        public void HideAll()
        {
        }

        private void DoJump()
        {
            _player.Jump();
        }

        private void PlayTrick(ETrick trick)
        {
            _player.PlayTrick(trick);
        }

		/// <summary>
		/// Previous frame's horizontal value and its change, used by the steering rule.
		/// </summary>
		float _diffHorizontal = 0;
		float _prevHorizontal = 0;
		float _prevVertical = 0;
		readonly float _doublePressDuration = 0.2f;
		float _doublePressCurrentDuration = 0;
        void Update()
        {
			float horizonal = Input.GetAxis("Horizontal");
			float vertical = Input.GetAxis("Vertical");
			if (_diffHorizontal == 0 && _prevHorizontal == 0 && horizonal != 0 && _doublePressCurrentDuration <= 0)
			{
				_doublePressCurrentDuration = _doublePressDuration;
			}
			
			if(Input.GetKeyDown( KeyCode.Z ))
			{
				_player.SideStepping(ESideStepDir.LEFT);
			}
			
			if(Input.GetKeyDown(KeyCode.C))
			{
				_player.SideStepping(ESideStepDir.RIGHT);
			}
			
			// Steers right when the last frame was already above 0.2, or was left of centre but
			// rising, and the axis is positive now. From rest, a smoothed axis of 0.1, 0.3, 0.5
			// gives NONE, NONE, then RIGHT on the third frame.
			if ((_prevHorizontal > 0.2f || (_prevHorizontal < 0 && _diffHorizontal > 0)) && horizonal > 0)
			{
				_player.MoveOffSetX(EOffSetX.RIGHT);
			}
			else if ((_prevHorizontal < -0.2f || (_prevHorizontal > 0 && _diffHorizontal < 0)) && horizonal < 0)
			{
				_player.MoveOffSetX(EOffSetX.LEFT);
			}
			else
			{
				_player.MoveOffSetX(EOffSetX.NONE);
			}
			// Updated after the decision, so the next frame compares against this frame's value.
			_diffHorizontal = horizonal - _prevHorizontal;
			_prevHorizontal = horizonal;
			_prevVertical = vertical;
			
			// A negative axis bends. A bend ends only when the axis is exactly zero, so positive
			// input neither bends nor ends a bend.
			if (vertical < 0)
			{
				_player.Bend();
			}
			else if (vertical == 0 && _player.m_IsBending)
			{
				_player.EndBend();
			}
			
			if(Input.GetKeyDown(KeyCode.Space))
            {
				DoJump();
            }
			
			// The else-if chain plays at most one trick per frame, with 1 taking priority.
			if (Input.GetKeyDown(KeyCode.Alpha1)|| Input.GetKeyDown(KeyCode.Keypad1))
			{
				_player.PlayTrick(ETrick.TRICK1);
			}
			else if (Input.GetKeyDown(KeyCode.Alpha2) || Input.GetKeyDown(KeyCode.Keypad2))
			{
				_player.PlayTrick(ETrick.TRICK2);
			}
			else if (Input.GetKeyDown(KeyCode.Alpha3) || Input.GetKeyDown(KeyCode.Keypad3))
			{
				_player.PlayTrick(ETrick.TRICK3);
			}
			
			if (Input.GetMouseButtonDown(0))
            {
				// Guards against sending a second press to the HUD before a release.
				if (!_mousePressed)
				{
                	OnMousePressed();
				}
				_mousePressed = true;
            }
            else if (Input.GetMouseButtonUp(0))
            {
                OnMouseReleased();
                _mousePressed = false;
            }
            else if (_mousePressed)
            {
                OnMouseDragged();
            }
        }

        private void OnMousePressed()
        {
            _hudManager.OnFirstTouchPressed(Input.mousePosition);
        }

        private void OnMouseReleased()
        {
            _hudManager.OnFirstTouchReleased();
        }

        private void OnMouseDragged()
        {
            _hudManager.OnFirstTouchDragged(Input.mousePosition);
        }
    }
}
