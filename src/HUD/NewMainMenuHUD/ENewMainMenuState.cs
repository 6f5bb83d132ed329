/*
 * Lists main menu screens. NONE is zero and the default, and the four TRICKSHOP states follow in
 * order, so the trick shop screens hold values 5 to 8.
 */
using Fenrivel.HUD.NewMainMenuHUD.Outfitter;
using Fenrivel.IGP.IAP;
using Fenrivel.IGP.VirtualEconomic;
using Fenrivel.Online;
using UnityEngine;

namespace Fenrivel.HUD.NewMainMenuHUD
{
    public enum ENewMainMenuState
    {
        NONE,
        LEADERBOARD,
        UPGRADE,
        OUTFITSHOP,
        PROFILE,
        TRICKSHOP,
        TRICKSHOP_INVENTORY,
        TRICKSHOP_CHOOSE_DECK,
        TRICKSHOP_LEARN_CARD,
    }
}
