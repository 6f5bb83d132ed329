/*
 * Loads the heart, coin and diamond shop items from their Resources folders into three arrays, and
 * looks items up by ID.
 */
using Fenrivel.IGP.IAP;
using UnityEngine;

namespace Fenrivel.IGP
{
    public class ShopItemAssetCollection
    {
        public IAPShopItem[] m_shopHeartItems;
        public IAPShopItem[] m_shopCoinItems;
        public IAPShopItem[] m_shopDiamondItems;

        public ShopItemAssetCollection()
        {
            // LoadAll returns assets of any type found in the folder; the as-cast below filters
            // them.
            Object[] loadedHeartItems = Resources.LoadAll("IAPItems/Hearts");
            // The array is sized by every loaded object, so an object that is not an IAPShopItem
            // leaves a null slot at its index.
            m_shopHeartItems = new IAPShopItem[loadedHeartItems.Length];
            for (int i = 0; i < loadedHeartItems.Length; i++)
            {
                IAPShopItem castedObject = loadedHeartItems[i] as IAPShopItem;
                if (castedObject != null)
                {
                    m_shopHeartItems[i] = castedObject;
                }
            }
            Object[] loadedCoinItems = Resources.LoadAll("IAPItems/Coins");
            m_shopCoinItems = new IAPShopItem[loadedCoinItems.Length];
            for (int i = 0; i < loadedCoinItems.Length; i++)
            {
                IAPShopItem castedObject = loadedCoinItems[i] as IAPShopItem;
                if (castedObject != null)
                {
                    m_shopCoinItems[i] = castedObject;
                }
            }
            Object[] loadedDiamondItems = Resources.LoadAll("IAPItems/Diamonds");
            m_shopDiamondItems = new IAPShopItem[loadedDiamondItems.Length];
            for (int i = 0; i < loadedDiamondItems.Length; i++)
            {
                IAPShopItem castedObject = loadedDiamondItems[i] as IAPShopItem;
                if (castedObject != null)
                {
                    m_shopDiamondItems[i] = castedObject;
                }
            }
        }

        /// <summary>
        /// Only the diamond items are searched; hearts and coins are never matched here. The linear
        /// scan returns the first item with an equal m_id, or null when none matches.
        /// </summary>
        public IAPShopItem GetIAPShopItemByID(string id)
        {
            for (int i = 0; i < m_shopDiamondItems.Length; i++)
            {
                IAPShopItem item = m_shopDiamondItems[i];
                if (item.m_id == id)
                {
                    return item;
                }
            }
            return null;
        }
    }
}
