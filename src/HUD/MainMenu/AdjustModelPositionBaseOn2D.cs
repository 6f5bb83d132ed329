/*
 * Once at Start, moves this object to where a 2D dock point shows on screen, mapping through the
 * viewport space of both cameras.
 */
using UnityEngine;

namespace Fenrivel.HUD.MainMenu
{
	using Camera = UnityEngine.Camera;
	public class AdjustModelPositionBaseOn2D : MonoBehaviour
	{
		public Camera m_camera2D;
		public Camera m_camera3D;//perspective camera
		public Transform m_dock2DPos;
		
		// Use this for initialization
		void Start ()
		{
			Transform cachTransform = transform;
			Vector3 viewPortPos = m_camera2D.WorldToViewportPoint (m_dock2DPos.position);
			// Keeps the object's current depth along the 3D camera's view axis.
			viewPortPos.z = m_camera3D.transform.InverseTransformPoint (cachTransform.position).z;
			cachTransform.position = m_camera3D.ViewportToWorldPoint (viewPortPos);
		}
	}
}
