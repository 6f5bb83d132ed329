// Stand-in for the Unity engine's SystemInfo (not the real engine): a fixed description of a device, with a stable unique id kept in PlayerPrefs.
using System;
using UnityEngine.Host;

namespace UnityEngine
{
	public static class SystemInfo
	{
		internal const string DeviceIdKey = "__standin_deviceUniqueIdentifier";

		/// <summary>Engine.DeviceUniqueIdentifier when set; otherwise an id made once and kept in PlayerPrefs.</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (!string.IsNullOrEmpty(Engine.DeviceUniqueIdentifier))
				{
					return Engine.DeviceUniqueIdentifier;
				}
				string id = PlayerPrefs.GetString(DeviceIdKey, "");
				if (id.Length == 0)
				{
					id = Guid.NewGuid().ToString("N");
					PlayerPrefs.SetString(DeviceIdKey, id);
				}
				return id;
			}
		}
	}

	public static class QualitySettings
	{
		private static int s_Level = 2;

		public static int vSyncCount { get; set; } = 1;

		public static int antiAliasing { get; set; }

		public static float shadowDistance { get; set; } = 40f;

		public static int pixelLightCount { get; set; } = 1;

		public static int masterTextureLimit { get; set; }

		internal static void Reset()
		{
			s_Level = 2;
			vSyncCount = 1;
			antiAliasing = 0;
			shadowDistance = 40f;
			pixelLightCount = 1;
			masterTextureLimit = 0;
		}
	}
}
