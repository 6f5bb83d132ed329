// Stand-in for the Unity engine's Object (not the real engine): base of every engine object, with Unity's "fake null" for destroyed objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Base class of everything the engine manages. A destroyed Object compares equal to null and
	/// converts to false, like in Unity, although the C# reference is still alive.
	/// </summary>
	public class Object
	{
		[NonSerialized]
		internal int m_InstanceID;

		[NonSerialized]
		internal bool m_Destroyed;

		[NonSerialized]
		internal bool m_DestroyPending;

		internal string m_Name = "";

		private HideFlags m_HideFlags;

		private static int s_NextInstanceID;

		public Object()
		{
			m_InstanceID = NextInstanceID();
		}

		internal static int NextInstanceID()
		{
			s_NextInstanceID += 2;
			return s_NextInstanceID;
		}

		internal static void ResetInstanceIDs()
		{
			s_NextInstanceID = 0;
		}

		/// <summary>Name of the object; for a component, the name of its GameObject.</summary>
		public string name
		{
			get { return GetObjectName(); }
			set { SetObjectName(value); }
		}

		internal virtual string GetObjectName()
		{
			return m_Name;
		}

		internal virtual void SetObjectName(string value)
		{
			m_Name = value ?? "";
		}

		public HideFlags hideFlags
		{
			get { return m_HideFlags; }
			set { m_HideFlags = value; }
		}

		public int GetInstanceID()
		{
			return m_InstanceID;
		}

		public override int GetHashCode()
		{
			return m_InstanceID;
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (ReferenceEquals(o, null) && other != null)
			{
				return false;
			}
			return this == o;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		internal static bool IsNullOrDestroyed(Object o)
		{
			return ReferenceEquals(o, null) || o.m_Destroyed;
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = IsNullOrDestroyed(x);
			bool yNull = IsNullOrDestroyed(y);
			if (xNull || yNull)
			{
				return xNull && yNull;
			}
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public static implicit operator bool(Object exists)
		{
			return !IsNullOrDestroyed(exists);
		}

		// ---- destruction -------------------------------------------------------------------

		/// <summary>Destroys the object at the end of the current frame.</summary>
		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		/// <summary>Destroys the object after <paramref name="t"/> seconds of game time (at the end of that frame).</summary>
		public static void Destroy(Object obj, float t)
		{
			if (IsNullOrDestroyed(obj))
			{
				return;
			}
			World.ScheduleDestroy(obj, t);
		}

		/// <summary>Destroys the object at once.</summary>
		public static void DestroyImmediate(Object obj)
		{
			DestroyImmediate(obj, false);
		}

		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (IsNullOrDestroyed(obj))
			{
				return;
			}
			World.DestroyNow(obj);
		}

		/// <summary>Keeps the object's whole hierarchy alive through scene loads.</summary>
		public static void DontDestroyOnLoad(Object target)
		{
			if (IsNullOrDestroyed(target))
			{
				return;
			}
			GameObject go = target as GameObject;
			if (go == null)
			{
				Component c = target as Component;
				if (c != null)
				{
					go = c.gameObject;
				}
			}
			if (go != null)
			{
				go.transform.root.gameObject.m_DontDestroyOnLoad = true;
			}
		}

		// ---- instantiation -----------------------------------------------------------------

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Cloner.Instantiate(original, null, false, null, null);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Cloner.Instantiate(original, null, false, position, rotation);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Cloner.Instantiate(original, parent, false, null, null);
		}

		// ---- finding -----------------------------------------------------------------------

		/// <summary>First live object of the type (components and GameObjects: active ones only).</summary>
		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in World.EnumerateObjectsOfType(type))
			{
				return o;
			}
			return null;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> list = new List<Object>();
			foreach (Object o in World.EnumerateObjectsOfType(type))
			{
				list.Add(o);
			}
			return list.ToArray();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> list = new List<T>();
			foreach (Object o in World.EnumerateObjectsOfType(typeof(T)))
			{
				list.Add((T)o);
			}
			return list.ToArray();
		}
	}
}
