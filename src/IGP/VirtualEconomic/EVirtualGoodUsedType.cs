/*
 * Tells whether a virtual good is kept or used up; NONCONSUMEABLE is zero.
 */
using UnityEngine;

namespace Fenrivel.IGP.VirtualEconomic
{
    public enum EVirtualGoodUsedType
    {
        NONCONSUMEABLE,
        CONSUMEABLE
    }
}
