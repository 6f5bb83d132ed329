using UnityEngine;

namespace Fenrivel.HUD.NewMainMenuHUD
{
    /// <summary>
    /// BROOSTER is 0, so it is the default for an unset field.
    /// </summary>
    public enum EUpgradeAndBroosterInfoState
    {
        BROOSTER,
        UPGRADE,
        WATCH_AD,
    }
}
