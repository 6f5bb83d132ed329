/*
 * Adapts the main menu's bike and character customizations to IModelInfo for the outfitter. The
 * category held by NewMainMenuModelHUD decides which customization is read or changed. SetModel
 * only changes the displayed model. SaveModel first writes the set's parts and colours into the
 * serialized customization and stores it in the local player profile for the current character. It
 * then calls SetModel, so the display and the profile match. Categories other than BIKE and
 * HUMANOID have no customization here.
 */
using UnityEngine;
using System.Collections.Generic;
using Fenrivel.IGP.VirtualEconomic;
using Fenrivel.Customization;
using System;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.Factory;

namespace Fenrivel.HUD.NewMainMenuHUD.Outfitter
{
	/// <summary>
	/// A plain serializable class rather than a MonoBehaviour, so OutfitterHUD holds it as an
	/// inspector-set field.
	/// </summary>
	[Serializable]
	public class OutfitterModelHUD : IModelInfo
    {
        [SerializeField]
        BikeCustomization _bikeCustomization;

        [SerializeField]
        CharacterCustomization _characterCustomization;

        [SerializeField]
        CustomizeSerialization _customizeSerialization;

        [SerializeField]
        NewMainMenuModelHUD _newMainMenuModelHUD;

        #region IModelInfo implementation

        /// <summary>
        /// The type of the current model.
        /// </summary>
        /// <value>The type of the current model.</value>
        public EModelType m_currentModelType
		{
			get 
			{
				if (_newMainMenuModelHUD.m_modelCategory == EModelCategory.BIKE)
				{
					return _bikeCustomization.m_currentModelType;
				}
				else if (_newMainMenuModelHUD.m_modelCategory == EModelCategory.HUMANOID)
				{
					return _characterCustomization.m_currentModelType;
				}
				else
				{
					// Any other category falls back to the character customization's model type,
					// whereas GetModelType returns NONE in that case.
					return _characterCustomization.m_currentModelType;
				}
			}
		}

		/// <summary>
		/// Gets the m_current model category.
		/// </summary>
		/// <value>The m_current model category.</value>
		public EModelCategory m_currentModelCategory
		{
			get
			{
				return _newMainMenuModelHUD.m_modelCategory;
			}
		}

		#endregion

		public void SetModelToPlayerProfile()
		{
			PlayerProfile playerData = ApplicationFactory.GetLocalPlayerProfile();
			_customizeSerialization.SetSkinToCurrentCharacterInPlayerProfile(playerData);
        }

		/// <summary>
		/// Returns null when the current category has no customization; SetBuyHUD treats null as
		/// "no current set".
		/// </summary>
		public string GetCurrentModelSetID()
        {
            BaseCustomization bc = GetBaseCustomization(m_currentModelCategory);
            if (bc != null)
            {
                return bc.GetSetID();
            }
            return null;
        }

		BaseCustomization GetBaseCustomization(EModelCategory modelCategory)
        {
			if (modelCategory == EModelCategory.BIKE)
			{
				return _bikeCustomization;
			}
			else if (modelCategory == EModelCategory.HUMANOID)
			{
				return _characterCustomization;
			}
			return null;
        }

        EModelType GetModelType()
        {
            if (m_currentModelCategory == EModelCategory.BIKE)
            {
                return _bikeCustomization.m_currentModelType;
            }
            else if (m_currentModelCategory == EModelCategory.HUMANOID)
            {
                return _characterCustomization.m_currentModelType;
            }

            return EModelType.NONE;
        }

        /// <summary>
        /// For each part, the element key is chosen for the customization's current model type.
        /// Every display colour of the set is then applied to that part, so all parts receive the
        /// same colour masks. The customization is chosen by the set's own category, not by the
        /// category currently shown.
        /// </summary>
        public void SetModel(VirtualGoodSetInfo virtualGoodSetInfo)
        {
            BaseCustomization baseCustomization = GetBaseCustomization(virtualGoodSetInfo.m_modelCategory);
            VirtualGoodPart[] virtualGoodParts = virtualGoodSetInfo.m_virtualGoodParts;
            Dictionary<EColorMask, VirtualGoodColor> dictOfColors = virtualGoodSetInfo.m_displayVirtualGoodColor;

            for (int i = 0; i < virtualGoodParts.Length; i++)
            {
                string key = virtualGoodParts[i].GetElementKey(baseCustomization.m_currentModelType);
                baseCustomization.SetElement(virtualGoodParts[i].m_part, key);

                foreach (KeyValuePair<EColorMask, VirtualGoodColor> keyValuePair in dictOfColors)
                {
                    baseCustomization.SetColor(virtualGoodParts[i].m_part, keyValuePair.Key, keyValuePair.Value.m_color);
                }
            }
        }

        public void SaveModel(VirtualGoodSetInfo virtualGoodSetInfo)
        {
            Dictionary<EModelCategory, CustomSerializeInfo> modelCharacterSerializeInfo = _customizeSerialization.GetModelCharacterSerializeInfo();
            CustomSerializeInfo customSerializeInfo = modelCharacterSerializeInfo[virtualGoodSetInfo.m_modelCategory];
            VirtualGoodPart[] virtualGoodParts = virtualGoodSetInfo.m_virtualGoodParts;
            Dictionary<EColorMask, VirtualGoodColor> dictOfColors = virtualGoodSetInfo.m_displayVirtualGoodColor;
            // Element keys are picked for the model type of the category currently shown, while
            // the serialize info is picked by the set's category.
            EModelType emt = GetModelType();
            for (int i = 0; i < virtualGoodParts.Length; i++)
            {
                VirtualGoodPart virtualGoodPart = virtualGoodParts[i];
                customSerializeInfo.SetElementKey(virtualGoodPart.m_part, virtualGoodPart.GetElementKey(emt));

                foreach (KeyValuePair<EColorMask, VirtualGoodColor> keyValuePair in dictOfColors)
                {
                    customSerializeInfo.SetColor(virtualGoodPart.m_part, keyValuePair.Key, keyValuePair.Value.m_color);
                }
            }
            
            PlayerProfile playerProfile = ApplicationFactory.GetLocalPlayerProfile();
            // The whole category dictionary is saved for the profile's current character, not just
            // the changed entry.
            _customizeSerialization.SaveCustomizeInfoToProfile(playerProfile.m_currentCharacter, modelCharacterSerializeInfo, playerProfile);
            SetModel(virtualGoodSetInfo);
        }
	}   

}
