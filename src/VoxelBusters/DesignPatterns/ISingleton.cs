/*
 * A singleton exposes ForceDestroy to tear down its instance on demand.
 */
namespace VoxelBusters.DesignPatterns
{
	public interface ISingleton
	{
		void ForceDestroy ();
	}
}
