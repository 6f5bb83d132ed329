/*
 * Wraps one spawned block: the constructor copies category, type and difficulty from the
 * instance's BlockInfo and sorts the instance's direct children by name prefix into a begin mark,
 * end marks, road points, pickup locations, and obstacle and board marks. A junction's branch
 * points are not stored; they are read on each call from the children of every end mark. Activate
 * and Deactivate only flip the BlockInfo's activated flag, and BlockPathPoolDecorator.Despawn
 * calls Deactivate before resetting the block and returning it to the pool.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Fenrivel.Level
{
	/// <summary>
	/// A placed block: its instance and the marks read from the instance's children by name. A
	/// junction has one EndPosition per branch, holding that branch's Point children.
	/// </summary>
	public class InstanceBlockInfo
	{
		public PrefabBlockInfo m_prefabBlockInfo;
		public GameObject m_instance;
		public Transform m_blockTransform;
		public BlockInfo.EBlockCategory m_blockCategory;
		public BlockInfo.EBlockType m_blockType;
		public EDifficultyScore m_difficulty;
		public bool m_hasSpawnedObstacles = false;

		public List<Transform> m_points = new List<Transform>();
		public List<Transform> m_safePoints = new List<Transform>();
		public List<Transform> m_coinPoints = new List<Transform>();
		public List<Transform> m_specialItemLocations = new List<Transform>();
		public List<Transform> m_tutorEnergyCanLocations = new List<Transform>();
		public List<ObstacleMarkPos> m_obstaclePoints = new List<ObstacleMarkPos>();
		public List<ObstacleMarkPos> m_obstaclePointsForInvincibleEffect = new List<ObstacleMarkPos>();
		public List<GameObject> m_obstaclesForInvincible = new List<GameObject>();
		public List<AirBoardMarkPos> m_airboardPoints = new List<AirBoardMarkPos>();
		public List<AirBoardMarkPos> m_billboardPoints = new List<AirBoardMarkPos>();

		private BlockInfo _blockInfo;
		private Transform _beginTransform;
		private List<Transform> _endTransforms = new List<Transform>();

		public InstanceBlockInfo(PrefabBlockInfo prefabBlockInfo, GameObject instance)
		{
			m_prefabBlockInfo = prefabBlockInfo;
			m_instance = instance;
			m_blockTransform = instance.transform;
			// The instance must carry a BlockInfo, as its fields are read right away.
			_blockInfo = instance.GetComponent(typeof(BlockInfo)) as BlockInfo;
			m_blockCategory = _blockInfo.m_blockCategory;
			m_blockType = _blockInfo.m_blockType;
			m_difficulty = _blockInfo.m_difficulty;

			// Only direct children are visited, in hierarchy order, so each list keeps sibling
			// order. The first matching prefix in this chain wins, so a name that starts with two
			// prefixes lands only in the earlier list.
			foreach(Transform child in m_blockTransform)
			{
				string name = child.name;
				if(name.StartsWith(BlockInfo.START_POSITION_OBJECT_NAME))
				{
					// With several start marks, the last one visited is kept.
					_beginTransform = child;
				}
				else if(name.StartsWith(BlockInfo.END_POSITION_OBJECT_NAME))
				{
					_endTransforms.Add(child);
				}
				else if(name.StartsWith(BlockInfo.SPLINE_POINT_OBJECT_NAME))
				{
					m_points.Add(child);
				}
				else if(name.StartsWith(BlockInfo.SPLINE_SAFE_POINT_OBJECT_NAME))
				{
					m_safePoints.Add(child);
				}
				else if(name.StartsWith(BlockInfo.SPLINE_COIN_OBJECT_NAME))
				{
					m_coinPoints.Add(child);
				}
				else if(name.StartsWith(BlockInfo.SPLINE_ITEM_OBJECT_NAME))
				{
					m_specialItemLocations.Add(child);
				}
				else if(name.StartsWith(BlockInfo.SPLINE_TUTOR_ENERGY_CAN_NAME))
				{
					m_tutorEnergyCanLocations.Add(child);
				}
				else if(name.StartsWith(BlockInfo.SPLINE_OBSTACLE_OBJECT_NAME))
				{
					// A child with an obstacle name but no ObstacleMarkPos is skipped, and
					// invincible-only marks go to their own list.
					ObstacleMarkPos mark = child.GetComponent(typeof(ObstacleMarkPos)) as ObstacleMarkPos;
					if(mark != null)
					{
						(mark.m_forInvincibleEffect ? m_obstaclePointsForInvincibleEffect : m_obstaclePoints).Add(mark);
					}
				}
				else if(name.StartsWith(BlockInfo.AIR_BOARD_OBJECT_NAME) || name.StartsWith(BlockInfo.BILL_BOARD_OBJECT_NAME))
				{
					// A name matching both board prefixes is filed as an airboard, since that
					// prefix is tested first below.
					AirBoardMarkPos mark = child.GetComponent(typeof(AirBoardMarkPos)) as AirBoardMarkPos;
					if(mark != null)
					{
						(name.StartsWith(BlockInfo.AIR_BOARD_OBJECT_NAME) ? m_airboardPoints : m_billboardPoints).Add(mark);
					}
				}
			}
		}

		public BlockInfo m_blockInfo
		{
			get { return _blockInfo; }
		}

		public Transform m_beginTransform
		{
			// Falls back to the block's own transform when no start mark was found, so callers get
			// a position for any block.
			get { return _beginTransform != null ? _beginTransform : m_blockTransform; }
		}

		public List<Transform> GetEndTransformList()
		{
			// Returns the stored list itself, so a caller changing it changes this block's ends.
			return _endTransforms;
		}

		/// <summary>
		/// The Point children of each branch end, in the order of the ends (left first).
		/// </summary>
		public List<List<Transform>> GetBranchPointsList()
		{
			// Builds one list per end, even an empty one, so index i here matches end i of
			// GetEndTransformList. For two ends, the first with three Point children and the
			// second with none, the result is [[p0, p1, p2], []].
			List<List<Transform>> branches = new List<List<Transform>>();
			foreach(Transform end in _endTransforms)
			{
				List<Transform> points = new List<Transform>();
				foreach(Transform child in end)
				{
					if(child.name.StartsWith(BlockInfo.SPLINE_POINT_OBJECT_NAME))
					{
						points.Add(child);
					}
				}
				branches.Add(points);
			}
			return branches;
		}

		public bool IsJunction()
		{
			return m_blockType == BlockInfo.EBlockType.JUNCTION;
		}

		public bool IsBlockedLineOfSight()
		{
			return BlockInfo.IsBlockedLineOfSightBlock(m_blockType);
		}

		/// <summary>
		/// Shows the block's pickups; blocks away from the player keep them hidden.
		/// </summary>
		public void Activate()
		{
			_blockInfo.m_activated = true;
		}

		public void Deactivate()
		{
			_blockInfo.m_activated = false;
		}
	}
}
