// Stand-in for the Unity engine's colliders and physics queries (not the real engine): plain holders of their values; queries find nothing.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Only UseGlobal is defined here, while Unity's enum also has Ignore and Collide.
	/// </summary>
	public enum QueryTriggerInteraction
	{
		UseGlobal = 0
	}

	public class PhysicMaterial : Object
	{
		public PhysicMaterial()
		{
		}
	}

	/// <summary>Base of the collider shapes; Bounds come from the shape and the transform.</summary>
	public class Collider : Component
	{
		private bool m_Enabled = true;

		private bool m_IsTrigger;

		private PhysicMaterial m_Material;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		public bool isTrigger
		{
			get { return m_IsTrigger; }
			set { m_IsTrigger = value; }
		}

		public PhysicMaterial sharedMaterial
		{
			get { return m_Material; }
			set { m_Material = value; }
		}

		/// <summary>The Rigidbody on this object or the nearest parent.</summary>
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.m_Parent)
				{
					Rigidbody rb = t.m_GameObject.GetComponent<Rigidbody>();
					if (rb != null)
					{
						return rb;
					}
				}
				return null;
			}
		}

		public Bounds bounds
		{
			get
			{
				Vector3 center;
				Vector3 size;
				LocalShape(out center, out size);
				Transform t = transform;
				Vector3 worldCenter = t.TransformPoint(center);
				Vector3 s = t.lossyScale;
				Vector3 half = Vector3.Scale(size, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z))) * 0.5f;
				Quaternion r = t.rotation;
				Vector3 ax = r * new Vector3(half.x, 0f, 0f);
				Vector3 ay = r * new Vector3(0f, half.y, 0f);
				Vector3 az = r * new Vector3(0f, 0f, half.z);
				Vector3 extents = new Vector3(
					Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
					Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y),
					Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
				return new Bounds(worldCenter, extents * 2f);
			}
		}

		/// <summary>Centre and size of the shape's box in local space.</summary>
		internal virtual void LocalShape(out Vector3 center, out Vector3 size)
		{
			center = Vector3.zero;
			size = Vector3.zero;
		}
	}

	public class BoxCollider : Collider
	{
		private Vector3 m_Center;

		private Vector3 m_Size = Vector3.one;

		public Vector3 size
		{
			get { return m_Size; }
			set { m_Size = value; }
		}

		internal override void LocalShape(out Vector3 center, out Vector3 size)
		{
			center = m_Center;
			size = m_Size;
		}
	}

	/// <summary>
	/// This stub exposes no radius or center properties, unlike Unity's SphereCollider; m_Radius
	/// keeps its 0.5 default.
	/// </summary>
	public class SphereCollider : Collider
	{
		private Vector3 m_Center;

		private float m_Radius = 0.5f;

		internal override void LocalShape(out Vector3 center, out Vector3 size)
		{
			center = m_Center;
			size = Vector3.one * (m_Radius * 2f);
		}
	}

	public class CapsuleCollider : Collider
	{
		private Vector3 m_Center;

		private float m_Radius = 0.5f;

		private float m_Height = 2f;

		private int m_Direction = 1;

		public Vector3 center
		{
			get { return m_Center; }
			set { m_Center = value; }
		}

		public float radius
		{
			get { return m_Radius; }
			set { m_Radius = value; }
		}

		public float height
		{
			get { return m_Height; }
			set { m_Height = value; }
		}

		internal override void LocalShape(out Vector3 center, out Vector3 size)
		{
			center = m_Center;
			float d = m_Radius * 2f;
			float h = Mathf.Max(m_Height, d);
			size = m_Direction == 0 ? new Vector3(h, d, d) : m_Direction == 2 ? new Vector3(d, d, h) : new Vector3(d, h, d);
		}
	}

	public class MeshCollider : Collider
	{
		private Mesh m_SharedMesh;

		internal override void LocalShape(out Vector3 center, out Vector3 size)
		{
			if (m_SharedMesh != null)
			{
				Bounds b = m_SharedMesh.bounds;
				center = b.center;
				size = b.size;
			}
			else
			{
				center = Vector3.zero;
				size = Vector3.zero;
			}
		}
	}

	public struct ContactPoint
	{
		public Vector3 point { get; set; }

		public Vector3 normal { get; set; }
	}

	/// <summary>Details of a collision; the stand-in never makes any, but the host or tests can build one.</summary>
	public class Collision
	{
		public Collider collider { get; set; }

		public ContactPoint[] contacts { get; set; } = new ContactPoint[0];

		public GameObject gameObject
		{
			get { return collider != null ? collider.gameObject : null; }
		}
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }

		public Vector3 normal { get; set; }

		public float distance { get; set; }

		public Collider collider { get; set; }
	}

	/// <summary>Physics settings and queries. There is no collision world: every query finds nothing.</summary>
	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;

		public const int AllLayers = -1;

		internal static readonly Vector3 DefaultGravity = new Vector3(0f, -9.81f, 0f);

		private static Vector3 s_Gravity = DefaultGravity;

		public static Vector3 gravity
		{
			get { return s_Gravity; }
			set { s_Gravity = value; }
		}

		internal static void Reset()
		{
			s_Gravity = DefaultGravity;
		}

		/// <summary>
		/// This stub always returns false with an empty hit, unlike Unity, which casts against the
		/// scene's colliders. The Ray overload below does the same.
		/// </summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			hitInfo = new RaycastHit();
			return false;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			hitInfo = new RaycastHit();
			return false;
		}

		/// <summary>
		/// This stub always returns false, whereas Unity reports whether any collider overlaps the
		/// capsule.
		/// </summary>
		public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layermask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return false;
		}

		/// <summary>
		/// This stub always returns an empty array, whereas Unity returns the colliders touching
		/// the sphere.
		/// </summary>
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return new Collider[0];
		}
	}
}
