/*
 * Changes the character's model gender and remaps its stored customization to the new model type,
 * using the asset collection passed in. It relies on state from the base class: the model type,
 * the part-to-element dictionary, and the HasMask and SetColor helpers.
 */
using System;
using UnityEngine;
using JsonFx.Json;

namespace Fenrivel.Customization
{
    public class CharacterSerializeInfo : CustomSerializeInfo
    {
        public CharacterSerializeInfo(string character, EModelType modelType) : base(character, modelType)
        {
        }

        public void ChangeGender(EModelGender gender, CustomizeAssetCollection ca)
        {
            // Only a real change of gender goes on; the same gender or any other value returns
            // with parts and colors untouched.
            switch (gender)
            {
            case EModelGender.FEMALE:
                if (this._modelType != EModelType.FEMALE)
                {
                    this._modelType = EModelType.FEMALE;
                }
                else
                {
                    return;
                }
                break;
            case EModelGender.MALE:
                if (this._modelType != EModelType.MALE)
                {
                    this._modelType = EModelType.MALE;
                }
                else
                {
                    return;
                }
                break;
            default:
                return;
            }
            Array allPartType = Enum.GetValues(typeof(EPart)) as EPart[];
            Array allColorType = Enum.GetValues(typeof(EColorMask)) as EColorMask[];
            for (int i = 0; i < allPartType.Length; i++)
            {
                EPart part = (EPart)allPartType.GetValue(i);
                // Parts with no stored element are skipped, so only parts already chosen get
                // remapped.
                if (!this._elementDict.ContainsKey(part))
                {
                    continue;
                }
                string eId = this._elementDict[part];
                PartCustomElement element = ca.m_customElementDict[eId];
                NewPartInfo info = ca.m_newPartInfoDict[element.m_partId];

                string nId;
                // The old element's part id leads to its part info, which gives that part's
                // element for the new model type; its id replaces the stored one.
                PartCustomElement element2 = info.GetPartCustomElement(this._modelType);
                nId = element2.m_id;
                this._elementDict[part] = nId;
                for (int j = 0; j < allColorType.Length; j++)
                {
                    EColorMask type = (EColorMask)allColorType.GetValue(j);
                    // A default free color is set only where the new element supports the mask and
                    // no mask is set yet, so existing colors are kept.
                    if (type != EColorMask.NONE
                        && element2.HasColorMask(type)
                        && this.HasMask(part, type) == false)
                    {
                        this.SetColor(part, type, ca.m_defaultFreeColorInfo[type].m_color);
                    }
                }
            }
        }
    }
}
