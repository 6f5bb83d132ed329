/*
 * Plays a two-stage splash and then moves on to the title scene. Three seconds after Start, the
 * first alpha tween is activated. When it finishes, the second tween is activated. When the second
 * finishes, the splash is marked finished, me_onFinishSplash is raised and the loading HUD is
 * shown. Once that HUD reports its fade-in, the title scene loads.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using SceneManager = UnityEngine.SceneManagement.SceneManager;

using Fenrivel.Scene;
using Fenrivel.HUD.Loading;

namespace Fenrivel.HUD.SplashScreen
{
    public class SplashScreenHUD : MonoBehaviour 
    {		
        public event Action me_onFinishSplash;

        public TweenAlpha m_firstTweenAlpha;
        public TweenAlpha m_secondTweenAlpha;



        public bool m_finishSplash { get; private set; }
        [SerializeField] private LoadingSceneHUD _loadingSceneHUD;
        private void Awake()
        {
            m_finishSplash = false;
            // Both tweens share one handler, which tells them apart by reference.
            m_firstTweenAlpha.onFinished = OnTweenFinish;
            m_secondTweenAlpha.onFinished = OnTweenFinish;
        }

        private void Start()
        {
            _loadingSceneHUD.me_onFinishFadeIn += OnFinishFadeInLoading;

            StartCoroutine(StartSplashLogo());
        }

        private IEnumerator StartSplashLogo()
        {
            yield return new WaitForSeconds(3);
            m_firstTweenAlpha.gameObject.SetActive(true);
        }

        private void OnFinishFadeInLoading()
        {
            // Unsubscribing on the first call means a later fade-in cannot load the title scene
            // again.
            _loadingSceneHUD.me_onFinishFadeIn -= OnFinishFadeInLoading;
            SceneManager.LoadScene(SceneCollection.TitleScene);
        }

        private void OnTweenFinish(UITweener tweener)
        {
            // Any tweener that is not the first tween counts as the end of the splash.
            if (tweener == m_firstTweenAlpha)
            {
                m_secondTweenAlpha.gameObject.SetActive(true);
            } else {

                m_finishSplash = true;

                if(me_onFinishSplash != null)
                {
                    me_onFinishSplash();
                }

                _loadingSceneHUD.Show();
            }
        }
    }
}
