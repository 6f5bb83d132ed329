/*
 * Fades a loading panel's alpha in and out with TweenAlpha while blocking input on the UI camera.
 * The component's enabled flag doubles as the is-loading state: Show and Hide enable it, and the
 * tween's finish callback disables it. Show saves and zeroes the camera's event mask. After a
 * fade-out the mask is restored, then the matching finish event fires. Awake can start the panel
 * visible and fade it out by itself unless m_manualHide is set.
 */
using System;
using UnityEngine;

namespace Fenrivel.HUD.Loading
{
    public class LoadingSceneHUD : MonoBehaviour
    {
        private enum EFade
        {
            NONE,
            FADE_IN,
            FADE_OUT,
        }

        public UIPanel m_loadingPanel;

        public bool m_showOnStart;

        public bool m_manualHide;

        public event Action me_onFinishFadeIn;
        public event Action me_onFinishFadeOut;

        public float m_startFadeOutDelay = 0.5f;

        public float m_fadeDuration = 1f;

        private TweenAlpha _tweenAlpha;

        private UICamera _cachCamera;

        /// <summary>
        /// The saved event mask. Zero means there is nothing to restore, so a zero mask is never
        /// written back.
        /// </summary>
        private LayerMask _cachEventMask;

        public bool m_isLoading
        {
            get
            {
                return enabled;
            }
        }

        private void Awake()
        {
            _cachEventMask = new LayerMask();
            // Needs a camera that renders this object's layer and carries a UICamera component.
            _cachCamera = NGUITools.FindCameraForLayer(gameObject.layer).GetComponent(typeof(UICamera)) as UICamera;

            // With m_showOnStart, the panel starts opaque and input is blocked from the first
            // frame.
            if (m_showOnStart)
            {
                m_loadingPanel.alpha = 1f;

                _cachEventMask = _cachCamera.eventReceiverMask;
				_cachCamera.eventReceiverMask = 0;
            }

            // Unless m_manualHide is set, an opaque panel fades out after m_startFadeOutDelay.
            // With the defaults that is a 0.5 s wait, then a 1 s fade. Otherwise the panel is
            // forced transparent and the component is disabled.
            if (!m_manualHide)
            {
                if (m_showOnStart || m_loadingPanel.alpha == 1f)
                {
                    Hide(m_startFadeOutDelay);
                }
                else
                {
                    m_loadingPanel.alpha = 0f;
                    enabled = false;
                }
            }
        }

        public void Show()
        {
            Show(0f);
        }

        private void Show(float delay)
        {
            enabled = true;
            _tweenAlpha = TweenAlpha.Begin(m_loadingPanel.gameObject, m_fadeDuration, 1f);
            _tweenAlpha.delay = delay;
            _tweenAlpha.onFinished = OnTweenFinished;

            // The current UICamera is preferred over the cached one. Only a non-zero mask is
            // saved, so a second Show does not overwrite the saved mask with the zero set by the
            // first.
            if (UICamera.current != null)
            {
                if (UICamera.current.eventReceiverMask != 0)
                {
                    _cachEventMask = UICamera.current.eventReceiverMask;
                }
                UICamera.current.eventReceiverMask = 0;
            }
            else
            {
                if (_cachCamera.eventReceiverMask != 0)
                {
                    _cachEventMask = _cachCamera.eventReceiverMask;
                }
                _cachCamera.eventReceiverMask = 0;
            }
        }

        public void Hide()
        {
            Hide(0f);
        }

        /// <summary>
        /// Hide leaves the event mask alone, and input returns only when this fade-out finishes.
        /// </summary>
        private void Hide(float delay)
        {
            enabled = true;
            _tweenAlpha = TweenAlpha.Begin(m_loadingPanel.gameObject, m_fadeDuration, 0f);
            _tweenAlpha.delay = delay;
            _tweenAlpha.onFinished = OnTweenFinished;
        }

        private void OnTweenFinished(UITweener tweener)
        {
            enabled = false;
            TweenAlpha tweenAlpha = tweener as TweenAlpha;
            // The tween's target alpha shows which fade ended. The fade-in event fires only when
            // it has a subscriber. The fade-out branch restores input before raising
            // me_onFinishFadeOut.
            if (Mathf.Approximately(tweenAlpha.to, 1f) && me_onFinishFadeIn != null)
            {
                me_onFinishFadeIn();
            }
            else if (Mathf.Approximately(tweenAlpha.to, 0f))
            {
                if (_cachEventMask != 0)
                {
                    // Restores the mask on the current UICamera when there is one, and otherwise
                    // on the cached camera.
                    if (UICamera.current != null)
                    {
                        UICamera.current.eventReceiverMask = _cachEventMask;
                    }
                    else
                    {
                        _cachCamera.eventReceiverMask = _cachEventMask;
                    }
                }

                if (me_onFinishFadeOut != null)
                {
                    me_onFinishFadeOut();
                }
            }
        }
    }
}
