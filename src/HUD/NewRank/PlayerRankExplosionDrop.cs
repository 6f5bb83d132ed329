/*
 * Plays a drop-in on its own object, started by DropExplosion: a scale tween from _startDropScale
 * to _endDropScale plus a fade from 0 to 1. Update watches the scale tween and raises
 * me_onExplosion once when its progress reaches _normalizeTimeExplosionEventCall. With the default
 * of 1, that is the end of the tween.
 */
using UnityEngine;
using System;

namespace Fenrivel.HUD.NewRank
{
    public class PlayerRankExplosionDrop : MonoBehaviour
    {
        [SerializeField]
        private float _scaleDuration = 2;
        [SerializeField]
        private float _alphaDuration = 1;
        [SerializeField]
        private AnimationCurve _dropScaleCurve;
        [SerializeField]
        private Vector3 _startDropScale;
        [SerializeField]
        private Vector3 _endDropScale;

        [SerializeField]
        private float _normalizeTimeExplosionEventCall = 1;

        public Action me_onExplosion;

        private bool _callEvent;
        private TweenScale _ts;


        public void DropExplosion()
        {
            _callEvent = true;
            _ts = TweenScale.Begin(gameObject, _scaleDuration, _endDropScale);
            _ts.from = _startDropScale;
            _ts.to = _endDropScale;
            _ts.animationCurve = _dropScaleCurve;

            TweenAlpha ta = TweenAlpha.Begin(gameObject, _alphaDuration, 1);
            ta.from = 0;
            ta.to = 1;
        }

        void Update()
        {
            // The flag stays set while nobody is subscribed, so a listener added later still gets
            // the single call.
            if(_callEvent && me_onExplosion != null)
            {
                if(_ts.tweenFactor >= _normalizeTimeExplosionEventCall)
                {
                    _callEvent = false;
                    me_onExplosion();
                }
            }
            
        }
    }
}
