/*
 * Extends the Catmull-Rom spline with a width and an "altered path" flag per node, plus optional
 * fixed tangents that replace the computed ones. Positions, widths and flags are parallel lists,
 * so every add and remove touches all three. Each segment is evaluated as a Hermite curve from a
 * node to the next, and a debug view draws the road's two edges.
 */
using UnityEngine;
using System.Diagnostics;
using Fenrivel.Utility;

namespace Fenrivel.BikePlayer
{
	public class RoadSpline : CatmulSpline {
		
		protected System.Collections.Generic.List<float> m_nodeWidths;
		private System.Collections.Generic.List<bool> m_isAlterPathNodes;
		
		private LineRenderer[] _lineRenderer;
		
		
		/// <summary>
		/// Keyed by node position, so nodes at equal positions share one fixed tangent, and fixing
		/// the same position twice throws.
		/// </summary>
		protected System.Collections.Generic.Dictionary<Vector3, Vector3> _fixedTangent;
		
		
		public RoadSpline(){
			m_nodeWidths = new System.Collections.Generic.List<float>();
			m_isAlterPathNodes = new System.Collections.Generic.List<bool>();
			_fixedTangent = new System.Collections.Generic.Dictionary<Vector3, Vector3>(); 
		}
		
		public override void Remove(int index)
		{
			// Runs before the base removal, while m_nodes[index] still holds the node.
			UnfixedTangent(index);
			
			m_nodeWidths.RemoveAt(index);
			m_isAlterPathNodes.RemoveAt(index);
			
			base.Remove (index);	
		}
		
		public override void AddPoint(Vector3 point){
			AddPointWithWidth(point, 0);
		}
		
		public void FixedTangent(int index, Vector3 tangent){
			FixedTangent(m_nodes[index], tangent);
		}	
		public void FixedTangent(Vector3 point, Vector3 tangent){
			_fixedTangent.Add(point, tangent);
		}
		
		public void UnfixedTangent(int index){
			UnfixedTangent(m_nodes[index]);
		}
		
		public void UnfixedTangent(Vector3 point){
			_fixedTangent.Remove(point);
		}
		
		public void ClearAllAlteredNodes(){
			int i = 0;
			while(i < m_nodeWidths.Count){
				if(m_isAlterPathNodes[i])
				{
					// There is no increment after a removal, because the next node has shifted
					// into index i.
					Remove(i);
				}else
				{
					++i;
				}
			}
		}
		
		
		public void AddPointWithWidth(Vector3 point, float width, bool isAlterNode = false){
			m_nodes.Add (point);
			m_nodeWidths.Add(width);
			m_isAlterPathNodes.Add(isAlterNode);
		}

		private void GetPointAndTangent(int index,out Vector3 p1, out Vector3 p2, out Vector3 tangent1, out Vector3 tangent2)
		{
			// Neighbours are clamped at the ends. At index 0, p0 equals p1, so the default tangent
			// becomes 0.5 × (p2 − p1).
			Vector3 p0 = m_nodes[Mathf.Clamp(index - 1, 0, m_nodeCount-1)];
			p1 = m_nodes[index];
			p2 = m_nodes[Mathf.Clamp(index + 1, 0, m_nodeCount-1)];
			Vector3 p3 = m_nodes[Mathf.Clamp(index + 2, 0, m_nodeCount-1)];
			
			//default branch catmul rom interpolation
			if(!_fixedTangent.TryGetValue(p1, out tangent1))
			{
				tangent1 =  0.5f * (p2 - p0);
			}
			
			if(!_fixedTangent.TryGetValue(p2, out tangent2))
			{
				tangent2 =  0.5f * (p3 - p1);
			}
		}
		
		public override Vector3 GetPoint(int index, float t = 0)
		{
			// A t of zero returns the node itself without building the curve.
			if(t == 0.0f)
			{
				return m_nodes[index];
			}	
			
			Vector3 p1,p2,v1,v2;
			GetPointAndTangent(index, out p1, out p2, out v1, out v2);
			Vector3 pos;
			GetHermitePoint(p1, p2, v1, v2, t, out pos);
			return pos;
		}
		
		public override Vector3 GetTangent(int index, float t = 0)
		{
			Vector3 p1,p2,v1,v2;
			GetPointAndTangent(index, out p1, out p2, out v1, out v2);
			Vector3 tangent;
			GetHermiteTangent(p1, p2, v1, v2, t, out tangent);
			return tangent;
		}		

		public override void Clear(){
			m_nodeWidths.Clear();
			m_isAlterPathNodes.Clear();
			_fixedTangent.Clear();
			
			base.Clear();
		}
		
		public float GetWidth(int index, float t= 0.0f)
		{	
			if(t == 0.0f)
			{
				return m_nodeWidths[index];
			}	
			int next = index + 1;
			if(next >= m_nodeCount)
			{
				next = m_nodeCount - 1;
			}
			
			// Interpolates linearly between this node and the next: widths 4 and 6 at t = 0.25
			// give 4.5. On the last node, next clamps to itself.
			return m_nodeWidths[index] * (1f-t) + m_nodeWidths[next] * t;
		}
		
		
		/// <summary>
		/// Calls to this method are compiled away unless DEBUG_VISUAL is defined.
		/// </summary>
		[Conditional("DEBUG_VISUAL")]
		public void CreateDebugLineRenderer(int sample)
		{
			if(m_nodeCount > 2)
			{
				
				if(_lineRenderer == null)
				{
					_lineRenderer = new LineRenderer[2];
				}
				
				LineRenderer leftLineRenderer = _lineRenderer[0];		
				LineRenderer rightLineRenderer = _lineRenderer[1];
				
				if(leftLineRenderer == null){
					GameObject leftGO = new GameObject("LineLeft");
					leftLineRenderer = leftGO.AddComponent(typeof(LineRenderer)) as LineRenderer;
					_lineRenderer[0] = leftLineRenderer;
				}
				
				if(rightLineRenderer == null){
					GameObject rightGO = new GameObject("LineRight");
					rightLineRenderer = rightGO.AddComponent(typeof(LineRenderer)) as LineRenderer;
					_lineRenderer[1] = rightLineRenderer;
				}
				
				leftLineRenderer.SetVertexCount(sample + 1);
				leftLineRenderer.SetWidth(0.05f, 0.05f);	
				leftLineRenderer.useWorldSpace = true;
				
				rightLineRenderer.SetVertexCount(sample + 1);
				rightLineRenderer.SetWidth(0.05f, 0.05f);	
				rightLineRenderer.useWorldSpace = true;
				
				for(int i=0; i <= sample; ++i)
				{
					// Spreads the samples over all segments. With 5 nodes and 8 samples, i = 3
					// gives 1.5, which is segment 1 at t = 0.5.
					float t = (m_nodeCount - 1f) * i/sample;
					int index = (int)t ;
					t -= index;			
					
					Vector3 pos = GetPoint(index, t);
					Vector3 tangent = GetTangent(index, t);
				
					// Crossing up with the tangent gives a horizontal side vector, and each edge
					// sits half the width away from the centre line.
					Vector3 perpendicular = Vector3.Cross(Vector3.up, tangent).normalized;
	
					
					float width = GetWidth(index, t);
					
		
					leftLineRenderer.SetPosition(i, pos + 0.5f * width * perpendicular);
					rightLineRenderer.SetPosition(i, pos - 0.5f * width * perpendicular);
					
				}
				
			}else
			{
				// With two nodes or fewer, the edge lines are removed.
				if(_lineRenderer != null)
				{
					foreach( LineRenderer lineRenderer in _lineRenderer)
					{
						GameObject.Destroy(lineRenderer);
					}
					_lineRenderer = null;
				}
			}
		}
	}
}
