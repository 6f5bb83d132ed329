using UnityEngine;

namespace Fenrivel.Level
{
    /// <summary>
    /// Lane.
    /// </summary>
    public class Lane : MonoBehaviour
    {
        /// <summary>
        /// Lane on the left.
        /// </summary>
        public Lane m_leftLane;

        /// <summary>
        /// Lane on the right.
        /// </summary>
        public Lane m_rightLane;

        /// <summary>
        /// Does has lane on the left;
        /// </summary>
        public bool HasLaneOnTheLeft()
        {
            return m_leftLane != null;
        }

        /// <summary>
        /// Does lane has lane on the right;
        /// </summary>
        public bool HasLaneOnTheRight()
        {
            return m_rightLane != null;
        }

        /// <summary>
        /// Gets the distance to left lane.
        /// </summary>
        /// <returns>The distance to left lane.</returns>
        public float GetDistanceToLeftLane()
        {
            if (m_leftLane != null)
            {
                // Only the horizontal x offset counts. The result is 0 when no lane is set.
                return Mathf.Abs(transform.position.x - m_leftLane.gameObject.transform.position.x);
            }
            return 0.0f;
        }

        /// <summary>
        /// Gets the distance to right lane.
        /// </summary>
        /// <returns>The distance to right lane.</returns>
        public float GetDistanceToRightLane()
        {
            if (m_rightLane != null)
            {
                // Same x-only distance. The result is 0 when no right lane is set, which is also
                // the value a lane at the same x would give.
                return Mathf.Abs(transform.position.x - m_rightLane.gameObject.transform.position.x);
            }
            return 0.0f;
        }
    }
}
