// Stand-in for the Unity engine's ScriptableObject (not the real engine): data objects made by CreateInstance or loaded by Resources.
using System;

namespace UnityEngine
{
	/// <summary>A data object outside the scene tree. CreateInstance calls its Awake and OnEnable.</summary>
	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
			{
				Debug.LogError("ScriptableObject.CreateInstance: " + (type == null ? "null" : type.FullName) + " is not a concrete ScriptableObject type");
				return null;
			}
			ScriptableObject so = (ScriptableObject)World.CreateInstance(type);
			World.RegisterLooseObject(so);
			Messages.InvokeLifecycle(so, "Awake");
			Messages.InvokeLifecycle(so, "OnEnable");
			return so;
		}

		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}
	}
}
