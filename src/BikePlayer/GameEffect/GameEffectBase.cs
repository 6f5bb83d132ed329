using UnityEngine;

namespace Fenrivel.BikePlayer.GameEffect
{
	/// <summary>
	/// An effect on the rider that lasts a while. The time counts in game time, but speed-ups are
	/// divided out (as the energy drain does), so an effect lasts its duration in real seconds
	/// and stops while time is frozen. The callback, if any, runs when the effect ends.
	/// </summary>
	public class GameEffectBase
	{
		private readonly System.Action<GameEffectBase> _onEnd;
		private float _timeLeft;
		protected IPlayerGameEffect _player;

		public EGameEffectType m_type { get; private set; }
		public float m_duration { get; private set; }
		public virtual bool m_isNegative { get { return false; } }
		public virtual int m_coinCollectedMultiply { get { return 1; } }

		public GameEffectBase(EGameEffectType type, float duration, System.Action<GameEffectBase> onEnd)
		{
			m_type = type;
			m_duration = duration;
			_onEnd = onEnd;
		}

		public virtual bool CanApply(IPlayerGameEffect player, GameEffectManager gameEffectManager)
		{
			return true;
		}

		public virtual void Apply(IPlayerGameEffect player, GameObject playerObject)
		{
			_player = player;
			_timeLeft = m_duration;
		}

		public void Refresh()
		{
			_timeLeft = m_duration;
		}

		/// <summary>
		/// True once the time is up.
		/// </summary>
		public bool Update()
		{
			float deltaTime = Time.deltaTime;
			if (Time.timeScale > 1.0f)
			{
				deltaTime /= Time.timeScale;
			}
			_timeLeft -= deltaTime;
			return _timeLeft <= 0.0f;
		}

		public virtual void LateUpdate()
		{
		}

		public virtual void Deapply()
		{
			if (_onEnd != null)
			{
				_onEnd(this);
			}
		}

		public virtual void DrawGizmos()
		{
		}

		/// <summary>
		/// Puts the rider's colliders on the layer that passes obstacles, or back on their own.
		/// </summary>
		protected static void SetProtectedLayers(Collider playerCollider, Collider frontWheelCollider, Collider rearWheelCollider, bool isProtected)
		{
			int invincibleLayer = LayerMask.NameToLayer("InvinciblePlayer");
			playerCollider.gameObject.layer = isProtected ? invincibleLayer : LayerMask.NameToLayer("PlayerCollider");
			int wheelLayer = isProtected ? invincibleLayer : LayerMask.NameToLayer("WheelMeshCollider");
			frontWheelCollider.gameObject.layer = wheelLayer;
			rearWheelCollider.gameObject.layer = wheelLayer;
		}
	}
}
