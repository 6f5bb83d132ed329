/*
 * Exposes the AssetStoreProduct belonging to an implementing object.
 */
using UnityEngine;

namespace VoxelBusters.AssetStoreProductUtility
{
	public interface IAssetStoreProduct
	{
		AssetStoreProduct AssetStoreProduct { get; }
	}
}
