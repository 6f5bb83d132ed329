/*
 * Runs the rank-up burst. StartPlay starts the player badge's drop animation. When the drop
 * reports its explosion point, every friend badge is blown away from the player and spun, and then
 * me_onFinishExplosion is raised. Initialize must come first, and the player badge needs a
 * PlayerRankExplosionDrop.
 */
using UnityEngine;
using System;

namespace Fenrivel.HUD.NewRank
{
    public class RankDropDownExplosionManager : MonoBehaviour
    {
        private PlayerNewRankHUD[] _friends;
        private PlayerNewRankHUD _player;

        private bool _initialize;

        public event Action me_onFinishExplosion;

        void Awake()
        {
            _initialize = false;
            enabled = false;
        }

        public void Initialize(PlayerNewRankHUD[] friends, PlayerNewRankHUD player)
        {
            if(_initialize)
            {
                return;
            }
            _initialize = true;
            _friends = friends;
            _player = player;
        }

        public void StartPlay()
        {
            // The handler is left subscribed; the drop raises its event once per DropExplosion.
            _player.m_explosionDrop.me_onExplosion += AddExplosion;
            _player.m_explosionDrop.DropExplosion();
        }

        private void AddExplosion()
        {
            Vector3 pos = _player.GetComponent<Rigidbody>().position;
            for(int i = 0; i < _friends.Length; i++)
            {
                Rigidbody rgbd = _friends[i].m_rigidBody;
                // Force 80 within radius 2 of the player's rigidbody. Badges right of the player
                // get torque about −z and the others about +z, so they spin in opposite
                // directions.
                rgbd.AddExplosionForce(80, pos, 2);
                if(rgbd.position.x > pos.x)
                {
                    rgbd.AddTorque(new Vector3(0, 0, -1), ForceMode.VelocityChange);
                }
                else
                {
                    rgbd.AddTorque(new Vector3(0, 0, 1), ForceMode.VelocityChange);
                }
            }

            if(me_onFinishExplosion != null)
            {
                me_onFinishExplosion();
            }
        }
    }
}
