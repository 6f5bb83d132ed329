// Stand-in for the Unity engine's object registry (not the real engine): keeps every live GameObject and script, runs activation, destruction and scene loads.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>
	/// The scene: all live GameObjects (in creation order), the scripts the frame loop drives,
	/// pending Start calls, pending destroys and the pending scene load.
	/// </summary>
	internal static class World
	{
		private struct DestroyRequest
		{
			public Object Target;

			public double DueTime;
		}

		internal static readonly List<GameObject> s_GameObjects = new List<GameObject>();

		internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();

		internal static readonly List<Rigidbody> s_Rigidbodies = new List<Rigidbody>();

		internal static readonly List<Animator> s_Animators = new List<Animator>();

		private static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();

		private static readonly List<DestroyRequest> s_PendingDestroys = new List<DestroyRequest>();

		private static readonly List<WeakReference<Object>> s_LooseObjects = new List<WeakReference<Object>>();

		private static long s_Order;

		private static bool s_NeedsCompaction;

		internal static string s_LoadedLevelName = "";

		internal static int s_LoadedLevel = -1;

		internal static bool s_AnyLevelLoaded;

		internal static bool s_SceneLoadPending;

		internal static string s_PendingSceneName;

		internal static int s_PendingSceneIndex;

		internal static double s_LevelLoadTime;

		// ---- registration -----------------------------------------------------------------

		internal static void Register(GameObject go)
		{
			go.m_Order = ++s_Order;
			s_GameObjects.Add(go);
		}

		internal static void RegisterLooseObject(Object o)
		{
			if (s_LooseObjects.Count > 256 && (s_LooseObjects.Count & 255) == 0)
			{
				s_LooseObjects.RemoveAll(w => !w.TryGetTarget(out Object t) || t.m_Destroyed);
			}
			s_LooseObjects.Add(new WeakReference<Object>(o));
		}

		/// <summary>Creates an engine object of the given type, running its constructor when it has a parameterless one.</summary>
		internal static Object CreateInstance(Type type)
		{
			ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (ctor != null)
			{
				try
				{
					return (Object)ctor.Invoke(BindingFlags.DoNotWrapExceptions, null, null, null);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
			Object o = (Object)RuntimeHelpers.GetUninitializedObject(type);
			o.m_InstanceID = Object.NextInstanceID();
			o.m_Name = "";
			return o;
		}

		internal static IEnumerable<GameObject> LiveGameObjects()
		{
			for (int i = 0; i < s_GameObjects.Count; i++)
			{
				GameObject go = s_GameObjects[i];
				if (!go.m_Destroyed)
				{
					yield return go;
				}
			}
		}

		// ---- components -------------------------------------------------------------------

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (go == null || go.m_Destroyed)
			{
				Debug.LogError("AddComponent on a destroyed GameObject");
				return null;
			}
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface || type.ContainsGenericParameters)
			{
				Debug.LogError("AddComponent: " + (type == null ? "null" : type.FullName) + " is not a concrete Component type");
				return null;
			}
			if (type == typeof(Transform))
			{
				return go.m_Transform;
			}
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type required in new Type[] { req.m_Type0, req.m_Type1, req.m_Type2 })
				{
					if (required != null && required != type && go.GetComponent(required) == null)
					{
						AddComponent(go, required);
					}
				}
			}
			if (type.IsDefined(typeof(DisallowMultipleComponent), true) && go.GetComponent(type) != null)
			{
				Debug.LogError("Can't add component '" + type.Name + "' to " + go.m_Name + " because such a component is already added to the game object!");
				return null;
			}
			Component c = (Component)CreateInstance(type);
			c.m_GameObject = go;
			go.m_Components.Add(c);
			RegisterComponent(c);
			ActivateComponent(c, go.activeInHierarchy);
			return c;
		}

		/// <summary>Adds a new component to the lists the frame loop walks (no messages).</summary>
		internal static void RegisterComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				mb.m_Order = ++s_Order;
				s_Behaviours.Add(mb);
			}
			Rigidbody rb = c as Rigidbody;
			if (rb != null)
			{
				s_Rigidbodies.Add(rb);
			}
			Animator an = c as Animator;
			if (an != null)
			{
				s_Animators.Add(an);
			}
		}

		// ---- activation -------------------------------------------------------------------

		/// <summary>Brings every component of the object and its children in line with activeInHierarchy (Awake, OnEnable, OnDisable).</summary>
		internal static void RefreshActivation(GameObject go)
		{
			if (go == null || go.m_Destroyed)
			{
				return;
			}
			Component[] comps = go.m_Components.ToArray();
			foreach (Component c in comps)
			{
				if (c.m_Destroyed || c.m_GameObject != go)
				{
					continue;
				}
				ActivateComponent(c, go.activeInHierarchy);
			}
			if (!go.activeInHierarchy)
			{
				CoroutineScheduler.StopAllOn(go);
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
			{
				if (child.m_Parent == go.m_Transform)
				{
					RefreshActivation(child.m_GameObject);
				}
			}
		}

		private static void ActivateComponent(Component c, bool active)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				if (active && !mb.m_Awoken)
				{
					mb.m_Awoken = true;
					Messages.InvokeLifecycle(mb, Messages.Table(mb.GetType()).Awake);
					if (mb.m_Destroyed || mb.m_GameObject == null)
					{
						return;
					}
					active = mb.m_GameObject.activeInHierarchy;
				}
				RefreshBehaviourState(mb, active);
			}
			else
			{
				Behaviour b = c as Behaviour;
				if (b != null)
				{
					b.m_EnabledActive = active && b.m_Enabled;
				}
			}
			if (c.m_EngineActive != active && !c.m_Destroyed)
			{
				c.m_EngineActive = active;
				c.OnEngineActivation(active);
			}
		}

		/// <summary>Called when a behaviour's enabled flag changes.</summary>
		internal static void RefreshBehaviour(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			bool active = b.m_GameObject.activeInHierarchy;
			if (mb != null)
			{
				RefreshBehaviourState(mb, active);
			}
			else
			{
				b.m_EnabledActive = active && b.m_Enabled;
			}
		}

		private static void RefreshBehaviourState(MonoBehaviour mb, bool goActive)
		{
			bool want = goActive && mb.m_Enabled && mb.m_Awoken && !mb.m_Destroyed;
			if (want == mb.m_EnabledActive)
			{
				return;
			}
			mb.m_EnabledActive = want;
			TypeMessages table = Messages.Table(mb.GetType());
			if (want)
			{
				Messages.InvokeLifecycle(mb, table.OnEnable);
				if (!mb.m_Started && !mb.m_StartQueued)
				{
					mb.m_StartQueued = true;
					s_PendingStart.Add(mb);
				}
			}
			else
			{
				Messages.InvokeLifecycle(mb, table.OnDisable);
			}
		}

		/// <summary>Calls Start on every enabled behaviour that has not started yet.</summary>
		internal static void FlushStarts()
		{
			for (int guard = 0; guard < 16 && s_PendingStart.Count > 0; guard++)
			{
				MonoBehaviour[] batch = s_PendingStart.ToArray();
				s_PendingStart.Clear();
				foreach (MonoBehaviour mb in batch)
				{
					mb.m_StartQueued = false;
					if (mb.m_Destroyed || mb.m_Started || !mb.m_EnabledActive)
					{
						continue;
					}
					mb.m_Started = true;
					Messages.InvokeLifecycle(mb, Messages.Table(mb.GetType()).Start);
				}
			}
		}

		/// <summary>Calls a per-frame message (Update, LateUpdate, FixedUpdate) on every started, enabled, active behaviour.</summary>
		internal static void RunFrameMessage(Func<TypeMessages, MethodInfo> select)
		{
			MonoBehaviour[] all = s_Behaviours.ToArray();
			foreach (MonoBehaviour mb in all)
			{
				if (mb.m_Destroyed || !mb.m_Started || !mb.m_EnabledActive)
				{
					continue;
				}
				MethodInfo m = select(Messages.Table(mb.GetType()));
				if (m != null)
				{
					Messages.InvokeLifecycle(mb, m);
				}
			}
		}

		/// <summary>Sends a one-argument message to every active script (OnLevelWasLoaded, OnApplicationPause...).</summary>
		internal static void BroadcastToAll(Func<TypeMessages, MethodInfo> select, object arg, bool hasArg)
		{
			MonoBehaviour[] all = s_Behaviours.ToArray();
			foreach (MonoBehaviour mb in all)
			{
				if (mb.m_Destroyed || !mb.m_Awoken || mb.m_GameObject == null || !mb.m_GameObject.activeInHierarchy)
				{
					continue;
				}
				MethodInfo m = select(Messages.Table(mb.GetType()));
				if (m == null)
				{
					continue;
				}
				if (m.GetParameters().Length == 1)
				{
					Messages.InvokeLifecycle(mb, m, hasArg ? arg : null);
				}
				else
				{
					Messages.InvokeLifecycle(mb, m);
				}
			}
		}

		// ---- destruction ------------------------------------------------------------------

		internal static void ScheduleDestroy(Object obj, float t)
		{
			DestroyRequest r;
			r.Target = obj;
			r.DueTime = t > 0f ? Time.s_Time + t : double.NegativeInfinity;
			if (t <= 0f)
			{
				if (obj.m_DestroyPending)
				{
					return;
				}
				obj.m_DestroyPending = true;
			}
			s_PendingDestroys.Add(r);
		}

		/// <summary>Destroys every object whose destroy time has come.</summary>
		internal static void ProcessDestroys()
		{
			for (int guard = 0; guard < 64; guard++)
			{
				List<Object> due = null;
				for (int i = s_PendingDestroys.Count - 1; i >= 0; i--)
				{
					DestroyRequest r = s_PendingDestroys[i];
					if (r.Target.m_Destroyed)
					{
						s_PendingDestroys.RemoveAt(i);
						continue;
					}
					if (r.DueTime <= Time.s_Time)
					{
						if (due == null)
						{
							due = new List<Object>();
						}
						due.Insert(0, r.Target);
						s_PendingDestroys.RemoveAt(i);
					}
				}
				if (due == null)
				{
					break;
				}
				foreach (Object o in due)
				{
					DestroyNow(o);
				}
			}
			Compact();
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null || obj.m_Destroyed)
			{
				return;
			}
			GameObject go = obj as GameObject;
			if (go != null)
			{
				DestroyGameObject(go);
				return;
			}
			Component c = obj as Component;
			if (c != null)
			{
				// Destroying a Transform here destroys its whole GameObject and every child. Unity
				// instead refuses to destroy a Transform, logs an error, and leaves the object in
				// place.
				if (c is Transform)
				{
					if (c.m_GameObject != null)
					{
						DestroyGameObject(c.m_GameObject);
					}
					return;
				}
				DestroyComponent(c);
				return;
			}
			ScriptableObject so = obj as ScriptableObject;
			if (so != null)
			{
				Messages.InvokeLifecycle(so, "OnDisable");
				Messages.InvokeLifecycle(so, "OnDestroy");
			}
			obj.m_Destroyed = true;
			Resources.Forget(obj);
		}

		private static void CollectTree(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform child in go.m_Transform.m_Children)
			{
				CollectTree(child.m_GameObject, list);
			}
		}

		private static void DestroyGameObject(GameObject root)
		{
			List<GameObject> tree = new List<GameObject>();
			CollectTree(root, tree);
			foreach (GameObject go in tree)
			{
				go.m_DestroyPending = true;
			}
			// OnDisable for everything that was enabled and active.
			foreach (GameObject go in tree)
			{
				foreach (Component c in go.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && mb.m_EnabledActive)
					{
						mb.m_EnabledActive = false;
						Messages.InvokeLifecycle(mb, Messages.Table(mb.GetType()).OnDisable);
					}
					if (c.m_EngineActive)
					{
						c.m_EngineActive = false;
						c.OnEngineActivation(false);
					}
				}
				CoroutineScheduler.StopAllOn(go);
			}
			// OnDestroy for every script that was awoken.
			foreach (GameObject go in tree)
			{
				foreach (Component c in go.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && mb.m_Awoken && !mb.m_Destroyed)
					{
						Messages.InvokeLifecycle(mb, Messages.Table(mb.GetType()).OnDestroy);
					}
				}
			}
			Transform parent = root.m_Transform.m_Parent;
			if (parent != null)
			{
				parent.m_Children.Remove(root.m_Transform);
				root.m_Transform.m_Parent = null;
			}
			tree.Clear();
			CollectTree(root, tree);
			foreach (GameObject go in tree)
			{
				CoroutineScheduler.StopAllOn(go);
				foreach (Component c in go.m_Components)
				{
					c.m_Destroyed = true;
				}
				go.m_Destroyed = true;
			}
			s_NeedsCompaction = true;
		}

		private static void DestroyComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				if (mb.m_EnabledActive)
				{
					mb.m_EnabledActive = false;
					Messages.InvokeLifecycle(mb, Messages.Table(mb.GetType()).OnDisable);
				}
				CoroutineScheduler.StopAll(mb);
				if (mb.m_Awoken && !mb.m_Destroyed)
				{
					Messages.InvokeLifecycle(mb, Messages.Table(mb.GetType()).OnDestroy);
				}
			}
			if (c.m_EngineActive)
			{
				c.m_EngineActive = false;
				c.OnEngineActivation(false);
			}
			if (c.m_GameObject != null)
			{
				c.m_GameObject.m_Components.Remove(c);
			}
			c.m_Destroyed = true;
			s_NeedsCompaction = true;
		}

		private static void Compact()
		{
			if (!s_NeedsCompaction)
			{
				return;
			}
			s_NeedsCompaction = false;
			s_GameObjects.RemoveAll(g => g.m_Destroyed);
			s_Behaviours.RemoveAll(b => b.m_Destroyed);
			s_Rigidbodies.RemoveAll(b => b.m_Destroyed);
			s_Animators.RemoveAll(b => b.m_Destroyed);
		}

		// ---- finding ----------------------------------------------------------------------

		internal static IEnumerable<Object> EnumerateObjectsOfType(Type type)
		{
			if (type == null)
			{
				yield break;
			}
			bool wantsGameObjects = type.IsAssignableFrom(typeof(GameObject));
			bool wantsComponents = typeof(Component).IsAssignableFrom(type) || type.IsAssignableFrom(typeof(Component)) || type.IsInterface;
			if (wantsGameObjects || wantsComponents)
			{
				for (int i = 0; i < s_GameObjects.Count; i++)
				{
					GameObject go = s_GameObjects[i];
					if (go.m_Destroyed || !go.activeInHierarchy)
					{
						continue;
					}
					if (wantsGameObjects)
					{
						yield return go;
					}
					if (wantsComponents)
					{
						for (int j = 0; j < go.m_Components.Count; j++)
						{
							Component c = go.m_Components[j];
							if (!c.m_Destroyed && type.IsInstanceOfType(c))
							{
								yield return c;
							}
						}
					}
				}
			}
			if (!type.IsSealed || !wantsGameObjects)
			{
				for (int i = 0; i < s_LooseObjects.Count; i++)
				{
					if (s_LooseObjects[i].TryGetTarget(out Object o) && !o.m_Destroyed && type.IsInstanceOfType(o))
					{
						yield return o;
					}
				}
			}
		}

		internal static GameObject FindByNameOrPath(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			if (name.IndexOf('/') < 0)
			{
				foreach (GameObject go in LiveGameObjects())
				{
					if (go.m_Name == name && go.activeInHierarchy)
					{
						return go;
					}
				}
				return null;
			}
			bool rooted = name[0] == '/';
			string trimmed = name.Trim('/');
			int slash = trimmed.IndexOf('/');
			string first = slash < 0 ? trimmed : trimmed.Substring(0, slash);
			string rest = slash < 0 ? "" : trimmed.Substring(slash + 1);
			foreach (GameObject go in LiveGameObjects())
			{
				if (go.m_Name != first || !go.activeInHierarchy)
				{
					continue;
				}
				if (rooted && go.m_Transform.m_Parent != null)
				{
					continue;
				}
				Transform t = go.m_Transform.Find(rest);
				if (t != null && t.m_GameObject.activeInHierarchy)
				{
					return t.m_GameObject;
				}
			}
			return null;
		}

		// ---- scenes -----------------------------------------------------------------------

		internal static void QueueSceneLoad(string name, int index)
		{
			s_SceneLoadPending = true;
			s_PendingSceneName = name;
			s_PendingSceneIndex = index;
		}

		internal static void RunPendingSceneLoad()
		{
			if (!s_SceneLoadPending)
			{
				return;
			}
			s_SceneLoadPending = false;
			LoadSceneNow(s_PendingSceneName, s_PendingSceneIndex);
		}

		/// <summary>Destroys the scene (keeping DontDestroyOnLoad objects), then asks the host to build the named one.</summary>
		internal static void LoadSceneNow(string name, int index)
		{
			bool sendLevelLoaded = s_AnyLevelLoaded;
			List<GameObject> roots = new List<GameObject>();
			foreach (GameObject go in LiveGameObjects())
			{
				if (go.m_Transform.m_Parent == null && !go.m_DontDestroyOnLoad && !go.m_IsPrefabAsset)
				{
					roots.Add(go);
				}
			}
			foreach (GameObject go in roots)
			{
				DestroyNow(go);
			}
			Compact();
			s_LoadedLevelName = name ?? "";
			s_LoadedLevel = index;
			s_AnyLevelLoaded = true;
			s_LevelLoadTime = Time.s_Time;
			Action<string> builder = UnityEngine.Host.Engine.SceneBuilder;
			if (builder != null)
			{
				builder(name);
			}
			else
			{
				Debug.LogWarning("Engine.SceneBuilder is not set: scene '" + name + "' is empty");
			}
			if (sendLevelLoaded)
			{
				BroadcastToAll(t => t.OnLevelWasLoaded, index, true);
			}
		}

		internal static void Reset()
		{
			for (int guard = 0; guard < 8; guard++)
			{
				List<GameObject> roots = new List<GameObject>();
				foreach (GameObject go in LiveGameObjects())
				{
					if (go.m_Transform.m_Parent == null)
					{
						roots.Add(go);
					}
				}
				if (roots.Count == 0)
				{
					break;
				}
				foreach (GameObject go in roots)
				{
					DestroyNow(go);
				}
			}
			foreach (WeakReference<Object> w in s_LooseObjects.ToArray())
			{
				if (w.TryGetTarget(out Object o) && !o.m_Destroyed)
				{
					DestroyNow(o);
				}
			}
			foreach (GameObject go in s_GameObjects)
			{
				go.m_Destroyed = true;
			}
			s_GameObjects.Clear();
			foreach (MonoBehaviour mb in s_Behaviours)
			{
				mb.m_Destroyed = true;
			}
			s_Behaviours.Clear();
			s_Rigidbodies.Clear();
			s_Animators.Clear();
			s_PendingStart.Clear();
			s_PendingDestroys.Clear();
			s_LooseObjects.Clear();
			s_NeedsCompaction = false;
			s_Order = 0;
			s_LoadedLevelName = "";
			s_LoadedLevel = -1;
			s_AnyLevelLoaded = false;
			s_SceneLoadPending = false;
			s_PendingSceneName = null;
			s_PendingSceneIndex = -1;
			s_LevelLoadTime = 0;
		}
	}
}
