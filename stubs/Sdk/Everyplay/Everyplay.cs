// Stand-in for the Everyplay SDK (not the real service): recording is not supported, so nothing is ever recorded or shown.
using System;
using System.Collections.Generic;

/// <summary>
/// Not supported here: every query is false and every action does nothing.
/// </summary>
public static class Everyplay
{
	public static bool IsSupported()
	{
		return false;
	}

	public static bool IsRecordingSupported()
	{
		return false;
	}

	public static bool IsRecording()
	{
		return false;
	}

	public static void StopRecording()
	{
	}

	public static void PlayLastRecording()
	{
	}

	public static void SetMetadata(string key, object value)
	{
	}

	public static void ShowWithPath(string path)
	{
	}
}

public static class EveryplayDictionaryExtensions
{
	/// <summary>
	/// When the key is there and its value is a T (or converts to one, e.g. a long to an int), sets value and
	/// returns true; otherwise leaves value as it was and returns false.
	/// </summary>
	public static bool TryGetValue<T>(this Dictionary<string, object> dict, string key, ref T value)
	{
		object found;
		if (dict == null || key == null || !dict.TryGetValue(key, out found) || found == null)
		{
			return false;
		}
		if (found is T)
		{
			value = (T)found;
			return true;
		}
		if (found is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(T)))
		{
			try
			{
				value = (T)Convert.ChangeType(found, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
		return false;
	}
}
