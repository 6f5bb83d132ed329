// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredPrefs (not the real toolkit): plain PlayerPrefs under the same key, no encryption.
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	/// <summary>
	/// Passes every call to UnityEngine.PlayerPrefs with the key unchanged.
	/// </summary>
	public static class ObscuredPrefs
	{
		public static bool HasKey(string key)
		{
			return PlayerPrefs.HasKey(key);
		}

		public static string GetString(string key)
		{
			return PlayerPrefs.GetString(key);
		}

		public static void SetString(string key, string value)
		{
			PlayerPrefs.SetString(key, value);
		}

		public static void Save()
		{
			PlayerPrefs.Save();
		}
	}
}
