/*
 * Makes every child widget transparent on Start. On request it waits the given delay, plays a
 * tween sequence and, a fixed two seconds later, raises me_onFinishAnimaiton.
 */
using UnityEngine;
using System.Collections;
using System;

namespace Fenrivel.HUD.NewSummaryScoreHUD
{
    public class NewSummaryScoreAnimation : MonoBehaviour
    {
        private const float ANIMATION_DURATION = 2;

        [SerializeField]
        private TweenSequence _tweenSequence;

        public event Action me_onFinishAnimaiton;

        private UIWidget[] _uiWidgets;

        void Start()
        {
            Component[] cs = GetComponentsInChildren(typeof(UIWidget));
            _uiWidgets = new UIWidget[cs.Length];

            for(int i = 0; i < _uiWidgets.Length; i++)
            {
                _uiWidgets[i] = cs[i] as UIWidget;
            }
            Hide();
        }

        private void Hide()
        {
            for(int i = 0; i < _uiWidgets.Length; i++)
            {
                // Alpha 0 keeps each widget invisible until the tween sequence changes it.
                _uiWidgets[i].alpha = 0;
            }
        }

        public void PlayAnimation(float delay)
        {
            StartCoroutine(DelayPlayAnimation(delay));
        }

        private IEnumerator DelayPlayAnimation(float delay)
        {
            yield return new WaitForSeconds(delay);
            _tweenSequence.Play();
            // The wait is the constant ANIMATION_DURATION, not the sequence's own length, so the
            // event fires two seconds after Play whatever the tweens do.
            yield return new WaitForSeconds(ANIMATION_DURATION);

            if (me_onFinishAnimaiton != null)
            {
                me_onFinishAnimaiton();
            }
        }
    }
}
