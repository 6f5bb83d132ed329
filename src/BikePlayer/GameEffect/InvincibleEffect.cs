/*
 * Gives the rider a timed shield against obstacles. Apply moves the body and both wheel colliders
 * onto the protected layers through the base class's SetProtectedLayers, turns on the invincible
 * and fast-forward looks, and sends the ON event. Deapply undoes the layers and the fast-forward
 * look only when no pass-through effect is running. It turns off the invincible look and sends the
 * OFF event in every case. PassThroughEffect shares the same layers and fast-forward look and
 * makes the mirror check against invincibility, so whichever of the two ends last restores them.
 */
using System.Collections.Generic;
using UnityEngine;
using Fenrivel.Events;
using Fenrivel.Items;

namespace Fenrivel.BikePlayer.GameEffect
{
	/// <summary>
	/// Armour: the rider smashes the obstacles that can be smashed and is not hurt by them, and
	/// the level adds more of them while it lasts. What a smash scatters comes from the skills.
	/// </summary>
	public class InvincibleEffect : GameEffectBase
	{
		private readonly CapsuleCollider _playerCollider;
		private readonly MeshCollider _frontWheelCollider;
		private readonly MeshCollider _rearWheelCollider;
		private readonly PlayerInvincibleRenderer _invincibleRenderer;
		private readonly PlayerFastForwardRenderer _fastForwardRenderer;

		public InvincibleEffect(CapsuleCollider playerCollider, MeshCollider frontWheelCollider, MeshCollider rearWheelCollider,
			PlayerInvincibleRenderer invincibleRenderer, PlayerFastForwardRenderer fastForwardRenderer, float duration,
			bool enableSmashedWrench, Dictionary<ItemCoin.ENutCoinType, int> smashedCoinsRatio, System.Action<GameEffectBase> onEnd)
			: base(EGameEffectType.INVINCIBLE, duration, onEnd)
		{
			_playerCollider = playerCollider;
			_frontWheelCollider = frontWheelCollider;
			_rearWheelCollider = rearWheelCollider;
			_invincibleRenderer = invincibleRenderer;
			_fastForwardRenderer = fastForwardRenderer;
		}

		public override void Apply(IPlayerGameEffect player, GameObject playerObject)
		{
			base.Apply(player, playerObject);
			SetProtectedLayers(_playerCollider, _frontWheelCollider, _rearWheelCollider, true);
			TurnOnRenderers();
			EMTBEvent.SendEvent(EMTBEventType.INVINCIBLE_EFFECT_ON);
		}

		public override void Deapply()
		{
			// A pass-through still running relies on the same protected layers and fast-forward
			// look. Restoring them here would strip its protection early, so they are left for
			// PassThroughEffect.Deapply to undo.
			if (!_player.m_IsPassThrough)
			{
				SetProtectedLayers(_playerCollider, _frontWheelCollider, _rearWheelCollider, false);
				if (_fastForwardRenderer != null)
				{
					_fastForwardRenderer.TurnOff();
				}
			}
			// The invincible look belongs to this effect alone, so it goes off whether or not
			// pass-through is active.
			if (_invincibleRenderer != null)
			{
				_invincibleRenderer.TurnOff();
			}
			EMTBEvent.SendEvent(EMTBEventType.INVINCIBLE_EFFECT_OFF);
			base.Deapply();
		}

		private void TurnOnRenderers()
		{
			if (_invincibleRenderer != null)
			{
				_invincibleRenderer.TurnOn();
			}
			if (_fastForwardRenderer != null)
			{
				_fastForwardRenderer.TurnOn();
			}
		}
	}
}
