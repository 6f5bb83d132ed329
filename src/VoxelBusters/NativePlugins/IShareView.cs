/*
 * A share view reports through IsReadyToShowView whether it can be shown yet.
 */
namespace VoxelBusters.NativePlugins
{
	using Internal;
	using Utility;
	
	public interface IShareView
	{
		bool IsReadyToShowView { get; }
	}
}
