/*
 * Reports free bytes at a path by querying Android's StatFs through Unity's Java bridge.
 * GetPhysicalFreeSpace always takes the Android route, and the Windows and web-player helpers
 * return -1 in every branch.
 */
using UnityEngine;

namespace Fenrivel.IO
{
	public class DiskSpace
	{
		public DiskSpace ()
		{
		}
		
		public static long GetPhysicalFreeSpace(string filePath)
		{
			return GetPhysicalFreeSpaceOnAndroid (filePath);
		}
		
		private static long GetPhysicalFreeSpaceOnAndroid(string filePath)
		{
			long freeSpace = -1;
			int version = 1;
			using (AndroidJavaClass buildVersion = new AndroidJavaClass("android.os.Build$VERSION"))
			{
				// Reads Build.VERSION.SDK_INT so the StatFs method can be chosen below.
				version = buildVersion.GetStatic<int>("SDK_INT");		
			}
			
			using (var statApi = new AndroidJavaObject("android.os.StatFs", filePath))
			{
				// getAvailableBytes exists only from API level 18. Older devices multiply
				// available blocks by block size after widening both to long; for example,
				// 2,000,000 blocks of 4096 bytes give 8,192,000,000, which would overflow int.
				if(version < 18)
				{
					long blocks = statApi.Call<int>("getAvailableBlocks");
					long blockSize = statApi.Call<int>("getBlockSize");
					freeSpace = blocks * blockSize;
				}
				else
				{
					freeSpace = statApi.Call<long>("getAvailableBytes");
				}
			}
			
			return freeSpace;
		}
		
		private static long GetPhysicalFreeSpaceOnWin(string filePath)
		{
			if (filePath[1] == ':')
			{
				return -1;
			}
			
	        return -1;
		}
		
		private static long GetPhysicalFreeSpaceOnWebPlayer(string filePath)
		{
		
			if (Application.platform == RuntimePlatform.WindowsWebPlayer)
			{
				return GetPhysicalFreeSpaceOnWin(filePath);
			}
			else if (Application.platform == RuntimePlatform.OSXWebPlayer)
			{
				return -1;
			}
			
			return -1;
		}
	}

}
