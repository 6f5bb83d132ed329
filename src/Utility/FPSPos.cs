/*
 * Picks the screen corner for an FPS display; TopLeft is zero.
 */
using UnityEngine;

namespace Fenrivel.Utility
{
    public enum FPSPos
    {
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    }
}
