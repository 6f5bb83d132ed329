// Stand-in for the Unity engine's SceneManagement (not the real engine): scene loads queued for the end of the frame; the host builds the scene.
using System.Collections.Generic;
using UnityEngine.Host;

namespace UnityEngine.SceneManagement
{
	/// <summary>The loaded scene: its name and its index in Engine.SceneNames.</summary>
	public struct Scene
	{
		private readonly string m_Name;

		private readonly int m_BuildIndex;

		internal Scene(string name, int buildIndex)
		{
			m_Name = name;
			m_BuildIndex = buildIndex;
		}

		public string name
		{
			get { return m_Name ?? ""; }
		}

		public static bool operator ==(Scene a, Scene b)
		{
			return a.m_Name == b.m_Name && a.m_BuildIndex == b.m_BuildIndex;
		}

		public static bool operator !=(Scene a, Scene b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			return other is Scene && this == (Scene)other;
		}

		public override int GetHashCode()
		{
			return (m_Name ?? "").GetHashCode() ^ m_BuildIndex;
		}
	}

	public static class SceneManager
	{
		private static readonly List<AsyncOperation> s_Loads = new List<AsyncOperation>();

		public static Scene GetActiveScene()
		{
			return new Scene(World.s_AnyLevelLoaded ? World.s_LoadedLevelName : null, World.s_LoadedLevel);
		}

		/// <summary>Queues a load of the named scene at the end of this frame.</summary>
		public static void LoadScene(string sceneName)
		{
			Application.LoadLevel(sceneName);
		}

		/// <summary>Marks the async loads done (after the frame's scene load ran).</summary>
		internal static void CompleteLoads()
		{
			foreach (AsyncOperation op in s_Loads)
			{
				op.m_IsDone = true;
			}
			s_Loads.Clear();
		}
	}
}
