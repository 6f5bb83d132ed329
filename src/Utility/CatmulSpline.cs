using UnityEngine;
using System.Collections.Generic;

namespace Fenrivel.Utility
{
    /// <summary>
    /// A spline through a list of nodes, evaluated per segment (node index plus t in 0..1) with
    /// cubic Hermite curves; subclasses choose the tangents.
    /// </summary>
    public abstract class CatmulSpline
    {
        protected List<Vector3> m_nodes = new List<Vector3>();

        public int m_nodeCount
        {
            get { return m_nodes.Count; }
        }

        public abstract Vector3 GetPoint(int index, float t = 0);

        public abstract Vector3 GetTangent(int index, float t = 0);

        public virtual void AddPoint(Vector3 point)
        {
            m_nodes.Add(point);
        }

        public virtual void Remove(int index)
        {
            m_nodes.RemoveAt(index);
        }

        public virtual void Clear()
        {
            m_nodes.Clear();
        }

        /// <summary>
        /// The segment that holds the point lying the given distance along the nodes from node 0,
        /// clamped to the first and last segment.
        /// </summary>
        public int GetNodeIndexByDistance(float distance)
        {
            int index = 0;
            while(index < m_nodeCount - 2)
            {
                distance -= Vector3.Distance(m_nodes[index], m_nodes[index + 1]);
                if(distance < 0)
                {
                    break;
                }
                index++;
            }
            return index;
        }

        protected void GetHermitePoint(Vector3 p1, Vector3 p2, Vector3 v1, Vector3 v2, float t, out Vector3 point)
        {
            float t2 = t * t;
            float t3 = t2 * t;
            point = (2 * t3 - 3 * t2 + 1) * p1 + (t3 - 2 * t2 + t) * v1 + (3 * t2 - 2 * t3) * p2 + (t3 - t2) * v2;
        }

        protected void GetHermiteTangent(Vector3 p1, Vector3 p2, Vector3 v1, Vector3 v2, float t, out Vector3 tangent)
        {
            float t2 = t * t;
            tangent = (6 * t2 - 6 * t) * p1 + (3 * t2 - 4 * t + 1) * v1 + (6 * t - 6 * t2) * p2 + (3 * t2 - 2 * t) * v2;
        }
    }
}
