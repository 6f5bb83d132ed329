// Stand-in for the Unity engine's Input (not the real engine): keys, mouse, touches, accelerometer and axes fed by the host through Engine.Set*.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	/// <summary>One finger on the screen (the host builds these and passes them to Engine.SetTouches).</summary>
	public struct Touch
	{
		public int fingerId { get; set; }

		public Vector2 position { get; set; }

		public Vector2 rawPosition { get; set; }

		public int tapCount { get; set; }

		public TouchPhase phase { get; set; }

		public Touch(int fingerId, Vector2 position, TouchPhase phase) : this()
		{
			this.fingerId = fingerId;
			this.position = position;
			this.rawPosition = position;
			this.phase = phase;
			this.tapCount = 1;
		}
	}

	/// <summary>
	/// Input state for the current frame. GetKeyDown/GetKeyUp (and the mouse forms) are true
	/// only during the frame that follows the change made by the host.
	/// </summary>
	public static class Input
	{
		private sealed class EdgeSet<T>
		{
			public readonly HashSet<T> Held = new HashSet<T>();

			public readonly HashSet<T> PendingDown = new HashSet<T>();

			public readonly HashSet<T> PendingUp = new HashSet<T>();

			public readonly HashSet<T> Down = new HashSet<T>();

			public readonly HashSet<T> Up = new HashSet<T>();

			public void Set(T key, bool down)
			{
				if (down && Held.Add(key))
				{
					PendingDown.Add(key);
				}
				else if (!down && Held.Remove(key))
				{
					PendingUp.Add(key);
				}
			}

			public void NextFrame()
			{
				Down.Clear();
				Up.Clear();
				Down.UnionWith(PendingDown);
				Up.UnionWith(PendingUp);
				PendingDown.Clear();
				PendingUp.Clear();
			}

			public void Clear()
			{
				Held.Clear();
				PendingDown.Clear();
				PendingUp.Clear();
				Down.Clear();
				Up.Clear();
			}
		}

		private static readonly EdgeSet<KeyCode> s_Keys = new EdgeSet<KeyCode>();

		private static readonly EdgeSet<int> s_Mouse = new EdgeSet<int>();

		private static Touch[] s_Touches = new Touch[0];

		private static Vector3 s_MousePosition;

		private static Vector3 s_Acceleration = new Vector3(0f, 0f, -1f);

		private static bool s_MultiTouchEnabled = true;

		private static string s_InputString = "";

		private static string s_PendingInputString = "";

		// ---- host side --------------------------------------------------------------------

		internal static void SetKey(KeyCode key, bool down)
		{
			s_Keys.Set(key, down);
			if (key >= KeyCode.Mouse0 && key <= KeyCode.Mouse6)
			{
				s_Mouse.Set(key - KeyCode.Mouse0, down);
			}
		}

		internal static void SetMouse(Vector3 position, int button, bool down)
		{
			s_MousePosition = position;
			if (button >= 0)
			{
				s_Mouse.Set(button, down);
				if (button <= 6)
				{
					s_Keys.Set(KeyCode.Mouse0 + button, down);
				}
			}
		}

		internal static void SetTouches(Touch[] touches)
		{
			s_Touches = touches == null ? new Touch[0] : (Touch[])touches.Clone();
		}

		internal static void SetAcceleration(Vector3 a)
		{
			s_Acceleration = a;
		}

		/// <summary>Start of a frame: the changes made since the last frame become this frame's down/up events.</summary>
		internal static void NextFrame()
		{
			s_Keys.NextFrame();
			s_Mouse.NextFrame();
			s_InputString = s_PendingInputString;
			s_PendingInputString = "";
		}

		internal static void Reset()
		{
			s_Keys.Clear();
			s_Mouse.Clear();
			s_Touches = new Touch[0];
			s_MousePosition = Vector3.zero;
			s_Acceleration = new Vector3(0f, 0f, -1f);
			s_MultiTouchEnabled = true;
			s_InputString = "";
			s_PendingInputString = "";
		}

		// ---- keys -------------------------------------------------------------------------

		public static bool GetKey(KeyCode key)
		{
			return s_Keys.Held.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return s_Keys.Down.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return s_Keys.Up.Contains(key);
		}

		// ---- mouse ------------------------------------------------------------------------

		public static bool GetMouseButton(int button)
		{
			return s_Mouse.Held.Contains(button);
		}

		public static bool GetMouseButtonDown(int button)
		{
			return s_Mouse.Down.Contains(button);
		}

		public static bool GetMouseButtonUp(int button)
		{
			return s_Mouse.Up.Contains(button);
		}

		public static Vector3 mousePosition
		{
			get { return s_MousePosition; }
		}

		// ---- touches ----------------------------------------------------------------------

		public static int touchCount
		{
			get { return s_Touches.Length; }
		}

		public static Touch GetTouch(int index)
		{
			if (index < 0 || index >= s_Touches.Length)
			{
				throw new ArgumentException("Index out of bounds.");
			}
			return s_Touches[index];
		}

		// ---- sensors ----------------------------------------------------------------------

		public static Vector3 acceleration
		{
			get { return s_Acceleration; }
		}

		// ---- axes and buttons -------------------------------------------------------------

		/// <summary>
		/// "Horizontal"/"Vertical" follow the arrow and WASD keys (-1, 0 or 1).
		/// </summary>
		public static float GetAxis(string axisName)
		{
			// Only these two axis names are known; any other name gives 0 in this stub. Unity
			// instead throws an ArgumentException for an axis not set up in its Input Manager.
			if (axisName == "Horizontal")
			{
				return KeyAxis(KeyCode.LeftArrow, KeyCode.A, KeyCode.RightArrow, KeyCode.D);
			}
			if (axisName == "Vertical")
			{
				return KeyAxis(KeyCode.DownArrow, KeyCode.S, KeyCode.UpArrow, KeyCode.W);
			}
			return 0f;
		}

		/// <summary>
		/// The value jumps straight to -1, 0 or 1, with opposite keys cancelling to 0. Unity's
		/// keyboard axes instead ramp toward these values using the axis' sensitivity and gravity
		/// settings.
		/// </summary>
		private static float KeyAxis(KeyCode neg1, KeyCode neg2, KeyCode pos1, KeyCode pos2)
		{
			float v = 0f;
			if (GetKey(neg1) || GetKey(neg2))
			{
				v -= 1f;
			}
			if (GetKey(pos1) || GetKey(pos2))
			{
				v += 1f;
			}
			return v;
		}
	}
}
