using UnityEngine;

namespace Fenrivel.IGP.IAP
{
    /// <summary>
    /// EBT_RATIO adds a share of the base count, EBT_COUNT a fixed number of items.
    /// </summary>
    public enum EBonusType
    {
        EBT_RATIO,
        EBT_COUNT,
    }

    /// <summary>
    /// Asset for one item of the shop: hearts or coins bought with diamonds, or a store product
    /// (diamonds, ad removal) whose m_id is the product id.
    /// </summary>
    public class IAPShopItem : ScriptableObject
    {
        public enum EShopItemType
        {
            ESIT_HEART,
            ESIT_COIN,
            ESIT_DIAMOND,
            ESIT_AD_DISABLE,
        }

        public string m_id;
        public Texture2D m_icon;
        public string m_itemStringKey;
        public string m_itemDetailStringKey;
        public EShopItemType m_shopItemType;
        public int m_itemCount;
        public int m_diamondPrice;
        public EBonusType m_bonusType;
        public float m_bonusRatio;
        public int m_bonusItemCount;

        /// <summary>
        /// The count the player receives, e.g. 100 with a 0.2 ratio bonus gives 120.
        /// </summary>
        public int m_itemCountWithBonus
        {
            get
            {
                return m_itemCount + (m_bonusType == EBonusType.EBT_RATIO ? Mathf.RoundToInt(m_itemCount * m_bonusRatio) : m_bonusItemCount);
            }
        }
    }
}
