/*
 * Loads every customisation set asset from Resources when constructed and flattens it into
 * lookups. It builds sets by id, parts by id, looks by id, and frame id to its set's upgrade
 * table. It then loads the colours on sale and the free default colour for each mask. After
 * construction the lookups are only read; the bike and humanoid part tests need no loaded data.
 */
using System.Collections.Generic;
using UnityEngine;
using Fenrivel.BikePlayer;

namespace Fenrivel.Customization
{
	/// <summary>
	/// Every set, part, look and colour of the customisation, read from Resources/Customization
	/// (Sets, Colors, DefaultColors).
	/// </summary>
	public class CustomizeAssetCollection
	{
		public Dictionary<string, CustomizationSetInfo> m_customSetDict { get; private set; }
		public Dictionary<string, NewPartInfo> m_newPartInfoDict { get; private set; }
		public Dictionary<string, PartCustomElement> m_customElementDict { get; private set; }
		public List<CustomizationColorInfo> m_availableColor { get; private set; }
		public Dictionary<EColorMask, CustomizationColorInfo> m_defaultFreeColorInfo { get; private set; }

		private Dictionary<string, ObjectUpgradeInfo[]> _upgradeInfoByFrame;

		public CustomizeAssetCollection()
		{
			m_customSetDict = new Dictionary<string, CustomizationSetInfo>();
			m_newPartInfoDict = new Dictionary<string, NewPartInfo>();
			m_customElementDict = new Dictionary<string, PartCustomElement>();
			m_defaultFreeColorInfo = new Dictionary<EColorMask, CustomizationColorInfo>();
			_upgradeInfoByFrame = new Dictionary<string, ObjectUpgradeInfo[]>();

			foreach (CustomizationSetInfo set in Resources.LoadAll<CustomizationSetInfo>("Customization/Sets"))
			{
				// Dictionary.Add throws on a repeated key. A set, part or look id shared by two
				// assets therefore stops construction.
				m_customSetDict.Add(set.m_SetID, set);
				foreach (NewPartInfo part in set.m_newPartInfoes)
				{
					m_newPartInfoDict.Add(part.m_id, part);
					// A frame's id is the key of its bike's level and upgrade table.
					if (part.m_part == EPart.BIKE_FRAME)
					{
						// Every frame part in a set maps to that same set's upgrade array.
						_upgradeInfoByFrame.Add(part.m_id, set.m_objectUpgradeInfoList);
					}
					foreach (PartCustomElement element in part.m_partCustomElements)
					{
						m_customElementDict.Add(element.m_id, element);
					}
				}
			}

			m_availableColor = new List<CustomizationColorInfo>(Resources.LoadAll<CustomizationColorInfo>("Customization/Colors"));
			foreach (DefaultColorInfo defaultColor in Resources.LoadAll<DefaultColorInfo>("Customization/DefaultColors"))
			{
				// The indexer overwrites instead of throwing, so when two default-colour assets
				// name the same mask, the one loaded last wins.
				m_defaultFreeColorInfo[defaultColor.m_colorMask] = defaultColor.m_customizationColorInfo;
			}
		}

		/// <summary>
		/// Null for a key that is not a bike frame.
		/// </summary>
		public ObjectUpgradeInfo[] GetObjectUpgradeInfoListByFrame(string frameKey)
		{
			ObjectUpgradeInfo[] upgradeInfoList = null;
			if (frameKey != null)
			{
				// On a miss TryGetValue leaves the result null, so unknown and non-frame keys both
				// return null.
				_upgradeInfoByFrame.TryGetValue(frameKey, out upgradeInfoList);
			}
			return upgradeInfoList;
		}

		public bool IsBikePart(EPart part)
		{
			// EPart is tested as bit flags. Any part value sharing a bit with the frame or wheels
			// counts as a bike part, and every other value except NONE counts as humanoid.
			return (part & (EPart.BIKE_FRAME | EPart.BIKE_WHEELS)) != 0;
		}

		public bool IsHumanoidPart(EPart part)
		{
			return part != EPart.NONE && !IsBikePart(part);
		}
	}
}
