/*
 * Defines the data a store item carries: an id, price tiers turned into nut and wrench prices
 * through VirtualEconomicManager's static helpers, a currency kind, and an owned amount kept
 * within its limits. Subclasses add a color value or tie a bike part to a single element key.
 */
using Fenrivel.Customization;
using Fenrivel.IGP.IAP;
using System;
using System.Collections.ObjectModel;
using UnityEngine;

namespace Fenrivel.IGP.VirtualEconomic
{
    public class VirtualGood : ScriptableObject
    {
        // Variables
        public string m_id;

        public Texture2D m_icon;
        public int m_nutPriceTier;
        public int m_wrenchPriceTier;
        public EUsedCurrency m_usedCurrency = EUsedCurrency.VIRTUAL_CURRENCY;
        public IProduct m_purchasableItem;

        public int m_maxAmount;
        public int m_minAmount;
        /// <summary>
        /// Kept out of serialization; the manager restores amounts at runtime from the purchase
        /// info.
        /// </summary>
        [NonSerialized]
        private int _amount;
        
        public EVirtualGoodUsedType m_usedType = EVirtualGoodUsedType.NONCONSUMEABLE;
        public EVirtualGoodType m_type;

        
        // Method
        public uint m_wrenchCoinPrice
        {
            get
            {
                // Real-currency goods report zero coin prices.
                return m_usedCurrency == EUsedCurrency.VIRTUAL_CURRENCY ? VirtualEconomicManager.GetWrenchPrice(m_wrenchPriceTier) : 0;
            }
        }

        public uint m_nutCoinPrice
        {
            get
            {
                return m_usedCurrency == EUsedCurrency.VIRTUAL_CURRENCY ? VirtualEconomicManager.GetNutsPrice(m_nutPriceTier) : 0;
            }
        }

        public string m_realPriceString
        {
            get
            {
                return m_purchasableItem == null ? "0" : m_purchasableItem.m_localizePriceStr;
            }
        }

        /// <summary>
        /// The getter never reports less than m_minAmount. The setter ignores values below the
        /// minimum or above a nonzero maximum, and for non-consumables it also ignores values not
        /// above the current amount. For example, with a maximum of 1, an owned non-consumable
        /// stays at 1.
        /// </summary>
        public int m_amount
        {
            get { return _amount < m_minAmount ? m_minAmount : _amount; }
            set
            {
                if (value >= m_minAmount && (m_maxAmount == 0 || value <= m_maxAmount) && (m_usedType != EVirtualGoodUsedType.NONCONSUMEABLE || value > _amount))
                    this._amount = value;
            }
        }

        public void ResetAmount()
        {
            _amount = m_minAmount;
        }

        /// <summary>
        /// A maximum of 0 means there is no limit.
        /// </summary>
        public bool m_canPurchaseMore { get {return m_maxAmount == 0 || m_amount < m_maxAmount; } }

        public bool m_canUsed { get { return m_amount > 0 || m_free; } }

        /// <summary>
        /// A good is free only when both prices are zero and it uses virtual currency.
        /// Real-currency goods also price at zero but are never free.
        /// </summary>
        public bool m_free { get { return m_wrenchCoinPrice == 0 && m_nutCoinPrice == 0 && m_usedCurrency != EUsedCurrency.REAL_CURRENCY; } }
    }

    public class VirtualGoodBikePart : VirtualGoodPart
    {
        // Variables
        private string _bikeElementKey;

        // Methods
        public string m_bikeElementKey { get { return _bikeElementKey; }}

        /// <summary>
        /// The icon and element key come from the first custom element, so that list must not be
        /// empty.
        /// </summary>
        public override void Initialize(NewPartInfo newPartInfo, IIAPProvider iapManager)
        {
            base.Initialize(newPartInfo, iapManager);

            ReadOnlyCollection<PartCustomElement> partCustomElements = newPartInfo.m_partCustomElements;
            m_icon = partCustomElements[0].m_icon;
            _bikeElementKey = partCustomElements[0].m_id;
        }

        public override bool HaveElement(string elementID)
        {
            return elementID == _bikeElementKey;
        }

        /// <summary>
        /// Only the BIKE model type has an element for this part; other types get null.
        /// </summary>
        public override string GetElementKey(EModelType modelType)
        {
            return (modelType == EModelType.BIKE) ? _bikeElementKey : null;
        }

        public override Texture2D GetElementIcon(EModelType modelType)
        {
            return (modelType == EModelType.BIKE) ? m_icon : null;
        }
    }

    public class VirtualGoodColor : VirtualGood
    {
        // Variables
        public Color32 m_color;
    }
}
