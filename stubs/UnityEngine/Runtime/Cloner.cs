// Stand-in for the Unity engine's Instantiate (not the real engine): deep-copies a GameObject tree and its components' serialized fields by reflection.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Clones objects. A GameObject (or a component's GameObject) is copied with all its children
	/// and components; fields are copied like Unity's serializer does (see Serialization), and
	/// references to objects inside the copied tree point to their copies, others stay as they
	/// are. The clone is built inactive, then activated (Awake/OnEnable) when the original's root
	/// was active.
	/// </summary>
	internal static class Cloner
	{
		internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
		{
			if (ReferenceEquals(original, null))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			if (original.m_Destroyed)
			{
				throw new MissingReferenceException("The object of type '" + original.GetType().Name + "' has been destroyed but you are still trying to access it.");
			}
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if (go == null && comp != null)
			{
				go = comp.m_GameObject;
			}
			if (go != null)
			{
				Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
				GameObject clone = CloneTree(go, map, parent, worldPositionStays, position, rotation);
				if (comp != null)
				{
					Object mapped;
					return map.TryGetValue(comp, out mapped) ? mapped : null;
				}
				return clone;
			}
			return CloneLoose(original);
		}

		private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
		{
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = Build(source, map, pairs, true);
			foreach (KeyValuePair<Component, Component> pair in pairs)
			{
				Serialization.CopyObject(pair.Key, pair.Value, map);
			}
			root.m_Name = source.m_Name + "(Clone)";
			Transform t = root.m_Transform;
			if (parent != null)
			{
				t.SetParent(parent, position.HasValue || worldPositionStays);
			}
			if (position.HasValue)
			{
				t.position = position.Value;
			}
			if (rotation.HasValue)
			{
				t.rotation = rotation.Value;
			}
			root.m_ActiveSelf = source.m_ActiveSelf;
			World.RefreshActivation(root);
			return root;
		}

		/// <summary>Creates the copy of one GameObject and its children, with empty components, registering them in the map.</summary>
		private static GameObject Build(GameObject source, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs, bool isRoot)
		{
			GameObject copy = new GameObject(source.m_Name, true);
			copy.m_ActiveSelf = isRoot ? false : source.m_ActiveSelf;
			copy.m_Tag = source.m_Tag;
			copy.m_Layer = source.m_Layer;
			copy.m_IsStatic = source.m_IsStatic;
			copy.hideFlags = source.hideFlags;
			map[source] = copy;
			Transform st = source.m_Transform;
			Transform ct = copy.m_Transform;
			map[st] = ct;
			ct.m_LocalPosition = st.m_LocalPosition;
			ct.m_LocalRotation = st.m_LocalRotation;
			ct.m_LocalScale = st.m_LocalScale;
			foreach (Component c in source.m_Components)
			{
				if (c is Transform || c.m_Destroyed)
				{
					continue;
				}
				Component cc = (Component)World.CreateInstance(c.GetType());
				cc.m_GameObject = copy;
				copy.m_Components.Add(cc);
				World.RegisterComponent(cc);
				map[c] = cc;
				pairs.Add(new KeyValuePair<Component, Component>(c, cc));
			}
			foreach (Transform child in source.m_Transform.m_Children)
			{
				if (child.m_GameObject.m_Destroyed)
				{
					continue;
				}
				GameObject childCopy = Build(child.m_GameObject, map, pairs, false);
				childCopy.m_Transform.m_Parent = ct;
				ct.m_Children.Add(childCopy.m_Transform);
			}
			return copy;
		}

		/// <summary>Copy of an object outside the scene tree (ScriptableObject, Material, Texture...).</summary>
		private static Object CloneLoose(Object original)
		{
			Object copy = World.CreateInstance(original.GetType());
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			map[original] = copy;
			Serialization.CopyObject(original, copy, map);
			copy.m_Name = original.m_Name + "(Clone)";
			if (copy is ScriptableObject)
			{
				World.RegisterLooseObject(copy);
				Messages.InvokeLifecycle(copy, "Awake");
				Messages.InvokeLifecycle(copy, "OnEnable");
			}
			return copy;
		}
	}
}
