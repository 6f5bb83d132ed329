/*
 * Keeps a real energy value that drains over time and a shown value that eases toward it for
 * display. Update drains real energy by 1.25 times the consume ratio per second unless god mode,
 * pause or one-hit mode applies, and eases the shown value at 3·deltaTime. ConsumeEnergy takes
 * one-off amounts, or empties energy in one-hit mode. IsRunOutOfEnergy reports empty only when not
 * paused and after the 0.5 s grace that Resume starts has run down in Update.
 */
using UnityEngine;

namespace Fenrivel.BikePlayer
{
    public class PlayerEnergy
    {
        #region Public Variables
        public const float INITIAL_ENERGY = 90f;
        #endregion

        #region Variables
        private const float REFILL_RATE = 25f;
        private const float CONSUME_RATE = 1.25f;
        private const float REFILL_DELAY = 1f;
        private const float ENERGY_USE_TIME_WINDOW = 0.25f;
        private const float ENERGY_LOST_PER_HIT = 100f;

        private bool _oneHitDeadMode;
        /// <summary>
        /// Starts at 0, so energy does not drain until SetConsumeRatio is called.
        /// </summary>
        private float _consumeRatio;
        private float _maximumEnergy;
        private bool _pause;
        private float _pauseDuration;
        #endregion

        #region Encapsulation Properties
        public bool m_godMode { get; set; }

        public float m_currentShownEnergy { get; private set; }

        public float m_currentRealEnergy { get; private set; }

        /// <summary>
        /// Negative shown energy counts as 0; with a maximum of 90, a shown value of 45 gives 0.5.
        /// </summary>
        public float m_currentShownEnergyPercentage { get { return Mathf.Max(0f, m_currentShownEnergy) / _maximumEnergy; } }

        public float m_energyConsumeRate { get { return CONSUME_RATE * _consumeRatio; } }
        #endregion

        #region Constructor
        public PlayerEnergy(float maximumEnergy)
        {
            _maximumEnergy = maximumEnergy;
            m_currentRealEnergy = maximumEnergy;
            m_currentShownEnergy = maximumEnergy;
            _oneHitDeadMode = false;
            _consumeRatio = 0f;
            _pause = false;
            _pauseDuration = 0f;
        }

        public bool IsPaused()
        {
            return _pause;
        }

        public void Pause()
        {
            _pause = true;
            _pauseDuration = 0f;
        }

        public void Resume()
        {
            _pause = false;
            _pauseDuration = 0.5f;
        }

        public void EnableOnHitDead()
        {
            _oneHitDeadMode = true;
        }
        #endregion

        #region Public functions
        public void RefillFullEnergy()
        {
            m_currentRealEnergy = _maximumEnergy;
            m_currentShownEnergy = _maximumEnergy;
        }

        public void AddEnergy(float value)
        {
            // Capped at the maximum but with no lower bound, so a negative value drains energy.
            m_currentRealEnergy = Mathf.Min(m_currentRealEnergy + value, _maximumEnergy);
        }

        public void EmptyEnergy()
        {
            m_currentRealEnergy = 0f;
        }

        // for energy problem
        public void SetConsumeRatio(float ratio)
        {
            _consumeRatio = ratio;
        }

        public void OnRevived()
        {
            // Both values jump to half the maximum, so the bar shows the revived level at once
            // instead of easing to it.
            m_currentRealEnergy = _maximumEnergy / 2;
            m_currentShownEnergy = _maximumEnergy / 2;
        }

        public void Update()
        {
            if (!_oneHitDeadMode && !_pause)
            {
                if (_pauseDuration > 0f)
                {
                    _pauseDuration -= Time.deltaTime;
                }

                if (!m_godMode)
                {
                    float delatTime = Time.deltaTime;
                    // At time scales above 1, the drain is divided back to real-time speed:
                    // deltaTime 0.04 at scale 2 drains as 0.02. Scales below 1 still slow the
                    // drain. Example: a ratio of 2 drains 2.5 per real second.
                    if (Time.timeScale > 1.0f)
                    {
                        delatTime /= Time.timeScale;
                    }
                    m_currentRealEnergy -= (delatTime * CONSUME_RATE * _consumeRatio);
                }
                m_currentShownEnergy = Mathf.Lerp(m_currentShownEnergy, m_currentRealEnergy, Time.deltaTime * 3f);
            }
        }

        public void ConsumeEnergy(float energy)
        {
            if (_oneHitDeadMode)
            {
                m_currentRealEnergy = 0;
            }
            else if (!m_godMode)
            {
                m_currentRealEnergy -= energy;
            }
        }

        public bool IsRunOutOfEnergy()
        {
            // False during a pause and during the grace period after Resume, even at zero energy.
            return !_pause && _pauseDuration <= 0f ? m_currentRealEnergy <= 0f : false;
        }
        #endregion
    }
}
