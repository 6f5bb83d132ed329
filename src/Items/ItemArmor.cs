/*
 * When the rider collects it, the armour reads the invincible skill's duration, wrench flag and
 * nut ratios from the skill manager, clears one negative effect from the rider and applies an
 * InvincibleEffect built from the rider's colliders and renderers. Initialize must set the placed
 * duration; otherwise _duration stays 0 and the skill's duration alone counts.
 */
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;
using Fenrivel.BikePlayer;
using Fenrivel.BikePlayer.GameEffect;
using Fenrivel.Factory;

namespace Fenrivel.Items
{
	/// <summary>
	/// Armour: invincibility for the placed duration, or the invincible skill's if longer; it
	/// also washes off one bad effect such as mud.
	/// </summary>
	public class ItemArmor : ItemBase
	{
		private float _duration;

		public void Initialize(Component placementManager, SpawnPool pool, float duration)
		{
			Initialize(placementManager, pool);
			_duration = duration;
		}

		public override EItemtype GetItemType()
		{
			return EItemtype.ESIT_ARMOR;
		}

		protected override void OnCollected(IPlayerGameEffect player)
		{
			// The collector must be a Player, as the effect needs its colliders and renderers.
			Player rider = (Player)player;
			float skillDuration;
			bool enableSmashedWrench;
			Dictionary<ItemCoin.ENutCoinType, int> smashedCoinsRatio = new Dictionary<ItemCoin.ENutCoinType, int>();
			GameSceneFactory.GetGameInfo().m_skillManager.GetInvincibleSkillInfo(out skillDuration, out enableSmashedWrench, smashedCoinsRatio);
			rider.DeapplyOneNegativeEffect();
			// For example, a placed 5 s with a skill of 8 s gives 8 s of invincibility.
			rider.ApplyGameEffect(new InvincibleEffect(rider.m_PlayerCollider, rider.m_FrontWheelCollider, rider.m_RearWheelCollider,
				rider.m_invincibleRenderer, rider.m_fastForwardRenderer, Mathf.Max(_duration, skillDuration), enableSmashedWrench, smashedCoinsRatio, null));
		}
	}
}
