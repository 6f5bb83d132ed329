/*
 * Lists widget group pivots; CENTER_HORIZON is the only member and so also the default.
 */
using UnityEngine;

namespace Fenrivel.HUD
{
    public enum EWidgetGroupPivot
    {
        CENTER_HORIZON
    }
}
