/*
 * Each frame, sets the label from one of two serialized localization keys, depending on whether
 * the linked button is enabled. The text follows the button's state without any event wiring.
 */
using UnityEngine;
using Fenrivel.GameLocalization;

namespace Fenrivel.HUD.NewMainMenuHUD
{
    public class AdColonyLabel : MonoBehaviour
    {
        [SerializeField]
        private UILabel m_uiLabel;
        [SerializeField]
        private UIButton m_uiButton;
        [SerializeField]
        private string m_watchAdKey = "WatchAdColony";

        [SerializeField]
        private string m_noAdKey = "WatchAdColonyDisable";

        void Update()
        {
            if (m_uiButton.isEnabled)
            {
                m_uiLabel.text = GameLocalizationManager.GetTranslateText(m_watchAdKey);
            }
            else
            {
                m_uiLabel.text = GameLocalizationManager.GetTranslateText(m_noAdKey);
            }
        }
    }
}
