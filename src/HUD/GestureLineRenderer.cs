/*
 * Draws a polyline as a dynamic mesh, in edit mode too. SetVertexCount, SetPosition and SetWidth
 * only edit data and flag a change. Update rebuilds the mesh once per flagged frame and submits it
 * every frame with Graphics.DrawMesh. Each segment becomes a quad whose four vertices lie on the
 * centreline. Each vertex carries the segment direction in its tangent and plus or minus half the
 * width in tangent w.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Fenrivel.HUD
{
	[ExecuteInEditMode]
	public class GestureLineRenderer : MonoBehaviour 
	{
		public List<Vector3>		m_points;
		public float				m_width = 1.0f;
		public bool 				m_useWorldSpace;
		public Material 			m_material;

		private bool				_lineChanged;
		private Mesh				_mesh;
		private bool				_isInitialize;
		private int 				_vertexCount;
		private Transform			_cachTransform;		

		public int m_vertexCount { get { return _vertexCount;}}
		
		#region MONO_BEHAVIOR
		private void Awake()
		{
			Initialize();
		}

		#endregion MONO_BEHAVIOR
		#region PRIVATE_METHOD

		/// <summary>
		/// Needs at least 2 points. The arrays are sized from m_points.Count while the loops run to
		/// _vertexCount - 1, and SetVertexCount keeps the two equal. For example, 3 points give 8
		/// vertices and 12 triangle indices. Along the line u runs 0, 0.5, 1, and across it v is 0
		/// on one side and 1 on the other.
		/// </summary>
		private void UpdateLine()
		{
			if(m_points.Count >= 2)
			{
				_mesh.Clear();
				
				Vector3[] vertices = new Vector3[4 * (m_points.Count - 1)];
				Vector4[] tangents = new Vector4[4 * (m_points.Count - 1)];
				Vector2[] uv = new Vector2[4 * (m_points.Count - 1)];
				int[] triangles = new int[6 * (m_points.Count - 1)];
				
				for (int i = 0; i < _vertexCount - 1; ++i)
				{			
					int vPos = 4 * i;
					vertices[vPos]     = m_points[i];
					vertices[vPos + 1] = m_points[i];
					vertices[vPos + 2] = m_points[i + 1];
					vertices[vPos + 3] = m_points[i + 1];
					
					Vector3 tan = m_points[i + 1] - m_points[i];
					tan.Normalize();
					
					Vector4 tan4 = new Vector4(tan.x, tan.y, tan.z);
					
					tangents[vPos]    = tan4;
					tangents[vPos].w  = 0.5f * m_width;
					tangents[vPos + 1] = tan4;
					tangents[vPos + 1].w  = -0.5f * m_width;
					
					tangents[vPos + 2] = tan4;
					tangents[vPos + 2].w  = 0.5f * m_width;
					tangents[vPos + 3] = tan4;
					tangents[vPos + 3].w  = -0.5f * m_width;
					
					
					uv[vPos] = new Vector2((float)i/(float)(m_points.Count - 1), 0f);
					uv[vPos + 1] = new Vector2((float)i/(float)(m_points.Count - 1), 0f);
					uv[vPos + 2] = new Vector2((float)(i+1)/(float)(m_points.Count - 1), 0f);
					uv[vPos + 3] = new Vector2((float)(i+1)/(float)(m_points.Count - 1), 0f);
					uv[vPos + 1].y = 1;
					uv[vPos + 3].y = 1;
				}
				
				for (int i = 0; i < _vertexCount - 1; ++i)
				{
					int t = i * 6;
					int v = i * 4;
					// Two triangles per quad, (v, v+2, v+1) and (v+1, v+2, v+3), join both start
					// vertices to both end vertices.
					triangles[t++] = v;
					triangles[t++] = v + 2;
					triangles[t++] = v + 1;
					triangles[t++] = v + 1;
					triangles[t++] = v + 2;
					triangles[t++] = v + 3;
				}	
				
				_mesh.vertices = vertices;
				_mesh.uv = uv;
				_mesh.tangents = tangents;
				_mesh.SetTriangles(triangles, 0);
				_mesh.RecalculateBounds();		
			}
		}

		#endregion PRIVATE_METHOD
		#region PUBLIC_METHOD

		public void SetPosition(int index, Vector3 position)
		{
			_lineChanged = true;
			// Indexes at or past the vertex count are ignored, though a rebuild is still flagged.
			if(index < _vertexCount)
				m_points[index] = position;
		}

		public void SetWidth(float width)
		{
			_lineChanged = true;
			m_width = width;
		}

		/// <summary>
		/// Pads with copies of the last point, or with the origin when the list is empty, or trims
		/// the tail.
		/// </summary>
		public void SetVertexCount(int vertexCount)
		{
			_vertexCount = vertexCount;

			if(m_points.Count < _vertexCount) // point count mean array length, therefore add it one until shown both equal
			{
				_lineChanged = true;
				Vector3 lastPointPosition = Vector3.zero;
				if(m_points.Count != 0)
					lastPointPosition = m_points[m_points.Count-1];
				do 
				{
					m_points.Add(lastPointPosition);
				} while(m_points.Count < _vertexCount);
			}
			else if(m_points.Count > _vertexCount)
			{
				_lineChanged = true;
				m_points.RemoveRange(_vertexCount, m_points.Count-_vertexCount);
			}
		}

		#endregion END_PUBLIC_METHOD

		private void Initialize()
		{
			if(!_isInitialize)
			{
				if(m_points == null)
				{
					m_points = new List<Vector3>();
					// When points come from serialization, _vertexCount stays 0 until
					// SetVertexCount is called, so nothing is drawn before then.
					_vertexCount = m_points.Count;
				}
				
				_cachTransform = transform;
				_mesh = new Mesh();
				_mesh.name = "GestureLine";
				_mesh.MarkDynamic();
				// The mesh is neither saved with the scene nor shown in the hierarchy.
				_mesh.hideFlags = HideFlags.HideAndDontSave;

				_isInitialize = true;
				_lineChanged = false;
			}
		}

		#region MONO_BAHAVIOR
		
		private void Update()
		{
			if(_lineChanged)
			{			
				_lineChanged = false;
				UpdateLine();
			}

			if(_vertexCount >= 2 && _mesh != null && m_material != null)
			{
				// World-space points use the identity matrix; otherwise points are local to this
				// transform.
				if(m_useWorldSpace)
				{
					Graphics.DrawMesh(_mesh, Matrix4x4.identity, m_material, gameObject.layer);
				}
				else
				{
					Graphics.DrawMesh(_mesh, _cachTransform.localToWorldMatrix, m_material, gameObject.layer);
				}
			}
		}
	
		#endregion MONO_BAHAVIOR
	}
}
