// Stand-in for the Unity engine's script messaging (not the real engine): finds message methods by reflection (public or private, cached per type) and calls them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>The lifecycle methods a script type declares (null when absent).</summary>
	internal sealed class TypeMessages
	{
		public MethodInfo Awake;

		public MethodInfo OnEnable;

		public MethodInfo OnDisable;

		public MethodInfo Start;

		public MethodInfo Update;

		public MethodInfo LateUpdate;

		public MethodInfo FixedUpdate;

		public MethodInfo OnDestroy;

		public MethodInfo OnLevelWasLoaded;

		public MethodInfo OnApplicationPause;

		public MethodInfo OnApplicationQuit;
	}

	internal static class Messages
	{
		private const BindingFlags DeclaredInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		private static readonly Dictionary<Type, TypeMessages> s_Tables = new Dictionary<Type, TypeMessages>();

		private static readonly Dictionary<(Type, string), MethodInfo[]> s_ByName = new Dictionary<(Type, string), MethodInfo[]>();

		private static readonly object[] s_NoArgs = new object[0];

		internal static TypeMessages Table(Type type)
		{
			TypeMessages table;
			if (s_Tables.TryGetValue(type, out table))
			{
				return table;
			}
			table = new TypeMessages();
			table.Awake = FindLifecycle(type, "Awake", null);
			table.OnEnable = FindLifecycle(type, "OnEnable", null);
			table.OnDisable = FindLifecycle(type, "OnDisable", null);
			table.Start = FindLifecycle(type, "Start", null);
			table.Update = FindLifecycle(type, "Update", null);
			table.LateUpdate = FindLifecycle(type, "LateUpdate", null);
			table.FixedUpdate = FindLifecycle(type, "FixedUpdate", null);
			table.OnDestroy = FindLifecycle(type, "OnDestroy", null);
			table.OnLevelWasLoaded = FindLifecycle(type, "OnLevelWasLoaded", typeof(int));
			table.OnApplicationPause = FindLifecycle(type, "OnApplicationPause", typeof(bool));
			table.OnApplicationQuit = FindLifecycle(type, "OnApplicationQuit", null);
			s_Tables[type] = table;
			return table;
		}

		/// <summary>A message method with no parameter, or with one of the given type (or none when the type is null).</summary>
		private static MethodInfo FindLifecycle(Type type, string name, Type paramType)
		{
			MethodInfo noArg = null;
			foreach (MethodInfo m in Methods(type, name))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0 && noArg == null)
				{
					noArg = m;
					if (paramType == null)
					{
						return m;
					}
				}
				else if (paramType != null && ps.Length == 1 && ps[0].ParameterType == paramType)
				{
					return m;
				}
			}
			return noArg;
		}

		/// <summary>Methods of that name declared by the script's own classes (most derived first), excluding the engine's.</summary>
		internal static MethodInfo[] Methods(Type type, string name)
		{
			(Type, string) key = (type, name);
			MethodInfo[] found;
			if (s_ByName.TryGetValue(key, out found))
			{
				return found;
			}
			List<MethodInfo> list = new List<MethodInfo>();
			Assembly engine = typeof(Object).Assembly;
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				if (t.Assembly == engine)
				{
					break;
				}
				foreach (MethodInfo m in t.GetMethods(DeclaredInstance))
				{
					if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length > 1)
					{
						continue;
					}
					bool overridden = false;
					foreach (MethodInfo seen in list)
					{
						MethodInfo a = seen.GetBaseDefinition();
						MethodInfo b = m.GetBaseDefinition();
						if (m.IsVirtual && a.MetadataToken == b.MetadataToken && a.Module == b.Module)
						{
							overridden = true;
							break;
						}
					}
					if (!overridden)
					{
						list.Add(m);
					}
				}
			}
			found = list.ToArray();
			s_ByName[key] = found;
			return found;
		}

		internal static void InvokeLifecycle(Object target, string name)
		{
			MethodInfo m = FindLifecycle(target.GetType(), name, null);
			if (m != null)
			{
				InvokeLifecycle(target, m);
			}
		}

		internal static void InvokeLifecycle(Object target, MethodInfo m)
		{
			if (m == null)
			{
				return;
			}
			Call(target, m, m.GetParameters().Length == 0 ? s_NoArgs : new object[] { null });
		}

		internal static void InvokeLifecycle(Object target, MethodInfo m, object arg)
		{
			if (m == null)
			{
				return;
			}
			Call(target, m, m.GetParameters().Length == 0 ? s_NoArgs : new object[] { arg });
		}

		/// <summary>Calls a message method; exceptions are logged (like Unity) and a returned IEnumerator runs as a coroutine.</summary>
		private static void Call(Object target, MethodInfo m, object[] args)
		{
			try
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 1 && args.Length == 1 && args[0] == null && ps[0].ParameterType.IsValueType)
				{
					args = new object[] { Activator.CreateInstance(ps[0].ParameterType) };
				}
				// Any message method that returns an IEnumerator is started as a coroutine here,
				// whatever its name. Unity does this only for some messages, such as Start, and
				// not for others, such as Awake or Update.
				object result = m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
				IEnumerator routine = result as IEnumerator;
				MonoBehaviour mb = target as MonoBehaviour;
				if (routine != null && mb != null && !mb.m_Destroyed)
				{
					mb.StartCoroutine(routine);
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e, target);
			}
		}

		/// <summary>Calls the named method (0 or 1 parameter) on every script of the object; true when one was found.</summary>
		private static bool SendTo(GameObject go, string methodName, object value, bool hasArg)
		{
			bool received = false;
			Component[] comps = go.m_Components.ToArray();
			foreach (Component c in comps)
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_Destroyed)
				{
					continue;
				}
				MethodInfo[] candidates = Methods(mb.GetType(), methodName);
				if (candidates.Length == 0)
				{
					continue;
				}
				MethodInfo best = Choose(candidates, value, hasArg);
				if (best == null)
				{
					Debug.LogError("Failed to call function " + methodName + " of class " + mb.GetType().Name + ": no overload takes " + (hasArg ? "that argument" : "no argument"));
					continue;
				}
				received = true;
				Call(mb, best, best.GetParameters().Length == 0 ? s_NoArgs : new object[] { value });
			}
			return received;
		}

		private static MethodInfo Choose(MethodInfo[] candidates, object value, bool hasArg)
		{
			MethodInfo noArg = null;
			MethodInfo oneArg = null;
			foreach (MethodInfo m in candidates)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0)
				{
					if (noArg == null)
					{
						noArg = m;
					}
					continue;
				}
				Type pt = ps[0].ParameterType;
				bool fits = value == null ? (!pt.IsValueType || Nullable.GetUnderlyingType(pt) != null || !hasArg) : pt.IsInstanceOfType(value);
				if (fits && oneArg == null)
				{
					oneArg = m;
				}
			}
			if (hasArg)
			{
				return oneArg ?? noArg;
			}
			return noArg ?? oneArg;
		}

		internal static void Send(GameObject go, string methodName, object value, bool hasArg, SendMessageOptions options)
		{
			bool received = false;
			if (go != null && !go.m_Destroyed && go.activeInHierarchy)
			{
				received = SendTo(go, methodName, value, hasArg);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}
	}
}
