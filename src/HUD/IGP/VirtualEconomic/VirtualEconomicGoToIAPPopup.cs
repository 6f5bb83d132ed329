/*
 * A popup shown for a failed purchase that picks its message from the buy error code and offers to
 * open the in-app purchase scene. Yes does not load the scene at once: it sets _goToIAP and starts
 * the closing scale tween. The scene then loads when that tween finishes. No simply hides the
 * popup.
 */
using Fenrivel.IGP.VirtualEconomic;
using Fenrivel.Scene;
using UnityEngine;

namespace Fenrivel.HUD.IGP.VirtualEconomic
{
    public class VirtualEconomicGoToIAPPopup : Popup
    {
        public UILabel m_label;

        public ButtonCallBack m_noButtonCallback;
        public ButtonCallBack m_yesButtonCallback;

        /// <summary>
        /// Set by Yes and cleared on every Setting call. A reused popup therefore does not jump to
        /// the purchase scene when it is closed with No.
        /// </summary>
        private bool _goToIAP;

        protected override void OnInitialize()
        {
            base.OnInitialize();

            m_noButtonCallback.m_OnPress = OnNoPress;
            m_yesButtonCallback.m_OnPress = OnYesPress;
        }

        public override void Setting(params object[] setting)
        {
            base.Setting(setting);

            _goToIAP = false;

            // setting[0] must be a boxed EBuyVirtualGoodErrorCode, or the unboxing cast throws.
            // Any code other than the three handled below leaves the label empty.
            EBuyVirtualGoodErrorCode buyFail = (EBuyVirtualGoodErrorCode)setting[0];

            m_label.text = string.Empty;

            if (buyFail == EBuyVirtualGoodErrorCode.NOT_ENOUGH_NUT_WRENCH_COIN)
            {
                m_label.text = "Not enough wrenches and nuts.\nGo to in app-purchase scene to buy more.";
            }
            else if (buyFail == EBuyVirtualGoodErrorCode.NOT_ENOUGH_WRENCH_COIN)
            {
                m_label.text = "Not enough wrenches.\nGo to in app-purchase scene to buy more.";
            }
            else if (buyFail == EBuyVirtualGoodErrorCode.NOT_ENOUGH_NUT_COIN)
            {
                m_label.text = "Not enough nuts.\nGo to in app-purchase scene to buy more.";
            }
        }

        /// <summary>
        /// Only a scale tween started by Yes loads the purchase scene and deactivates this popup,
        /// because only Yes sets _goToIAP.
        /// </summary>
        protected override void OnTweenScalePopupFinish(UITweener tweener)
        {
            base.OnTweenScalePopupFinish(tweener);
            if (_goToIAP)
            {
                Application.LoadLevel(SceneCollection.IAPScene);
                gameObject.SetActive(false);
            }
        }

        private void OnYesPress(bool isPress)
        {
            if (!isPress)
            {
                _goToIAP = true;
                // Scaling to zero closes the popup visually, and the scene change waits for
                // OnTweenScalePopupFinish.
                BeginTweenScale(m_tweenDuration, Vector3.zero);
            }
        }

        private void OnNoPress(bool isPress)
        {
            if (!isPress)
            {
                Hide();
            }
        }
    }
}
