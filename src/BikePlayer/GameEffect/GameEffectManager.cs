using System.Collections.Generic;
using UnityEngine;

namespace Fenrivel.BikePlayer.GameEffect
{
	/// <summary>
	/// The effects on a rider, at most one of each type: a new effect of a type replaces the one
	/// there. Ended effects are taken off before they clean up, so an ending effect sees only the
	/// ones that stay.
	/// </summary>
	public class GameEffectManager
	{
		private readonly IPlayerGameEffect _player;
		private readonly List<GameEffectBase> _effects = new List<GameEffectBase>();

		public GameEffectManager(IPlayerGameEffect player)
		{
			_player = player;
		}

		public bool ApplyGameEffect(GameEffectBase gameEffect, GameObject playerObject)
		{
			if (!gameEffect.CanApply(_player, this))
			{
				return false;
			}
			DeapplyGameEffect(gameEffect.m_type);
			_effects.Add(gameEffect);
			gameEffect.Apply(_player, playerObject);
			return true;
		}

		public bool HaveGameEffect(EGameEffectType type)
		{
			return Find(type) != null;
		}

		/// <summary>
		/// Restarts the time of the effect of this type; false when there is none.
		/// </summary>
		public bool RefreshExistEffect(EGameEffectType type)
		{
			GameEffectBase gameEffect = Find(type);
			if (gameEffect == null)
			{
				return false;
			}
			gameEffect.Refresh();
			return true;
		}

		public void DeapplyGameEffect(EGameEffectType type)
		{
			GameEffectBase gameEffect = Find(type);
			if (gameEffect != null)
			{
				Remove(gameEffect);
			}
		}

		public void DeapplyFirstOccurenceNegativeEffect()
		{
			GameEffectBase gameEffect = _effects.Find(e => e.m_isNegative);
			if (gameEffect != null)
			{
				Remove(gameEffect);
			}
		}

		public void DeapplyAllGameEffects()
		{
			while (_effects.Count > 0)
			{
				Remove(_effects[_effects.Count - 1]);
			}
		}

		public void Reset()
		{
			DeapplyAllGameEffects();
		}

		/// <summary>
		/// The largest coin multiplier of the effects on, at least 1.
		/// </summary>
		public int GetMaxCoinCollectedMultiply()
		{
			int multiply = 1;
			foreach (GameEffectBase gameEffect in _effects)
			{
				multiply = Mathf.Max(multiply, gameEffect.m_coinCollectedMultiply);
			}
			return multiply;
		}

		public void Update()
		{
			foreach (GameEffectBase gameEffect in _effects.ToArray())
			{
				if (_effects.Contains(gameEffect) && gameEffect.Update())
				{
					Remove(gameEffect);
				}
			}
		}

		public void LateUpdate()
		{
			foreach (GameEffectBase gameEffect in _effects.ToArray())
			{
				gameEffect.LateUpdate();
			}
		}

		public void DrawGizmos()
		{
			foreach (GameEffectBase gameEffect in _effects)
			{
				gameEffect.DrawGizmos();
			}
		}

		private GameEffectBase Find(EGameEffectType type)
		{
			return _effects.Find(e => e.m_type == type);
		}

		private void Remove(GameEffectBase gameEffect)
		{
			_effects.Remove(gameEffect);
			gameEffect.Deapply();
		}
	}
}
