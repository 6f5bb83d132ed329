/*
 * Asset data for one upgrade. It holds its type, the localization keys for its name and
 * description, and one icon sprite name per level, indexed from level 1.
 */
using UnityEngine;

namespace Fenrivel.HUD
{
    public class UpgradeAndBroostInfo : ScriptableObject
    {
        public enum EUpgradeType
        {
            EUT_NONE = 0,
            EUT_ENERGY,
            EUT_SCORE,
            EUT_TRICK_TIME,
        }


        public EUpgradeType m_upgradeType;
        public string m_keyItemName;
        public string[] m_iconSpriteNames;

        public string m_descriptionKey;
    }

}
