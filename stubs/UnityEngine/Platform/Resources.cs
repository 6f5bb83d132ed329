// Stand-in for the Unity engine's Resources (not the real engine): loads assets from files under Engine.ResourcesPath (JSON .asset files, text files, placeholder art).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine.Host;

namespace UnityEngine
{
	/// <summary>A text or binary file loaded as an asset.</summary>
	public class TextAsset : Object
	{
		private byte[] m_Bytes = new byte[0];

		public TextAsset()
		{
		}

		public TextAsset(string text)
		{
			m_Bytes = Encoding.UTF8.GetBytes(text ?? "");
		}

		internal static TextAsset FromBytes(string name, byte[] bytes)
		{
			TextAsset t = new TextAsset();
			t.m_Name = name ?? "";
			t.m_Bytes = bytes ?? new byte[0];
			return t;
		}

		/// <summary>The file as UTF-8 text (without a byte-order mark).</summary>
		public string text
		{
			get
			{
				int start = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(m_Bytes, start, m_Bytes.Length - start);
			}
		}

		public override string ToString()
		{
			return text;
		}
	}

	/// <summary>
	/// Asset loading from Engine.ResourcesPath. For a path "Folder/name":
	/// "Folder/name.asset" is a JSON object {"$type": "Namespace.Type, Assembly", field: value...}
	/// mapped onto a ScriptableObject's serialized fields; image files (.png, .jpg...) give blank
	/// Texture2D placeholders of the image's size; audio files give AudioClip placeholders; any
	/// other file is a TextAsset. Objects the host registered with Engine.RegisterResource come
	/// first. When no file exists, a Texture/Texture2D or AudioClip request still gets a
	/// placeholder (the art is missing); anything else gives null. Loaded assets are cached per path.
	/// </summary>
	public static class Resources
	{
		private static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>(StringComparer.Ordinal);

		private static readonly Dictionary<string, Object> s_Registered = new Dictionary<string, Object>(StringComparer.Ordinal);

		private static readonly string[] s_ImageExtensions = { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".gif", ".bmp", ".tif", ".tiff", ".exr", ".hdr" };

		private static readonly string[] s_AudioExtensions = { ".wav", ".mp3", ".ogg", ".aif", ".aiff", ".mod", ".it", ".s3m", ".xm" };

		internal static string Normalize(string path)
		{
			if (path == null)
			{
				return "";
			}
			return path.Replace('\\', '/').Trim().Trim('/');
		}

		internal static void Register(string path, Object asset)
		{
			string key = Normalize(path);
			if (asset == null)
			{
				s_Registered.Remove(key);
			}
			else
			{
				s_Registered[key] = asset;
			}
		}

		internal static void ClearCache()
		{
			s_Cache.Clear();
		}

		internal static void ClearRegistered()
		{
			s_Registered.Clear();
		}

		internal static void Forget(Object obj)
		{
			List<string> keys = new List<string>();
			foreach (KeyValuePair<string, Object> kv in s_Cache)
			{
				if (ReferenceEquals(kv.Value, obj))
				{
					keys.Add(kv.Key);
				}
			}
			foreach (string k in keys)
			{
				s_Cache.Remove(k);
			}
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance ?? typeof(Object);
			string key = Normalize(path);
			Object found;
			if (s_Registered.TryGetValue(key, out found))
			{
				if (found != null && type.IsInstanceOfType(found))
				{
					return found;
				}
			}
			if (s_Cache.TryGetValue(key, out found))
			{
				if (found != null && type.IsInstanceOfType(found))
				{
					return found;
				}
			}
			string typedKey = key + "|" + type.FullName;
			if (s_Cache.TryGetValue(typedKey, out found) && found != null)
			{
				return found;
			}
			string file = FindFile(key);
			Object asset = null;
			if (file != null)
			{
				if (!s_Cache.TryGetValue(key, out asset) || asset == null)
				{
					asset = LoadFile(file, key, type);
					if (asset != null)
					{
						s_Cache[key] = asset;
					}
				}
				if (asset != null && type.IsInstanceOfType(asset))
				{
					return asset;
				}
				asset = null;
			}
			// When no file matches, a Texture or Texture2D request still gets a 0x0 placeholder
			// and an AudioClip request gets a placeholder clip, both cached under the typed key;
			// Unity's Resources.Load returns null for an asset it cannot find.
			if (type == typeof(Texture) || type == typeof(Texture2D))
			{
				asset = Texture2D.Placeholder(LastSegment(key), 0, 0);
			}
			else if (type == typeof(AudioClip))
			{
				asset = AudioClip.Placeholder(LastSegment(key), 1f);
			}
			if (asset != null)
			{
				s_Cache[typedKey] = asset;
			}
			return asset;
		}

		public static Object[] LoadAll(string path)
		{
			return LoadAll(path, typeof(Object));
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			Object[] all = LoadAll(path, typeof(T));
			T[] result = new T[all.Length];
			for (int i = 0; i < all.Length; i++)
			{
				result[i] = (T)all[i];
			}
			return result;
		}

		/// <summary>All assets of the type in the folder and its subfolders (or the single asset at that path), by path.</summary>
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance ?? typeof(Object);
			string key = Normalize(path);
			SortedDictionary<string, Object> found = new SortedDictionary<string, Object>(StringComparer.Ordinal);
			foreach (KeyValuePair<string, Object> kv in s_Registered)
			{
				if ((key.Length == 0 || kv.Key == key || kv.Key.StartsWith(key + "/", StringComparison.Ordinal)) && kv.Value != null && type.IsInstanceOfType(kv.Value))
				{
					found[kv.Key] = kv.Value;
				}
			}
			string root = Engine.ResourcesPath;
			if (!string.IsNullOrEmpty(root))
			{
				string dir = key.Length == 0 ? root : Path.Combine(root, key.Replace('/', Path.DirectorySeparatorChar));
				if (Directory.Exists(dir))
				{
					foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
					{
						if (file.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
						{
							continue;
						}
						string rel = Path.GetRelativePath(root, file).Replace(Path.DirectorySeparatorChar, '/');
						string assetPath = StripExtension(rel);
						if (found.ContainsKey(assetPath))
						{
							continue;
						}
						Object o = LoadExisting(assetPath, file, type);
						if (o != null)
						{
							found[assetPath] = o;
						}
					}
				}
				else
				{
					string file = FindFile(key);
					if (file != null && !found.ContainsKey(key))
					{
						Object o = LoadExisting(key, file, type);
						if (o != null)
						{
							found[key] = o;
						}
					}
				}
			}
			return new List<Object>(found.Values).ToArray();
		}

		private static Object LoadExisting(string key, string file, Type type)
		{
			Object asset;
			if (!s_Cache.TryGetValue(key, out asset) || asset == null)
			{
				asset = LoadFile(file, key, type);
				if (asset != null)
				{
					s_Cache[key] = asset;
				}
			}
			return asset != null && type.IsInstanceOfType(asset) ? asset : null;
		}

		// ---- files ------------------------------------------------------------------------

		private static string LastSegment(string key)
		{
			int slash = key.LastIndexOf('/');
			return slash < 0 ? key : key.Substring(slash + 1);
		}

		private static string StripExtension(string rel)
		{
			int slash = rel.LastIndexOf('/');
			int dot = rel.LastIndexOf('.');
			return dot > slash ? rel.Substring(0, dot) : rel;
		}

		/// <summary>The file for an asset path: "path.asset" first, then any "path.*" (not .meta); null when none.</summary>
		private static string FindFile(string key)
		{
			string root = Engine.ResourcesPath;
			if (string.IsNullOrEmpty(root) || key.Length == 0)
			{
				return null;
			}
			string full = Path.Combine(root, key.Replace('/', Path.DirectorySeparatorChar));
			string dir = Path.GetDirectoryName(full);
			string name = Path.GetFileName(full);
			if (!Directory.Exists(dir))
			{
				return null;
			}
			if (File.Exists(full + ".asset"))
			{
				return full + ".asset";
			}
			string best = null;
			foreach (string f in Directory.GetFiles(dir, name + ".*"))
			{
				if (f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
				{
					continue;
				}
				if (Path.GetFileNameWithoutExtension(f) != name)
				{
					continue;
				}
				if (best == null || string.CompareOrdinal(f, best) < 0)
				{
					best = f;
				}
			}
			if (best == null && File.Exists(full) && !Directory.Exists(full))
			{
				best = full;
			}
			return best;
		}

		private static Object LoadFile(string file, string key, Type requested)
		{
			string ext = Path.GetExtension(file).ToLowerInvariant();
			string name = LastSegment(key);
			try
			{
				if (ext == ".asset")
				{
					JObject json = JObject.Parse(File.ReadAllText(file));
					return Serialization.ReadAsset(json, requested, name, key + ".asset");
				}
				// Prefab, scene, material, animation and controller files give null in this stub,
				// whereas Unity loads a prefab in a Resources folder as a GameObject and a
				// material as a Material.
				if (ext == ".prefab" || ext == ".unity" || ext == ".mat" || ext == ".anim" || ext == ".controller")
				{
					return null;
				}
				// Images become a blank placeholder sized from the file's header, with no pixel
				// data, unlike Unity, which loads the image content into the texture.
				if (Array.IndexOf(s_ImageExtensions, ext) >= 0)
				{
					int w;
					int h;
					Texture2D.TryReadImageSize(File.ReadAllBytes(file), out w, out h);
					return Texture2D.Placeholder(name, w, h);
				}
				// Every audio file gets the same placeholder with a fixed 1f argument and the file
				// is never read, whereas Unity decodes the clip from its data.
				if (Array.IndexOf(s_AudioExtensions, ext) >= 0)
				{
					return AudioClip.Placeholder(name, 1f);
				}
				return TextAsset.FromBytes(name, File.ReadAllBytes(file));
			}
			catch (Exception e)
			{
				Debug.LogError("Resources: could not load " + file + ": " + e.Message);
				return null;
			}
		}
	}
}
