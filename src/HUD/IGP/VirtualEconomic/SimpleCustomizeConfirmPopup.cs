using UnityEngine;
using System;

namespace Fenrivel.HUD.IGP.VirtualEconomic
{
    /// <summary>
    /// Confirmation popup; both buttons hide it, and the action button also runs the given action.
    /// </summary>
    public class SimpleCustomizeConfirmPopup : Popup
    {
        [SerializeField]
        ButtonCallBack _actionButtonCallback;
        [SerializeField]
        ButtonCallBack _cancleButtonCallback;
        [SerializeField]
        UILabel _bodyMessage;
        [SerializeField]
        UILabel _headerMessage;
        [SerializeField]
        UILabel _actionButtonLabel;

        System.Action _buttonAction;

        protected override void OnInitialize()
        {
            base.OnInitialize();
            _actionButtonCallback.m_OnClick += OnClick;
            _cancleButtonCallback.m_OnClick += OnClick;
        }

        public void Set(System.Action buttonAction, string actionButtonMessage, string bodyMessage, string headerMessage)
        {
            _actionButtonCallback.m_OnClick -= _buttonAction;
            _buttonAction = buttonAction;
            // Added on each Set, replacing any earlier action, and removed once the hide tween finishes,
            // so the action is attached only while the popup is shown.
            _actionButtonCallback.m_OnClick += _buttonAction;
            _actionButtonLabel.text = actionButtonMessage;
            _bodyMessage.text = bodyMessage;
            _headerMessage.text = headerMessage;
        }

        protected override void OnTweenScalePopupFinish(UITweener tweener)
        {
            base.OnTweenScalePopupFinish(tweener);

            if (m_show == false)
            {
                // Removes the last action given; any earlier one was already removed by Set.
                _actionButtonCallback.m_OnClick -= _buttonAction;
            }
        }

        void OnClick()
        {
            Hide();
        }
    }
}
