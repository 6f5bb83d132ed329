using UnityEngine;
using System.Collections.Generic;
using Fenrivel.BikePlayer;
using Fenrivel.Setting;

namespace Fenrivel.Level
{
	/// <summary>
	/// A road of blocks laid end to end from a start pose. Blocks are queued first (unspawned)
	/// and placed one per Update, at most m_maximumNumOfInstanceBlocks at a time. Each placed
	/// block adds its Point nodes to the road spline, its SafeLoc nodes (or its Points, when the
	/// counts differ) to the safe spline and its Coin marks to the unused coin points, so a
	/// spline node index maps to a block by counting Points. A junction also adds the nodes of
	/// its first branch, marked as altered, until a branch is chosen.
	/// </summary>
	public class BlockPath
	{
		public const int DEFAULT_MAXIMUM_NUM_OF_INSTANCE_BLOCKS = 12;
		private const float ALTERNATIVE_NODE_WIDTH = 2.0f;

		public RoadSpline m_roadSpline = new RoadSpline();
		public RoadSpline m_safeRoadSpline = new RoadSpline();
		public RoadSpline m_coinSpline = new RoadSpline();
		public List<Vector3> m_unusedCoinPoints = new List<Vector3>();
		public int m_coinCount = 0;
		public List<InstanceBlockInfo> m_blockInstanceList = new List<InstanceBlockInfo>();
		public List<List<Transform>> m_alternativePointsList = new List<List<Transform>>();
		public BlockPath m_parentPath;
		public bool m_active = false;
		public bool m_useForAutoPlayer = false;
		public int m_maximumNumOfInstanceBlocks = DEFAULT_MAXIMUM_NUM_OF_INSTANCE_BLOCKS;
		public float m_distanceSinceLastObstacle = 0.0f;

		/// <summary>
		/// Set when a queued trick block was dropped, cleared when a trick group is added.
		/// </summary>
		public bool m_needToSpawnTrickBlock { get; private set; }
		public bool m_checkPointModeEnabled { get; private set; }

		private BlockPathPoolDecorator _pool;
		private GraphicsSetting _graphicsSetting;
		private List<PrefabBlockInfo> _unspawnedBlocks = new List<PrefabBlockInfo>();
		private Vector3 _startPosition;
		private Quaternion _startRotation;
		private Vector3 _nextPosition;
		private Quaternion _nextRotation;
		private List<PrefabBlockInfo> _checkPointBlocks = new List<PrefabBlockInfo>();
		private Vector3 _checkPointPosition;
		private Quaternion _checkPointRotation;

		public BlockPath(BlockPathPoolDecorator pool, GraphicsSetting graphicsSetting)
			: this(pool, Vector3.zero, Quaternion.identity, graphicsSetting)
		{
		}

		public BlockPath(BlockPathPoolDecorator pool, Transform startTransform, GraphicsSetting graphicsSetting)
			: this(pool, startTransform.position, startTransform.rotation, graphicsSetting)
		{
		}

		BlockPath(BlockPathPoolDecorator pool, Vector3 startPosition, Quaternion startRotation, GraphicsSetting graphicsSetting)
		{
			_pool = pool;
			_graphicsSetting = graphicsSetting;
			_startPosition = startPosition;
			_startRotation = startRotation;
			Reset();
		}

		public int m_activatedBlockCount
		{
			get { return m_blockInstanceList.Count; }
		}

		public InstanceBlockInfo m_firstInstanceBlock
		{
			get { return GetBlockInstance(0); }
		}

		public InstanceBlockInfo m_lastInstanceBlock
		{
			get { return GetBlockInstance(m_blockInstanceList.Count - 1); }
		}

		public int GetTotalBlockCountBothActiveAndInactive()
		{
			return m_blockInstanceList.Count + _unspawnedBlocks.Count;
		}

		/// <summary>
		/// The block the next one must connect to; an empty branch continues its parent path.
		/// </summary>
		public PrefabBlockInfo GetLastPrefabBlockInfo()
		{
			PrefabBlockInfo last = GetOwnLastPrefabBlockInfo();
			if(last == null && m_parentPath != null)
			{
				return m_parentPath.GetLastPrefabBlockInfo();
			}
			return last;
		}

		public bool IsLastBlockAlternativePath()
		{
			PrefabBlockInfo last = GetOwnLastPrefabBlockInfo();
			return last != null && last.m_blockType == BlockInfo.EBlockType.JUNCTION;
		}

		public InstanceBlockInfo GetBlockInstance(int index)
		{
			return (index >= 0 && index < m_blockInstanceList.Count) ? m_blockInstanceList[index] : null;
		}

		/// <summary>
		/// -1 before the first node, the block count past the last block's nodes.
		/// </summary>
		public int GetBlockIndexFromPointIndex(int pointIndex)
		{
			if(pointIndex < 0)
			{
				return -1;
			}
			for(int i = 0; i < m_blockInstanceList.Count; ++i)
			{
				pointIndex -= m_blockInstanceList[i].m_points.Count;
				if(pointIndex < 0)
				{
					return i;
				}
			}
			return m_blockInstanceList.Count;
		}

		/// <summary>
		/// The block of the node, clamped to the first and last block.
		/// </summary>
		public InstanceBlockInfo GetBlockFromPointIndex(int pointIndex)
		{
			int index = Mathf.Clamp(GetBlockIndexFromPointIndex(pointIndex), 0, m_blockInstanceList.Count - 1);
			return GetBlockInstance(index);
		}

		public SplinePoint GetSplinePoint(int pointIndex)
		{
			if(pointIndex >= 0)
			{
				foreach(InstanceBlockInfo block in m_blockInstanceList)
				{
					if(pointIndex < block.m_points.Count)
					{
						return block.m_points[pointIndex].GetComponent(typeof(SplinePoint)) as SplinePoint;
					}
					pointIndex -= block.m_points.Count;
				}
			}
			return null;
		}

		public void AddNewGroupBlock(PrefabBlockGroupInfo prefabBlockGroupInfo)
		{
			foreach(PrefabBlockInfo prefabBlockInfo in prefabBlockGroupInfo.m_blockList)
			{
				AddNewBlock(prefabBlockInfo, true);
			}
			if(prefabBlockGroupInfo.m_blockType == BlockInfo.EBlockType.TRICK)
			{
				m_needToSpawnTrickBlock = false;
			}
		}

		/// <summary>
		/// Queues a block; its length counts toward the distance since the last obstacle if asked.
		/// </summary>
		public void AddNewBlock(PrefabBlockInfo prefabBlockInfo, bool countForObstacleDistance)
		{
			_unspawnedBlocks.Add(prefabBlockInfo);
			if(countForObstacleDistance)
			{
				m_distanceSinceLastObstacle += prefabBlockInfo.m_length;
			}
		}

		/// <summary>
		/// Appends a block already placed (by this path or by a branch being merged into it).
		/// </summary>
		public void AddNewBlock(InstanceBlockInfo instanceBlockInfo)
		{
			m_blockInstanceList.Add(instanceBlockInfo);
			bool useSafePoints = instanceBlockInfo.m_safePoints.Count == instanceBlockInfo.m_points.Count;
			for(int i = 0; i < instanceBlockInfo.m_points.Count; ++i)
			{
				SplinePoint splinePoint = instanceBlockInfo.m_points[i].GetComponent(typeof(SplinePoint)) as SplinePoint;
				float width = splinePoint != null ? splinePoint.m_width : ALTERNATIVE_NODE_WIDTH;
				m_roadSpline.AddPointWithWidth(instanceBlockInfo.m_points[i].position, width);
				m_safeRoadSpline.AddPointWithWidth((useSafePoints ? instanceBlockInfo.m_safePoints[i] : instanceBlockInfo.m_points[i]).position, width);
			}
			List<Transform> ends = instanceBlockInfo.GetEndTransformList();
			if(ends.Count > 0)
			{
				_nextPosition = ends[0].position;
				_nextRotation = ends[0].rotation;
			}
		}

		public void OnSpawnObstacleBlock(float distanceOffset)
		{
			m_distanceSinceLastObstacle = -distanceOffset;
		}

		/// <summary>
		/// Places every queued block now, as far as the maximum allows.
		/// </summary>
		public void OnFinishInitialized()
		{
			while(_unspawnedBlocks.Count > 0 && m_blockInstanceList.Count < m_maximumNumOfInstanceBlocks)
			{
				SpawnNextBlock();
			}
		}

		public void Update()
		{
			if(m_active && _unspawnedBlocks.Count > 0 && m_blockInstanceList.Count < m_maximumNumOfInstanceBlocks)
			{
				SpawnNextBlock();
			}
		}

		public void RemoveFirstBlock()
		{
			InstanceBlockInfo first = m_firstInstanceBlock;
			if(first != null)
			{
				m_blockInstanceList.RemoveAt(0);
				for(int i = 0; i < first.m_points.Count && m_roadSpline.m_nodeCount > 0; ++i)
				{
					m_roadSpline.Remove(0);
					m_safeRoadSpline.Remove(0);
				}
				_pool.Despawn(first);
			}
		}

		/// <summary>
		/// Drops the last queued block, or else takes the last placed block away.
		/// </summary>
		public void RemoveLastBlock()
		{
			if(_unspawnedBlocks.Count > 0)
			{
				_unspawnedBlocks.RemoveAt(_unspawnedBlocks.Count - 1);
				return;
			}
			InstanceBlockInfo last = m_lastInstanceBlock;
			if(last != null)
			{
				m_blockInstanceList.RemoveAt(m_blockInstanceList.Count - 1);
				ClearNodesAfterAlterPathSelected();
				m_alternativePointsList.Clear();
				for(int i = 0; i < last.m_points.Count && m_roadSpline.m_nodeCount > 0; ++i)
				{
					m_roadSpline.Remove(m_roadSpline.m_nodeCount - 1);
					m_safeRoadSpline.Remove(m_safeRoadSpline.m_nodeCount - 1);
				}
				_nextPosition = last.m_beginTransform.position;
				_nextRotation = last.m_beginTransform.rotation;
				_pool.Despawn(last);
			}
		}

		public void RemoveBlocksTillAlternativePath()
		{
			ClearAllUnspawnedBlocks();
			while(m_lastInstanceBlock != null && !m_lastInstanceBlock.IsJunction())
			{
				RemoveLastBlock();
			}
		}

		public void ClearAllUnspawnedBlocks()
		{
			if(_unspawnedBlocks.Exists(b => b.m_blockType == BlockInfo.EBlockType.TRICK))
			{
				m_needToSpawnTrickBlock = true;
			}
			_unspawnedBlocks.Clear();
		}

		/// <summary>
		/// Empties the path; the instances go back to the pool only if asked (a merged branch
		/// hands them to the main path instead).
		/// </summary>
		public void ClearBlockList(bool despawnInstances)
		{
			if(despawnInstances)
			{
				foreach(InstanceBlockInfo block in m_blockInstanceList)
				{
					_pool.Despawn(block);
				}
			}
			m_blockInstanceList.Clear();
			_unspawnedBlocks.Clear();
			m_alternativePointsList.Clear();
			m_roadSpline.Clear();
			m_safeRoadSpline.Clear();
		}

		public void ClearNodesAfterAlterPathSelected()
		{
			m_roadSpline.ClearAllAlteredNodes();
			m_safeRoadSpline.ClearAllAlteredNodes();
		}

		public void Reset()
		{
			ClearBlockList(true);
			_nextPosition = _startPosition;
			_nextRotation = _startRotation;
			m_distanceSinceLastObstacle = 0.0f;
			m_needToSpawnTrickBlock = false;
			m_coinCount = 0;
			m_coinSpline.Clear();
			m_unusedCoinPoints.Clear();
			EndCheckPointMode();
		}

		/// <summary>
		/// Rebuilds the road from the beginning of the block holding the node: the safe group
		/// replaces every block.
		/// </summary>
		public void ReconstructPathStartWithSafeBlocks(PrefabBlockGroupInfo safeBlockGroupInfo, int pointIndex)
		{
			InstanceBlockInfo block = GetBlockFromPointIndex(pointIndex);
			Transform begin = block != null ? block.m_beginTransform : null;
			RebuildFrom(begin != null ? begin.position : _nextPosition, begin != null ? begin.rotation : _nextRotation,
			            new List<PrefabBlockInfo>(safeBlockGroupInfo.m_blockList));
		}

		/// <summary>
		/// Rebuilds the road from its first block as the safe group followed by the junction the
		/// path ended in, so that the branches can be made again.
		/// </summary>
		public void ReconstructAlternativePathStartWithSafeBlocks(PrefabBlockGroupInfo safeBlockGroupInfo)
		{
			List<PrefabBlockInfo> blocks = new List<PrefabBlockInfo>(safeBlockGroupInfo.m_blockList);
			PrefabBlockInfo junction = GetOwnLastPrefabBlockInfo();
			if(junction != null)
			{
				blocks.Add(junction);
			}
			Transform begin = m_firstInstanceBlock != null ? m_firstInstanceBlock.m_beginTransform : null;
			RebuildFrom(begin != null ? begin.position : _nextPosition, begin != null ? begin.rotation : _nextRotation, blocks);
		}

		/// <summary>
		/// Remembers the blocks from the first one on and where they begin, to rebuild them on a
		/// retry.
		/// </summary>
		public void StartCheckPointMode()
		{
			m_checkPointModeEnabled = true;
			_checkPointBlocks.Clear();
			foreach(InstanceBlockInfo block in m_blockInstanceList)
			{
				_checkPointBlocks.Add(block.m_prefabBlockInfo);
			}
			_checkPointBlocks.AddRange(_unspawnedBlocks);
			Transform begin = m_firstInstanceBlock != null ? m_firstInstanceBlock.m_beginTransform : null;
			_checkPointPosition = begin != null ? begin.position : _nextPosition;
			_checkPointRotation = begin != null ? begin.rotation : _nextRotation;
		}

		public void EndCheckPointMode()
		{
			m_checkPointModeEnabled = false;
			_checkPointBlocks.Clear();
		}

		public void ReconstructPathWithCheckPointBlocks()
		{
			RebuildFrom(_checkPointPosition, _checkPointRotation, new List<PrefabBlockInfo>(_checkPointBlocks));
		}

		PrefabBlockInfo GetOwnLastPrefabBlockInfo()
		{
			if(_unspawnedBlocks.Count > 0)
			{
				return _unspawnedBlocks[_unspawnedBlocks.Count - 1];
			}
			return m_lastInstanceBlock != null ? m_lastInstanceBlock.m_prefabBlockInfo : null;
		}

		void RebuildFrom(Vector3 position, Quaternion rotation, List<PrefabBlockInfo> blocks)
		{
			ClearAllUnspawnedBlocks();
			ClearBlockList(true);
			_nextPosition = position;
			_nextRotation = rotation;
			foreach(PrefabBlockInfo prefabBlockInfo in blocks)
			{
				AddNewBlock(prefabBlockInfo, false);
			}
			OnFinishInitialized();
		}

		/// <summary>
		/// Places the first queued block so that its BeginPosition lies on the path's next pose.
		/// </summary>
		void SpawnNextBlock()
		{
			PrefabBlockInfo prefabBlockInfo = _unspawnedBlocks[0];
			_unspawnedBlocks.RemoveAt(0);

			Transform prefabBegin = prefabBlockInfo.m_prefab.transform.FindChild(BlockInfo.START_POSITION_OBJECT_NAME);
			Quaternion rotation = _nextRotation;
			Vector3 position = _nextPosition;
			if(prefabBegin != null)
			{
				rotation = _nextRotation * Quaternion.Inverse(prefabBegin.localRotation);
				position = _nextPosition - rotation * prefabBegin.localPosition;
			}

			GameObject instance = _pool.Spawn(prefabBlockInfo, position, rotation);
			InstanceBlockInfo block = new InstanceBlockInfo(prefabBlockInfo, instance);
			block.m_blockInfo.AdjustGameObjectPoints();
			block.m_blockInfo.EnablePerformanceObject(_graphicsSetting.m_currentGraphicLevel);
			foreach(Transform coinPoint in block.m_coinPoints)
			{
				m_unusedCoinPoints.Add(coinPoint.position);
			}
			AddNewBlock(block);

			if(block.IsJunction())
			{
				m_alternativePointsList = block.GetBranchPointsList();
				if(m_alternativePointsList.Count > 0)
				{
					foreach(Transform point in m_alternativePointsList[0])
					{
						m_roadSpline.AddPointWithWidth(point.position, ALTERNATIVE_NODE_WIDTH, true);
						m_safeRoadSpline.AddPointWithWidth(point.position, ALTERNATIVE_NODE_WIDTH, true);
					}
				}
			}
		}
	}
}
