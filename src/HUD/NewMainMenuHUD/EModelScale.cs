using Fenrivel;
using Fenrivel.Customization;
using Fenrivel.Game;
using Fenrivel.HUD.Controls;
using Fenrivel.HUD.NewMainMenuHUD.Leaderboard;
using Fenrivel.HUD.NewMainMenuHUD.Outfitter;
using Fenrivel.HUD.Online.ProfileInfoWidget;
using Fenrivel.HUD.TrickShop;
using Fenrivel.IGP.IAP;
using Fenrivel.IGP.VirtualEconomic;
using Fenrivel.IGP.VirtualEconomic.Goods;
using Fenrivel.IGP.VirtualEconomic.Goods.Models;
using Fenrivel.MetaData;
using Fenrivel.Framework.Online;
using Fenrivel.Utility;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Fenrivel.HUD.NewMainMenuHUD
{
    /// <summary>
    /// NORMAL is 0 and therefore the default, and BIG is 1. Inserting a member before BIG changes
    /// its value.
    /// </summary>
    public enum EModelScale
    {
        NORMAL,
        BIG
    }
}
