/*
 * Dresses the models in saved looks. SetSkin builds a fresh dictionary holding one look for the
 * humanoid and one for the bike. Each is taken from the saved data or, when absent, built from the
 * free default good set. The rider and bike models then each read a copy of their category's look.
 * GetModelCharacterSerializeInfo hands out that dictionary itself, which
 * SaveCustomizeInfoToProfile can write to the profile and save to storage.
 */
using System.Collections.Generic;
using UnityEngine;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.Factory;
using Fenrivel.IGP.VirtualEconomic;

namespace Fenrivel.Customization
{
	/// <summary>
	/// Dresses a rider and a bike model in a character's saved looks (the local player's when it
	/// wakes), and saves edited looks back to the profile. A category with no saved look wears the
	/// free default set.
	/// </summary>
	public class CustomizeSerialization : MonoBehaviour
	{
		[SerializeField]
		private CharacterCustomization _characterCustomization;
		[SerializeField]
		private BikeCustomization _bikeCustomization;

		private Dictionary<EModelCategory, CustomSerializeInfo> _modelCharacterSerializeInfo;

		void Awake()
		{
			SetSkinToCurrentCharacterInPlayerProfile(ApplicationFactory.GetLocalPlayerProfile());
		}

		public Dictionary<EModelCategory, CustomSerializeInfo> GetModelCharacterSerializeInfo()
		{
			return _modelCharacterSerializeInfo;
		}

		public void SetSkinToCurrentCharacterInPlayerProfile(PlayerProfile profile)
		{
			SetSkin(profile.m_currentCharacter, profile.m_currentSerializeInfo);
		}

		public void SetToDefaultSkin()
		{
			SetSkin(null, null);
		}

		public void SaveCustomizeInfoToProfile(string character, Dictionary<EModelCategory, CustomSerializeInfo> serializeInfo, PlayerProfile profile)
		{
			profile.SetCustomSerializeInfoDict(character, serializeInfo);
			profile.SaveProfile();
		}

		private void SetSkin(string character, Dictionary<EModelCategory, CustomSerializeInfo> savedInfo)
		{
			// A new dictionary is made on each call. A dictionary fetched earlier from
			// GetModelCharacterSerializeInfo stops matching the models after the next SetSkin.
			_modelCharacterSerializeInfo = new Dictionary<EModelCategory, CustomSerializeInfo>();
			foreach (EModelCategory category in new EModelCategory[] { EModelCategory.HUMANOID, EModelCategory.BIKE })
			{
				CustomSerializeInfo info;
				// A null saved map (SetToDefaultSkin) and a map missing the category both fall
				// back to the default look.
				if (savedInfo == null || !savedInfo.TryGetValue(category, out info))
				{
					info = CreateDefaultInfo(character, category);
				}
				_modelCharacterSerializeInfo[category] = info;
			}
			// Either model may be unset, so each is dressed only when present.
			if (_characterCustomization != null)
			{
				// The model wears a JSON copy, so later edits to the dictionary entry do not show
				// on it until it is read again.
				_characterCustomization.ReadCustomSerializeInfo(_modelCharacterSerializeInfo[EModelCategory.HUMANOID]);
			}
			if (_bikeCustomization != null)
			{
				_bikeCustomization.ReadCustomSerializeInfo(_modelCharacterSerializeInfo[EModelCategory.BIKE]);
			}
		}

		private CustomSerializeInfo CreateDefaultInfo(string character, EModelCategory category)
		{
			// Starts from an empty look for the character and category. It then fills each free
			// part with that part's look for this model type and applies each of the free set's
			// display colours to the part's masks.
			CustomSerializeInfo info = CustomSerializeInfoFactory.CreateEmptySerializeInfo(character, category);
			VirtualGoodSetInfo freeSet = ApplicationFactory.GetVirtualEconomicManager().m_defaultFreeGoodSet[category];
			foreach (VirtualGoodPart part in freeSet.m_virtualGoodParts)
			{
				info.SetElementKey(part.m_part, part.GetElementKey(info.m_modelType));
				foreach (KeyValuePair<EColorMask, VirtualGoodColor> color in freeSet.m_displayVirtualGoodColor)
				{
					info.SetColor(part.m_part, color.Key, color.Value.m_color);
				}
			}
			return info;
		}
	}
}
