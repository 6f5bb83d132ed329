using System.Collections.Generic;
using UnityEngine;
using Fenrivel.BikePlayer;
using Fenrivel.ContentLock;

namespace Fenrivel.Customization
{
	/// <summary>
	/// Asset for one outfit or bike set: its parts, the colours it is shown in, what unlocks it
	/// and, for a bike, the upgrade table of its frame.
	/// </summary>
	public class CustomizationSetInfo : ScriptableObject
	{
		public string m_SetID;
		public string m_name;
		public EModelCategory m_modelCategory;
		public List<NewPartInfo> m_newPartInfoes = new List<NewPartInfo>();
		public DefaultColorInfo[] m_displayDefaultColorInfoes;
		public ContentLockInfo m_lockInfo;
		public ObjectUpgradeInfo[] m_objectUpgradeInfoList;

		/// <summary>
		/// The parts' looks by model type, then by look id.
		/// </summary>
		public Dictionary<EModelType, Dictionary<string, PartCustomElement>> m_customElementDict { get; private set; }

		void OnEnable()
		{
			m_customElementDict = new Dictionary<EModelType, Dictionary<string, PartCustomElement>>();
			foreach (NewPartInfo part in m_newPartInfoes)
			{
				part.m_setID = m_SetID;
				part.m_modelCategory = m_modelCategory;
				foreach (PartCustomElement element in part.m_partCustomElements)
				{
					element.m_partId = part.m_id;
					element.m_part = part.m_part;
					if (!m_customElementDict.ContainsKey(element.m_modelType))
					{
						m_customElementDict.Add(element.m_modelType, new Dictionary<string, PartCustomElement>());
					}
					m_customElementDict[element.m_modelType].Add(element.m_id, element);
				}
			}
		}

		/// <summary>
		/// The icon of the set's first look for the model type, or null.
		/// </summary>
		public void GetCustomSetIcon(EModelType modelType, out Texture2D icon)
		{
			icon = null;
			Dictionary<string, PartCustomElement> elements;
			if (m_customElementDict.TryGetValue(modelType, out elements))
			{
				foreach (PartCustomElement element in elements.Values)
				{
					icon = element.m_icon;
					break;
				}
			}
		}
	}
}
