// Stand-in for the Unity engine's Component and Behaviour (not the real engine): things attached to a GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Something attached to a GameObject; shortcuts to the GameObject's members.</summary>
	public class Component : Object
	{
		[NonSerialized]
		internal GameObject m_GameObject;

		/// <summary>Last activation state passed to OnEngineActivation.</summary>
		[NonSerialized]
		internal bool m_EngineActive;

		public GameObject gameObject
		{
			get { return m_GameObject; }
		}

		public Transform transform
		{
			get { return m_GameObject != null ? m_GameObject.m_Transform : null; }
		}

		internal override string GetObjectName()
		{
			return m_GameObject != null ? m_GameObject.m_Name : m_Name;
		}

		internal override void SetObjectName(string value)
		{
			if (m_GameObject != null)
			{
				m_GameObject.m_Name = value ?? "";
			}
			else
			{
				m_Name = value ?? "";
			}
		}

		/// <summary>Hook for engine components that act when their GameObject becomes active or inactive.</summary>
		internal virtual void OnEngineActivation(bool active)
		{
		}

		// ---- component lookups (forwarded to the GameObject) ------------------------------

		public Component GetComponent(Type type)
		{
			return m_GameObject.GetComponent(type);
		}

		public T GetComponent<T>()
		{
			return m_GameObject.GetComponent<T>();
		}

		public Component GetComponent(string type)
		{
			return m_GameObject.GetComponent(type);
		}

		public T[] GetComponents<T>()
		{
			return m_GameObject.GetComponents<T>();
		}

		public Component GetComponentInChildren(Type t)
		{
			return m_GameObject.GetComponentInChildren(t);
		}

		public T GetComponentInChildren<T>()
		{
			return m_GameObject.GetComponentInChildren<T>();
		}

		public Component[] GetComponentsInChildren(Type t)
		{
			return m_GameObject.GetComponentsInChildren(t);
		}

		public Component[] GetComponentsInChildren(Type t, bool includeInactive)
		{
			return m_GameObject.GetComponentsInChildren(t, includeInactive);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return m_GameObject.GetComponentsInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return m_GameObject.GetComponentsInChildren<T>(includeInactive);
		}

		public Component GetComponentInParent(Type t)
		{
			return m_GameObject.GetComponentInParent(t);
		}

		// ---- messages (forwarded to the GameObject) ---------------------------------------

		public void SendMessage(string methodName)
		{
			m_GameObject.SendMessage(methodName);
		}

		public void SendMessage(string methodName, object value)
		{
			m_GameObject.SendMessage(methodName, value);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			m_GameObject.SendMessage(methodName, value, options);
		}
	}

	/// <summary>A component that can be enabled and disabled.</summary>
	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		/// <summary>Whether OnEnable was called last (enabled and active in hierarchy).</summary>
		[NonSerialized]
		internal bool m_EnabledActive;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
				{
					return;
				}
				m_Enabled = value;
				if (m_GameObject != null && !m_Destroyed)
				{
					World.RefreshBehaviour(this);
				}
			}
		}
	}
}
