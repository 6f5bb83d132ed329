/*
 * One list entry for an outfit virtual good, backed by either a single part or a whole set. Its
 * equip state takes effect only while the good can be used, and Start uses that to choose the buy
 * or equip look of its button. Clicks go to the owning OutfitPanel with whichever of part or set
 * is assigned, and the part is checked first.
 */
using Fenrivel.IGP.VirtualEconomic;
using UnityEngine;

namespace Fenrivel.HUD.IGP.VirtualEconomic
{
    public class VirtualGoodHud : MonoBehaviour
    {
        public UISprite m_highlightSprite;
        public UILabel m_nutPriceLabel;
        public UILabel m_wrenchPriceLabel;
        public UILabel m_realPriceLabel;
        public UITexture m_icon;
        public UITexture m_equipTexture;
        public VirtualGoodHudEquipBuyButton m_equipBuyButton;

        public GameObject m_virtualPricePanel;
        public GameObject m_realPricePanel;

        [HideInInspector]
        public OutfitPanel m_outfitPanel;

        /// <summary>
        /// When both a part and a set are assigned, m_id and OnClick use the part.
        /// </summary>
        [HideInInspector]
        public VirtualGoodPart m_virtualGoodPart;

        [HideInInspector]
        public VirtualGoodSetInfo m_virtualGoodSetInfo;

        private bool _equip;
        private Transform _transform;

        /// <summary>
        /// Selection is stored only as the enabled flag of the highlight sprite.
        /// </summary>
        public bool m_select
        {
            get
            {
                return m_highlightSprite.enabled;
            }
            set
            {
                m_highlightSprite.enabled = value;
            }
        }

        /// <summary>
        /// Reads false and ignores writes while the good cannot be used. Setting true shows the
        /// equip mark and disables the button; setting false hides the mark and re-enables the
        /// button.
        /// </summary>
        public bool m_equip
        {
            get
            {
                return m_canEquip ? _equip : false;
            }
            set
            {
                if (m_canEquip)
                {
                    m_equipTexture.gameObject.SetActive(value);
                    m_equipBuyButton.EnableButton(!value);
                    _equip = value;
                }
            }
        }

        public bool m_canEquip
        {
            get
            {
                // A part counts when it is usable, but a set counts only when the whole set is
                // usable.
                return (m_virtualGoodPart != null && m_virtualGoodPart.m_canUsed) ||
                    (m_virtualGoodSetInfo != null && m_virtualGoodSetInfo.m_canUseWholeSet);
            }
        }

        public bool m_isLock
        {
            get;
            private set;
        }

        public Transform m_cachTransform
        {
            get
            {
                return _transform;
            }
        }

        /// <summary>
        /// Null when neither a part nor a set is assigned.
        /// </summary>
        public string m_id
        {
            get
            {
                if (m_virtualGoodPart != null)
                {
                    return m_virtualGoodPart.m_id;
                }
                else if (m_virtualGoodSetInfo != null)
                {
                    return m_virtualGoodSetInfo.m_setID;
                }
                return null;
            }
        }
        
        void Awake()
        {
            m_select = false;
            _equip = false;
            _transform = transform;
        }

        void Start()
        {
            // The usable state is checked once here. A later change needs an explicit Lock or
            // Unlock call to update the button.
            if (m_canEquip)
            {
                Unlock();
            }
            else
            {
                Lock();
            }
        }

        /// <summary>
        /// The locked look uses buy sprites, an enabled button and a hidden equip mark. _equip is
        /// not reset.
        /// </summary>
        public void Lock()
        {
            m_equipBuyButton.SwitchToBuyButton();
            m_equipBuyButton.EnableButton(true);
            m_equipTexture.gameObject.SetActive(false);
        }

        public void Unlock()
        {
            m_equipBuyButton.SwitchToEquipButton();
        }

        void OnClick()
        {
            if (m_virtualGoodPart != null)
            {
                m_outfitPanel.OnVirtualGoodPartSelect(m_virtualGoodPart);
            }
            else if (m_virtualGoodSetInfo != null)
            {
                m_outfitPanel.OnVirtualGoodSetSelect(m_virtualGoodSetInfo);
            }
        }
    }
}
