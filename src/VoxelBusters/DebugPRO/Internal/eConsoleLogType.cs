/*
 * Each log type is one bit, from ERROR 1 up to EXCEPTION 16, so types can be OR-ed into a filter
 * mask.
 */
using UnityEngine;

namespace VoxelBusters.DebugPRO.Internal
{
	public enum eConsoleLogType
	{
	    ERROR 			= 1 << 0,
	    ASSERT 			= 1 << 1,
	    WARNING 		= 1 << 2,
	    INFO 			= 1 << 3,
	    EXCEPTION 		= 1 << 4
	}
}
