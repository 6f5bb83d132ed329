// Stand-in for the Unity engine's Camera (not the real engine): no rendering, but real projection maths from its transform and the Screen size.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// A camera: projection settings plus the conversions between world, viewport and screen
	/// points. Screen space uses Screen.width/height and the camera's normalized rect.
	/// </summary>
	public class Camera : Behaviour
	{
		private float m_FieldOfView = 60f;

		private bool m_Orthographic;

		private float m_OrthographicSize = 5f;

		private float m_Aspect = -1f;

		private Rect m_Rect = new Rect(0f, 0f, 1f, 1f);

		private float m_Depth;

		private int m_CullingMask = -1;

		/// <summary>Enabled cameras on active objects, by depth.</summary>
		public static Camera[] allCameras
		{
			get
			{
				List<Camera> list = new List<Camera>(EnumerateCameras());
				return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.OrderBy(list, c => c.m_Depth));
			}
		}

		private static IEnumerable<Camera> EnumerateCameras()
		{
			foreach (Object o in World.EnumerateObjectsOfType(typeof(Camera)))
			{
				Camera c = (Camera)o;
				if (c.m_Enabled)
				{
					yield return c;
				}
			}
		}

		// ---- settings ---------------------------------------------------------------------

		public bool orthographic
		{
			get { return m_Orthographic; }
			set { m_Orthographic = value; }
		}

		public float orthographicSize
		{
			get { return m_OrthographicSize; }
			set { m_OrthographicSize = value; }
		}

		/// <summary>Width over height: the value set, else the pixel rect's.</summary>
		public float aspect
		{
			get
			{
				if (m_Aspect > 0f)
				{
					return m_Aspect;
				}
				Rect p = pixelRect;
				return p.height > 0f ? p.width / p.height : 1f;
			}
			set { m_Aspect = value; }
		}

		public Rect pixelRect
		{
			get
			{
				float w = TargetWidth;
				float h = TargetHeight;
				return new Rect(m_Rect.x * w, m_Rect.y * h, m_Rect.width * w, m_Rect.height * h);
			}
			set
			{
				float w = TargetWidth;
				float h = TargetHeight;
				m_Rect = new Rect(value.x / w, value.y / h, value.width / w, value.height / h);
			}
		}

		private float TargetWidth
		{
			get { return Screen.width; }
		}

		private float TargetHeight
		{
			get { return Screen.height; }
		}

		public int cullingMask
		{
			get { return m_CullingMask; }
			set { m_CullingMask = value; }
		}

		// ---- matrices ---------------------------------------------------------------------

		// ---- conversions ------------------------------------------------------------------

		/// <summary>Point relative to the camera: x right, y up, z forward (distance in front).</summary>
		private Vector3 ToLocal(Vector3 world)
		{
			Transform t = transform;
			return Quaternion.Inverse(t.rotation) * (world - t.position);
		}

		private Vector3 FromLocal(Vector3 local)
		{
			Transform t = transform;
			return t.position + t.rotation * local;
		}

		private float HalfHeightAt(float z)
		{
			if (m_Orthographic)
			{
				return m_OrthographicSize;
			}
			return z * Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
		}

		/// <summary>World point to viewport (0..1 across the camera's rect; z = distance in front).</summary>
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = ToLocal(position);
			float halfH = HalfHeightAt(local.z);
			float halfW = halfH * aspect;
			if (halfH == 0f)
			{
				return new Vector3(0.5f, 0.5f, local.z);
			}
			return new Vector3(local.x / halfW * 0.5f + 0.5f, local.y / halfH * 0.5f + 0.5f, local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float z = position.z;
			float halfH = HalfHeightAt(z);
			float halfW = halfH * aspect;
			Vector3 local = new Vector3((position.x - 0.5f) * 2f * halfW, (position.y - 0.5f) * 2f * halfH, z);
			return FromLocal(local);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3(p.width != 0f ? (position.x - p.x) / p.width : 0f, p.height != 0f ? (position.y - p.y) / p.height : 0f, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return ViewportToScreenPoint(WorldToViewportPoint(position));
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(ScreenToViewportPoint(position));
		}
	}
}
