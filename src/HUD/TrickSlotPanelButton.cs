/*
 * Fills one button with a trick pattern's icon, its translated name and its translated
 * description.
 */
using UnityEngine;
using Fenrivel.Trick;
using Fenrivel.GameLocalization;

namespace Fenrivel.HUD
{
    public class TrickSlotPanelButton : MonoBehaviour
    {
        [SerializeField]
        private UITexture _iconTexture;
        [SerializeField]
        private UILabel _nameLabel;
        [SerializeField]
        private UILabel _descriptionLabel;

        public void SetTrickInfo(GesturePattern pattern)
        {
            // The name key is the pattern object's name, and the description comes from its
            // _descriptionKey field.
            _iconTexture.mainTexture = pattern.m_icon;
            _nameLabel.text = GameLocalizationManager.GetTranslateText(pattern.name);
            _descriptionLabel.text = GameLocalizationManager.GetTranslateText(pattern._descriptionKey);
        }
    }

}
