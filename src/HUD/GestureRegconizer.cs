using UnityEngine;

namespace Fenrivel.HUD
{
	/// <summary>
	/// Turns touches into gesture point hits: each frame, an active GesturePoint below this object
	/// whose collider lies under a touch is selected on its GestureHUD, once until the finger
	/// leaves it.
	/// </summary>
	public class GestureRegconizer : MonoBehaviour
	{
		private GesturePoint _lastPoint;

		private void Update()
		{
			GesturePoint touched = null;
			for (int i = 0; i < Input.touchCount && touched == null; i++)
			{
				touched = FindPoint(Input.GetTouch(i).position);
			}
			if (touched != null && touched != _lastPoint)
			{
				touched.m_gestureHUD.OnGesturePointSelect(touched.m_ID);
			}
			_lastPoint = touched;
		}

		private GesturePoint FindPoint(Vector2 screenPosition)
		{
			foreach (GesturePoint point in GetComponentsInChildren<GesturePoint>())
			{
				UnityEngine.Camera uiCamera = NGUITools.FindCameraForLayer(point.gameObject.layer);
				Collider pointCollider = point.GetComponent<Collider>();
				if (uiCamera != null && pointCollider != null)
				{
					Bounds bounds = pointCollider.bounds;
					Vector3 worldPosition = uiCamera.ScreenToWorldPoint(screenPosition);
					worldPosition.z = bounds.center.z;
					if (bounds.Contains(worldPosition))
					{
						return point;
					}
				}
			}
			return null;
		}
	}
}
