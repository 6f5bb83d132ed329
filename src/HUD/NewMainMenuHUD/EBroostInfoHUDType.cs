/*
 * Lists the modes DEFAULT, NOT_USE, USE and REWARD; DEFAULT is zero and so the value of an unset
 * field.
 */
using Fenrivel.Customization;
using Fenrivel.HUD.NewMainMenuHUD.Outfitter;
using Fenrivel.IGP.IAP;
using UnityEngine;

namespace Fenrivel.HUD.NewMainMenuHUD
{
    public enum EBroostInfoHUDType
    {
        DEFAULT,
        NOT_USE,
        USE,
        REWARD,
    }
}
