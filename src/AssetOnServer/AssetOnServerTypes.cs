/*
 * Holds the stages of a save job, the result of a free-space check, and a callback that receives a
 * file name with its WWW download.
 */
using UnityEngine;

namespace Fenrivel.AssetOnServer
{
	public enum ESaveProcessState
	{
		IDLE,
		QUEUED_THREAD,
		SAVING,
		FINISH_SAVING,
		FAIL_SAVING,
	}

	public enum EDetermineEnoughSpace
	{
		CANNOT_DETEMINE,
		NOT_ENOUGH_SPACE,
		ENOUGH_SPACE,
	}

	public delegate void AssetRequestCallback(string file, WWW www);
}
