/*
 * Base for customization parts sold as goods. Initialize copies the id, part slot, model category,
 * set id and both price tiers from a NewPartInfo, and marks the good as a non-consumable model
 * bought with virtual currency. Subclasses add the per-model element keys and icons behind the
 * three abstract lookups.
 */
using UnityEngine;

using Fenrivel.Customization;
using Fenrivel.ContentLock;
using Fenrivel.Analytics;
using Fenrivel.IGP.IAP;

namespace Fenrivel.IGP.VirtualEconomic
{
	public abstract class VirtualGoodPart : VirtualGood
	{
		
		private EModelCategory _modelCategory;
		private EPart _part;
		private string _setID;
		
		public EModelCategory m_modelCategory
		{
			get 
			{
				return _modelCategory;
			}
		}
		
		public EPart m_part
		{
			get 
			{
				return _part;
			}
		}
		
		public string m_setID
		{
			get 
			{
				return _setID;
			}
		}
		
		/// <summary>
		/// Overrides must call this first, as the costume part does, so the id and prices are in
		/// place before subclass fields are filled.
		/// </summary>
		public virtual void Initialize(NewPartInfo newPartInfo, IIAPProvider iapManager)
		{
			m_id = newPartInfo.m_id;
			
			_part = newPartInfo.m_part;
			_modelCategory = newPartInfo.m_modelCategory;
			_setID = newPartInfo.m_setID;
			
			m_nutPriceTier = newPartInfo.m_nutPriceTier;
	        m_wrenchPriceTier = newPartInfo.m_wrenchPriceTier;
			
			m_usedType = EVirtualGoodUsedType.NONCONSUMEABLE;
	        m_type = EVirtualGoodType.MODEL;
			m_usedCurrency = EUsedCurrency.VIRTUAL_CURRENCY;
			if (m_usedCurrency == EUsedCurrency.REAL_CURRENCY)
			{
				m_purchasableItem = iapManager.GetProduct(m_id);
			}
		}
		
		/// <summary>
		/// Each lookup answers per model type; VirtualGoodSetInfo relies on these to treat costume
		/// and bike parts alike.
		/// </summary>
		public abstract bool HaveElement(string elementID);
		public abstract string GetElementKey(EModelType modelType);
		public abstract Texture2D GetElementIcon(EModelType modelType);
	}
}
