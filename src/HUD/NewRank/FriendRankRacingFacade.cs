/*
 * Wraps one friend's racing rank HUD and that friend's online score entry behind one object. Rank
 * reads and writes and depth changes go to the HUD. Score and name come from the score entry.
 * Collision tests and triggers go to the FriendCollisionEffect found on the HUD. Without that
 * component, CanCollide always returns false and TriggerCollisionEffect does nothing.
 */
using Fenrivel.Online;
using UnityEngine;

namespace Fenrivel.HUD.NewRank
{
    public class FriendRankRacingFacade
    {
        private Friend.FriendRacingRankHUD _racingRankHUD;
        private FriendCollisionEffect _collisionEffect;
        private OnlineScoreObj _score;

        private Transform _friendTransform;

        public FriendRankRacingFacade(Friend.FriendRacingRankHUD racingRankHUD, OnlineScoreObj score)
        {
            _score = score;
            _racingRankHUD = racingRankHUD;
            // May be null when the HUD has no FriendCollisionEffect. Every collision member checks
            // for that.
            _collisionEffect = racingRankHUD.GetComponent(typeof(FriendCollisionEffect)) as FriendCollisionEffect;

            _friendTransform = racingRankHUD.transform;

        }


        public Friend.FriendRacingRankHUD m_racingRankHUD { get { return _racingRankHUD; } }

        public int m_rank
        {
            get
            {
                return _racingRankHUD.m_rank;
            }
            set
            {
                _racingRankHUD.m_rank = value;
            }
        }

        public int m_score
        {
            get
            {
                return _score.m_score;
            }
        }

        public string m_name
        {
            get
            {
                return _score.m_userName;
            }
        }

        public Transform transform { get { return _friendTransform; } }

        /// <summary>
        /// True only when the player's score passed this friend in the last update and they are
        /// close enough. That means the friend's score is below the current score but at least the
        /// old one. For example, old 100 and current 150 match a friend at 120 but not one at 150.
        /// The distance is measured between local UI positions.
        /// </summary>
        public bool CanCollide(float collisionRange, Vector3 playerUIPos, int playerCurrentScore, int playerOldScore)
        {
            return _collisionEffect != null && !_collisionEffect.m_alreadyTrigger && m_score < playerCurrentScore && m_score >= playerOldScore && Vector3.Distance(playerUIPos, _friendTransform.localPosition) <= collisionRange;

        }

        /// <summary>
        /// Repeated calls are ignored once the effect has fired.
        /// </summary>
        public void TriggerCollisionEffect(Vector3 playerSpeed)
        {
            if (_collisionEffect != null && !_collisionEffect.m_alreadyTrigger)
            {
                _collisionEffect.TriggerCollisionEffect(playerSpeed);
            }
        }

        public void OffsetDepth(int depth)
        {
            _racingRankHUD.OffsetDepth(depth);
        }
    }
}
