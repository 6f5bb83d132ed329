using UnityEngine;
using Fenrivel.Factory;

namespace Fenrivel.Customization
{
	/// <summary>
	/// A model on screen (rider or bike) and the look it wears: the look id on each part and the
	/// colour of each part's masks.
	/// </summary>
	public abstract class BaseCustomization : MonoBehaviour
	{
		protected readonly CustomSerializeInfo _look;

		protected BaseCustomization(CustomSerializeInfo look)
		{
			_look = look;
		}

		public EModelType m_currentModelType
		{
			get { return _look.m_modelType; }
		}

		public void SetElement(EPart part, string elementKey)
		{
			_look.SetElementKey(part, elementKey);
		}

		public void SetColor(EPart part, EColorMask mask, Color32 color)
		{
			_look.SetColor(part, mask, color);
		}

		/// <summary>
		/// True when the look worn on the part can be tinted on the mask.
		/// </summary>
		public bool HasMask(EPart part, EColorMask mask)
		{
			PartCustomElement element = GetElement(part);
			return element != null && element.HasColorMask(mask);
		}

		/// <summary>
		/// The set every worn look belongs to, or null when they come from several sets.
		/// </summary>
		public string GetSetID()
		{
			string setID = null;
			foreach (EPart part in _look.m_elementDict.Keys)
			{
				PartCustomElement element = GetElement(part);
				string id = element != null ? ApplicationFactory.GetCustomizeAssetCollection().m_newPartInfoDict[element.m_partId].m_setID : null;
				if (id == null || (setID != null && id != setID))
				{
					return null;
				}
				setID = id;
			}
			return setID;
		}

		/// <summary>
		/// Wears a copy of the saved look, model type included.
		/// </summary>
		public void ReadCustomSerializeInfo(CustomSerializeInfo customSerializeInfo)
		{
			_look.ReadJsonDict(customSerializeInfo.WriteJsonDict());
		}

		protected PartCustomElement GetElement(EPart part)
		{
			string elementKey;
			PartCustomElement element = null;
			if (_look.TryGetElementKey(part, out elementKey) && elementKey != null)
			{
				ApplicationFactory.GetCustomizeAssetCollection().m_customElementDict.TryGetValue(elementKey, out element);
			}
			return element;
		}
	}
}
