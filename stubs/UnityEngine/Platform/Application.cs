// Stand-in for the Unity engine's Application (not the real engine): paths and platform from the host's Engine settings; level loads queued for the frame loop.
using System;
using System.IO;
using UnityEngine.Host;

namespace UnityEngine
{
	/// <summary>Result of an asynchronous engine operation; the stand-in's operations finish by the end of the frame.</summary>
	public class AsyncOperation : YieldInstruction, IYieldWait
	{
		internal bool m_IsDone;

		bool IYieldWait.KeepWaiting
		{
			get { return !m_IsDone; }
		}
	}

	public static class Application
	{
		/// <summary>Folder for the game's saved files (Engine.PersistentDataPath; created on first use).</summary>
		public static string persistentDataPath
		{
			get
			{
				string p = Engine.PersistentDataPath;
				try
				{
					Directory.CreateDirectory(p);
				}
				catch (Exception)
				{
				}
				return p;
			}
		}

		public static string dataPath
		{
			get { return Engine.DataPath; }
		}

		public static RuntimePlatform platform
		{
			get { return Engine.Platform; }
		}

		public static bool isPlaying
		{
			get { return true; }
		}

		/// <summary>Index of the loaded level in Engine.SceneNames (-1 when it is not listed).</summary>
		public static int loadedLevel
		{
			get { return World.s_LoadedLevel; }
		}

		public static string loadedLevelName
		{
			get { return World.s_LoadedLevelName; }
		}

		/// <summary>Records the URL in Engine.OpenedUrls; nothing is opened.</summary>
		public static void OpenURL(string url)
		{
			Engine.OpenedUrls.Add(url);
		}

		/// <summary>Sets Engine.QuitRequested; the host decides what to do.</summary>
		public static void Quit()
		{
			Engine.QuitRequested = true;
		}

		/// <summary>Queues a load of the named level at the end of this frame.</summary>
		public static void LoadLevel(string name)
		{
			World.QueueSceneLoad(name, Engine.SceneNames.IndexOf(name));
		}
	}
}
