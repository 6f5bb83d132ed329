// Stand-in for the Unity engine's Transform (not the real engine): local position/rotation/scale in a parent/child tree, with world-space maths.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Position, rotation and scale of a GameObject relative to its parent, and the parent/child
	/// links of the scene tree. World values are computed from the chain of parents.
	/// </summary>
	public class Transform : Component, IEnumerable
	{
		internal Vector3 m_LocalPosition = Vector3.zero;

		internal Quaternion m_LocalRotation = Quaternion.identity;

		internal Vector3 m_LocalScale = Vector3.one;

		[NonSerialized]
		internal Transform m_Parent;

		[NonSerialized]
		internal readonly List<Transform> m_Children = new List<Transform>();

		[NonSerialized]
		private bool m_HasChanged = true;

		internal Transform()
		{
		}

		// ---- local values -----------------------------------------------------------------

		public Vector3 localPosition
		{
			get { return m_LocalPosition; }
			set
			{
				m_LocalPosition = value;
				m_HasChanged = true;
			}
		}

		public Quaternion localRotation
		{
			get { return m_LocalRotation; }
			set
			{
				m_LocalRotation = value;
				m_HasChanged = true;
			}
		}

		public Vector3 localScale
		{
			get { return m_LocalScale; }
			set
			{
				m_LocalScale = value;
				m_HasChanged = true;
			}
		}

		// ---- world values -----------------------------------------------------------------

		public Vector3 position
		{
			get
			{
				if (m_Parent == null)
				{
					return m_LocalPosition;
				}
				return m_Parent.localToWorldMatrix.MultiplyPoint3x4(m_LocalPosition);
			}
			set
			{
				if (m_Parent == null)
				{
					localPosition = value;
				}
				else
				{
					localPosition = m_Parent.worldToLocalMatrix.MultiplyPoint3x4(value);
				}
			}
		}

		public Quaternion rotation
		{
			get
			{
				if (m_Parent == null)
				{
					return m_LocalRotation;
				}
				return m_Parent.rotation * m_LocalRotation;
			}
			set
			{
				if (m_Parent == null)
				{
					localRotation = value;
				}
				else
				{
					localRotation = Quaternion.Inverse(m_Parent.rotation) * value;
				}
			}
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		/// <summary>World scale as the product of the local scales up the chain (no skew).</summary>
		public Vector3 lossyScale
		{
			get
			{
				if (m_Parent == null)
				{
					return m_LocalScale;
				}
				return Vector3.Scale(m_Parent.lossyScale, m_LocalScale);
			}
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
				if (m_Parent == null)
				{
					return local;
				}
				return m_Parent.localToWorldMatrix * local;
			}
		}

		public Matrix4x4 worldToLocalMatrix
		{
			get { return localToWorldMatrix.inverse; }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
			set { rotation = FromTo(Vector3.up, value); }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
			set { rotation = FromTo(Vector3.right, value); }
		}

		/// <summary>The shortest rotation turning direction <paramref name="from"/> into <paramref name="to"/>.</summary>
		internal static Quaternion FromTo(Vector3 from, Vector3 to)
		{
			Vector3 a = from.normalized;
			Vector3 b = to.normalized;
			if (a.sqrMagnitude < 1e-12f || b.sqrMagnitude < 1e-12f)
			{
				return Quaternion.identity;
			}
			float dot = Mathf.Clamp(Vector3.Dot(a, b), -1f, 1f);
			Vector3 axis = Vector3.Cross(a, b);
			if (axis.sqrMagnitude < 1e-12f)
			{
				if (dot > 0f)
				{
					return Quaternion.identity;
				}
				axis = Vector3.Cross(a, Vector3.right);
				if (axis.sqrMagnitude < 1e-6f)
				{
					axis = Vector3.Cross(a, Vector3.up);
				}
			}
			return Quaternion.AngleAxis(Mathf.Acos(dot) * Mathf.Rad2Deg, axis.normalized);
		}

		// ---- conversions ------------------------------------------------------------------

		public Vector3 TransformPoint(Vector3 position)
		{
			return localToWorldMatrix.MultiplyPoint3x4(position);
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			return worldToLocalMatrix.MultiplyPoint3x4(position);
		}

		public Vector3 TransformDirection(Vector3 direction)
		{
			return rotation * direction;
		}

		// ---- movement ---------------------------------------------------------------------

		public void Rotate(Vector3 eulerAngles)
		{
			Rotate(eulerAngles, Space.Self);
		}

		/// <summary>Rotates about the local axes (Space.Self, the only space the game names).</summary>
		public void Rotate(Vector3 eulerAngles, Space relativeTo)
		{
			// relativeTo is ignored, so the rotation is always applied about the local axes, as
			// Unity does for Space.Self; in Unity, Space.World rotates about the world axes
			// instead.
			localRotation = m_LocalRotation * Quaternion.Euler(eulerAngles);
		}

		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self);
		}

		public void LookAt(Vector3 worldPosition)
		{
			LookAt(worldPosition, Vector3.up);
		}

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 dir = worldPosition - position;
			if (dir.sqrMagnitude < 1e-12f)
			{
				return;
			}
			rotation = Quaternion.LookRotation(dir, worldUp);
		}

		// ---- hierarchy --------------------------------------------------------------------

		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform parent)
		{
			SetParent(parent, true);
		}

		/// <summary>Moves this transform under <paramref name="parent"/> (null: to the root), keeping its world pose when asked.</summary>
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (parent == m_Parent)
			{
				return;
			}
			if (m_Destroyed || (parent != null && parent.m_Destroyed))
			{
				return;
			}
			for (Transform t = parent; t != null; t = t.m_Parent)
			{
				if (t == this)
				{
					Debug.LogError("Transform.SetParent: cannot make " + name + " a child of its own descendant");
					return;
				}
			}
			Vector3 worldPos = Vector3.zero;
			Quaternion worldRot = Quaternion.identity;
			Vector3 worldScale = Vector3.one;
			if (worldPositionStays)
			{
				worldPos = position;
				worldRot = rotation;
				worldScale = lossyScale;
			}
			if (m_Parent != null)
			{
				m_Parent.m_Children.Remove(this);
			}
			m_Parent = parent;
			if (parent != null)
			{
				parent.m_Children.Add(this);
			}
			if (worldPositionStays)
			{
				rotation = worldRot;
				position = worldPos;
				if (parent == null)
				{
					localScale = worldScale;
				}
				else
				{
					Vector3 ps = parent.lossyScale;
					localScale = new Vector3(
						ps.x != 0f ? worldScale.x / ps.x : worldScale.x,
						ps.y != 0f ? worldScale.y / ps.y : worldScale.y,
						ps.z != 0f ? worldScale.z / ps.z : worldScale.z);
				}
			}
			m_HasChanged = true;
			World.RefreshActivation(m_GameObject);
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.m_Parent != null)
				{
					t = t.m_Parent;
				}
				return t;
			}
		}

		public int childCount
		{
			get { return m_Children.Count; }
		}

		public Transform GetChild(int index)
		{
			if (index < 0 || index >= m_Children.Count)
			{
				throw new UnityException("Transform child out of bounds");
			}
			return m_Children[index];
		}

		/// <summary>Finds a child by name, or a descendant by a path such as "Panel/Button" (inactive ones too).</summary>
		public Transform Find(string name)
		{
			if (name == null)
			{
				return null;
			}
			if (name.Length == 0)
			{
				return this;
			}
			string[] parts = name.Split('/');
			Transform current = this;
			foreach (string part in parts)
			{
				if (part.Length == 0)
				{
					continue;
				}
				Transform next = null;
				if (part == "..")
				{
					next = current.m_Parent;
				}
				else
				{
					foreach (Transform child in current.m_Children)
					{
						if (child.m_GameObject.m_Name == part)
						{
							next = child;
							break;
						}
					}
				}
				if (next == null)
				{
					return null;
				}
				current = next;
			}
			return current;
		}

		[Obsolete("Use Find")]
		public Transform FindChild(string name)
		{
			return Find(name);
		}

		public IEnumerator GetEnumerator()
		{
			return m_Children.ToArray().GetEnumerator();
		}
	}
}
