using UnityEngine;

namespace Fenrivel.Level
{
	/// <summary>
	/// What the level needs to know of a block prefab before placing it: its BlockInfo values and
	/// its length from BeginPosition to EndPosition.
	/// </summary>
	public class PrefabBlockInfo
	{
		public GameObject m_prefab;
		public BlockInfo.EBlockCategory m_blockCategory;
		public BlockInfo.EBlockType m_blockType;
		public EDifficultyScore m_difficultyScore;
		public BlockInfo.EConnectionType m_begin;
		public BlockInfo.EConnectionType m_end;
		public float m_length;

		public PrefabBlockInfo(GameObject prefab, BlockInfo blockInfo)
		{
			m_prefab = prefab;
			m_blockCategory = blockInfo.m_blockCategory;
			m_blockType = blockInfo.m_blockType;
			m_difficultyScore = blockInfo.m_difficulty;
			m_begin = blockInfo.m_begin;
			m_end = blockInfo.m_end;

			Transform begin = prefab.transform.FindChild(BlockInfo.START_POSITION_OBJECT_NAME);
			Transform end = prefab.transform.FindChild(BlockInfo.END_POSITION_OBJECT_NAME);
			if(begin != null && end != null)
			{
				m_length = Vector3.Distance(begin.localPosition, end.localPosition);
			}
		}
	}
}
