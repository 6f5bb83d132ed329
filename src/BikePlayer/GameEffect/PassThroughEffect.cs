using UnityEngine;

namespace Fenrivel.BikePlayer.GameEffect
{
	/// <summary>
	/// The rider passes through obstacles for a while, e.g. for a moment after a hurt, so the same
	/// obstacle cannot hit twice.
	/// </summary>
	public class PassThroughEffect : GameEffectBase
	{
		private readonly CapsuleCollider _playerCollider;
		private readonly MeshCollider _frontWheelCollider;
		private readonly MeshCollider _rearWheelCollider;
		private readonly PlayerFastForwardRenderer _fastForwardRenderer;

		public PassThroughEffect(CapsuleCollider playerCollider, MeshCollider frontWheelCollider, MeshCollider rearWheelCollider,
			PlayerFastForwardRenderer fastForwardRenderer, float duration, System.Action<GameEffectBase> onEnd, IPlayerGameEffect player)
			: base(EGameEffectType.PASS_THROUGH, duration, onEnd)
		{
			_playerCollider = playerCollider;
			_frontWheelCollider = frontWheelCollider;
			_rearWheelCollider = rearWheelCollider;
			_fastForwardRenderer = fastForwardRenderer;
			_player = player;
		}

		public override void Apply(IPlayerGameEffect player, GameObject playerObject)
		{
			base.Apply(player, playerObject);
			SetProtectedLayers(_playerCollider, _frontWheelCollider, _rearWheelCollider, true);
			if (_fastForwardRenderer != null)
			{
				_fastForwardRenderer.TurnOn();
			}
		}

		/// <summary>
		/// An invincible rider keeps the protected layers and the look.
		/// </summary>
		public override void Deapply()
		{
			if (!_player.m_IsInvincible)
			{
				SetProtectedLayers(_playerCollider, _frontWheelCollider, _rearWheelCollider, false);
				if (_fastForwardRenderer != null)
				{
					_fastForwardRenderer.TurnOff();
				}
			}
			base.Deapply();
		}
	}
}
