using AssemblyCSharpfirstpass;
using Fenrivel.Customization;
using Fenrivel.GoPlay.IAP;
using Fenrivel.HUD.Controls;
using Fenrivel.HUD.NewMainMenuHUD.Leaderboard;
using Fenrivel.HUD.NewMainMenuHUD.Outfitter;
using Fenrivel.IGP.IAP;
using FenrivelInputHUD.Controls;
using UnityEngine;
using UnityEngine.UI;

namespace Fenrivel.HUD.NewMainMenuHUD
{
    /// <summary>
    /// DEFAULT is 0, so an unassigned EBroostInfoHUDType field starts as DEFAULT.
    /// </summary>
    public enum EBroostInfoHUDType
    {
        DEFAULT,
        NOT_USE,
        USE,
        REWARD,
    }
}
