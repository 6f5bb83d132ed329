// Stand-in for the Unity engine's Debug (not the real engine): log calls go to the host's sink (Engine.Log); drawing calls do nothing.
using System;
using UnityEngine.Host;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	public static class Debug
	{
		/// <summary>The host runs as a release player, not a development build.</summary>
		public static bool isDebugBuild
		{
			get { return false; }
		}

		private static void Write(LogType type, string text)
		{
			Action<LogType, string> sink = Engine.Log;
			if (sink != null)
			{
				sink(type, text);
			}
		}

		private static string Text(object message)
		{
			return message == null ? "Null" : message.ToString();
		}

		public static void Log(object message)
		{
			Write(LogType.Log, Text(message));
		}

		public static void LogFormat(string format, params object[] args)
		{
			Write(LogType.Log, string.Format(format, args));
		}

		public static void LogWarning(object message)
		{
			Write(LogType.Warning, Text(message));
		}

		public static void LogError(object message)
		{
			Write(LogType.Error, Text(message));
		}

		public static void LogException(Exception exception)
		{
			Write(LogType.Exception, exception == null ? "Null" : exception.ToString());
		}

		public static void LogException(Exception exception, Object context)
		{
			LogException(exception);
		}
	}
}
