/*
 * Lists social service targets TWITTER, FB and ALL, with TWITTER as zero.
 */
namespace VoxelBusters.NativePlugins.Internal
{
	using Utility;
	
	public enum eSocialServiceType
{
	TWITTER,
	FB,
	ALL
}
}
