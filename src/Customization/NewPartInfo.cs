using System;
using System.Collections.ObjectModel;
using UnityEngine;

namespace Fenrivel.Customization
{
	/// <summary>
	/// One look of a part for one model type (male, female or bike), with the colour masks it can
	/// be tinted on. Part id and slot are filled in by the set that holds it.
	/// </summary>
	[Serializable]
	public class PartCustomElement
	{
		public string m_id;
		public EModelType m_modelType;
		public Texture2D m_icon;
		public EColorMask m_colorMasks;

		[NonSerialized]
		public string m_partId;
		[NonSerialized]
		public EPart m_part;

		public bool HasColorMask(EColorMask mask)
		{
			return (m_colorMasks & mask) != 0;
		}
	}

	/// <summary>
	/// A part sold in a set, e.g. a helmet, with its price tiers and its looks per model type. Set
	/// id and category are filled in by the set that holds it.
	/// </summary>
	[Serializable]
	public class NewPartInfo
	{
		public string m_id;
		public EPart m_part;
		public int m_nutPriceTier;
		public int m_wrenchPriceTier;
		[SerializeField]
		private PartCustomElement[] _partCustomElements = new PartCustomElement[0];

		[NonSerialized]
		public string m_setID;
		[NonSerialized]
		public EModelCategory m_modelCategory;

		public ReadOnlyCollection<PartCustomElement> m_partCustomElements
		{
			get { return Array.AsReadOnly(_partCustomElements); }
		}

		/// <summary>
		/// The look for the model type, or null when the part has none.
		/// </summary>
		public PartCustomElement GetPartCustomElement(EModelType modelType)
		{
			return Array.Find(_partCustomElements, element => element.m_modelType == modelType);
		}
	}
}
