/*
 * Moves the player's marker along a FriendRacingTrack from a start to a target UI distance over
 * _runningDuration seconds. The motion is eased, and the displayed rank counts from the old value
 * to the new one on the way. Initialize must run before StartRunning has any effect. After that,
 * each Update places the marker and asks every friend whether it collides, passing the marker's
 * velocity to those that do.
 */
using UnityEngine;
using Fenrivel.HUD.Friend;
using Fenrivel.Online;

namespace Fenrivel.HUD.NewRank
{
    public class PlayerRankRunner : MonoBehaviour
    {
        [SerializeField]
        private FriendRacingRankHUD _playerRankHUD;

        [SerializeField]
        private float _runningDuration = 2;

        private FriendRacingTrack _friendRacingTrack;
        private float _playerStartUIDistance;
        private float _playerTargetUIDistance;
        private FriendRankRacingFacade[] _friends;
        private bool _initialized;

        private Transform _cachTransform;
        private bool _startRunning;
        private float _currentDuration;

        private OnlineScoreObj _oldScore;
        private OnlineScoreObj _currentScore;

        private Vector3 _previousPos;


        void Awake()
        {
            _initialized = false;
            _cachTransform = transform;
            _startRunning = false;
            _currentDuration = 0;
        }

        public void Initialize(FriendRacingTrack racingTrack,
                                    OnlineScoreObj oldScore, OnlineScoreObj currentScore,
                                    float playerStartUIDistance, float playerTargetUIDistance,
                                    FriendRankRacingFacade[] friends)
        {
            if(_initialized)
            {
                return;
            }
            _initialized = true;
            _friendRacingTrack = racingTrack;
            _playerStartUIDistance = playerStartUIDistance;
            _playerTargetUIDistance = playerTargetUIDistance;
            _friends = friends;

            _oldScore = oldScore;
            _currentScore = currentScore;

            _previousPos = _cachTransform.localPosition;
        }

        /// <summary>
        /// Quintic ease 6t^5 − 15t^4 + 10t^3. Inputs 0, 0.5 and 1 map to themselves, and the slope
        /// is zero at both ends, so the marker starts and stops gently.
        /// </summary>
        void SmoothFunction(ref float t)
        {
            float t2 = t * t;
            float t3 = t2 * t;
            float t4 = t3 * t;
            float t5 = t4 * t;

            t = (6 * t5) - (15 * t4) + (10 * t3);
        }

        public void StartRunning()
        {
            // Has no effect until Initialize has run.
            _startRunning = true && _initialized;
        }

        private void CheckCollition()
        {
            for (int i = _friends.Length - 1; i >= 0; i--)
            {
                if (_friends[i].CanCollide(50, _cachTransform.localPosition, _currentScore.m_score, _oldScore.m_score))
                {
                    // Velocity is this frame's displacement divided by deltaTime. This works
                    // because _previousPos is saved just before the move.
                    _friends[i].TriggerCollisionEffect((_cachTransform.localPosition - _previousPos) / Time.deltaTime);
                }
            }
        }

        void Update()
        {
            if(!_startRunning)
            {
                return;
            }
            
            if(_currentDuration >= _runningDuration)
            {
                return;
            }


            _currentDuration += Time.deltaTime;

            // Clamping lands the last frame exactly on the target distance and rank, and after
            // that Update returns early.
            float normalizedTime = Mathf.Clamp01(_currentDuration / _runningDuration);
            SmoothFunction(ref normalizedTime);

            _previousPos = _cachTransform.localPosition;

            float offsetToUIdis = Mathf.Lerp(_playerStartUIDistance, _playerTargetUIDistance, normalizedTime);
            Vector3 backgroundPos = _friendRacingTrack.GetBackgroundUIPosUsingUIDistance(offsetToUIdis);
            float zValue = _cachTransform.localPosition.z;
            backgroundPos.z = zValue;
            _cachTransform.localPosition = backgroundPos;

            // Rounds up. From old rank 10 to new rank 2, an eased time of 0.3 gives 7.6, which is
            // shown as 8.
            _playerRankHUD.m_rank = Mathf.CeilToInt(Mathf.Lerp(_oldScore.m_rank, _currentScore.m_rank, normalizedTime));

            CheckCollition();
            

        }

        

        
    }
}
