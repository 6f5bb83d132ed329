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

		public string tag
		{
			get { return m_GameObject != null ? m_GameObject.tag : "Untagged"; }
			set
			{
				if (m_GameObject != null)
				{
					m_GameObject.tag = value;
				}
			}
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

		public bool CompareTag(string tag)
		{
			return m_GameObject != null && m_GameObject.CompareTag(tag);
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

		public Component[] GetComponents(Type type)
		{
			return m_GameObject.GetComponents(type);
		}

		public T[] GetComponents<T>()
		{
			return m_GameObject.GetComponents<T>();
		}

		public void GetComponents(Type type, List<Component> results)
		{
			m_GameObject.GetComponents(type, results);
		}

		public void GetComponents<T>(List<T> results)
		{
			m_GameObject.GetComponents(results);
		}

		public Component GetComponentInChildren(Type t)
		{
			return m_GameObject.GetComponentInChildren(t);
		}

		public Component GetComponentInChildren(Type t, bool includeInactive)
		{
			return m_GameObject.GetComponentInChildren(t, includeInactive);
		}

		public T GetComponentInChildren<T>()
		{
			return m_GameObject.GetComponentInChildren<T>();
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return m_GameObject.GetComponentInChildren<T>(includeInactive);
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

		public void GetComponentsInChildren<T>(List<T> results)
		{
			m_GameObject.GetComponentsInChildren(results);
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			m_GameObject.GetComponentsInChildren(includeInactive, results);
		}

		public Component GetComponentInParent(Type t)
		{
			return m_GameObject.GetComponentInParent(t);
		}

		public T GetComponentInParent<T>()
		{
			return m_GameObject.GetComponentInParent<T>();
		}

		public Component[] GetComponentsInParent(Type t)
		{
			return m_GameObject.GetComponentsInParent(t);
		}

		public Component[] GetComponentsInParent(Type t, bool includeInactive)
		{
			return m_GameObject.GetComponentsInParent(t, includeInactive);
		}

		public T[] GetComponentsInParent<T>()
		{
			return m_GameObject.GetComponentsInParent<T>();
		}

		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			return m_GameObject.GetComponentsInParent<T>(includeInactive);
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

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			m_GameObject.SendMessage(methodName, options);
		}

		public void BroadcastMessage(string methodName)
		{
			m_GameObject.BroadcastMessage(methodName);
		}

		public void BroadcastMessage(string methodName, object parameter)
		{
			m_GameObject.BroadcastMessage(methodName, parameter);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			m_GameObject.BroadcastMessage(methodName, parameter, options);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			m_GameObject.BroadcastMessage(methodName, options);
		}

		public void SendMessageUpwards(string methodName)
		{
			m_GameObject.SendMessageUpwards(methodName);
		}

		public void SendMessageUpwards(string methodName, object value)
		{
			m_GameObject.SendMessageUpwards(methodName, value);
		}

		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			m_GameObject.SendMessageUpwards(methodName, value, options);
		}

		public void SendMessageUpwards(string methodName, SendMessageOptions options)
		{
			m_GameObject.SendMessageUpwards(methodName, options);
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
