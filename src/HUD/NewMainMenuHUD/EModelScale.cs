/*
 * Chooses between a normal and a big model scale; NORMAL is zero, so an unset field means normal
 * size.
 */
using Fenrivel;
using Fenrivel.Customization;
using Fenrivel.HUD.NewMainMenuHUD.Outfitter;
using Fenrivel.IGP.IAP;
using Fenrivel.IGP.VirtualEconomic;
using Fenrivel.Utility;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Fenrivel.HUD.NewMainMenuHUD
{
    public enum EModelScale
    {
        NORMAL,
        BIG
    }
}
