/*
 * Base for HUD popups run by PopupManager. Initialize runs once, hiding the object, zeroing its
 * scale and parent panel alpha, and finding the UI camera. Show tweens scale and alpha in and
 * narrows the camera's event mask to the HUDPopup layer, so only popup widgets get input. Hide
 * tweens out, notifies the manager through the stored callback and restores the saved mask.
 * Subclasses hook in through OnInitialize and Setting.
 */
using UnityEngine;
using System;

namespace Fenrivel.HUD
{
	public class Popup : MonoBehaviour
	{
		public AnimationCurve m_scaleCurve;
		public float m_tweenDuration = 0.25f;
	
		protected UIPanel pm_uiParentPanel;
		protected Transform pm_cachTransform;
		
		/// <summary>
		/// Camera mask saved by Show and restored by Hide.
		/// </summary>
		private int _cachEventReceiverMask;
		private UICamera _uiCamera;
		private int _hudPopupLayerMask;

		private bool _isInitialize;
		private bool _isTweening;

		private Action<Popup> _onHidePopup;
		protected PopupManager pm_popUpManager;

		public bool m_show
		{
			get;
			private set;
		}

		protected UICamera pm_uiCamera
		{
			get
			{
				return _uiCamera;
			}
		}

		protected int pm_hudPopupLayerMask
		{
			get
			{
				return _hudPopupLayerMask;
			}
		}

		public bool m_isTweening
		{
			get
			{
				return _isTweening;
			}
		}

		/// <summary>
		/// When true, PopupManager queues other ShowPopup requests until this popup hides.
		/// </summary>
		public virtual bool m_dontShowOtherUntilHideThis
		{
			get
			{
				return false;
			}
		}

		public void Initialize(PopupManager popupManager, Action<Popup> onHidePopup)
		{
			// Repeat calls are ignored, so the manager's callback and the start-up hiding are set
			// only once.
			if (!_isInitialize)
			{
				pm_popUpManager = popupManager;
				_onHidePopup = onHidePopup;
				_isInitialize = true;
				// Stored into the camera's eventReceiverMask.
				_hudPopupLayerMask = (1 << LayerMask.NameToLayer("HUDPopup"));
				pm_uiParentPanel = NGUITools.FindInParents<UIPanel>(this.gameObject);
				pm_uiParentPanel.alpha = 0;
				pm_cachTransform = this.transform;
				pm_cachTransform.localScale = Vector3.zero;
				this.gameObject.SetActive(false);

				var cam = NGUITools.FindCameraForLayer(this.gameObject.layer);
				_uiCamera = cam.GetComponent(typeof(UICamera)) as UICamera;
				m_show = false;
				_isTweening = false;
				OnInitialize();
			}	
		}

		protected virtual void OnInitialize()
		{
		}

		protected virtual void Start()
		{
		}

		protected virtual void OnTweenAlphaPopupFinish(UITweener tweener)
		{

		}

		/// <summary>
		/// When showing, the scale is pinned to the tween's target. When hiding, the object is
		/// deactivated only here, after the scale-down ends.
		/// </summary>
		protected virtual void OnTweenScalePopupFinish(UITweener tweener)
		{
			_isTweening = false;
			if (m_show)
			{
				TweenScale tweenScale = tweener as TweenScale;
				tweenScale.scale = tweenScale.to;
			}
			else
			{
				this.gameObject.SetActive(false);
			}
		}

		protected void BeginTweenScale(float duration, Vector3 target)
		{
			_isTweening = true;

			TweenScale tween = TweenScale.Begin(this.gameObject, duration, target);
			// With a zero or negative duration, the finish handler is called directly instead of
			// through onFinished, so the show or hide completes before this returns.
			if (duration <= 0.0f)
			{
				tween.onFinished = null;
				OnTweenScalePopupFinish(tween);
			}
			else
			{
				tween.animationCurve = m_scaleCurve;
				tween.onFinished = OnTweenScalePopupFinish;
			}
		}

		protected void BeginTweenAlphaParentPanel(float duration, float alphaTarget)
		{
			TweenAlpha tween = TweenAlpha.Begin(pm_uiParentPanel.gameObject, duration, alphaTarget);
			if (duration <= 0.0f)
			{
				OnTweenAlphaPopupFinish(tween);
			}
			else
			{
				tween.onFinished = OnTweenAlphaPopupFinish;
			}
		}

		public virtual void Setting(params object[] setting)
		{

		}

		public virtual void Show()
		{
			if (!m_show)
			{
				this.gameObject.SetActive(true);
				m_show = true;
				BeginTweenAlphaParentPanel(m_tweenDuration, 1);
				BeginTweenScale(m_tweenDuration, Vector3.one);

				// The mask is saved before being narrowed, so Hide can put it back.
				_cachEventReceiverMask = _uiCamera.eventReceiverMask;
				_uiCamera.eventReceiverMask = pm_hudPopupLayerMask;
			}
		}

		public void Hide()
		{
			Hide(false);
		}

		public virtual void Hide(bool isScaleToZeroImmediately)
		{
			if (m_show)
			{
				m_show = false;

				// Immediate scaling deactivates the object at once. Either way alpha fades in a
				// third of the tween time, so 0.25 s gives about 0.083 s.
				if (isScaleToZeroImmediately)
				{
					BeginTweenScale(0.0f, Vector3.zero);
				}
				else
				{
					BeginTweenScale(m_tweenDuration, Vector3.zero);
				}
				BeginTweenAlphaParentPanel(m_tweenDuration * 0.333f, 0);

				if (_onHidePopup != null)
				{
					_onHidePopup(this);
				}
				// The mask is restored only if it still equals the popup layer, so a mask changed
				// by other code in the meantime is kept.
				if (_uiCamera.eventReceiverMask == pm_hudPopupLayerMask)
				{
					_uiCamera.eventReceiverMask = _cachEventReceiverMask;
					
					Factory.ApplicationFactory.GetNGUIHelper().EnableUIRecieveMask(true);
				}
			}
		}
	}
}
