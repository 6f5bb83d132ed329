// Stand-in for the Unity engine's PlayerPrefs (not the real engine): key/value settings kept in a JSON file in Engine.PersistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.Host;

namespace UnityEngine
{
	/// <summary>
	/// Int, float and string settings. They live in "PlayerPrefs.json" in Engine.PersistentDataPath:
	/// read on first use, written on Save() and after every change.
	/// </summary>
	public static class PlayerPrefs
	{
		internal const string FileName = "PlayerPrefs.json";

		private static Dictionary<string, object> s_Values;

		private static string s_LoadedFrom;

		internal static string FilePath
		{
			get { return Path.Combine(Engine.PersistentDataPath, FileName); }
		}

		private static Dictionary<string, object> Values
		{
			get
			{
				string path = FilePath;
				if (s_Values == null || s_LoadedFrom != path)
				{
					s_Values = Load(path);
					s_LoadedFrom = path;
				}
				return s_Values;
			}
		}

		private static Dictionary<string, object> Load(string path)
		{
			Dictionary<string, object> values = new Dictionary<string, object>();
			if (!File.Exists(path))
			{
				return values;
			}
			try
			{
				JObject root = JObject.Parse(File.ReadAllText(path));
				foreach (JProperty p in root.Properties())
				{
					JValue v = p.Value as JValue;
					if (v == null)
					{
						continue;
					}
					switch (v.Type)
					{
						case JTokenType.Integer:
							values[p.Name] = (int)(long)v.Value;
							break;
						case JTokenType.Float:
							values[p.Name] = Convert.ToSingle(v.Value, CultureInfo.InvariantCulture);
							break;
						case JTokenType.String:
							values[p.Name] = (string)v.Value;
							break;
					}
				}
			}
			catch (Exception e)
			{
				Debug.LogWarning("PlayerPrefs: could not read " + path + ": " + e.Message);
			}
			return values;
		}

		private static void Write()
		{
			string path = FilePath;
			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				JObject root = new JObject();
				foreach (KeyValuePair<string, object> kv in Values)
				{
					if (kv.Value is float f)
					{
						root[kv.Key] = new JValue(double.Parse(f.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture));
					}
					else
					{
						root[kv.Key] = new JValue(kv.Value);
					}
				}
				string tmp = path + ".tmp";
				File.WriteAllText(tmp, root.ToString(Formatting.Indented));
				File.Move(tmp, path, true);
			}
			catch (Exception e)
			{
				Debug.LogError("PlayerPrefs: could not write " + path + ": " + e.Message);
			}
		}

		/// <summary>Forgets the values in memory; the next access reads the file again.</summary>
		internal static void Unload()
		{
			s_Values = null;
			s_LoadedFrom = null;
		}

		/// <summary>
		/// This stub has no float getter or setter and no DeleteKey or DeleteAll, unlike Unity.
		/// Floats read from the file are kept, but GetInt and GetString skip them.
		/// </summary>
		public static void SetInt(string key, int value)
		{
			Values[key] = value;
			// Each Set rewrites the whole file at once in this stub, whereas Unity keeps changes
			// in memory until Save or application quit.
			Write();
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			object v;
			if (key != null && Values.TryGetValue(key, out v) && v is int i)
			{
				return i;
			}
			return defaultValue;
		}

		public static void SetString(string key, string value)
		{
			Values[key] = value ?? "";
			Write();
		}

		public static string GetString(string key)
		{
			return GetString(key, "");
		}

		public static string GetString(string key, string defaultValue)
		{
			object v;
			if (key != null && Values.TryGetValue(key, out v) && v is string s)
			{
				return s;
			}
			return defaultValue;
		}

		public static bool HasKey(string key)
		{
			return key != null && Values.ContainsKey(key);
		}

		public static void Save()
		{
			Write();
		}
	}
}
