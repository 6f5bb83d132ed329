using UnityEngine;

namespace Fenrivel.HUD.WhilePlayHUD
{
    /// <summary>
    /// The on-screen jump and duck buttons: each press and release of a shown button is passed
    /// on; a hidden button passes on only a release, so a held duck still ends.
    /// </summary>
    public class JumpAndDuckButtons : MonoBehaviour
    {
        [SerializeField]
        private ButtonCallBack _jumpButton;
        [SerializeField]
        private ButtonCallBack _duckButton;

        private bool _jumpEnabled = true;
        private bool _duckEnabled = true;

        public event System.Action<bool> me_onJumpButtonPress;
        public event System.Action<bool> me_onDuckButtonPress;

        void Awake()
        {
            _jumpButton.m_OnPress += OnJumpPress;
            _duckButton.m_OnPress += OnDuckPress;
        }

        public void EnableJumpInput(bool enable)
        {
            _jumpEnabled = enable;
            ShowButton(_jumpButton, enable);
        }

        public void EnableDuckInput(bool enable)
        {
            _duckEnabled = enable;
            ShowButton(_duckButton, enable);
        }

        private void OnJumpPress(bool isPress)
        {
            if ((_jumpEnabled || !isPress) && me_onJumpButtonPress != null)
            {
                me_onJumpButtonPress(isPress);
            }
        }

        private void OnDuckPress(bool isPress)
        {
            if ((_duckEnabled || !isPress) && me_onDuckButtonPress != null)
            {
                me_onDuckButtonPress(isPress);
            }
        }

        private static void ShowButton(ButtonCallBack button, bool show)
        {
            foreach (Component sprite in button.GetComponentsInChildren(typeof(UISprite)))
            {
                ((UISprite)sprite).enabled = show;
            }
        }
    }
}
