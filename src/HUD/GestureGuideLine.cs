using UnityEngine;

namespace Fenrivel.HUD
{
	/// <summary>
	/// Draws a path through gesture points (a pattern, or grid indexes in order) as a world-space
	/// line, and runs an optional trail along it from the first point to the last, over and over.
	/// Widths of the prefabs are in NGUI pixels.
	/// </summary>
	public class GestureGuideLine
	{
		private const float TRAIL_POINTS_PER_SECOND = 3f;

		private GestureLineRenderer _line;
		private TrailRenderer _trail;
		private GesturePoint[] _points;
		private int[] _path;
		private float _trailProgress;

		public GestureGuideLine(Transform parent, int layer, float worldUnitPerPixelUnit, GestureLineRenderer linePrefab, TrailRenderer trailPrefab, GesturePoint[] points)
		{
			_points = points;
			_line = Object.Instantiate(linePrefab, parent);
			_line.gameObject.layer = layer;
			_line.m_useWorldSpace = true;
			_line.SetWidth(linePrefab.m_width * worldUnitPerPixelUnit);
			if (trailPrefab != null)
			{
				_trail = Object.Instantiate(trailPrefab, parent);
				_trail.gameObject.layer = layer;
				_trail.startWidth = trailPrefab.startWidth * worldUnitPerPixelUnit;
				_trail.endWidth = trailPrefab.endWidth * worldUnitPerPixelUnit;
			}
			StopDrawGuideLine();
		}

		/// <summary>
		/// Pattern IDs are grid indexes (GestureManager numbers the grid row*3+col).
		/// </summary>
		public void DrawGuideLine(GesturePattern pattern)
		{
			DrawGuildLineWithPointArray(pattern.m_patterns);
		}

		public void DrawGuildLineWithPointArray(int[] pointIndexes)
		{
			_path = pointIndexes;
			_line.SetVertexCount(pointIndexes.Length);
			for (int i = 0; i < pointIndexes.Length; i++)
			{
				_line.SetPosition(i, GetPosition(i));
			}
			_trailProgress = 0f;
			if (_trail != null)
			{
				_trail.transform.position = GetPosition(0);
				_trail.Clear();
				_trail.gameObject.SetActive(pointIndexes.Length > 1);
			}
		}

		public void StopDrawGuideLine()
		{
			_path = null;
			_line.SetVertexCount(0);
			if (_trail != null)
			{
				_trail.gameObject.SetActive(false);
			}
		}

		public void Update(float deltaTime)
		{
			if (_trail == null || _path == null || _path.Length < 2)
			{
				return;
			}
			_trailProgress += deltaTime * TRAIL_POINTS_PER_SECOND;
			if (_trailProgress >= _path.Length - 1)
			{
				_trailProgress = 0f;
				_trail.Clear();
			}
			int from = (int)_trailProgress;
			_trail.transform.position = Vector3.Lerp(GetPosition(from), GetPosition(from + 1), _trailProgress - from);
		}

		private Vector3 GetPosition(int pathIndex)
		{
			return _points[_path[pathIndex]].m_cachTransform.position;
		}
	}
}
