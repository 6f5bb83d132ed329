/*
 * Lists kinds of virtual goods, with MODEL as zero and the default.
 */
using UnityEngine;

namespace Fenrivel.IGP.VirtualEconomic
{
    public enum EVirtualGoodType
    {
        MODEL,
        COLOR,
        SLOT,
        POWER,
        ABILITY,
    }
}
