/*
 * Exposes the current level state to other systems: the begin and end spline points, the current
 * block, ground and obstacle masks, layer indices and the last block's category.
 */
using UnityEngine;

namespace Fenrivel.Level
{
    public interface ILevelInfo
    {
        SplinePoint m_beginCurrentSplinePoint { get; }
        SplinePoint m_endCurrentSplinePoint { get; }
        InstanceBlockInfo m_currentInstantBlockInfo { get; }

        /// <summary>
        /// These two are LayerMask bitmasks, while the int properties below are single layer
        /// indices; layer index n matches mask bit 1 &lt;&lt; n.
        /// </summary>
        LayerMask m_groundMask { get; }
        LayerMask m_obstacleMask { get; }

        int m_invincibleHelperLayerIndex { get; }
        int m_inactiveInvincibleHelperLayer { get; }
        int m_groundLayerIndex { get; }
        int m_obstacleLayerIndex { get; }
        int m_unpassableObstacleLayerIndex { get; }
        int m_itemLayerIndex { get; }
        int m_triggerEventLayerIndex { get; }

        BlockInfo.EBlockCategory m_lastInstanceBlockCategory { get; }
    }
}
