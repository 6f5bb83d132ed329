// Stand-in for the Unity engine's Material and Shader (not the real engine): named property bags; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>A shader reference by name; Shader.Find always succeeds.</summary>
	public sealed class Shader : Object
	{
		private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

		private static readonly Dictionary<string, int> s_PropertyIds = new Dictionary<string, int>();

		private int m_RenderQueue = 2000;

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
			Shader s;
			if (!s_Shaders.TryGetValue(name, out s) || s.m_Destroyed)
			{
				s = new Shader(name);
				s_Shaders[name] = s;
			}
			return s;
		}

		internal static string IdToName(int id)
		{
			foreach (KeyValuePair<string, int> kv in s_PropertyIds)
			{
				if (kv.Value == id)
				{
					return kv.Key;
				}
			}
			return "#" + id;
		}

		public bool isSupported
		{
			get { return true; }
		}

		public int renderQueue
		{
			get { return m_RenderQueue; }
		}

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

		[Obsolete("Creating materials from shader source is not supported; the string is used as the shader name")]
		public Material(string contents)
		{
			m_Shader = Shader.Find(contents);
		}

		public Shader shader
		{
			get { return m_Shader; }
			set { m_Shader = value; }
		}

		public int renderQueue
		{
			get { return m_RenderQueue >= 0 ? m_RenderQueue : (m_Shader != null ? m_Shader.renderQueue : 2000); }
			set { m_RenderQueue = value; }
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

		public bool HasProperty(string propertyName)
		{
			return propertyName != null && (m_Props.ContainsKey(propertyName) || propertyName == "_Color" || propertyName == "_MainTex");
		}

		public bool HasProperty(int nameID)
		{
			return HasProperty(Shader.IdToName(nameID));
		}

		public void SetColor(string propertyName, Color color)
		{
			m_Props[propertyName] = color;
		}

		public void SetColor(int nameID, Color color)
		{
			SetColor(Shader.IdToName(nameID), color);
		}

		public Color GetColor(string propertyName)
		{
			return Get(propertyName, Color.white);
		}

		public Color GetColor(int nameID)
		{
			return GetColor(Shader.IdToName(nameID));
		}

		public void SetFloat(string propertyName, float value)
		{
			m_Props[propertyName] = value;
		}

		public void SetFloat(int nameID, float value)
		{
			SetFloat(Shader.IdToName(nameID), value);
		}

		public float GetFloat(string propertyName)
		{
			return Get(propertyName, 0f);
		}

		public float GetFloat(int nameID)
		{
			return GetFloat(Shader.IdToName(nameID));
		}

		public void SetInt(string propertyName, int value)
		{
			SetFloat(propertyName, value);
		}

		public void SetInt(int nameID, int value)
		{
			SetFloat(nameID, value);
		}

		public int GetInt(string propertyName)
		{
			return (int)GetFloat(propertyName);
		}

		public int GetInt(int nameID)
		{
			return (int)GetFloat(nameID);
		}

		public void SetVector(string propertyName, Vector4 vector)
		{
			m_Props[propertyName] = vector;
		}

		public void SetVector(int nameID, Vector4 vector)
		{
			SetVector(Shader.IdToName(nameID), vector);
		}

		public Vector4 GetVector(string propertyName)
		{
			return Get(propertyName, new Vector4(0f, 0f, 0f, 0f));
		}

		public Vector4 GetVector(int nameID)
		{
			return GetVector(Shader.IdToName(nameID));
		}

		public void SetTexture(string propertyName, Texture texture)
		{
			m_Props[propertyName] = texture;
		}

		public void SetTexture(int nameID, Texture texture)
		{
			SetTexture(Shader.IdToName(nameID), texture);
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

		public Texture GetTexture(int nameID)
		{
			return GetTexture(Shader.IdToName(nameID));
		}

		public void SetTextureScale(string propertyName, Vector2 scale)
		{
			m_Props[propertyName + "_ST_Scale"] = scale;
		}

		public Vector2 GetTextureScale(string propertyName)
		{
			return Get(propertyName + "_ST_Scale", Vector2.one);
		}

		public void Lerp(Material start, Material end, float t)
		{
			if (start != null && end != null)
			{
				color = Color.Lerp(start.color, end.color, t);
			}
		}
	}
}
