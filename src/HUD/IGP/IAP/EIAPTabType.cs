/*
 * Lists store tabs, with NONE as the zero default, then coin, power, ability and trick.
 */
using UnityEngine;

namespace Fenrivel.HUD.IGP.IAP
{    
    public enum EIAPTabType
    {
        NONE,
        COIN,
        POWER,
        ABILITY,
        TRICK
    }
}
