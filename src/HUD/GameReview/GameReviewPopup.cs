/*
 * Review prompt popup whose three buttons each run the matching action passed to Setting and then
 * hide the popup. OnInitialize hooks the button handlers. Setting must be called before any click,
 * since the stored action is invoked with no null check.
 */
using System;

using Fenrivel.Config;
using Fenrivel.Factory;
using Fenrivel.HUD;
using Fenrivel.Setting;
using UnityEngine;

namespace Fenrivel.HUD.GameReview
{
    public class GameReviewPopup : Popup
    {
        [SerializeField]
        private ButtonCallBack _reviewCallback;

        [SerializeField]
        private ButtonCallBack _remindCallback;

        [SerializeField]
        private ButtonCallBack _dontShowAgainCallback;

        public override bool m_dontShowOtherUntilHideThis
        {
            get { return true; }
        }

        private Action _onReview;
        private Action _onRemindLater;
        private Action _onDontShowAgain;
        protected override void OnInitialize()
        {
            Debug.Log("GameReviewPopup Initialize");
            base.OnInitialize();
            _reviewCallback.m_OnClick += OnReviewCallbackClick;
            _remindCallback.m_OnClick += OnRemindCallbackClick;
            _dontShowAgainCallback.m_OnClick += OnDontShowCallbackClick;
        }

        public void Setting(Action onReview, Action onRemindLater, Action onDontShowAgain)
        {
            _onReview = onReview;
            _onRemindLater = onRemindLater;
            _onDontShowAgain = onDontShowAgain;
        }

        private void OnReviewCallbackClick()
        {
            // The caller's action runs before Hide, so its state is already updated when the popup
            // closes.
            _onReview();
            Hide();
        }

        private void OnRemindCallbackClick()
        {
            _onRemindLater();
            Hide();
        }

        private void OnDontShowCallbackClick()
        {
            _onDontShowAgain();
            Hide();
        }

    }
}
