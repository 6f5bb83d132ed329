/*
 * Slows the rider while mud is touched. Apply stores the current speed modifier, halves it, and
 * spawns a beast that trails the rider. Deapply writes the stored modifier back and sends the
 * beast away. CanApply refuses the effect while the rider is invincible, fast-forwarding or
 * passing through.
 */
using UnityEngine;
using Fenrivel.AoE;

namespace Fenrivel.BikePlayer.GameEffect
{
	/// <summary>
	/// Mud slows the rider, with a mud beast behind it, for MUD_DURATION after the last touch of
	/// the mud. A protected rider rides through unhurt.
	/// </summary>
	public class MudEffect : GameEffectBase
	{
		public const float MUD_DURATION = 0.5f;
		public const float MUD_SPEED_RATIO = 0.5f;
		private const float BEAST_DISTANCE = 3.0f;

		private readonly MudBeast _beastPrefab;
		private MudBeast _beast;
		private float _speedModifierBefore;

		public override bool m_isNegative { get { return true; } }

		public MudEffect(IPlayerGameEffect player, MudBeast beastPrefab, System.Action<GameEffectBase> onEnd)
			: base(EGameEffectType.MUD, MUD_DURATION, onEnd)
		{
			_beastPrefab = beastPrefab;
			_player = player;
		}

		public override bool CanApply(IPlayerGameEffect player, GameEffectManager gameEffectManager)
		{
			return !player.m_IsInvincible && !player.m_IsFastForward && !player.m_IsPassThrough;
		}

		public override void Apply(IPlayerGameEffect player, GameObject playerObject)
		{
			base.Apply(player, playerObject);
			// For example, a modifier of 1.0 becomes 0.5. Deapply later writes back the stored 1.0
			// rather than doubling the current value, so any change made to the modifier in
			// between is replaced.
			_speedModifierBefore = player.m_SpeedModifier;
			player.m_SpeedModifier = _speedModifierBefore * MUD_SPEED_RATIO;
			if (_beastPrefab != null)
			{
				Transform playerTransform = playerObject.transform;
				// The beast appears BEAST_DISTANCE behind the rider along its heading, facing the
				// same way, and Follow keeps it at that gap.
				_beast = Object.Instantiate(_beastPrefab, playerTransform.position - BEAST_DISTANCE * playerTransform.forward, playerTransform.rotation) as MudBeast;
				_beast.Follow(playerTransform, BEAST_DISTANCE);
			}
		}

		public override void Deapply()
		{
			_player.m_SpeedModifier = _speedModifierBefore;
			if (_beast != null)
			{
				_beast.Leave();
			}
			base.Deapply();
		}
	}
}
