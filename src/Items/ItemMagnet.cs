using PathologicalGames;
using UnityEngine;
using Fenrivel.BikePlayer;
using Fenrivel.BikePlayer.GameEffect;
using Fenrivel.Factory;

namespace Fenrivel.Items
{
	/// <summary>
	/// A nut magnet for the placed duration, or the magnet skill's if longer, with the skill's
	/// nut multiplier.
	/// </summary>
	public class ItemMagnet : ItemBase
	{
		private float _duration;

		public void Initialize(Component placementManager, SpawnPool pool, float duration)
		{
			Initialize(placementManager, pool);
			_duration = duration;
		}

		public override EItemtype GetItemType()
		{
			return EItemtype.ESIT_MAGNET;
		}

		protected override void OnCollected(IPlayerGameEffect player)
		{
			Player rider = (Player)player;
			float skillDuration;
			int coinMultiply;
			GameSceneFactory.GetGameInfo().m_skillManager.GetMagnetSkillInfo(out skillDuration, out coinMultiply);
			rider.ApplyGameEffect(new MagnetEffect(rider.transform, rider.m_magnetRenderer, Mathf.Max(_duration, skillDuration), coinMultiply, null));
		}
	}
}
