// Stand-in for the Unity engine's renderers, meshes, lights and projectors (not the real engine): plain holders of their values; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Base of the renderers: enabled flag, materials and bounds.</summary>
	public class Renderer : Component
	{
		private bool m_Enabled = true;

		private Material[] m_Materials = new Material[0];

		[NonSerialized]
		private bool m_MaterialsInstanced;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set
			{
				m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
				m_MaterialsInstanced = false;
			}
		}

		/// <summary>This renderer's own copy of its first material (made on first use, like Unity).</summary>
		public Material material
		{
			get
			{
				InstanceMaterials();
				return m_Materials.Length > 0 ? m_Materials[0] : null;
			}
			set
			{
				if (m_Materials.Length == 0)
				{
					m_Materials = new Material[1];
				}
				m_Materials[0] = value;
			}
		}

		private void InstanceMaterials()
		{
			if (m_MaterialsInstanced)
			{
				return;
			}
			m_MaterialsInstanced = true;
			for (int i = 0; i < m_Materials.Length; i++)
			{
				if (m_Materials[i] != null)
				{
					Material copy = new Material(m_Materials[i]);
					copy.name = m_Materials[i].name + " (Instance)";
					m_Materials[i] = copy;
				}
			}
			if (m_Materials.Length == 0)
			{
				m_Materials = new Material[] { new Material(Shader.Find("Standard")) { name = "Default-Material (Instance)" } };
			}
		}

		/// <summary>World-space box: from the mesh bounds when known, else a point at the transform.</summary>
		public virtual Bounds bounds
		{
			get
			{
				Mesh mesh = LocalMesh();
				Transform t = transform;
				if (mesh == null)
				{
					return new Bounds(t.position, Vector3.zero);
				}
				Bounds local = mesh.bounds;
				Vector3 c = t.TransformPoint(local.center);
				Vector3 e = local.extents;
				Matrix4x4 m = t.localToWorldMatrix;
				Vector3 ax = m.MultiplyVector(new Vector3(e.x, 0f, 0f));
				Vector3 ay = m.MultiplyVector(new Vector3(0f, e.y, 0f));
				Vector3 az = m.MultiplyVector(new Vector3(0f, 0f, e.z));
				Vector3 ext = new Vector3(
					Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
					Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y),
					Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
				return new Bounds(c, ext * 2f);
			}
		}

		internal virtual Mesh LocalMesh()
		{
			MeshFilter f = gameObject != null ? gameObject.GetComponent<MeshFilter>() : null;
			return f != null ? f.sharedMesh : null;
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		private Transform[] m_Bones = new Transform[0];

		private Mesh m_SharedMesh;

		public Transform[] bones
		{
			get { return (Transform[])m_Bones.Clone(); }
			set { m_Bones = value == null ? new Transform[0] : (Transform[])value.Clone(); }
		}

		public Mesh sharedMesh
		{
			get { return m_SharedMesh; }
			set { m_SharedMesh = value; }
		}

		internal override Mesh LocalMesh()
		{
			return m_SharedMesh;
		}
	}

	/// <summary>A polyline: positions, widths and colours are kept; nothing is drawn.</summary>
	public class LineRenderer : Renderer
	{
		private Vector3[] m_Positions = new Vector3[0];

		private float m_StartWidth = 1f;

		private float m_EndWidth = 1f;

		private bool m_UseWorldSpace = true;

		public bool useWorldSpace
		{
			get { return m_UseWorldSpace; }
			set { m_UseWorldSpace = value; }
		}

		public void SetVertexCount(int count)
		{
			Vector3[] p = new Vector3[Math.Max(0, count)];
			Array.Copy(m_Positions, p, Math.Min(p.Length, m_Positions.Length));
			m_Positions = p;
		}

		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= m_Positions.Length)
			{
				Debug.LogError("LineRenderer.SetPosition index out of bounds!");
				return;
			}
			m_Positions[index] = position;
		}

		public void SetWidth(float start, float end)
		{
			m_StartWidth = start;
			m_EndWidth = end;
		}
	}

	/// <summary>A trail: settings are kept; no trail is produced.</summary>
	public class TrailRenderer : Renderer
	{
		private float m_StartWidth = 1f;

		private float m_EndWidth = 1f;

		public float startWidth
		{
			get { return m_StartWidth; }
			set { m_StartWidth = value; }
		}

		public float endWidth
		{
			get { return m_EndWidth; }
			set { m_EndWidth = value; }
		}

		/// <summary>
		/// Empty, since no trail points exist here, while Unity's Clear removes all points of the
		/// trail.
		/// </summary>
		public void Clear()
		{
		}
	}

	/// <summary>Vertex and index data; bounds are computed from the vertices.</summary>
	public sealed class Mesh : Object
	{
		private Vector3[] m_Vertices = new Vector3[0];

		private Vector3[] m_Normals = new Vector3[0];

		private Vector4[] m_Tangents = new Vector4[0];

		private Vector2[] m_Uv = new Vector2[0];

		private Vector2[] m_Uv2 = new Vector2[0];

		private Color[] m_Colors = new Color[0];

		private List<int[]> m_SubMeshes = new List<int[]> { new int[0] };

		private Bounds m_Bounds;

		public Mesh()
		{
			m_Name = "";
		}

		public int subMeshCount
		{
			get { return m_SubMeshes.Count; }
			set
			{
				while (m_SubMeshes.Count < value)
				{
					m_SubMeshes.Add(new int[0]);
				}
				while (m_SubMeshes.Count > Math.Max(1, value))
				{
					m_SubMeshes.RemoveAt(m_SubMeshes.Count - 1);
				}
			}
		}

		public Vector3[] vertices
		{
			get { return (Vector3[])m_Vertices.Clone(); }
			set { m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
		}

		public Vector4[] tangents
		{
			get { return (Vector4[])m_Tangents.Clone(); }
			set { m_Tangents = value == null ? new Vector4[0] : (Vector4[])value.Clone(); }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])m_Uv.Clone(); }
			set { m_Uv = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
		}

		public Bounds bounds
		{
			get { return m_Bounds; }
			set { m_Bounds = value; }
		}

		public void SetTriangles(int[] triangles, int submesh)
		{
			if (submesh < 0)
			{
				return;
			}
			// An index past the end grows subMeshCount to fit, and a negative one is silently
			// ignored; Unity instead logs an error when the submesh index is out of range.
			subMeshCount = Math.Max(subMeshCount, submesh + 1);
			m_SubMeshes[submesh] = triangles == null ? new int[0] : (int[])triangles.Clone();
			RecalculateBounds();
		}

		public void Clear()
		{
			Clear(true);
		}

		public void Clear(bool keepVertexLayout)
		{
			// keepVertexLayout is ignored, so every array and the bounds are reset either way,
			// whereas in Unity it decides whether the vertex attribute layout is kept.
			m_Vertices = new Vector3[0];
			m_Normals = new Vector3[0];
			m_Tangents = new Vector4[0];
			m_Uv = new Vector2[0];
			m_Uv2 = new Vector2[0];
			m_Colors = new Color[0];
			m_SubMeshes = new List<int[]> { new int[0] };
			m_Bounds = new Bounds(Vector3.zero, Vector3.zero);
		}

		public void MarkDynamic()
		{
		}

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0)
			{
				m_Bounds = new Bounds(Vector3.zero, Vector3.zero);
				return;
			}
			Vector3 min = m_Vertices[0];
			Vector3 max = m_Vertices[0];
			foreach (Vector3 v in m_Vertices)
			{
				min = Vector3.Min(min, v);
				max = Vector3.Max(max, v);
			}
			m_Bounds = new Bounds((min + max) * 0.5f, max - min);
		}
	}

	public class MeshFilter : Component
	{
		private Mesh m_Mesh;

		[NonSerialized]
		private bool m_Instanced;

		public Mesh sharedMesh
		{
			get { return m_Mesh; }
			set
			{
				m_Mesh = value;
				m_Instanced = false;
			}
		}
	}

	/// <summary>Immediate drawing calls: they do nothing.</summary>
	public static class Graphics
	{
		/// <summary>
		/// Does nothing, while Unity queues the mesh to be drawn for the current frame.
		/// </summary>
		public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer)
		{
		}
	}

	public class Projector : Behaviour
	{
	}
}
