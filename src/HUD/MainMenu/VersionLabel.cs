/*
 * On Start, sets the label to the game config's version name, the translated word for "Version",
 * and the bundle version loaded from resources, in that order.
 */
using Fenrivel.Config;
using Fenrivel.Factory;
using UnityEngine;
using Fenrivel.Version;
using Fenrivel.GameLocalization;
using Fenrivel;

namespace Fenrivel.HUD.MainMenu
{
    public class VersionLabel : MonoBehaviour
    {
        [SerializeField]
        UILabel _versionLabel;

        void Start()
        {
            GameConfig gameConfig = ApplicationFactory.GetGameConfig();
            // The placeholders reorder the arguments: with name N, translation T and bundle
            // version B, the text becomes "N T B".
            string versionText = string.Format("{1} {0} {2}", GameLocalizationManager.GetTranslateText("Version"), gameConfig.m_versionName, BundleVersion.LoadBundleVersionFromResources().m_version);
            _versionLabel.text = versionText;
        }
    }
}
