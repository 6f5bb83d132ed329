// Stand-in for VoxelBusters' AssetStoreProduct (not the real service): just names a product.
namespace VoxelBusters.AssetStoreProductUtility
{
	public class AssetStoreProduct
	{
		public AssetStoreProduct(string productName, string productVersion)
		{
			ProductName = productName;
			ProductVersion = productVersion;
		}

		public string ProductName { get; private set; }

		public string ProductVersion { get; private set; }
	}
}
