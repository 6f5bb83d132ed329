/*
 * Rebuilds the whole line on every change: Clear, SetComboPoints, RemoveFirstComboPoint and
 * SetFingerPoint each update the stored points and call Refresh, which puts the finger point ahead
 * of the combo points as keys and samples a Catmull-Rom spline through them into the LineRenderer.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Fenrivel.HUD.WhilePlayHUD
{
    /// <summary>
    /// Draws a smooth (Catmull-Rom) line from the finger through the combo points still to hit,
    /// with segmentCount line pieces between two points, moved offsetZ along z.
    /// </summary>
    public class ComboSplineRenderer
    {
        private LineRenderer _lineRenderer;
        private int _segmentCount;
        private float _offsetZ;
        private List<Vector3> _comboPoints = new List<Vector3>();
        private Vector3? _fingerPoint;

        public ComboSplineRenderer(LineRenderer lineRenderer, int segmentCount, float offsetZ)
        {
            _lineRenderer = lineRenderer;
            _segmentCount = segmentCount;
            _offsetZ = offsetZ;
        }

        public void Clear()
        {
            _comboPoints.Clear();
            _fingerPoint = null;
            Refresh();
        }

        public void SetComboPoints(List<Vector3> comboPoints)
        {
            // Copied, so later changes to the caller's list leave the line as it was.
            _comboPoints = new List<Vector3>(comboPoints);
            Refresh();
        }

        public void RemoveFirstComboPoint()
        {
            if (_comboPoints.Count > 0)
            {
                _comboPoints.RemoveAt(0);
            }
            Refresh();
        }

        public void SetFingerPoint(Vector3 fingerPoint)
        {
            _fingerPoint = fingerPoint;
            Refresh();
        }

        private void Refresh()
        {
            List<Vector3> keys = new List<Vector3>();
            // The finger is left out when no combo point remains, so nothing is drawn after the
            // last hit.
            if (_fingerPoint.HasValue && _comboPoints.Count > 0)
            {
                keys.Add(_fingerPoint.Value);
            }
            keys.AddRange(_comboPoints);
            int last = keys.Count - 1;
            // With fewer than two keys nothing is drawn; with three keys and _segmentCount 4, last
            // is 2 and 9 vertices are set.
            int vertexCount = last > 0 ? last * _segmentCount + 1 : 0;
            _lineRenderer.SetVertexCount(vertexCount);
            for (int i = 0; i < vertexCount; i++)
            {
                // The clamp keeps the last vertex on the final segment: with the numbers above, i
                // = 8 gives k = 1 and t = 1, landing exactly on the last key.
                int k = Mathf.Min(i / _segmentCount, last - 1);
                float t = (i - k * _segmentCount) / (float)_segmentCount;
                // At the two ends the missing neighbour is replaced by the end key itself.
                Vector3 p0 = keys[Mathf.Max(k - 1, 0)];
                Vector3 p1 = keys[k];
                Vector3 p2 = keys[k + 1];
                Vector3 p3 = keys[Mathf.Min(k + 2, last)];
                Vector3 point = 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t * t + (3f * p1 - p0 - 3f * p2 + p3) * t * t * t);
                point.z += _offsetZ;
                _lineRenderer.SetPosition(i, point);
            }
        }
    }
}
