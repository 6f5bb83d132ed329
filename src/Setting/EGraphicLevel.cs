/*
 * Lists graphics quality levels, from LOW (zero and the default) to HIGH.
 */
using UnityEngine;

namespace Fenrivel.Setting
{
    public enum EGraphicLevel
    {
        LOW,
        MEDIUM,
        HIGH
    }
}
