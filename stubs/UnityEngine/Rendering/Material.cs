// Stand-in for the Unity engine's Material and Shader (not the real engine): named property bags; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>A shader reference by name; Shader.Find always succeeds.</summary>
	public sealed class Shader : Object
	{
		private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

		internal Shader(string name)
		{
			m_Name = name ?? "";
		}

		public static Shader Find(string name)
		{
			if (name == null)
			{
				return null;
			}
			// Any non-null name gets a Shader, made and cached on first request; Unity's
			// Shader.Find returns null for a shader it cannot find.
			Shader s;
			if (!s_Shaders.TryGetValue(name, out s) || s.m_Destroyed)
			{
				s = new Shader(name);
				s_Shaders[name] = s;
			}
			return s;
		}

		/// <summary>
		/// Does nothing here, while Unity sets a global shader vector that every shader can read.
		/// </summary>
		public static void SetGlobalVector(string propertyName, Vector4 vec)
		{
		}
	}

	/// <summary>A shader plus named property values (colors, floats, vectors, textures, offsets, scales).</summary>
	public class Material : Object
	{
		private Shader m_Shader;

		private Dictionary<string, object> m_Props = new Dictionary<string, object>();

		private int m_RenderQueue = -1;

		private List<string> m_Keywords = new List<string>();

		public Material(Shader shader)
		{
			m_Shader = shader;
			m_Name = "";
		}

		public Material(Material source)
		{
			if (source != null)
			{
				m_Shader = source.m_Shader;
				m_Props = new Dictionary<string, object>(source.m_Props);
				m_RenderQueue = source.m_RenderQueue;
				m_Keywords = new List<string>(source.m_Keywords);
				m_Name = source.m_Name;
			}
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public Vector2 mainTextureScale
		{
			get { return GetTextureScale("_MainTex"); }
			set { SetTextureScale("_MainTex", value); }
		}

		private T Get<T>(string name, T fallback)
		{
			object v;
			if (name != null && m_Props.TryGetValue(name, out v) && v is T t)
			{
				return t;
			}
			return fallback;
		}

		public void SetColor(string propertyName, Color color)
		{
			m_Props[propertyName] = color;
		}

		public Color GetColor(string propertyName)
		{
			return Get(propertyName, Color.white);
		}

		public void SetTexture(string propertyName, Texture texture)
		{
			m_Props[propertyName] = texture;
		}

		public Texture GetTexture(string propertyName)
		{
			object v;
			if (propertyName != null && m_Props.TryGetValue(propertyName, out v))
			{
				return v as Texture;
			}
			return null;
		}

		public void SetTextureScale(string propertyName, Vector2 scale)
		{
			m_Props[propertyName + "_ST_Scale"] = scale;
		}

		public Vector2 GetTextureScale(string propertyName)
		{
			return Get(propertyName + "_ST_Scale", Vector2.one);
		}
	}
}
