/*
 * Shrinks the player's capsule collider while ducking and grows it back afterwards, keeping the
 * capsule's bottom in place. StartBend caches the standing height and restarts a minimum bend
 * timer; EndBend only records that input was released. Update, called each frame, eases the height
 * toward 1.5. It ends the bend once the timer has run out, input is released and a standing-height
 * capsule would not overlap the obstacle layer, then eases back to the cached height.
 */
using UnityEngine;
using Fenrivel.Level;

namespace Fenrivel.BikePlayer
{
    public class PlayerBendState
    {
        #region Variables
        private CapsuleCollider _playerCapsule;
        private PlayerAnimation _playerAnim;
        /// <summary>
        /// Minimum duck duration in seconds, restarted by every StartBend.
        /// </summary>
        private readonly float _bendingTime;
        private float _currentBendingTime;
        /// <summary>
        /// Standing height captured in StartBend; it is both the restore target and the reference
        /// for the centre offset.
        /// </summary>
        private float _cachHeight;
        private float _targetHeight;
        private bool _bendingInputEnd;
        /// <summary>
        /// True while the capsule is growing back after a bend has ended.
        /// </summary>
        private bool _stopBending;
        private int _obstacleLayerMask;
        private Transform _capsuleTransform;
        private float _playerCapsuleRadius;
        #endregion Variables

        #region Encapsulation Properties
        public bool m_canBending
        {
            get { return _playerAnim.m_canPlayDuckingAnim; }
        }

        public bool m_IsBending
        {
            get;
            private set;
        }
        #endregion Encapsulation Properties

        #region Constructor
        public PlayerBendState(
            PlayerAnimation playerAnim,
            CapsuleCollider playerCapsule, 
            float bendingTime, 
            ILevelInfo levelInfo)
        {
            _playerCapsule = playerCapsule;
            _playerAnim = playerAnim;
            _bendingTime = bendingTime;
            m_IsBending = false;
            // Bit mask with only the level's obstacle layer set, used by the standing-room check.
            _obstacleLayerMask = 1 << levelInfo.m_obstacleLayerIndex;
            _capsuleTransform = _playerCapsule.transform;
            // The radius is scaled by the larger of the two horizontal axes of the lossy scale.
            _playerCapsuleRadius = _playerCapsule.radius * Mathf.Max(Mathf.Abs(_capsuleTransform.lossyScale.x), Mathf.Abs(_capsuleTransform.lossyScale.z));
        }
        #endregion Constructor

        #region Public function
        public void StartBend()
        {
            _bendingInputEnd = false;
            
            // A bend started while the capsule is still growing back keeps the original standing
            // height instead of caching a partly shrunk one.
            if (!m_IsBending && !_stopBending)
            {
                _cachHeight = _playerCapsule.height;
            }

            m_IsBending = true;
            _stopBending = false;
            _currentBendingTime = _bendingTime;
            _targetHeight = 1.5f;
        }
                    
        public void EndBend()
        {
            _bendingInputEnd = true;
        }
        #endregion Public function

        #region Private function
        /// <summary>
        /// Lerps at 12·deltaTime and snaps within 0.01 so the equality checks in Update can end.
        /// Centre Y is set to half the height loss so the bottom stays put: with standing height 2
        /// and height 1.5, the centre is at -0.25 and the bottom at -1, the same as standing.
        /// </summary>
        private void AdjustPlayerCapsuleHeightAndPos(float targetHeight)
        {
            float height = Mathf.Lerp(_playerCapsule.height, targetHeight, 12.0f * Time.deltaTime);
            float deltaHeight = targetHeight - height;
            if (deltaHeight < 0.01f && deltaHeight > -0.01f)
            {
                height = targetHeight;
            }

            _playerCapsule.height = height;

            Vector3 center = _playerCapsule.center;
            center.y = 0.5f * (_playerCapsule.height - _cachHeight);
            _playerCapsule.center = center;
        }

        /// <summary>
        /// Rebuilds the standing capsule in world space by moving the current centre up by half the
        /// height difference, then tests it against the obstacle layer; a hit keeps the player
        /// ducked.
        /// </summary>
        private bool isThereObstacleWhenStopBending
        {
            get 
            {
                Vector3 playerCapsuleUp = _capsuleTransform.up;
                Vector3 standingCenter = _playerCapsule.center;
                standingCenter.y += 0.5f * (_cachHeight - _playerCapsule.height);
                Vector3 centerPos = _capsuleTransform.TransformPoint(standingCenter);
                // The endpoints are the sphere centres of the standing capsule around its centre.
                float halfSegment = Mathf.Max(0.0f, 0.5f * _cachHeight * Mathf.Abs(_capsuleTransform.lossyScale.y) - _playerCapsuleRadius);
                Vector3 p1 = centerPos + halfSegment * playerCapsuleUp;
                Vector3 p2 = centerPos - halfSegment * playerCapsuleUp;
                return Physics.CheckCapsule(p1, p2, _playerCapsuleRadius, _obstacleLayerMask);
            }
        }

        public void Update()
        {
            if (m_IsBending)
            {
                _currentBendingTime -= Time.deltaTime;
                if (_currentBendingTime <= 0.0f && !isThereObstacleWhenStopBending && _bendingInputEnd)
                {
                    m_IsBending = false;
                    _stopBending = true;
                }
                else
                {
                    // Skips the adjustment once the exact target height has been reached.
                    if (_playerCapsule.height != _targetHeight)
                    {
                        AdjustPlayerCapsuleHeightAndPos(_targetHeight);
                    }
                }
            }
            else if (_stopBending)
            {
                AdjustPlayerCapsuleHeightAndPos(_cachHeight);
                // Exact equality is reached because AdjustPlayerCapsuleHeightAndPos snaps to the
                // target.
                if (_playerCapsule.height == _cachHeight)
                {
                    _stopBending = false;
                }
            }
        }
        #endregion Private function
    }
}
