using UnityEngine;
using PathologicalGames;
using Fenrivel.BikePlayer;

namespace Fenrivel.Items
{
	/// <summary>
	/// Base of the pickups placed on blocks; a block shows or hides all of them at once. The local
	/// rider collects one by touching it, or it flies to the rider once set to collect itself
	/// (nuts of a smashed obstacle, the magnet). A collected item goes back to its pool and can
	/// be collected again only after it is spawned again.
	/// </summary>
	public abstract class ItemBase : MonoBehaviour
	{
		public enum EItemtype
		{
			ESIT_ARMOR,
			ESIT_MAGNET,
			ESIT_FAST_FORWARD,
			ESIT_COIN,
			ESIT_SCORE,
			ESIT_ENERGY,
		}

		private const float MINIMUM_FLY_SPEED = 10.0f;
		private const float COLLECT_DISTANCE = 1.0f;

		private SpawnPool _pool;
		private bool _collected;
		private float _autoCollectDelay = -1.0f;
		private Transform _riderTransform;

		public IGameDifficultyInfo m_gameDifficultyInfo { get; set; }

		public abstract EItemtype GetItemType();

		protected abstract void OnCollected(IPlayerGameEffect player);

		public void Initialize(Component placementManager, SpawnPool pool)
		{
			_pool = pool;
		}

		public void Reset()
		{
			_collected = false;
			_autoCollectDelay = -1.0f;
		}

		/// <summary>
		/// After the delay the item flies to the rider, faster than the bike goes.
		/// </summary>
		public void SetAutoCollect(float delay)
		{
			if (_autoCollectDelay < 0.0f || delay < _autoCollectDelay)
			{
				_autoCollectDelay = delay;
			}
		}

		void OnEnable()
		{
			Reset();
		}

		void Update()
		{
			if (_autoCollectDelay < 0.0f || _collected)
			{
				return;
			}
			_autoCollectDelay = Mathf.Max(0.0f, _autoCollectDelay - Time.deltaTime);
			if (_autoCollectDelay > 0.0f)
			{
				return;
			}
			if (_riderTransform == null)
			{
				GameObject rider = GameObject.FindWithTag("Player");
				if (rider == null)
				{
					return;
				}
				_riderTransform = rider.transform;
			}
			float step = Time.deltaTime * Mathf.Max(MINIMUM_FLY_SPEED, m_gameDifficultyInfo != null ? 2.0f * m_gameDifficultyInfo.m_currentBikeSpeed : 0.0f);
			Vector3 toRider = _riderTransform.position - transform.position;
			transform.position += toRider.magnitude <= step ? toRider : step * toRider.normalized;
			if ((transform.position - _riderTransform.position).sqrMagnitude <= COLLECT_DISTANCE * COLLECT_DISTANCE)
			{
				Collect(_riderTransform.GetComponent(typeof(IPlayerGameEffect)) as IPlayerGameEffect);
			}
		}

		void OnTriggerEnter(Collider other)
		{
			Rigidbody body = other.attachedRigidbody;
			if (body != null)
			{
				Collect(body.GetComponent(typeof(IPlayerGameEffect)) as IPlayerGameEffect);
			}
		}

		private void Collect(IPlayerGameEffect player)
		{
			if (player == null || _collected)
			{
				return;
			}
			_collected = true;
			OnCollected(player);
			if (_pool != null && _pool.IsSpawned(transform))
			{
				_pool.Despawn(transform);
			}
			else
			{
				// Destroyed, not hidden: the block shows its hidden items again when it is activated.
				Destroy(gameObject);
			}
		}
	}
}
