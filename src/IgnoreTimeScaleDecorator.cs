/*
 * Exposes the IgnoreTimeScale real-time values through IRealTimeData, refreshes the delta each
 * frame, and destroys its own game object when the application quits.
 */
using UnityEngine;
namespace Fenrivel
{
    public class IgnoreTimeScaleDecorator : IgnoreTimeScale, IRealTimeData
    {
        private void Update()
        {
            this.UpdateRealTimeDelta();
        }

        private void OnApplicationQuit()
        {
            if (this.gameObject != null)
            {
                Object.DestroyImmediate(this.gameObject);
            }
        }

        public float m_realTime
        {
            get
            {
                return this.realTime;
            }
        }
        public float m_realTimeDelta
        {
            get
            {
                return base.realTimeDelta;
            }
        }
    }
}
