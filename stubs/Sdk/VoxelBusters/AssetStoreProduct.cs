// Stand-in for VoxelBusters' AssetStoreProduct (not the real service): the type IAssetStoreProduct names; nothing reads it.
namespace VoxelBusters.AssetStoreProductUtility
{
	public class AssetStoreProduct
	{
	}
}
