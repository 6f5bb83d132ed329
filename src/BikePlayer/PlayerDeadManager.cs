/*
 * Tracks whether a rider is dead and swaps the animated body for a ragdoll copy when it dies.
 * Either Dead overload broadcasts BIKE_DEAD, makes the bike fall, picks the death presentation and
 * raises me_OnDead. A death with an animation enters PLAY_ANIM until the ragdoll reports it has
 * finished, then WAIT_FOR_REVIVE; a death without one goes straight to WAIT_FOR_REVIVE. Revive
 * restores the alive meshes, hides the dead body, broadcasts BIKE_REVIVED and puts the bike back
 * on its spline.
 */
using UnityEngine;
using System.Collections.Generic;
using Fenrivel.Events;

namespace Fenrivel.BikePlayer
{
    public class PlayerDeadManager
    {
        /// <summary>
        /// NONE means alive; both other states count as dead for m_IsDead.
        /// </summary>
        private enum EState
        {
            NONE,
            PLAY_ANIM,
            WAIT_FOR_REVIVE
        }

        private Transform _aliveAnimationRoot;
        private Transform _deadAnimationRoot;
        private Transform _deadBodyTransform;
        private Transform _aliveBodyTransform;
        private SkinnedMeshRenderer[] _aliveSkinMeshes;
        private Animator _playerDeadAnimator;
        private EState _state;
        private EDeadAnimation _currentDeadAnim;
        private EventMonoBehavior _eventBehaviour;
        private BikeController _bikeController;

        // parameters
        int _deadNormalHash;
        private PlayerRagdoll _playerRagDoll;

        /// <summary>
        /// Raised after the fall and the death presentation have been started, by either Dead
        /// overload.
        /// </summary>
        public event System.Action me_OnDead;

        #region Encapsulated properties
        public bool m_IsDead
        {
            get { return _state != EState.NONE; }
        }

        public bool m_IsPlayingDeadAnim
        {
            get { return m_IsDead && _currentDeadAnim != EDeadAnimation.NONE; }
        }
        #endregion

        #region Constructor
        public PlayerDeadManager(Transform aliveAnimationRoot,
                                 Transform deadAnimationRoot,
                                 SkinnedMeshRenderer[] aliveSkinMeshes,
                                 Transform deadBodyTransform,
                                 Transform aliveTransform,
                                 Animator playerDeadAnimator,
                                 PlayerRagdoll playerRagdoll,
                                 EventMonoBehavior eventBehaviour,
                                 BikeController bikeController)
        {
            _aliveAnimationRoot = aliveAnimationRoot;
            _deadAnimationRoot = deadAnimationRoot;
            _aliveSkinMeshes = aliveSkinMeshes;
            _state = EState.NONE;
            _currentDeadAnim = EDeadAnimation.NONE;

            _bikeController = bikeController;
            _eventBehaviour = eventBehaviour;
            _deadBodyTransform = deadBodyTransform;
            _playerDeadAnimator = playerDeadAnimator;
            _playerDeadAnimator.enabled = false;// default is deactive.
            _aliveBodyTransform = aliveTransform;

            _deadNormalHash = Animator.StringToHash("DeadNormal");
            _playerRagDoll = playerRagdoll;
        }
        #endregion

        #region Public function
        public void Dead(Vector3 impactForce, Vector3 impactPoint, Vector3 colliderPos, Collider collider, EDeadAnimation deadAnimationType)
        {
            _eventBehaviour.SendEvent(Events.EMTBEventType.BIKE_DEAD, _eventBehaviour.GetInstanceID());
            _bikeController.Fall(impactForce, impactPoint, colliderPos, collider);
            PlayDeadAnimation(deadAnimationType);

            if (me_OnDead != null)
            {
                me_OnDead();
            }
        }

        /// <summary>
        /// Same sequence as the overload above, but the bike falls without impact data.
        /// </summary>
        public void Dead(EDeadAnimation deadAnimationType)
        {
            _eventBehaviour.SendEvent(Events.EMTBEventType.BIKE_DEAD, _eventBehaviour.GetInstanceID());
            _bikeController.Fall();
            PlayDeadAnimation(deadAnimationType);

            if (me_OnDead != null)
            {
                me_OnDead();
            }
        }

        /// <summary>
        /// Only DIE_NORMAL has an animator parameter; every other type maps to hash 0.
        /// </summary>
        private int GetIntHash(EDeadAnimation deadAnimationType)
        {
            switch (deadAnimationType)
            {
                case EDeadAnimation.DIE_NORMAL:
                    {
                        return _deadNormalHash;
                    }
            }
            return 0;
        }

        /// <summary>
        /// The visual teardown runs only when a death animation was chosen; otherwise only the
        /// state is cleared. When the rider is alive, nothing changes.
        /// </summary>
        public void Reset()
        {
            _state = EState.NONE;
            if (_currentDeadAnim != EDeadAnimation.NONE)
            {
                _deadBodyTransform.gameObject.SetActive(false);
                for (int i = 0; i < _aliveSkinMeshes.Length; ++i)
                {
                    _aliveSkinMeshes[i].enabled = true;
                }
                _playerDeadAnimator.SetBool(GetIntHash(_currentDeadAnim), false);
            }
            _currentDeadAnim = EDeadAnimation.NONE;
        }

        public void Revive()
        {
            Debug.Log("Revive");
            Reset();
            _eventBehaviour.SendEvent(Events.EMTBEventType.BIKE_REVIVED);
            _bikeController.ReviveBikeOnSpline();
        }
        // reset skinmesh renderer to visible
        // deactivate dead game obj
        #endregion

        private void PlayDeadAnimation(EDeadAnimation deadType)
        {
            // NONE skips the body swap and waits for revive directly. KILL_BY_BEAST enters
            // PLAY_ANIM without showing the dead body, and like the default case it leaves
            // PLAY_ANIM only when the ragdoll reports finished.
            if (deadType != EDeadAnimation.NONE)
            {
                _currentDeadAnim = deadType;
                _state = EState.PLAY_ANIM;

                switch (deadType)
                {
                    case EDeadAnimation.KILL_BY_BEAST:
                        {
                            // nothing to do yet.
                        }
                        break;

                    default:
                        {
                            // The dead body is placed at the alive body and given its current bone
                            // pose before the alive meshes are hidden, so the ragdoll starts from
                            // the pose the rider had.
                            _deadBodyTransform.position = _aliveBodyTransform.position;
                            _deadBodyTransform.rotation = _aliveBodyTransform.rotation;
                            CopyBoneTransform(_aliveAnimationRoot, _deadAnimationRoot);
                            for (int i = 0; i < _aliveSkinMeshes.Length; ++i)
                            {
                                _aliveSkinMeshes[i].enabled = false;
                            }

                            _deadBodyTransform.gameObject.SetActive(true);
                            _playerRagDoll.SwitchToRagdoll();
                        }
                        break;
                }
            }
            else
            {
                _state = EState.WAIT_FOR_REVIVE;
            }
        }

        /// <summary>
        /// Only PLAY_ANIM has work; WAIT_FOR_REVIVE lasts until Revive or Reset.
        /// </summary>
        public void Update()
        {
            if (_state != EState.NONE)
            {
                switch (_state)
                {
                    case EState.PLAY_ANIM:
                        {
                            if (_playerRagDoll.m_FinishPlayDead)// dead anim finish!! can be restored
                            {
                                _state = EState.WAIT_FOR_REVIVE;
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Pairs a source bone with its matching bone under the dead rig.
        /// </summary>
        private struct TransformPair
        {
            public Transform m_t1;
            public Transform m_t2;
            public TransformPair(Transform T1, Transform T2) { m_t1 = T1; m_t2 = T2; }
        }

        /// <summary>
        /// Walks breadth-first, using the list as a queue. Each source child is matched by name to
        /// a direct child of the destination, which takes its world position, world rotation and
        /// local scale; children that have children of their own are queued. The two roots
        /// themselves are not copied.
        /// </summary>
        private void CopyBoneTransform(Transform fromRoot, Transform toRoot)
        {
            List<TransformPair> transPairList = new List<TransformPair>();
            transPairList.Add(new TransformPair(fromRoot, toRoot));
            while (transPairList.Count > 0)
            {
                TransformPair pair = transPairList[0];
                transPairList.RemoveAt(0);
                foreach (Transform child in pair.m_t1)
                {
                    Transform to = pair.m_t2.FindChild(child.name);
                    to.position = child.position;
                    to.rotation = child.rotation;
                    to.localScale = child.localScale;
                    if (child.childCount > 0)
                    {
                        transPairList.Add(new TransformPair(child, to));
                    }
                }
                pair.m_t1 = null;
                pair.m_t2 = null;
            }
        }
    }
}
