/*
 * Keeps two versions of each category's look: m_usedSerializeInfo, the saved one, and
 * _editedSerializeInfo, copies that the panels change. The constructor only subscribes to the
 * model, outfit and colour panels. Initialize must run before any handler or property reads the
 * looks or available goods, since they are null until then. The outfit and colour handlers change
 * the current category's edited look, set the unsaved flag and re-raise their event.
 * SaveCurrentCustomization copies edited to used and writes the profile, while Initialize and
 * Reset copy used to edited.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.Customization;
using Fenrivel.IGP.VirtualEconomic;

namespace Fenrivel.HUD.IGP.VirtualEconomic
{
	/// <summary>
	/// Shared state of the customisation screen: the saved look of each category (from the
	/// profile), the look being edited, and the goods the panels may offer. It passes the outfit and
	/// colour panels' choices to the model; only goods the player may use go into the edited look.
	/// Saving writes the edited looks to the profile, Reset goes back to the saved ones.
	/// </summary>
	public class CustomizationHUDData
	{
		/// <summary>
		/// Masks tried on each part of a random set.
		/// </summary>
		private static readonly EColorMask[] COLOR_MASKS = { EColorMask.RED, EColorMask.GREEN, EColorMask.BLUE };

		private VirtualEconomicManager _virtualEconomicManager;
		private PlayerProfile _playerProfile;
		private CustomizeAssetCollection _customizeAssetCollection;
		private CustomizeSerialization _customizeSerialization;
		private ModelPanel _modelPanel;
		/// <summary>
		/// Working copies keyed by category, each built by a JSON round trip, so edits leave
		/// m_usedSerializeInfo untouched until saved.
		/// </summary>
		private Dictionary<EModelCategory, CustomSerializeInfo> _editedSerializeInfo;

		public event Action<EModelType, EPart, EColorMask, VirtualGoodColor> me_onColorChanged;
		public event Action<EModelType> me_onModelChanged;
		public event Action<EModelType, EPart, VirtualGoodPart> me_onOutfitPartSelect;
		public event Action<EModelType, VirtualGoodSetInfo> me_onOutfitSetSelect;

		public Dictionary<EModelCategory, CustomSerializeInfo> m_usedSerializeInfo { get; private set; }
		public Dictionary<EPart, List<string>> m_availableGoodParts { get; private set; }
		public Dictionary<EModelCategory, List<string>> m_availableGoodSetInfo { get; private set; }
		public bool m_IsThereUnsavedChange { get; private set; }

		public EModelCategory m_currentModelCategory
		{
			get { return _modelPanel.m_currentModelCategory; }
		}

		public EModelType m_currentModelType
		{
			get { return _modelPanel.m_currentModelType; }
		}

		public CustomSerializeInfo m_currentSerializeInfo
		{
			// Fails before Initialize, while the dictionary is still null, and for a category with
			// no saved look.
			get { return _editedSerializeInfo[m_currentModelCategory]; }
		}

		public CustomizationHUDData(VirtualEconomicManager virtualEconomicManager, PlayerProfile playerProfile, CustomizeAssetCollection customizeAssetCollection,
			CustomizeSerialization customizeSerialization, ModelPanel modelPanel, ColorPanel colorPanel, OutfitPanel outfitPanel)
		{
			_virtualEconomicManager = virtualEconomicManager;
			_playerProfile = playerProfile;
			_customizeAssetCollection = customizeAssetCollection;
			_customizeSerialization = customizeSerialization;
			_modelPanel = modelPanel;
			modelPanel.me_onModelChange += OnModelChange;
			outfitPanel.me_onOutfitPartSelect += OnOutfitPartSelect;
			outfitPanel.me_onOutfitSetSelect += OnOutfitSetSelect;
			colorPanel.me_onColorSelect += OnColorSelect;
		}

		/// <summary>
		/// Runs once the model panel has put the profile's looks on the models.
		/// </summary>
		public void Initialize()
		{
			m_usedSerializeInfo = _customizeSerialization.GetModelCharacterSerializeInfo();
			// Order matters: the edited copies are built from the used looks just read.
			CopyUsedToEdited();

			m_availableGoodSetInfo = new Dictionary<EModelCategory, List<string>>();
			foreach (KeyValuePair<EModelCategory, Dictionary<string, VirtualGoodSetInfo>> category in _virtualEconomicManager.m_modelSetGoodByCategory)
			{
				// A new list of the keys, so later changes to it leave the manager's dictionary
				// alone.
				m_availableGoodSetInfo[category.Key] = new List<string>(category.Value.Keys);
			}
			m_availableGoodParts = new Dictionary<EPart, List<string>>();
			// Every EPart gets a list, even one with no goods, so lookups by part never miss.
			foreach (EPart part in Enum.GetValues(typeof(EPart)))
			{
				m_availableGoodParts[part] = new List<string>();
			}
			foreach (VirtualGood good in _virtualEconomicManager.m_allVirtualGood.Values)
			{
				// Goods that are not parts are skipped.
				VirtualGoodPart goodPart = good as VirtualGoodPart;
				if (goodPart != null)
				{
					m_availableGoodParts[goodPart.m_part].Add(goodPart.m_id);
				}
			}
		}

		/// <summary>
		/// The set every part of the category's edited look comes from, or null for a mixed look.
		/// </summary>
		public string GetUsedCustomizeSetID(EModelCategory modelCategory)
		{
			string setID = null;
			// An empty slot or an unknown key makes the look mixed, and so does a part from a
			// second set. E.g. parts from sets A, A, B return null at B, while A, A return A. A
			// look with no elements returns null too.
			foreach (string elementKey in _editedSerializeInfo[modelCategory].m_elementDict.Values)
			{
				PartCustomElement element;
				if (elementKey == null || !_customizeAssetCollection.m_customElementDict.TryGetValue(elementKey, out element))
				{
					return null;
				}
				string id = _customizeAssetCollection.m_newPartInfoDict[element.m_partId].m_setID;
				if (setID != null && id != setID)
				{
					return null;
				}
				setID = id;
			}
			return setID;
		}

		public bool IsUsingCustomizeSet(EModelCategory modelCategory, string setID)
		{
			// A mixed look gives null here, so passing null asks whether the look is mixed.
			return GetUsedCustomizeSetID(modelCategory) == setID;
		}

		public void SaveCurrentCustomization()
		{
			foreach (KeyValuePair<EModelCategory, CustomSerializeInfo> edited in _editedSerializeInfo)
			{
				// Saves copies, so editing after a save leaves the saved look as it is.
				m_usedSerializeInfo[edited.Key] = Copy(edited.Key, edited.Value);
			}
			_customizeSerialization.SaveCustomizeInfoToProfile(_playerProfile.m_currentCharacter, m_usedSerializeInfo, _playerProfile);
			m_IsThereUnsavedChange = false;
		}

		public void Reset()
		{
			// Rebuilds every category's edited copy from the saved looks and puts each back on the
			// model, not only the current one.
			CopyUsedToEdited();
			foreach (CustomSerializeInfo edited in _editedSerializeInfo.Values)
			{
				_modelPanel.AssignCustomSerializeInfoToModelSkin(edited);
			}
			RaiseModelChanged();
		}

		/// <summary>
		/// Dresses the current model in a random set the player may use, tinted with random usable
		/// colours.
		/// </summary>
		public void RandomCustomization()
		{
			List<VirtualGoodSetInfo> sets = new List<VirtualGoodSetInfo>();
			// Only sets flagged m_canUseWholeSet and colours flagged m_canUsed are candidates.
			foreach (string setID in m_availableGoodSetInfo[m_currentModelCategory])
			{
				if (_virtualEconomicManager.m_modelSetGood[setID].m_canUseWholeSet)
				{
					sets.Add(_virtualEconomicManager.m_modelSetGood[setID]);
				}
			}
			List<VirtualGoodColor> colors = new List<VirtualGoodColor>();
			foreach (VirtualGoodColor color in _virtualEconomicManager.m_customizeVirtualGoodColor)
			{
				if (color.m_canUsed)
				{
					colors.Add(color);
				}
			}
			// With no candidate set or colour nothing changes, and the unsaved flag keeps its
			// value.
			if (sets.Count == 0 || colors.Count == 0)
			{
				return;
			}
			CustomSerializeInfo info = m_currentSerializeInfo;
			foreach (VirtualGoodPart part in sets[UnityEngine.Random.Range(0, sets.Count)].m_virtualGoodParts)
			{
				string elementKey = part.GetElementKey(info.m_modelType);
				info.SetElementKey(part.m_part, elementKey);
				foreach (EColorMask mask in COLOR_MASKS)
				{
					// Each mask the element has gets its own random colour, so the masks of one
					// part may differ; Range with int bounds excludes Count, so every index is
					// valid.
					if (_customizeAssetCollection.m_customElementDict[elementKey].HasColorMask(mask))
					{
						info.SetColor(part.m_part, mask, colors[UnityEngine.Random.Range(0, colors.Count)].m_color);
					}
				}
			}
			_modelPanel.AssignCustomSerializeInfoToModelSkin(info);
			m_IsThereUnsavedChange = true;
			RaiseModelChanged();
		}

		private void CopyUsedToEdited()
		{
			// A new dictionary replaces the old one, so earlier edited copies are no longer
			// referenced.
			_editedSerializeInfo = new Dictionary<EModelCategory, CustomSerializeInfo>();
			foreach (KeyValuePair<EModelCategory, CustomSerializeInfo> used in m_usedSerializeInfo)
			{
				_editedSerializeInfo[used.Key] = Copy(used.Key, used.Value);
			}
			m_IsThereUnsavedChange = false;
		}

		private static CustomSerializeInfo Copy(EModelCategory modelCategory, CustomSerializeInfo info)
		{
			// Writes the source to a JSON dictionary and reads it into an empty instance of the
			// same category, giving a separate object to edit.
			CustomSerializeInfo copy = CustomSerializeInfoFactory.CreateEmptySerializeInfo(null, modelCategory);
			copy.ReadJsonDict(info.WriteJsonDict());
			return copy;
		}

		private void RaiseModelChanged()
		{
			if (me_onModelChanged != null)
			{
				me_onModelChanged(m_currentModelType);
			}
		}

		/// <summary>
		/// A gender change turns the saved rider look to the new gender, and the model panel then
		/// puts that look on and saves it, so the edited look starts again from it.
		/// </summary>
		private void OnModelChange(EModelType modelType)
		{
			// The gender change is made on the saved rider look itself, and the edited rider look
			// is replaced by a copy of it, which drops unsaved rider edits.
			CharacterSerializeInfo usedRider = m_usedSerializeInfo[EModelCategory.HUMANOID] as CharacterSerializeInfo;
			if (m_currentModelCategory == EModelCategory.HUMANOID && usedRider.m_modelType != modelType)
			{
				usedRider.ChangeGender((EModelGender)modelType, _customizeAssetCollection);
				_editedSerializeInfo[EModelCategory.HUMANOID] = Copy(EModelCategory.HUMANOID, usedRider);
			}
			// Raised on every model change, including ones where the gender stayed the same.
			RaiseModelChanged();
		}

		private void OnOutfitPartSelect(EModelType modelType, EPart part, VirtualGoodPart goodPart)
		{
			// A locked part is not put on the edited look, but the event is still raised for it.
			if (goodPart.m_canUsed)
			{
				m_currentSerializeInfo.SetElementKey(part, goodPart.GetElementKey(modelType));
				m_IsThereUnsavedChange = true;
			}
			if (me_onOutfitPartSelect != null)
			{
				me_onOutfitPartSelect(modelType, part, goodPart);
			}
		}

		private void OnOutfitSetSelect(EModelType modelType, VirtualGoodSetInfo setInfo)
		{
			// Every part of the set is written to the edited look, and the flag is then set once.
			foreach (VirtualGoodPart part in setInfo.m_virtualGoodParts)
			{
				m_currentSerializeInfo.SetElementKey(part.m_part, part.GetElementKey(modelType));
			}
			m_IsThereUnsavedChange = true;
			if (me_onOutfitSetSelect != null)
			{
				me_onOutfitSetSelect(modelType, setInfo);
			}
		}

		private void OnColorSelect(EPart part, EColorMask mask, VirtualGoodColor color)
		{
			// A locked colour is not stored, but the event is still raised with it.
			if (color.m_canUsed)
			{
				m_currentSerializeInfo.SetColor(part, mask, color.m_color);
				m_IsThereUnsavedChange = true;
			}
			if (me_onColorChanged != null)
			{
				me_onColorChanged(m_currentModelType, part, mask, color);
			}
		}
	}
}
