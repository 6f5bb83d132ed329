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

	public class GUIContent
	{
		public string text { get; set; } = "";

		public Texture image { get; set; }

		public string tooltip { get; set; } = "";

		public static GUIContent none
		{
			get { return new GUIContent(); }
		}

		public GUIContent()
		{
		}

		public GUIContent(string text)
		{
			this.text = text ?? "";
		}

		public GUIContent(Texture image)
		{
			this.image = image;
		}

		public GUIContent(string text, Texture image)
		{
			this.text = text ?? "";
			this.image = image;
		}

		public GUIContent(string text, string tooltip)
		{
			this.text = text ?? "";
			this.tooltip = tooltip ?? "";
		}
	}

	public enum FontStyle
	{
		Normal = 0,
		Bold = 1,
		Italic = 2,
		BoldAndItalic = 3
	}

	public enum TextAnchor
	{
		UpperLeft = 0,
		UpperCenter = 1,
		UpperRight = 2,
		MiddleLeft = 3,
		MiddleCenter = 4,
		MiddleRight = 5,
		LowerLeft = 6,
		LowerCenter = 7,
		LowerRight = 8
	}

	public class GUIStyleState
	{
		public Texture2D background { get; set; }
	}

	public class GUIStyle
	{
		public GUIStyle()
		{
		}

		public GUIStyle(GUIStyle other)
		{
			if (other != null)
			{
				name = other.name;
				fontSize = other.fontSize;
				fontStyle = other.fontStyle;
				alignment = other.alignment;
				wordWrap = other.wordWrap;
				richText = other.richText;
			}
		}

		public static GUIStyle none
		{
			get { return new GUIStyle(); }
		}

		public string name { get; set; } = "";

		public int fontSize { get; set; }

		public FontStyle fontStyle { get; set; }

		public TextAnchor alignment { get; set; }

		public bool wordWrap { get; set; }

		public bool richText { get; set; }

		public GUIStyleState normal { get; set; } = new GUIStyleState();

		public GUIStyleState active { get; set; } = new GUIStyleState();
	}

	/// <summary>Immediate-mode GUI. Values are stored; buttons are never pressed.</summary>
	public static class GUI
	{
		public static Color color { get; set; } = Color.white;

		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		public static bool enabled { get; set; } = true;

		public static bool changed { get; set; }

		public static int depth { get; set; }

		public static string tooltip { get; set; } = "";

		public static void Label(Rect position, string text)
		{
		}

		public static void Label(Rect position, string text, GUIStyle style)
		{
		}

		public static void Label(Rect position, GUIContent content)
		{
		}

		public static void Label(Rect position, Texture image)
		{
		}

		public static bool Button(Rect position, string text)
		{
			return false;
		}

		public static bool Button(Rect position, string text, GUIStyle style)
		{
			return false;
		}

		public static bool Button(Rect position, Texture image)
		{
			return false;
		}

		public static bool Button(Rect position, GUIContent content)
		{
			return false;
		}
	}

	/// <summary>Automatic-layout GUI. Values are stored; buttons are never pressed.</summary>
	public static class GUILayout
	{
		public static GUILayoutOption Width(float width)
		{
			return new GUILayoutOption("Width", width);
		}

		public static GUILayoutOption Height(float height)
		{
			return new GUILayoutOption("Height", height);
		}

		public static GUILayoutOption MinWidth(float minWidth)
		{
			return new GUILayoutOption("MinWidth", minWidth);
		}

		public static GUILayoutOption MaxWidth(float maxWidth)
		{
			return new GUILayoutOption("MaxWidth", maxWidth);
		}

		public static GUILayoutOption MinHeight(float minHeight)
		{
			return new GUILayoutOption("MinHeight", minHeight);
		}

		public static GUILayoutOption MaxHeight(float maxHeight)
		{
			return new GUILayoutOption("MaxHeight", maxHeight);
		}

		public static GUILayoutOption ExpandWidth(bool expand)
		{
			return new GUILayoutOption("ExpandWidth", expand ? 1f : 0f);
		}

		public static GUILayoutOption ExpandHeight(bool expand)
		{
			return new GUILayoutOption("ExpandHeight", expand ? 1f : 0f);
		}

		public static void BeginArea(Rect screenRect)
		{
		}

		public static void BeginArea(Rect screenRect, string text)
		{
		}

		public static void EndArea()
		{
		}

		public static void Space(float pixels)
		{
		}

		public static void Label(string text, params GUILayoutOption[] options)
		{
		}

		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
		{
		}

		public static void Label(Texture image, params GUILayoutOption[] options)
		{
		}

		public static void Label(GUIContent content, params GUILayoutOption[] options)
		{
		}

		public static bool Button(string text, params GUILayoutOption[] options)
		{
			return false;
		}

		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
		{
			return false;
		}

		public static bool Button(Texture image, params GUILayoutOption[] options)
		{
			return false;
		}

		public static bool Button(GUIContent content, params GUILayoutOption[] options)
		{
			return false;
		}
	}

	/// <summary>Editor gizmo drawing: colour and matrix are kept, nothing is drawn.</summary>
	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;

		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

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
