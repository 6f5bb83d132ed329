/*
 * Tracks one airborne phase per frame. Leaving the ground starts a take-off, which adds up time
 * and peak height until the bike has come back down near the ground.
 */
namespace Fenrivel.BikePlayer.BikeInAir
{
    public class BikeTakeOffState
    {
        public BikeTakeOffState()
        {
            Reset();
        }

        /// <summary>
        /// Reset leaves this value alone, so the grounded-to-airborne check still works across
        /// resets.
        /// </summary>
        public bool m_isPrevGround { get; private set; }
        
        public float m_takeOffDuration { get; private set; }

        public float m_MaxDistanceFromGround { get; private set; }

        public bool m_IsDropCloserToGround { get; private set; }
        public bool m_IsTakingOff { get; private set; }

        public void Reset()
        {
            m_MaxDistanceFromGround = 0;
            m_takeOffDuration = 0;
            m_IsDropCloserToGround = false;
            m_IsTakingOff = false;
        }

        public void Update(float heightFromGround, bool isGrounded)
        {
            // The previous frame must have been grounded, so a bike that starts in the air never
            // begins a take-off.
            if (m_isPrevGround && !isGrounded)
            {
                m_IsTakingOff = true;
            }

            m_isPrevGround = isGrounded;

            if (m_IsTakingOff)
            {
                // Update should run once per frame, because this adds the Unity frame delta.
                m_takeOffDuration += UnityEngine.Time.deltaTime;

                if (m_MaxDistanceFromGround < heightFromGround)
                {
                    m_IsDropCloserToGround = false;
                    m_MaxDistanceFromGround = heightFromGround;
                }
                else
                {
                    // The bike counts as dropping once it falls to 90% of the peak. For example, a
                    // peak of 5 gives a threshold of 4.5.
                    m_IsDropCloserToGround = heightFromGround <= 0.9f * m_MaxDistanceFromGround;
                    // Reset also clears m_IsTakingOff, so timing stays stopped until the next time
                    // the bike leaves the ground.
                    if (m_IsDropCloserToGround && heightFromGround < 1f)
                    {
                        Reset();
                    }
                }
            }
        }
    }
}
