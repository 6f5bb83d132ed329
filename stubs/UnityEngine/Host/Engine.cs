// Stand-in for the Unity engine's player loop (not the real engine): the API a console host uses to build scenes, run frames and feed input.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.Host
{
	/// <summary>
	/// Drives the stand-in engine: frames (Step), scene loading (SceneBuilder, LoadScene),
	/// settings (paths, platform, log sink) and input. Everything runs on the caller's thread.
	/// </summary>
	public static class Engine
	{
		private static string s_PersistentDataPath = Path.Combine(Path.GetTempPath(), "unity-standin", "persistent");

		private static string s_DataPath = Path.Combine(AppContext.BaseDirectory, "Data");

		private static string s_ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");

		// ---- settings ---------------------------------------------------------------------

		/// <summary>
		/// Builds a scene's objects, given the scene's name. Called by LoadScene and by the loads
		/// the game queues (Application.LoadLevel, SceneManager.LoadScene) at the end of a frame,
		/// after the previous scene's objects (except DontDestroyOnLoad ones) were destroyed.
		/// </summary>
		public static Action<string> SceneBuilder;

		/// <summary>Scene names by build index (Application.LoadLevel(int), loadedLevel, Scene.buildIndex).</summary>
		public static readonly List<string> SceneNames = new List<string>();

		/// <summary>What Application.persistentDataPath returns; PlayerPrefs.json is kept there.</summary>
		public static string PersistentDataPath
		{
			get { return s_PersistentDataPath; }
			set { s_PersistentDataPath = value ?? ""; }
		}

		/// <summary>What Application.dataPath returns.</summary>
		public static string DataPath
		{
			get { return s_DataPath; }
			set { s_DataPath = value ?? ""; }
		}

		/// <summary>The folder Resources.Load reads (asset path "A/b" is the file "A/b.*" in it).</summary>
		public static string ResourcesPath
		{
			get { return s_ResourcesPath; }
			set
			{
				if (value != s_ResourcesPath)
				{
					UnityEngine.Resources.ClearCache();
				}
				s_ResourcesPath = value ?? "";
			}
		}

		/// <summary>What Application.platform returns (Android by default).</summary>
		public static RuntimePlatform Platform = RuntimePlatform.Android;

		/// <summary>Where Debug.Log* output goes; by default the console (errors to stderr).</summary>
		public static Action<LogType, string> Log = DefaultLog;

		/// <summary>URLs passed to Application.OpenURL, in order.</summary>
		public static readonly List<string> OpenedUrls = new List<string>();

		/// <summary>Set when the game calls Application.Quit.</summary>
		public static bool QuitRequested;

		/// <summary>When set, SystemInfo.deviceUniqueIdentifier returns it (else an id kept in PlayerPrefs).</summary>
		public static string DeviceUniqueIdentifier;

		/// <summary>
		/// Answers AndroidJavaObject/AndroidJavaClass calls: (class name, member name, arguments,
		/// expected return type) → value. Null (or a null answer) gives default values.
		/// </summary>
		public static Func<string, string, object[], Type, object> AndroidJavaHandler;

		/// <summary>Default log sink: messages to stdout, warnings prefixed, errors and exceptions to stderr.</summary>
		public static void DefaultLog(LogType type, string message)
		{
			switch (type)
			{
				case LogType.Log:
					Console.Out.WriteLine(message);
					break;
				case LogType.Warning:
					Console.Out.WriteLine("Warning: " + message);
					break;
				default:
					Console.Error.WriteLine(type + ": " + message);
					break;
			}
		}

		internal static object CallJava(string className, string member, object[] args, Type returnType)
		{
			Func<string, string, object[], Type, object> h = AndroidJavaHandler;
			return h != null ? h(className, member, args ?? new object[0], returnType) : null;
		}

		// ---- frames -----------------------------------------------------------------------

		/// <summary>Number of WWW requests still in flight.</summary>
		public static int PendingWebRequests
		{
			get { return WWW.PendingCount; }
		}

		/// <summary>True when a scene load is queued for the end of the frame.</summary>
		public static bool SceneLoadPending
		{
			get { return World.s_SceneLoadPending; }
		}

		/// <summary>
		/// Runs one frame of <paramref name="dt"/> seconds: input edges, clocks, as many fixed steps
		/// as fit (Start, FixedUpdate, Rigidbody motion, WaitForFixedUpdate), Start for new
		/// scripts, Update, coroutines, animators, LateUpdate, end-of-frame coroutines, pending
		/// destroys, then a pending scene load. As in Unity, game time advances by at most
		/// Time.maximumDeltaTime (1/3 s) per frame, times Time.timeScale; real time by dt.
		/// </summary>
		public static void Step(float dt)
		{
			if (dt < 0f || float.IsNaN(dt))
			{
				dt = 0f;
			}
			Input.NextFrame();
			Time.s_FrameCount++;
			Time.s_UnscaledDeltaTime = dt;
			Time.s_UnscaledTime += dt;
			Time.s_Realtime += dt;
			float scaled = Math.Min(dt, Time.maximumDeltaTime) * Time.timeScale;
			Time.s_DeltaTime = scaled;
			Time.s_Time += scaled;

			double fixedStep = Time.fixedDeltaTime;
			int guard = 0;
			while (Time.s_FixedTime + fixedStep <= Time.s_Time + 1e-9 && guard++ < 1000)
			{
				Time.s_FixedTime += fixedStep;
				Time.s_InFixedStep = true;
				try
				{
					World.FlushStarts();
					World.RunFrameMessage(t => t.FixedUpdate);
					float fdt = (float)fixedStep;
					foreach (Rigidbody rb in World.s_Rigidbodies.ToArray())
					{
						if (!rb.m_Destroyed && rb.m_GameObject != null && rb.m_GameObject.activeInHierarchy)
						{
							rb.Integrate(fdt);
						}
					}
					CoroutineScheduler.RunFixedPhase();
				}
				finally
				{
					Time.s_InFixedStep = false;
				}
			}

			World.FlushStarts();
			World.RunFrameMessage(t => t.Update);
			CoroutineScheduler.RunUpdatePhase();
			foreach (Animator a in World.s_Animators.ToArray())
			{
				if (!a.m_Destroyed && a.m_Enabled && a.m_GameObject != null && a.m_GameObject.activeInHierarchy)
				{
					a.EngineTick();
				}
			}
			World.RunFrameMessage(t => t.LateUpdate);
			CoroutineScheduler.RunEndOfFramePhase();
			World.ProcessDestroys();
			if (World.s_SceneLoadPending)
			{
				World.RunPendingSceneLoad();
				SceneManagement.SceneManager.CompleteLoads();
			}
		}

		/// <summary>Runs frames of <paramref name="dt"/> seconds until <paramref name="seconds"/> have passed.</summary>
		public static void Run(float seconds, float dt)
		{
			if (dt <= 0f)
			{
				throw new ArgumentException("dt must be positive", "dt");
			}
			int frames = (int)Math.Ceiling(seconds / dt - 1e-6);
			for (int i = 0; i < frames; i++)
			{
				Step(dt);
			}
		}

		// ---- scenes -----------------------------------------------------------------------

		/// <summary>
		/// Loads a scene now: destroys the objects not marked DontDestroyOnLoad, sets the loaded
		/// level name/index, then calls SceneBuilder(name). OnLevelWasLoaded is sent when an
		/// earlier scene was loaded (not for the first one, as in Unity).
		/// </summary>
		public static void LoadScene(string name)
		{
			World.s_SceneLoadPending = false;
			World.LoadSceneNow(name, SceneNames.IndexOf(name));
		}

		/// <summary>
		/// Destroys every object (DontDestroyOnLoad ones and prefab templates too), clears pending
		/// loads, destroys and coroutines, and resets the clocks, input, screen, physics gravity,
		/// the Resources cache, registered resources and the in-memory PlayerPrefs (they are read
		/// from the file again). Settings (paths, SceneBuilder, SceneNames, Log, WWW.HostMap) stay.
		/// </summary>
		public static void Reset()
		{
			World.Reset();
			CoroutineScheduler.Reset();
			Time.Reset();
			Input.Reset();
			Screen.Reset();
			UnityEngine.Physics.Reset();
			UnityEngine.Resources.ClearCache();
			UnityEngine.Resources.ClearRegistered();
			PlayerPrefs.Unload();
			AudioListener.Reset();
			QualitySettings.Reset();
			LayerMask.ResetNames();
			Object.ResetInstanceIDs();
			OpenedUrls.Clear();
			QuitRequested = false;
		}

		/// <summary>Sends OnApplicationPause(paused) to every active script.</summary>
		public static void SendApplicationPause(bool paused)
		{
			World.BroadcastToAll(t => t.OnApplicationPause, paused, true);
		}

		/// <summary>Sends OnApplicationQuit to every active script (what Unity does when the player quits).</summary>
		public static void SendApplicationQuit()
		{
			World.BroadcastToAll(t => t.OnApplicationQuit, null, false);
		}

		/// <summary>
		/// Turns a GameObject tree into a prefab template: it is never active (no Awake, Update or
		/// coroutines), GameObject.Find and FindObjectsOfType skip it, scene loads keep it, and
		/// Instantiate makes live copies of it. Build the tree inactive (SetActive(false) on the
		/// root first) so no Awake runs before this call; the template's active flag is kept for
		/// its copies.
		/// </summary>
		public static void MarkAsPrefab(GameObject root)
		{
			if (root == null)
			{
				return;
			}
			GameObject top = root.transform.root.gameObject;
			top.m_IsPrefabAsset = true;
			World.RefreshActivation(top);
		}

		/// <summary>Makes Resources.Load(path) (and LoadAll of its folder) return this object; null removes it.</summary>
		public static void RegisterResource(string path, Object asset)
		{
			UnityEngine.Resources.Register(path, asset);
		}

		/// <summary>Sets a layer's name for LayerMask.NameToLayer/LayerToName.</summary>
		public static void SetLayerName(int layer, string name)
		{
			LayerMask.SetName(layer, name);
		}

		// ---- screen and input -------------------------------------------------------------

		/// <summary>Sets Screen.width/height (1280x720 by default) and optionally Screen.dpi.</summary>
		public static void SetScreen(int width, int height, float dpi = Screen.DefaultDpi)
		{
			Screen.s_Width = width;
			Screen.s_Height = height;
			Screen.s_Dpi = dpi;
		}

		/// <summary>Presses or releases a key; GetKeyDown/GetKeyUp report it during the next frame.</summary>
		public static void SetKey(KeyCode key, bool down)
		{
			Input.SetKey(key, down);
		}

		/// <summary>Moves the mouse and presses/releases a button (0 left, 1 right, 2 middle; -1: move only).</summary>
		public static void SetMouse(Vector3 position, int button, bool down)
		{
			Input.SetMouse(position, button, down);
		}

		/// <summary>Moves the mouse without changing buttons.</summary>
		public static void SetMousePosition(Vector3 position)
		{
			Input.SetMouse(position, -1, false);
		}

		/// <summary>Sets the touches Input reports (touches/GetTouch/touchCount) until changed; the host sets each touch's phase. No argument clears them.</summary>
		public static void SetTouches(params Touch[] touches)
		{
			Input.SetTouches(touches);
		}

		/// <summary>Sets Input.acceleration (in g; (0,0,-1) lying flat by default).</summary>
		public static void SetAcceleration(Vector3 acceleration)
		{
			Input.SetAcceleration(acceleration);
		}
	}
}
