using UnityEngine;
using System.Collections.Generic;

namespace Fenrivel.Level
{
	/// <summary>
	/// Puts an obstacle, drawn from the table row named by the mark, on the mark: dropped onto the
	/// ground, moved sideways by a lane taken from the block's lane list when the mark asks for a
	/// random lane, on the obstacle layer and tag, and child of the mark so it leaves with the
	/// block.
	/// </summary>
	public class ObstaclePlacementManager
	{
		private const float GROUND_RAY_HEIGHT = 3.0f;

		private Dictionary<string, ObstacleMapping> _obstacleTable = new Dictionary<string, ObstacleMapping>();

		public ObstaclePlacementManager(ObstacleMapping[] obstacleTable)
		{
			if(obstacleTable != null)
			{
				foreach(ObstacleMapping mapping in obstacleTable)
				{
					_obstacleTable[mapping.m_name] = mapping;
				}
			}
		}

		/// <summary>
		/// Null when the mark names no row with prefabs.
		/// </summary>
		public GameObject PlaceObstacle(LayerMask groundMask, int obstacleLayer, string obstacleTag, ObstacleMarkPos obstacleMarkPos, List<int> randomIndexList)
		{
			ObstacleMapping mapping;
			if(obstacleMarkPos.m_obstacleName == null ||
			   !_obstacleTable.TryGetValue(obstacleMarkPos.m_obstacleName, out mapping) ||
			   mapping.m_prefabs == null || mapping.m_prefabs.Length == 0)
			{
				return null;
			}

			Transform mark = obstacleMarkPos.transform;
			Vector3 position = obstacleMarkPos.m_position;
			if(obstacleMarkPos.m_randomLane && randomIndexList.Count > 0)
			{
				int index = Random.Range(0, randomIndexList.Count);
				position += mark.right * (randomIndexList[index] * obstacleMarkPos.m_laneWidth);
				randomIndexList.RemoveAt(index);
			}
			RaycastHit hit;
			if(Physics.Raycast(position + Vector3.up * GROUND_RAY_HEIGHT, Vector3.down, out hit, 2 * GROUND_RAY_HEIGHT, groundMask))
			{
				position = hit.point;
			}

			GameObject obstacle = Object.Instantiate(mapping.m_prefabs[Random.Range(0, mapping.m_prefabs.Length)], position, mark.rotation) as GameObject;
			obstacle.transform.parent = mark;
			obstacle.tag = obstacleTag;
			foreach(Transform part in obstacle.GetComponentsInChildren<Transform>(true))
			{
				part.gameObject.layer = obstacleLayer;
			}
			ObstacleInfo obstacleInfo = obstacle.GetComponent(typeof(ObstacleInfo)) as ObstacleInfo;
			if(obstacleInfo != null)
			{
				obstacleInfo.m_spawnedByObstaclePlacementManager = true;
			}
			return obstacle;
		}
	}
}
