/*
 * Pulses the coin counter by restarting its scale tween from the beginning each time the
 * SCORE_COLLECTED_ANIM_FIN event arrives.
 */
using UnityEngine;

using Fenrivel;
using Fenrivel.Events;

namespace Fenrivel.HUD.WhilePlayHUD
{
    public class NutUIShake : EventMonoBehavior
    {
        public TweenScale m_tweenScale;

        private void Start()
        {
            // Without the tween the component never subscribes, so the event is ignored and only a
            // warning is logged.
            if (m_tweenScale != null)
            {
                InitializeEventClient();

                RegisterCallBackForEvent(OnFinishCollectedCoinAnim, EMTBEventType.SCORE_COLLECTED_ANIM_FIN);
            }
            else
            {
                Debug.LogWarning("Missing tweenScale for coin ui animation. Disable animation on coin ui");
            }
        }

        private void OnFinishCollectedCoinAnim()
        {
            m_tweenScale.Reset();
            m_tweenScale.Play(true);
        }
    }

}
