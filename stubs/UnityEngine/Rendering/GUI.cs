// Stand-in for the Unity engine's immediate-mode GUI and Gizmos (not the real engine): the calls keep their state values and draw nothing.
using System;

namespace UnityEngine
{
	public sealed class GUILayoutOption
	{
		internal readonly string m_Kind;

		internal readonly float m_Value;

		internal GUILayoutOption(string kind, float value)
		{
			m_Kind = kind;
			m_Value = value;
		}
	}

	public class GUIStyle
	{
		public GUIStyle()
		{
		}
	}

	/// <summary>Immediate-mode GUI. Values are stored; buttons are never pressed.</summary>
	public static class GUI
	{
		public static Color color { get; set; } = Color.white;

		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		public static void Label(Rect position, string text)
		{
		}
	}

	/// <summary>Automatic-layout GUI. Values are stored; buttons are never pressed.</summary>
	public static class GUILayout
	{
		public static GUILayoutOption Width(float width)
		{
			return new GUILayoutOption("Width", width);
		}

		public static void BeginArea(Rect screenRect)
		{
		}

		public static void EndArea()
		{
		}

		public static void Label(string text, params GUILayoutOption[] options)
		{
		}

		public static bool Button(string text, params GUILayoutOption[] options)
		{
			return false;
		}
	}

	/// <summary>Editor gizmo drawing: colour and matrix are kept, nothing is drawn.</summary>
	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}

		public static void DrawWireCube(Vector3 center, Vector3 size)
		{
		}

		public static void DrawWireSphere(Vector3 center, float radius)
		{
		}
	}
}
