/*
 * Tells whether a set holds bikes or outfits, with NONE as the zero default.
 */
using Fenrivel.Customization;
using Fenrivel.HUD.NewMainMenuHUD.Outfitter;
using UnityEngine;

namespace Fenrivel.HUD.IGP.VirtualEconomic.Tab
{
    public enum ESetType
    {
        NONE,
        BIKE_SET,
        OUTFIT_SET
    }
}
