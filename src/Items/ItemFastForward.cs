using PathologicalGames;
using UnityEngine;
using Fenrivel.BikePlayer;
using Fenrivel.BikePlayer.GameEffect;
using Fenrivel.Factory;

namespace Fenrivel.Items
{
	/// <summary>
	/// Fast forward for the placed duration, or the skill's if longer: the run speeds up and the
	/// rider, fully protected, takes the safe road and passes through obstacles.
	/// </summary>
	public class ItemFastForward : ItemBase
	{
		private float _duration;

		public void Initialize(Component placementManager, SpawnPool pool, float duration)
		{
			Initialize(placementManager, pool);
			_duration = duration;
		}

		public override EItemtype GetItemType()
		{
			return EItemtype.ESIT_FAST_FORWARD;
		}

		protected override void OnCollected(IPlayerGameEffect player)
		{
			Player rider = (Player)player;
			float skillDuration;
			GameSceneFactory.GetGameInfo().m_skillManager.GetFastForwardSkillInfo(out skillDuration);
			float duration = Mathf.Max(_duration, skillDuration);
			rider.ApplyGameEffect(new GameEffectBase(EGameEffectType.FAST_FORWARD, duration, null));
			rider.ApplyGameEffect(new PassThroughEffect(rider.m_PlayerCollider, rider.m_FrontWheelCollider, rider.m_RearWheelCollider,
				rider.m_fastForwardRenderer, duration, null, rider));
		}
	}
}
