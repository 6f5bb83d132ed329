/*
 * Decides when to ask the player for a store review and handles the answer. Awake disables the
 * component, and Initialize turns it on only if the player has not opted out, so Initialize must
 * be called first. Update adds frame time to _waitTime while the scene is one of the configured
 * playing scenes and more than 7 whole days have passed since the saved remind timestamp. It shows
 * the popup once that time passes the threshold in the configured popup scene. The popup's buttons
 * call back into OnReview, OnRemind and OnDontShowAgain, which save the shared GameReviewSetting
 * to local storage.
 */
using System;
using System.Text;

using Fenrivel.Config;
using Fenrivel.Factory;
using Fenrivel.HUD;
using Fenrivel.HUD.GameReview;
using Fenrivel.Setting;
using UnityEngine;

namespace Fenrivel.GameReview
{
    using Version = System.Version;
    public class GameReviewManager : MonoBehaviour
    {
        private bool _initialize;
        private GameReviewConfig _config;
        private GameReviewSetting _gameReviewSetting;

        /// <summary>
        /// Seconds counted in playing scenes, kept only in memory; reset to 0 by Initialize and by
        /// OnRemind.
        /// </summary>
        private float _waitTime;

        public GameReviewManager()
        {
        }

        private void Awake()
        {
            // Keeps Update from running, and so from reading the still-null _config and
            // _gameReviewSetting, until Initialize has been called.
            enabled = false;
            {//init Variable
                _initialize = false;

                _isShowingPopup = false;

                _isOpeningReview = false;
                _isOpenReviewSuccess = false;
            }
        }

        public void Initialize(GameReviewConfig config, GameReviewSetting setting)
        {
            // Later calls are ignored, so the first config and setting passed stay in use.
            if (!_initialize)
            {
                _initialize = true;
                _config = config;
                _gameReviewSetting = setting;

                enabled = !_gameReviewSetting.m_dontShowAgain;

                _waitTime = 0;
                // Sets the scene flags for the scene already loaded, because OnLevelWasLoaded
                // fires only when a later level finishes loading.
                UpdateSceneBoolean(Application.loadedLevelName);

            }
        }

        private void OnLevelWasLoaded(int level)
        {
            UpdateSceneBoolean(Application.loadedLevelName);
        }

        /// <summary>
        /// Scene names are compared by exact string equality. The loop stops at the first matching
        /// playing scene so the flag stays true, and an empty m_playingScenes leaves it false.
        /// </summary>
        private void UpdateSceneBoolean(string sceneName)
        {
            _atShowPopupScene = _config.m_showingReviewPopupScene == sceneName;

            _atCountDownScene = false;
            for (int i = 0; i < _config.m_playingScenes.Length; i++)
            {
                var s = _config.m_playingScenes[i];
                _atCountDownScene = s == sceneName;
                if (_atCountDownScene)
                    break;
            }

        }

        private bool _atShowPopupScene;
        private bool _atCountDownScene;

        private bool shouldWeCountdownTime
        {
            // TimeSpan.Days truncates, so 7 days 23 hours gives 7 and fails; counting resumes only
            // after 8 whole days.
            get { return !_gameReviewSetting.m_dontShowAgain && (DateTime.Now - _gameReviewSetting.m_remindTimestamp).Days > 7 && _atCountDownScene; }
        }
        private bool shouldWeShowPopup
        {
            // _isShowingPopup stops the popup from being shown again every frame while it is up.
            // The threshold must be strictly exceeded: with 300, more than 300 counted seconds are
            // needed.
            get { return !_gameReviewSetting.m_dontShowAgain && _waitTime > _config.m_playTimeSecondCondition && _atShowPopupScene && !_isShowingPopup; }
        }

        private void ShowPopup()
        {
            var popupManager = GameSceneFactory.GetScenePopupManager();
            // With no popup manager only a warning is logged and _isShowingPopup stays false, so
            // Update tries again on the next frame.
            if (popupManager != null)
            {
                _isShowingPopup = true;

                // Creates the popup from the prefab only when the manager holds none yet, then
                // parents it under the manager with unit scale, no rotation and local z of -1.
                if (!popupManager.HavePopupType(typeof(GameReviewPopup)))
                {
                    var popupObject = Instantiate(_config.m_popupPref) as GameReviewPopup;

                    var scenePopupTransform = popupManager.transform;
                    var popupTransform = popupObject.transform;

                    popupTransform.parent = scenePopupTransform;
                    popupTransform.localScale = Vector3.one;
                    popupTransform.localPosition = new Vector3(0, 0, -1);
                    popupTransform.localRotation = Quaternion.identity;

                    popupManager.AddPopup(popupObject);
                }

                var reviewPopup = popupManager.ShowPopup(typeof(GameReviewPopup)) as GameReviewPopup;
                // Callbacks are set on every show, so a popup reused from an earlier show calls
                // back into this instance.
                reviewPopup.Setting(OnReview, OnRemind, OnDontShowAgain);
            }
            else
                Debug.LogWarning("Cannot find popupManager. So we cannot show GameReviewPopup.");

        }

        private void OnDontShowAgain()
        {
            _isShowingPopup = false;
            _gameReviewSetting.m_dontShowAgain = true;
            // Opting out is saved at once, and the next Update then sets enabled to false.
            _gameReviewSetting.SaveSettingToLocalStorage();

        }

        private void OnRemind()
        {
            _isShowingPopup = false;
            _waitTime = 0;
            // Saving the current time makes shouldWeCountdownTime false until 8 whole days have
            // passed, and the timer restarts from zero.
            _gameReviewSetting.m_remindTimestamp = DateTime.Now;
            _gameReviewSetting.SaveSettingToLocalStorage();
        }


        /// <summary>
        /// Keeps only digits and dots, so "OS 10.3.1" gives 10.3.1. Digits from separate parts run
        /// together, so "A1 2.0" gives 12.0, and a result with no dot makes the Version constructor
        /// throw.
        /// </summary>
        private Version GetVersionFromOSString(string osStr)
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < osStr.Length; i++)
            {
                char c = osStr[i];
                if ((c >= '0' && c <= '9') || c == '.')
                {
                    builder.Append(c);
                }
            }

            return new Version(builder.ToString());

        }


        private bool _isShowingPopup;

        /// <summary>
        /// _isOpeningReview marks that the market link was opened, and OnApplicationPause sets
        /// _isOpenReviewSuccess when the app is paused after that.
        /// </summary>
        private bool _isOpeningReview;
        private bool _isOpenReviewSuccess;
        private void OnReview()
        {
            StartCoroutine(OpenReview());
        }

        private System.Collections.IEnumerator OpenReview()
        {
            // Set before OpenURL so that a pause caused by the market link is counted as success.
            _isOpeningReview = true;

            Application.OpenURL(_config.m_andoridMarketLink);
            // Gives the market link one second to pause the app; if no pause was reported by then,
            // the web link is opened instead.
            yield return new WaitForSeconds(1.0f);
            if (!_isOpenReviewSuccess)
            {
                Application.OpenURL(_config.m_androidHttpLink); 
            }
            // The player counts as opted out whichever link was used.
            _gameReviewSetting.m_dontShowAgain = true;
            _gameReviewSetting.SaveSettingToLocalStorage();

            _isShowingPopup = false;

            yield return null;
        }

        private void OnApplicationPause()
        {
            if (_isOpeningReview)
            {
                Debug.Log("Open Review success");
                _isOpenReviewSuccess = true;
            }
        }

        private void Update()
        {
            if (shouldWeCountdownTime)
            {
                _waitTime = _waitTime + Time.deltaTime;
            }

            if (shouldWeShowPopup)
            {
                ShowPopup();
            }

            // Re-reading the flag each frame switches the component off once OnDontShowAgain or
            // OpenReview has set m_dontShowAgain.
            enabled = !_gameReviewSetting.m_dontShowAgain;
        }
    }
}
