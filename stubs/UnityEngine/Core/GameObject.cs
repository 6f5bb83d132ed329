// Stand-in for the Unity engine's GameObject (not the real engine): a plain object tree that lets the game's code run.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// A node of the scene tree: a name, tag, layer, active flag and a list of components, the
	/// first of which is always its Transform.
	/// </summary>
	public sealed class GameObject : Object
	{
		[NonSerialized]
		internal readonly List<Component> m_Components = new List<Component>();

		[NonSerialized]
		internal Transform m_Transform;

		internal bool m_ActiveSelf = true;

		internal string m_Tag = "Untagged";

		internal int m_Layer;

		internal bool m_IsStatic;

		[NonSerialized]
		internal bool m_DontDestroyOnLoad;

		/// <summary>Set on the root of a prefab template (see Engine.MarkAsPrefab): never active, never found.</summary>
		[NonSerialized]
		internal bool m_IsPrefabAsset;

		[NonSerialized]
		internal long m_Order;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, true)
		{
		}

		public GameObject(string name, params Type[] components) : this(name, true)
		{
			if (components != null)
			{
				foreach (Type t in components)
				{
					AddComponent(t);
				}
			}
		}

		internal GameObject(string name, bool register)
		{
			m_Name = name ?? "";
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			World.Register(this);
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public Transform transform
		{
			get { return m_Transform; }
		}

		public string tag
		{
			get { return m_Tag; }
			// Any tag string is accepted here, and null or empty becomes "Untagged"; Unity instead
			// throws a UnityException for a tag that is not defined in its tag list.
			set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
		}

		public int layer
		{
			get { return m_Layer; }
			// The value is stored unchecked in this stub, so any int is kept; Unity logs an error
			// and keeps the old layer when the value is outside 0 to 31.
			set { m_Layer = value; }
		}

		public bool activeSelf
		{
			get { return m_ActiveSelf; }
		}

		/// <summary>True when this object and all its parents are active (and it is not a prefab template).</summary>
		public bool activeInHierarchy
		{
			get
			{
				if (m_Destroyed)
				{
					return false;
				}
				GameObject go = this;
				while (true)
				{
					if (!go.m_ActiveSelf)
					{
						return false;
					}
					Transform p = go.m_Transform.m_Parent;
					if (p == null)
					{
						return !go.m_IsPrefabAsset;
					}
					go = p.m_GameObject;
				}
			}
		}

		[Obsolete("Use activeSelf / SetActive")]
		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public void SetActive(bool value)
		{
			if (m_Destroyed || m_ActiveSelf == value)
			{
				return;
			}
			m_ActiveSelf = value;
			World.RefreshActivation(this);
		}

		public bool CompareTag(string tag)
		{
			return m_Tag == tag;
		}

		// ---- components -------------------------------------------------------------------

		public Component AddComponent(Type componentType)
		{
			return World.AddComponent(this, componentType);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)World.AddComponent(this, typeof(T));
		}

		public Component GetComponent(Type type)
		{
			if (type == null)
			{
				return null;
			}
			foreach (Component c in m_Components)
			{
				if (!c.m_Destroyed && type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public T GetComponent<T>()
		{
			// Any T is accepted here, and a T that no component matches just gives default(T);
			// Unity throws an ArgumentException when T is neither a Component type nor an
			// interface.
			foreach (Component c in m_Components)
			{
				if (!c.m_Destroyed && c is T t)
				{
					return t;
				}
			}
			return default(T);
		}

		/// <summary>Finds a component by the name of its class (simple or full name).</summary>
		public Component GetComponent(string type)
		{
			foreach (Component c in m_Components)
			{
				if (c.m_Destroyed)
				{
					continue;
				}
				for (Type t = c.GetType(); t != null; t = t.BaseType)
				{
					if (t.Name == type || t.FullName == type)
					{
						return c;
					}
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			CollectComponents(list);
			return list.ToArray();
		}

		internal void CollectComponents(Type type, List<Component> list)
		{
			foreach (Component c in m_Components)
			{
				if (!c.m_Destroyed && type.IsInstanceOfType(c))
				{
					list.Add(c);
				}
			}
		}

		internal void CollectComponents<T>(List<T> list)
		{
			foreach (Component c in m_Components)
			{
				if (!c.m_Destroyed && c is T t)
				{
					list.Add(t);
				}
			}
		}

		public Component GetComponentInChildren(Type type)
		{
			return GetComponentInChildren(type, false);
		}

		/// <summary>Depth-first search of this object and its children (active ones unless includeInactive).</summary>
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy)
			{
				return null;
			}
			Component c = GetComponent(type);
			if (c != null)
			{
				return c;
			}
			foreach (Transform child in m_Transform.m_Children)
			{
				c = child.m_GameObject.GetComponentInChildren(type, includeInactive);
				if (c != null)
				{
					return c;
				}
			}
			return null;
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			Component c = GetComponentInChildren(typeof(T), includeInactive);
			return c is T t ? t : default(T);
		}

		public Component[] GetComponentsInChildren(Type type)
		{
			return GetComponentsInChildren(type, false);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			CollectInChildren(type, includeInactive, list);
			return list.ToArray();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<Component> list = new List<Component>();
			CollectInChildren(typeof(T), includeInactive, list);
			T[] result = new T[list.Count];
			for (int i = 0; i < list.Count; i++)
			{
				result[i] = (T)(object)list[i];
			}
			return result;
		}

		internal void CollectInChildren(Type type, bool includeInactive, List<Component> list)
		{
			if (!includeInactive && !activeInHierarchy)
			{
				return;
			}
			CollectComponents(type, list);
			foreach (Transform child in m_Transform.m_Children)
			{
				child.m_GameObject.CollectInChildren(type, includeInactive, list);
			}
		}

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
			{
				if (!t.m_GameObject.activeInHierarchy)
				{
					continue;
				}
				Component c = t.m_GameObject.GetComponent(type);
				if (c != null)
				{
					return c;
				}
			}
			return null;
		}

		// ---- messages ---------------------------------------------------------------------

		public void SendMessage(string methodName)
		{
			Messages.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			Messages.Send(this, methodName, value, true, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			Messages.Send(this, methodName, value, true, options);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			Messages.Send(this, methodName, null, false, options);
		}

		// ---- finding ----------------------------------------------------------------------

		/// <summary>
		/// Finds an active object by name, or by path when the name holds '/' ("/Root/Child" from a
		/// root, "Parent/Child" from any object).
		/// </summary>
		public static GameObject Find(string name)
		{
			return World.FindByNameOrPath(name);
		}

		public static GameObject FindWithTag(string tag)
		{
			return FindGameObjectWithTag(tag);
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			// There is no tag check here, so an unknown tag simply gives null; Unity throws a
			// UnityException for a tag that is not defined.
			foreach (GameObject go in World.LiveGameObjects())
			{
				if (go.m_Tag == tag && go.activeInHierarchy)
				{
					return go;
				}
			}
			return null;
		}
	}
}
