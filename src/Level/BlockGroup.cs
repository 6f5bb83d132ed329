/*
 * Filters block GameObjects by the connection types stored in their BlockInfo components. The
 * inspector fields describe the group: its difficulty, type, category, its begin and end
 * connections, and two block lists. The two helpers walk a given list in order and return the
 * BlockInfo of each object whose begin connection, or begin and end connections, match the
 * requested types.
 */
using UnityEngine;
using System.Collections.Generic;


namespace Fenrivel.Level
{
    public class BlockGroup : MonoBehaviour
    {
        /////////////////////////////////////////////////////////////////
        // Members
        /////////////////////////////////////////////////////////////////
        public EDifficultyScore		m_difficulty			= EDifficultyScore.EASY;
        public BlockInfo.EBlockType m_blockType;
        public BlockInfo.EBlockCategory m_blockCategory;
        public BlockInfo.EConnectionType	m_begin			= BlockInfo.EConnectionType.FOREST_FLAT;
        public BlockInfo.EConnectionType	m_end			= BlockInfo.EConnectionType.FOREST_FLAT;

        public List<GameObject>		        m_blockMemberList;
        public List<GameObject>             m_lastBlockMemberList;
        
        public bool m_randomized = false;
        public int m_randomSize;

        /////////////////////////////////////////////////////////////////
        // Functions
        /////////////////////////////////////////////////////////////////
        private List<BlockInfo> CreateBlockInfoListWithBeginConnection(BlockInfo.EConnectionType beginType, List<GameObject> blockList)
        {
            // A fresh list is built on each call, so callers may change it without touching the
            // block lists.
            List<BlockInfo> myList = new List<BlockInfo>();

            foreach( GameObject blockObject in blockList )
            {
                // Each object must carry a BlockInfo component. If one does not, blockInfo is null
                // and the field access on the next line throws.
                BlockInfo blockInfo = blockObject.GetComponent(typeof(BlockInfo)) as BlockInfo;

                // Only the begin side is compared here, so blocks with any end connection are
                // kept.
                if( blockInfo.m_begin == beginType )
                {
                    myList.Add(blockInfo);
                }
            }

            return myList;
        }

        private List<BlockInfo> CreateBlockInfoListWithBeginAndEndConnection(BlockInfo.EConnectionType beginType, BlockInfo.EConnectionType endType, List<GameObject> blockList)
        {
            List<BlockInfo> myList = new List<BlockInfo>();

            foreach (GameObject blockObject in blockList)
            {
                BlockInfo blockInfo = blockObject.GetComponent(typeof(BlockInfo)) as BlockInfo;

                // Both sides must match exactly. For example, a FOREST_FLAT to HILL_UP block is
                // rejected when the end asked for is FOREST_FLAT.
                if (blockInfo.m_begin == beginType && blockInfo.m_end == endType)
                {
                    myList.Add(blockInfo);
                }
            }

            return myList;
        }
        
    }
}
