// Stand-in for PathologicalGames' SpawnPool (not the real library): keeps despawned instances and reuses them before instantiating new ones.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	/// <summary>
	/// Instances live under this pool's GameObject. Spawn reuses a despawned instance of the prefab when there is one,
	/// otherwise instantiates the prefab; Despawn deactivates the instance and keeps it for reuse.
	/// </summary>
	public class SpawnPool : MonoBehaviour
	{
		public string poolName = string.Empty;

		private readonly Dictionary<Transform, PrefabPool> _prefabPools = new Dictionary<Transform, PrefabPool>();
		private readonly Dictionary<Transform, PrefabPool> _poolOfInstance = new Dictionary<Transform, PrefabPool>();

		/// <summary>
		/// Adds a prefab pool and preloads its preloadAmount inactive instances. A prefab that already has a pool keeps
		/// the existing one.
		/// </summary>
		public void CreatePrefabPool(PrefabPool prefabPool)
		{
			if (prefabPool == null || prefabPool.prefab == null)
			{
				Debug.LogWarning("[PoolManager stand-in] CreatePrefabPool needs a prefab");
				return;
			}
			if (_prefabPools.ContainsKey(prefabPool.prefab))
			{
				Debug.LogWarning("[PoolManager stand-in] pool " + poolName + " already has a prefab pool for " + prefabPool.prefab.name);
				return;
			}
			prefabPool.spawnPool = this;
			_prefabPools[prefabPool.prefab] = prefabPool;
			while (prefabPool.totalCount < prefabPool.preloadAmount)
			{
				Transform instance = MakeInstance(prefabPool, prefabPool.prefab.position, prefabPool.prefab.rotation);
				instance.gameObject.SetActive(false);
				prefabPool.AddDespawned(instance);
			}
		}

		public Transform Spawn(Transform prefab)
		{
			return Spawn(prefab, prefab.position, prefab.rotation);
		}

		public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot)
		{
			PrefabPool prefabPool;
			if (!_prefabPools.TryGetValue(prefab, out prefabPool))
			{
				prefabPool = new PrefabPool(prefab);
				CreatePrefabPool(prefabPool);
			}

			Transform instance = prefabPool.TakeDespawned();
			if (instance == null)
			{
				instance = MakeInstance(prefabPool, pos, rot);
			}
			else
			{
				instance.position = pos;
				instance.rotation = rot;
			}
			prefabPool.AddSpawned(instance);
			instance.gameObject.SetActive(true);
			return instance;
		}

		/// <summary>
		/// Deactivates a spawned instance and keeps it for reuse. An instance this pool did not spawn is left alone
		/// (with a warning).
		/// </summary>
		public void Despawn(Transform instance)
		{
			PrefabPool prefabPool;
			if (instance == null || !_poolOfInstance.TryGetValue(instance, out prefabPool) || !prefabPool.spawned.Contains(instance))
			{
				Debug.LogWarning("[PoolManager stand-in] pool " + poolName + " did not spawn " + (instance == null ? "null" : instance.name));
				return;
			}
			instance.gameObject.SetActive(false);
			if (instance.parent != transform)
			{
				instance.parent = transform;
			}
			prefabPool.MoveToDespawned(instance);
		}

		public bool IsSpawned(Transform instance)
		{
			PrefabPool prefabPool;
			return instance != null && _poolOfInstance.TryGetValue(instance, out prefabPool) && prefabPool.spawned.Contains(instance);
		}

		private Transform MakeInstance(PrefabPool prefabPool, Vector3 pos, Quaternion rot)
		{
			GameObject instance = (GameObject)Object.Instantiate(prefabPool.prefab.gameObject, pos, rot);
			Transform instanceTransform = instance.transform;
			instanceTransform.parent = transform;
			_poolOfInstance[instanceTransform] = prefabPool;
			return instanceTransform;
		}

		private void OnDestroy()
		{
			PoolManager.Pools.Forget(this);
		}
	}

	/// <summary>
	/// The instances of one prefab in a SpawnPool. preloadAmount instances are made, inactive, when the prefab pool
	/// is added to the SpawnPool.
	/// </summary>
	public class PrefabPool
	{
		public Transform prefab;
		public int preloadAmount = 1;

		private readonly List<Transform> _spawned = new List<Transform>();
		private readonly List<Transform> _despawned = new List<Transform>();

		public PrefabPool(Transform prefab)
		{
			this.prefab = prefab;
		}

		public SpawnPool spawnPool { get; internal set; }

		public List<Transform> spawned
		{
			get { return _spawned; }
		}

		public int totalCount
		{
			get { return _spawned.Count + _despawned.Count; }
		}

		internal void AddSpawned(Transform instance)
		{
			_spawned.Add(instance);
		}

		internal void AddDespawned(Transform instance)
		{
			_despawned.Add(instance);
		}

		internal void MoveToDespawned(Transform instance)
		{
			_spawned.Remove(instance);
			_despawned.Add(instance);
		}

		/// <summary>
		/// Removes and returns a kept instance that still exists, or null.
		/// </summary>
		internal Transform TakeDespawned()
		{
			while (_despawned.Count > 0)
			{
				Transform instance = _despawned[_despawned.Count - 1];
				_despawned.RemoveAt(_despawned.Count - 1);
				if (instance != null)
				{
					return instance;
				}
			}
			return null;
		}
	}
}
