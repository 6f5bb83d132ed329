/*
 * Keeps the bike and character preview models in step with the customization screen. Initialize
 * runs once: it applies the player profile's skin, sets the starting category, subscribes to the
 * category and gender buttons and to the color, outfit part and outfit set events of the HUD data,
 * and shows the model for that category. Color and outfit events change whichever model the
 * current category selects, and reapply stored colors after an element swap. Category and gender
 * changes load serialize info into the models and raise me_onModelChange with the resulting model
 * type; a gender change also saves to the local player profile.
 */
using UnityEngine;
using Fenrivel.Customization;
using System;
using System.Collections.Generic;

namespace Fenrivel.HUD.IGP.VirtualEconomic
{
	public class ModelPanel : MonoBehaviour {
		[SerializeField]
		BikeCustomization		_bikeCustomization;
		[SerializeField]
		CharacterCustomization	_characterCustomization;
		[SerializeField]
		ModelCategoryButton		_modelCategoryButton;
		[SerializeField]
		GenderDragButton		_genderDragButton;
		[SerializeField]
		GameObject 				_genderPanel;

		/// <summary>
		/// Set by the first Initialize and read by every handler below, so none of these events
		/// should arrive before Initialize has run.
		/// </summary>
		CustomizeSerialization _customizationSerialization;
		CustomizationHUDData _customizationHUDData;
		CustomizeAssetCollection _customizeAssetCollection;
		BikePlayer.Profile.PlayerProfile _playerProfile;

		
		public event Action<EModelType> me_onModelChange;
		public EModelGender m_humanoidModelGender {
			get {
				return _genderDragButton.m_currentModelGender;
			}
		}
		public BikeCustomization m_bikeCustomization {
			get {
				return _bikeCustomization;
			}
		}
		public CharacterCustomization m_characterCustomization {
			get {
				return _characterCustomization;
			}
		}
		/// <summary>
		/// Picks the model that color and outfit events act on, going by the category button; any
		/// category other than HUMANOID or BIKE gives null.
		/// </summary>
		public BaseCustomization m_currentBaseCustomization {
			get {
				if (m_currentModelCategory == EModelCategory.HUMANOID) {
					return _characterCustomization;
				} else if (m_currentModelCategory == EModelCategory.BIKE) {
					return _bikeCustomization;
				}
				return null;
			}
		}
		public EModelType m_currentModelType {
			get {
				if (m_currentModelCategory == EModelCategory.BIKE) {
					return EModelType.BIKE;
				} else if (m_currentModelCategory == EModelCategory.HUMANOID) {

					// MALE, and any other gender or category, gives MALE, so this never returns an
					// unset type.
					if (_genderDragButton.m_currentModelGender == EModelGender.MALE) {
						return EModelType.MALE;
					} else if (_genderDragButton.m_currentModelGender == EModelGender.FEMALE) {
						return EModelType.FEMALE;
					} else {
						return EModelType.MALE;
					}
				} else {
					return EModelType.MALE;
				}
			}
		}
		public EModelCategory m_currentModelCategory {
			get {
				return _modelCategoryButton.m_currentModelCategory;
			}
		}

		/// <summary>
		/// Cleared in Awake and set by the first Initialize, so later calls do nothing instead of
		/// subscribing each handler a second time and applying every event twice.
		/// </summary>
		bool _initialize;
		void Awake() {
			_initialize = false;
		}
		public void Initialize(CustomizationHUDData customizationHUDData, BikePlayer.Profile.PlayerProfile playerProfile, CustomizeSerialization customizationSerialization, CustomizeAssetCollection customizeAssetCollection, EModelCategory modelCategory) {
			if (_initialize == false) {
				_playerProfile				= playerProfile;
				_customizationSerialization = customizationSerialization;
				// The profile skin goes onto the models first; the gender handed to the gender
				// button at the end is read from the character model after this.
				_customizationSerialization.SetSkinToCurrentCharacterInPlayerProfile(_playerProfile);

				_customizeAssetCollection	= customizeAssetCollection;
                _customizationHUDData = customizationHUDData;
				// The category goes into the button before UpdateShowModel below, because
				// m_currentModelCategory reads it back from the button.
				_modelCategoryButton.m_currentModelCategory = modelCategory;
				_modelCategoryButton.me_onModelCategoryChange += OnModelCategoryChange;
				_genderDragButton.me_onModelGenderChange	+= OnModelGenderChange;

                _customizationHUDData.me_onColorChanged += OnColorChanged;
                _customizationHUDData.me_onOutfitPartSelect += OnOutfitPartSelect;
                _customizationHUDData.me_onOutfitSetSelect += OnOutfitSetSelect;

				UpdateShowModel(m_currentModelCategory);
				_initialize = true;
				Debug.LogFormat("1111111111 Gender = {0}", _characterCustomization.m_currentGender);
				_genderDragButton.Initialize(_characterCustomization.m_currentGender);
			}
		}

		public Dictionary<EModelCategory, CustomSerializeInfo> GetCharacterModelSerializeInfo() {
			return _customizationSerialization.GetModelCharacterSerializeInfo();
		}
        public bool IsBikePart(EPart part) {
            return _customizeAssetCollection.IsBikePart(part);
        }
        public bool IsHumanoidPart(EPart part) {
            return _customizeAssetCollection.IsHumanoidPart(part);
        }
		/// <summary>
		/// Only usable colors are applied; modelType is not consulted, and the target is whichever
		/// model the current category selects.
		/// </summary>
		void OnColorChanged(EModelType modelType, EPart part, EColorMask mask, Fenrivel.IGP.VirtualEconomic.VirtualGoodColor colorGood) {
		    if (colorGood.m_canUsed) {
                m_currentBaseCustomization.SetColor(part, mask, colorGood.m_color);
            }
        }
        /// <summary>
        /// For each part of the set, swaps in the element for this model type, then reapplies each
        /// color mask that the new element has and that the current serialize info stores for that
        /// part; a set of 2 parts with 3 masks each makes up to 6 SetColor calls.
        /// </summary>
        void OnOutfitSetSelect(EModelType modelType, Fenrivel.IGP.VirtualEconomic.VirtualGoodSetInfo vgsi) {
            Fenrivel.IGP.VirtualEconomic.VirtualGoodPart[] rawParts	= vgsi.m_virtualGoodParts;
            BaseCustomization baseCustomization						= m_currentBaseCustomization;
            CustomSerializeInfo customInfo							= _customizationHUDData.m_currentSerializeInfo;

            // Enum.GetValues returns an array of the enum's own type, so the as-cast yields every
            // EColorMask value.
            EColorMask[] colorMasks = Enum.GetValues(typeof(EColorMask)) as EColorMask[];
            for (int i = 0; i < rawParts.Length; ++i) {
		        string id = rawParts[i].GetElementKey(modelType);
		        EPart part = rawParts[i].m_part;
		        baseCustomization.SetElement(part, id);
                for (int j = 0; j < colorMasks.Length; ++j) {
                    Color32 color;
                    if (baseCustomization.HasMask(part, colorMasks[j]) && customInfo.TryGetColor(part, colorMasks[j], out color)) {
                        baseCustomization.SetColor(part, colorMasks[j], color);
                    }
                }
            }
        }

        /// <summary>
        /// Does the same element swap and color reapply as a set does, but for one part, and only
        /// when the good is usable.
        /// </summary>
        void OnOutfitPartSelect(EModelType modelType, EPart part, Fenrivel.IGP.VirtualEconomic.VirtualGoodPart virtualGood) {
            if (virtualGood.m_canUsed) {
                BaseCustomization baseCustomization                             = m_currentBaseCustomization;
                baseCustomization.SetElement(part, virtualGood.GetElementKey(modelType));
                CustomSerializeInfo customInfo = _customizationHUDData.m_currentSerializeInfo;

                EColorMask[] colorMasks = Enum.GetValues(typeof(EColorMask)) as EColorMask[];
                for (int i = 0; i < colorMasks.Length; ++i) {
                    Color32 color;
                    if (baseCustomization.HasMask(part, colorMasks[i]) && customInfo.TryGetColor(part, colorMasks[i], out color)) {
                        baseCustomization.SetColor(part, colorMasks[i], color);
                    }
                }
            }
        }

		/// <summary>
		/// The current serialize info is written into the model before the visible model switches;
		/// the type sent to listeners is read from the category and gender buttons, not from the
		/// argument.
		/// </summary>
		void OnModelCategoryChange(EModelCategory modelCategory) {
            AssignCustomSerializeInfoToModelSkin(_customizationHUDData.m_currentSerializeInfo);
			UpdateShowModel(modelCategory);

			if (me_onModelChange != null) {
				me_onModelChange(m_currentModelType);
			}
		}
		void OnModelGenderChange(EModelGender modelGender) {
			m_characterCustomization.ChangeGender(modelGender);

			if (me_onModelChange != null) {
				me_onModelChange(m_currentModelType);
			}

            // Reloads the used, not the current, serialize info of the current category into the
            // model, then saves all used info to the local profile from ApplicationFactory rather
            // than to the profile given to Initialize.
            CustomSerializeInfo serializeInfo = _customizationHUDData.m_usedSerializeInfo[m_currentModelCategory];
			AssignCustomSerializeInfoToModelSkin(serializeInfo);
			BikePlayer.Profile.PlayerProfile localPlayerProfile = Fenrivel.Factory.ApplicationFactory.GetLocalPlayerProfile();

			_customizationSerialization.SaveCustomizeInfoToProfile(localPlayerProfile.m_currentCharacter, _customizationHUDData.m_usedSerializeInfo, localPlayerProfile);
		}

		/// <summary>
		/// HUMANOID shows the gender panel and the character, BIKE shows the bike, and any other
		/// category hides all three.
		/// </summary>
		void UpdateShowModel(EModelCategory modelCategory) {
			_genderPanel.gameObject.SetActive(modelCategory == EModelCategory.HUMANOID);
			_bikeCustomization.gameObject.SetActive(modelCategory == EModelCategory.BIKE);
			_characterCustomization.gameObject.SetActive(modelCategory == EModelCategory.HUMANOID);
		}

		
		//Main function: Assign from character in profile to data
		public void AssignPlayerProfileToModelSkin(BikePlayer.Profile.PlayerProfile playerProfile) {
			// Reads the passed profile, so the profile given by the caller is the one applied.
			_customizationSerialization.SetSkinToCurrentCharacterInPlayerProfile(playerProfile);
			// Keeps the gender button in step with the gender that the profile skin left on the
			// character model.
			_genderDragButton.m_currentModelGender = _characterCustomization.m_currentGender;
		}
		
		//Main function: Read the data and write to model
		public void AssignCustomSerializeInfoToModelSkin(CustomSerializeInfo customSerializeInfo) {
			// Routes by m_modelType: BIKE data goes to the bike model, MALE or FEMALE data to the
			// character, and any other type is ignored.
			if (customSerializeInfo.m_modelType == EModelType.BIKE) {
				_bikeCustomization.ReadCustomSerializeInfo(customSerializeInfo);
			} else if (customSerializeInfo.m_modelType == EModelType.FEMALE || customSerializeInfo.m_modelType == EModelType.MALE) {
				_characterCustomization.ReadCustomSerializeInfo(customSerializeInfo);
			}
		}

		void OnDestroy() {
			me_onModelChange = null;
		}
	}
}
