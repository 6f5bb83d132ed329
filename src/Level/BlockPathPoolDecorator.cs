using UnityEngine;
using PathologicalGames;

namespace Fenrivel.Level
{
	/// <summary>
	/// A SpawnPool of block instances that resets a block (triggers, placed obstacles, pickups
	/// shown) when it goes back to the pool.
	/// </summary>
	public class BlockPathPoolDecorator
	{
		private const int PRELOAD_AMOUNT = 1;

		private SpawnPool _pool;

		public BlockPathPoolDecorator(string poolName)
		{
			_pool = PoolManager.Pools.Create(poolName);
		}

		/// <summary>
		/// Makes one inactive instance of every block prefab the manager knows.
		/// </summary>
		public void WarmUpPool(PrefabBlockManager prefabBlockManager)
		{
			foreach(PrefabBlockInfo prefabBlockInfo in prefabBlockManager.m_prefabBlockInfos)
			{
				PrefabPool prefabPool = new PrefabPool(prefabBlockInfo.m_prefab.transform);
				prefabPool.preloadAmount = PRELOAD_AMOUNT;
				_pool.CreatePrefabPool(prefabPool);
			}
		}

		public GameObject Spawn(PrefabBlockInfo prefabBlockInfo, Vector3 position, Quaternion rotation)
		{
			return _pool.Spawn(prefabBlockInfo.m_prefab.transform, position, rotation).gameObject;
		}

		public void Despawn(InstanceBlockInfo instanceBlockInfo)
		{
			if(instanceBlockInfo.m_instance == null)
			{
				return;
			}
			instanceBlockInfo.Deactivate();
			instanceBlockInfo.m_blockInfo.ResetBlock();
			_pool.Despawn(instanceBlockInfo.m_instance.transform);
		}
	}
}
