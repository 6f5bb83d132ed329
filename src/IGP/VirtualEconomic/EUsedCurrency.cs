/*
 * Tells whether a price is paid in virtual or real currency; VIRTUAL_CURRENCY is zero.
 */
using UnityEngine;

namespace Fenrivel.IGP.VirtualEconomic
{
    public enum EUsedCurrency
    {
        VIRTUAL_CURRENCY,
        REAL_CURRENCY,
    }
}
