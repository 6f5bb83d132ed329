/*
 * Slides a color-mask tab between three horizontal positions with a TweenPosition and fronts the
 * tab's buy or use button. A disabled tab moves to the start position plus
 * m_offsetTargetWhenCompletelyHide, an enabled active tab moves to start plus
 * m_offsetTargetWhenActive, and an enabled inactive tab moves back to start. Setting m_active or
 * m_enable to a new value retweens from wherever the tab is now.
 */
using UnityEngine;
using Fenrivel.Customization;
using System;

namespace Fenrivel.HUD.IGP.VirtualEconomic.Tab
{
	public class ColorTabButton : MonoBehaviour {
		public	EColorMask			m_colorMask;
		public	UISprite			m_colorTexture;
		public ColorBuyUseButton		m_buyUseButton;
		public float m_moveDuration = 0.5f;			  
		public float m_offsetTargetWhenActive;
		public float m_offsetTargetWhenCompletelyHide;
		/// <summary>
		/// Reads true only while the tab is both active and enabled; a disabled tab keeps its
		/// _active flag for when it is enabled again.
		/// </summary>
		public bool m_active {
			get {
				return _active && _enable;
			}
			set{
				if (_active != value) {
					_active		= value;

					_tweenPosition.from	= _cachTransform.localPosition;
					_tweenPosition.to	= GetTweenTarget();
					_tweenPosition.Reset();
					_tweenPosition.Play(true);
				}
			}
		}
		public bool m_enable {
			get {
				return _enable;
			}
			set {
				if (_enable != value) {
					_enable				= value;
					// Disabling turns off the collider so the hidden tab takes no clicks, and also
					// hides the buy or use button below.
					_cachCollider.enabled= value;
					_tweenPosition.from	= _cachTransform.localPosition;
					_tweenPosition.to	= GetTweenTarget();
					_tweenPosition.Reset();
					_tweenPosition.Play(true);
					if (value == false) {
						m_buyUseButton.m_show = false;
					}
				}
			}
		}
		public bool m_lock {
			get {
				return _lock;
			}
			set {
				if (_lock != value) {
					if (value) {
						m_buyUseButton.SwitchToBuyButton();
					} else {
						m_buyUseButton.SwitchToUseButton();
					}
					_lock			= value;
				}
			}
		}
		public bool m_showBuyUseButton {
			get {
				return _showBuyUseButton;
			}
			set {
				if (_showBuyUseButton != value) {
					m_buyUseButton.m_show	= value;
					_showBuyUseButton		= value;
				}
			}
		}
		/// <summary>
		/// The setter adds the handler to the button's event instead of replacing it, so each
		/// assignment stacks another listener.
		/// </summary>
		public Action me_OnBuyUseButtonClick {
			get {
				return m_buyUseButton.me_onClick;
			}
			set {
				m_buyUseButton.me_onClick += value;
			}
		}
		public Color	m_color {
			get {
				return m_colorTexture.color;
			}
			set {
				m_colorTexture.color	= value;
			}
		}

		[SerializeField]
		bool					_active;
		[SerializeField]
		bool					_enable;

		bool						_lock;
		bool						_showBuyUseButton;

		public Action<ColorTabButton>	me_onClick;
		float						_currentOffset;
		TweenPosition				_tweenPosition;
		bool						_disable;
		Vector3						_startPos;
		Transform					_cachTransform;
		Collider					_cachCollider;
		void OnClick() {
			if (me_onClick != null) {
				me_onClick(this);
			}
		}
		Vector3	GetTweenTarget() {
			if (_enable) {
				if (_active) {
					return _startPos + new Vector3(m_offsetTargetWhenActive, 0, 0);
				} else {
					return _startPos;
				}
			} else {
				return _startPos + new Vector3(m_offsetTargetWhenCompletelyHide, 0, 0);
			}
		}
		void Awake() {
			_cachTransform			= transform;
			_cachCollider			= GetComponent<Collider>();
			// The start position is captured before any tween moves the tab, and every target is
			// an x offset from it; for example, a start x of 100 with an active offset of 20
			// tweens to x 120.
			_startPos					= _cachTransform.localPosition;
			_tweenPosition				= TweenPosition.Begin(gameObject, m_moveDuration, GetTweenTarget());
			_tweenPosition.style		= UITweener.Style.Once;
			_tweenPosition.method		= UITweener.Method.EaseInOut;
			_tweenPosition.enabled		= false;
			_cachCollider.enabled		= _enable;
			_tweenPosition.Play(true);

			if (_lock) {
				m_buyUseButton.SwitchToBuyButton();
			} else {
				m_buyUseButton.SwitchToUseButton();
			}
		}
	}
}
