/*
 * Lets one UIImageButton serve as either a buy button or an equip button by swapping its sprite
 * names. It also relays NGUI press messages through me_onPress. The sprite names are public fields
 * hidden from the inspector. Switching only rewrites the button's sprite set and the sprite shown
 * now.
 */
using System;
using UnityEngine;

namespace Fenrivel.HUD.IGP.VirtualEconomic
{
    [RequireComponent(typeof(UIImageButton))]
    public class VirtualGoodHudEquipBuyButton : MonoBehaviour
    {
        [HideInInspector]
        public VirtualGoodHud m_virtualGoodHud;

        [HideInInspector]
        public UIImageButton m_uiImageButton;

        [HideInInspector]
        public string m_buyButtonSprite;

        [HideInInspector]
        public string m_buyButtonHitSprite;

        [HideInInspector]
        public string m_equipButtonSprite;

        [HideInInspector]
        public string m_equipButtonHitSprite;

        [HideInInspector]
        public string m_equipButtonDisableSprite;

        public Action<bool> me_onPress;

        private void Awake()
        {
            // Uses the required UIImageButton on this object unless one was already assigned.
            if (m_uiImageButton == null)
            {
                m_uiImageButton = GetComponent(typeof(UIImageButton)) as UIImageButton;
            }
        }

        public void SwitchToBuyButton()
        {
            // Buy mode uses the buy sprite for the normal, hover and disabled states, so a
            // disabled buy button looks the same as an enabled one.
            m_uiImageButton.normalSprite = m_buyButtonSprite;
            m_uiImageButton.hoverSprite = m_buyButtonSprite;
            m_uiImageButton.disabledSprite = m_buyButtonSprite;
            m_uiImageButton.pressedSprite = m_buyButtonHitSprite;
            m_uiImageButton.target.spriteName = m_buyButtonSprite;
        }

        public void SwitchToEquipButton()
        {
            m_uiImageButton.normalSprite = m_equipButtonSprite;
            m_uiImageButton.hoverSprite = m_equipButtonSprite;
            m_uiImageButton.disabledSprite = m_equipButtonDisableSprite;
            m_uiImageButton.pressedSprite = m_equipButtonHitSprite;
            // Equip mode has its own disabled sprite, so the shown sprite follows the current
            // isEnabled flag. A button already disabled by an equipped good shows the disabled
            // sprite at once.
            if (m_uiImageButton.isEnabled)
            {
                m_uiImageButton.target.spriteName = m_equipButtonSprite;
            }
            else
            {
                m_uiImageButton.target.spriteName = m_equipButtonDisableSprite;
            }
        }

        public void EnableButton(bool enable)
        {
            m_uiImageButton.isEnabled = enable;
        }

        private void OnPress(bool isDown)
        {
            // NGUI sends OnPress with true on press and false on release. The flag is passed on
            // unchanged and dropped when no handler is set.
            if (me_onPress != null)
            {
                me_onPress(isDown);
            }
        }
    }
}
