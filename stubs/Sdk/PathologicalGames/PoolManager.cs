// Stand-in for PathologicalGames PoolManager (not the real library): real pooling of spawned instances, written from the game's calls.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public static class PoolManager
	{
		public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
	}

	/// <summary>
	/// The spawn pools by name. Create makes a pool on a new GameObject of that name.
	/// </summary>
	public class SpawnPoolsDict : IEnumerable<KeyValuePair<string, SpawnPool>>
	{
		private readonly Dictionary<string, SpawnPool> _pools = new Dictionary<string, SpawnPool>();

		/// <summary>
		/// A new pool on a new GameObject named poolName. If a live pool of that name exists it is returned instead
		/// (with a warning); a destroyed one is replaced.
		/// </summary>
		public SpawnPool Create(string poolName)
		{
			SpawnPool existing;
			if (TryGetValue(poolName, out existing))
			{
				Debug.LogWarning("[PoolManager stand-in] a pool named " + poolName + " already exists; returning it");
				return existing;
			}
			GameObject owner = new GameObject(poolName);
			SpawnPool pool = owner.AddComponent<SpawnPool>();
			pool.poolName = poolName;
			_pools[poolName] = pool;
			return pool;
		}

		public bool TryGetValue(string poolName, out SpawnPool pool)
		{
			if (poolName != null && _pools.TryGetValue(poolName, out pool))
			{
				if (pool != null)
				{
					return true;
				}
				_pools.Remove(poolName);
			}
			pool = null;
			return false;
		}

		internal void Forget(SpawnPool pool)
		{
			SpawnPool registered;
			if (pool.poolName != null && _pools.TryGetValue(pool.poolName, out registered) && ReferenceEquals(registered, pool))
			{
				_pools.Remove(pool.poolName);
			}
		}

		private void RemoveDestroyed()
		{
			List<string> gone = new List<string>();
			foreach (KeyValuePair<string, SpawnPool> entry in _pools)
			{
				if (entry.Value == null)
				{
					gone.Add(entry.Key);
				}
			}
			foreach (string name in gone)
			{
				_pools.Remove(name);
			}
		}

		public IEnumerator<KeyValuePair<string, SpawnPool>> GetEnumerator()
		{
			RemoveDestroyed();
			return new List<KeyValuePair<string, SpawnPool>>(_pools).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
