// Stand-in for the Unity engine's serializer (not the real engine): Unity's rules for which fields are serialized, used by Instantiate and by Resources .asset files.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;

// [Serializable]/[NonSerialized] are read here as Unity's serializer reads them, not for formatter-based serialization.
#pragma warning disable SYSLIB0050

namespace UnityEngine
{
	/// <summary>
	/// Serialized fields follow Unity: instance fields that are public or [SerializeField], not
	/// static, const, readonly or [NonSerialized], of a serializable type (primitives, string,
	/// enums, engine objects, engine structs, [Serializable] classes/structs, one-dimensional
	/// arrays and List&lt;T&gt; of those). Engine classes themselves keep all their state.
	/// </summary>
	internal static class Serialization
	{
		internal const int MaxDepth = 7;

		private const BindingFlags DeclaredInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		private static readonly Assembly s_Engine = typeof(Object).Assembly;

		private static readonly Assembly s_CoreLib = typeof(object).Assembly;

		private static readonly Dictionary<Type, FieldInfo[]> s_UserFields = new Dictionary<Type, FieldInfo[]>();

		private static readonly Dictionary<Type, FieldInfo[]> s_EngineFields = new Dictionary<Type, FieldInfo[]>();

		private static readonly Dictionary<Type, bool> s_Serializable = new Dictionary<Type, bool>();

		private static readonly HashSet<string> s_Warned = new HashSet<string>();

		internal static bool IsEngineType(Type t)
		{
			return t.Assembly == s_Engine;
		}

		// ---- field rules ------------------------------------------------------------------

		/// <summary>The serialized fields declared by the game's (non-engine) classes of the type, base first.</summary>
		internal static FieldInfo[] UserFields(Type type)
		{
			FieldInfo[] fields;
			if (s_UserFields.TryGetValue(type, out fields))
			{
				return fields;
			}
			List<Type> chain = new List<Type>();
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				chain.Insert(0, t);
			}
			List<FieldInfo> list = new List<FieldInfo>();
			foreach (Type t in chain)
			{
				if (IsEngineType(t))
				{
					continue;
				}
				foreach (FieldInfo f in t.GetFields(DeclaredInstance))
				{
					if (IsSerializedField(f))
					{
						list.Add(f);
					}
				}
			}
			fields = list.ToArray();
			s_UserFields[type] = fields;
			return fields;
		}

		/// <summary>Every instance field of the engine's classes in the type's chain, except [NonSerialized] and readonly ones.</summary>
		internal static FieldInfo[] EngineFields(Type type)
		{
			FieldInfo[] fields;
			if (s_EngineFields.TryGetValue(type, out fields))
			{
				return fields;
			}
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				if (!IsEngineType(t))
				{
					continue;
				}
				foreach (FieldInfo f in t.GetFields(DeclaredInstance))
				{
					if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized)
					{
						continue;
					}
					list.Add(f);
				}
			}
			fields = list.ToArray();
			s_EngineFields[type] = fields;
			return fields;
		}

		internal static bool IsSerializedField(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized)
			{
				return false;
			}
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))
			{
				return false;
			}
			return IsSerializableType(f.FieldType);
		}

		internal static bool IsSerializableType(Type t)
		{
			bool ok;
			if (s_Serializable.TryGetValue(t, out ok))
			{
				return ok;
			}
			s_Serializable[t] = false;
			ok = ComputeSerializable(t);
			s_Serializable[t] = ok;
			return ok;
		}

		private static bool ComputeSerializable(Type t)
		{
			if (IsSimple(t) || typeof(Object).IsAssignableFrom(t))
			{
				return true;
			}
			if (t.IsArray)
			{
				return t.GetArrayRank() == 1 && IsSerializableElement(t.GetElementType());
			}
			if (IsList(t))
			{
				return IsSerializableElement(t.GetGenericArguments()[0]);
			}
			if (IsEngineType(t))
			{
				if (t.IsValueType)
				{
					// Any non-generic engine struct counts as serializable here. Unity serializes
					// only the built-in structs it names, such as Vector3, Quaternion, Color, Rect
					// and LayerMask.
					return !t.IsGenericType;
				}
				return t.Name == "AnimationCurve" || t.Name == "Gradient" || t.Name == "GUIStyle" || t.Name == "RectOffset";
			}
			return IsCustomSerializable(t);
		}

		private static bool IsSerializableElement(Type t)
		{
			return !t.IsArray && !IsList(t) && IsSerializableType(t);
		}

		internal static bool IsSimple(Type t)
		{
			return t.IsPrimitive || t.IsEnum || t == typeof(string);
		}

		internal static bool IsList(Type t)
		{
			return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
		}

		internal static bool IsCustomSerializable(Type t)
		{
			return t.IsSerializable && !t.IsAbstract && !t.IsInterface && !t.IsGenericType
				&& t.Assembly != s_CoreLib && !IsEngineType(t)
				&& !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t);
		}

		internal static object NewInstance(Type t)
		{
			if (t.IsValueType)
			{
				return Activator.CreateInstance(t);
			}
			try
			{
				return Activator.CreateInstance(t, true);
			}
			catch (MissingMethodException)
			{
				return RuntimeHelpers.GetUninitializedObject(t);
			}
		}

		// ---- copying (Instantiate) --------------------------------------------------------

		/// <summary>Copies an engine object's state onto its clone, remapping references through the map.</summary>
		internal static void CopyObject(Object src, Object dst, Dictionary<Object, Object> map)
		{
			Type type = src.GetType();
			foreach (FieldInfo f in EngineFields(type))
			{
				f.SetValue(dst, CopyEngineValue(f.GetValue(src), map));
			}
			foreach (FieldInfo f in UserFields(type))
			{
				f.SetValue(dst, CloneValue(f.GetValue(src), f.FieldType, map, 0));
			}
		}

		private static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object o = value as Object;
			Object mapped;
			if (o != null && map != null && map.TryGetValue(o, out mapped))
			{
				return mapped;
			}
			return value;
		}

		private static object CopyEngineValue(object value, Dictionary<Object, Object> map)
		{
			if (value == null)
			{
				return null;
			}
			if (value is Object)
			{
				return Remap(value, map);
			}
			Type t = value.GetType();
			if (t.IsArray)
			{
				Array a = (Array)((Array)value).Clone();
				if (typeof(Object).IsAssignableFrom(t.GetElementType()))
				{
					for (int i = 0; i < a.Length; i++)
					{
						a.SetValue(Remap(a.GetValue(i), map), i);
					}
				}
				return a;
			}
			if (IsList(t))
			{
				IList src = (IList)value;
				IList list = (IList)Activator.CreateInstance(t);
				foreach (object e in src)
				{
					list.Add(Remap(e, map));
				}
				return list;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
			{
				return Activator.CreateInstance(t, value);
			}
			return value;
		}

		/// <summary>A copy of a serialized value as Unity's serializer would make it (nulls become empty values).</summary>
		internal static object CloneValue(object value, Type declared, Dictionary<Object, Object> map, int depth)
		{
			if (typeof(Object).IsAssignableFrom(declared))
			{
				if (ReferenceEquals(value, null))
				{
					return null;
				}
				return Remap(value, map);
			}
			if (declared == typeof(string))
			{
				return value ?? "";
			}
			if (IsSimple(declared))
			{
				return value;
			}
			if (declared.IsArray)
			{
				Type elem = declared.GetElementType();
				Array src = value as Array;
				Array dst = Array.CreateInstance(elem, src == null ? 0 : src.Length);
				for (int i = 0; i < dst.Length; i++)
				{
					dst.SetValue(CloneValue(src.GetValue(i), elem, map, depth), i);
				}
				return dst;
			}
			if (IsList(declared))
			{
				Type elem = declared.GetGenericArguments()[0];
				IList dst = (IList)Activator.CreateInstance(declared);
				IList src = value as IList;
				if (src != null)
				{
					foreach (object e in src)
					{
						dst.Add(CloneValue(e, elem, map, depth));
					}
				}
				return dst;
			}
			if (IsEngineType(declared))
			{
				if (value == null || declared.IsValueType)
				{
					return value;
				}
				return CloneEngineClass(value, map);
			}
			if (depth >= MaxDepth)
			{
				return declared.IsValueType ? Activator.CreateInstance(declared) : null;
			}
			object copy = NewInstance(declared);
			if (value != null)
			{
				foreach (FieldInfo f in UserFields(declared))
				{
					object fv = declared.IsInstanceOfType(value) ? f.GetValue(value) : null;
					f.SetValue(copy, CloneValue(fv, f.FieldType, map, depth + 1));
				}
			}
			else
			{
				foreach (FieldInfo f in UserFields(declared))
				{
					if (f.FieldType == typeof(string) || f.FieldType.IsArray || IsList(f.FieldType))
					{
						f.SetValue(copy, CloneValue(f.GetValue(copy), f.FieldType, map, depth + 1));
					}
				}
			}
			return copy;
		}

		/// <summary>Copy of an engine class that is not an Object (AnimationCurve...): memberwise, with arrays and lists copied.</summary>
		private static object CloneEngineClass(object value, Dictionary<Object, Object> map)
		{
			MethodInfo mc = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
			object copy = mc.Invoke(value, null);
			for (Type t = value.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(DeclaredInstance))
				{
					object fv = f.GetValue(copy);
					if (fv is Array || (fv != null && IsList(fv.GetType())))
					{
						f.SetValue(copy, CopyEngineValue(fv, map));
					}
				}
			}
			return copy;
		}

		// ---- types ------------------------------------------------------------------------

		/// <summary>Resolves "Namespace.Type, Assembly" or a full/simple type name among the loaded assemblies.</summary>
		internal static Type FindType(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			Type t = null;
			try
			{
				t = Type.GetType(name, false);
			}
			catch (Exception)
			{
			}
			if (t != null)
			{
				return t;
			}
			string bare = name;
			int comma = name.IndexOf(',');
			if (comma >= 0)
			{
				bare = name.Substring(0, comma).Trim();
				string asmName = name.Substring(comma + 1).Trim();
				try
				{
					Assembly asm = Assembly.Load(new AssemblyName(asmName));
					t = asm.GetType(bare, false);
					if (t != null)
					{
						return t;
					}
				}
				catch (Exception)
				{
				}
			}
			foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				t = asm.GetType(bare, false);
				if (t != null)
				{
					return t;
				}
			}
			if (bare.IndexOf('.') < 0)
			{
				foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
				{
					Type[] types;
					try
					{
						types = asm.GetTypes();
					}
					catch (ReflectionTypeLoadException e)
					{
						types = e.Types;
					}
					foreach (Type candidate in types)
					{
						if (candidate != null && candidate.Name == bare)
						{
							return candidate;
						}
					}
				}
			}
			return null;
		}

		// ---- JSON assets ------------------------------------------------------------------

		/// <summary>
		/// Builds an object from a JSON object: "$type" names the class (else the requested type);
		/// the other properties set its serialized fields.
		/// </summary>
		internal static Object ReadAsset(JObject json, Type requested, string assetName, string source)
		{
			Type type = null;
			JToken typeToken = json["$type"];
			if (typeToken != null && typeToken.Type == JTokenType.String)
			{
				type = FindType((string)typeToken);
				if (type == null)
				{
					Debug.LogError("Resources: type '" + (string)typeToken + "' in " + source + " was not found");
					return null;
				}
			}
			else if (requested != null && !requested.IsAbstract && typeof(Object).IsAssignableFrom(requested) && requested != typeof(Object))
			{
				type = requested;
			}
			else
			{
				type = typeof(ScriptableObject);
			}
			if (!typeof(Object).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject) || type.IsAbstract)
			{
				Debug.LogError("Resources: type '" + type.FullName + "' in " + source + " is not an asset type (ScriptableObject or another engine object)");
				return null;
			}
			Object obj = World.CreateInstance(type);
			obj.m_Name = assetName ?? "";
			Populate(obj, type, json, 0, source);
			if (obj is ScriptableObject)
			{
				World.RegisterLooseObject(obj);
				Messages.InvokeLifecycle(obj, "OnEnable");
			}
			return obj;
		}

		private static void Populate(object target, Type type, JObject json, int depth, string source)
		{
			FieldInfo[] userFields = UserFields(type);
			foreach (JProperty p in json.Properties())
			{
				// Unity's serializer stores only fields, but this stub reads its own JSON asset
				// format, where a key starting with "$" carries type information rather than a
				// field value.
				if (p.Name.StartsWith("$"))
				{
					continue;
				}
				if (p.Name == "name" && target is Object named)
				{
					named.m_Name = p.Value.Type == JTokenType.String ? (string)p.Value : named.m_Name;
					continue;
				}
				FieldInfo field = FindField(userFields, p.Name);
				if (field == null && (IsEngineType(type) || type.IsValueType))
				{
					field = type.GetField(p.Name, BindingFlags.Instance | BindingFlags.Public);
				}
				if (field != null)
				{
					object value = ReadValue(p.Value, field.FieldType, depth, source + "." + p.Name);
					if (value != null || !field.FieldType.IsValueType)
					{
						field.SetValue(target, value);
					}
					continue;
				}
				// A public writable property is also set from the JSON here, although Unity's
				// serializer stores and restores only fields.
				PropertyInfo prop = type.GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public);
				if (prop != null && prop.CanWrite && prop.GetIndexParameters().Length == 0)
				{
					object value = ReadValue(p.Value, prop.PropertyType, depth, source + "." + p.Name);
					if (value != null || !prop.PropertyType.IsValueType)
					{
						prop.SetValue(target, value);
					}
					continue;
				}
				string key = type.FullName + "." + p.Name;
				if (s_Warned.Add(key))
				{
					Debug.LogWarning("Resources: " + source + ": '" + p.Name + "' is not a serialized field of " + type.FullName + " (ignored)");
				}
			}
		}

		private static FieldInfo FindField(FieldInfo[] fields, string name)
		{
			foreach (FieldInfo f in fields)
			{
				if (f.Name == name)
				{
					return f;
				}
			}
			// When no exact match exists, a field whose name differs only in case is accepted.
			// Unity's serializer matches field names exactly.
			foreach (FieldInfo f in fields)
			{
				if (string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase))
				{
					return f;
				}
			}
			return null;
		}

		internal static object ReadValue(JToken token, Type t, int depth, string source)
		{
			if (token == null || token.Type == JTokenType.Null || token.Type == JTokenType.Undefined)
			{
				if (t == typeof(string))
				{
					return "";
				}
				return t.IsValueType ? Activator.CreateInstance(t) : null;
			}
			Type nullable = Nullable.GetUnderlyingType(t);
			if (nullable != null)
			{
				t = nullable;
			}
			if (typeof(Object).IsAssignableFrom(t))
			{
				if (token.Type == JTokenType.String)
				{
					// An object reference is read as a Resources path and loaded. Unity's own
					// assets refer to other objects by file and object identifiers instead.
					string path = (string)token;
					if (path.Length == 0)
					{
						return null;
					}
					Object o = Resources.Load(path, t);
					if (o == null)
					{
						Debug.LogWarning("Resources: " + source + ": '" + path + "' was not found as " + t.Name);
					}
					return o;
				}
				if (token.Type == JTokenType.Object)
				{
					return ReadAsset((JObject)token, t, "", source);
				}
				return null;
			}
			if (t == typeof(string))
			{
				return token.Type == JTokenType.String ? (string)token : token.ToString(Newtonsoft.Json.Formatting.None);
			}
			if (t.IsEnum)
			{
				if (token.Type == JTokenType.String)
				{
					string s = (string)token;
					try
					{
						return Enum.Parse(t, s, true);
					}
					catch (ArgumentException)
					{
						long n;
						if (long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out n))
						{
							return Enum.ToObject(t, n);
						}
						Debug.LogWarning("Resources: " + source + ": '" + s + "' is not a value of " + t.Name);
						return Activator.CreateInstance(t);
					}
				}
				return Enum.ToObject(t, token.Value<long>());
			}
			if (t.IsPrimitive)
			{
				JValue v = token as JValue;
				if (v == null)
				{
					return Activator.CreateInstance(t);
				}
				if (t == typeof(bool))
				{
					if (v.Type == JTokenType.Boolean)
					{
						return (bool)v;
					}
					if (v.Type == JTokenType.String)
					{
						return string.Equals((string)v, "true", StringComparison.OrdinalIgnoreCase) || (string)v == "1";
					}
					return Convert.ToDouble(v.Value, CultureInfo.InvariantCulture) != 0.0;
				}
				if (t == typeof(char))
				{
					string s = v.Value == null ? "" : Convert.ToString(v.Value, CultureInfo.InvariantCulture);
					return s.Length > 0 ? s[0] : '\0';
				}
				return Convert.ChangeType(v.Value is bool b ? (b ? 1 : 0) : v.Value, t, CultureInfo.InvariantCulture);
			}
			if (t.IsArray)
			{
				Type elem = t.GetElementType();
				JArray arr = token as JArray ?? new JArray(token);
				Array result = Array.CreateInstance(elem, arr.Count);
				for (int i = 0; i < arr.Count; i++)
				{
					result.SetValue(ReadValue(arr[i], elem, depth, source + "[" + i + "]"), i);
				}
				return result;
			}
			if (IsList(t))
			{
				Type elem = t.GetGenericArguments()[0];
				JArray arr = token as JArray ?? new JArray(token);
				IList list = (IList)Activator.CreateInstance(t);
				for (int i = 0; i < arr.Count; i++)
				{
					list.Add(ReadValue(arr[i], elem, depth, source + "[" + i + "]"));
				}
				return list;
			}
			if (depth >= MaxDepth + 4)
			{
				return t.IsValueType ? Activator.CreateInstance(t) : null;
			}
			if (t == typeof(LayerMask))
			{
				return ReadLayerMask(token, source);
			}
			if (token.Type == JTokenType.Array)
			{
				object built = FromNumberArray((JArray)token, t);
				if (built != null)
				{
					return built;
				}
				foreach (ConstructorInfo ctor in t.GetConstructors())
				{
					ParameterInfo[] ps = ctor.GetParameters();
					if (ps.Length == 1 && ps[0].ParameterType.IsArray)
					{
						return ctor.Invoke(new object[] { ReadValue(token, ps[0].ParameterType, depth + 1, source) });
					}
				}
			}
			if (token.Type == JTokenType.Object)
			{
				object instance = NewInstance(t);
				Populate(instance, t, (JObject)token, depth + 1, source);
				return instance;
			}
			Debug.LogWarning("Resources: " + source + ": cannot read " + token.Type + " as " + t.Name);
			return t.IsValueType ? Activator.CreateInstance(t) : null;
		}

		/// <summary>A layer mask as a number, a layer name, or a list of layer names.</summary>
		private static LayerMask ReadLayerMask(JToken token, string source)
		{
			if (token.Type == JTokenType.Integer)
			{
				return (int)token.Value<long>();
			}
			if (token.Type == JTokenType.String)
			{
				return LayerMask.GetMask((string)token);
			}
			if (token.Type == JTokenType.Array)
			{
				List<string> names = new List<string>();
				foreach (JToken e in (JArray)token)
				{
					names.Add((string)e);
				}
				return LayerMask.GetMask(names.ToArray());
			}
			if (token.Type == JTokenType.Object && token["value"] != null)
			{
				return (int)token["value"].Value<long>();
			}
			Debug.LogWarning("Resources: " + source + ": cannot read a layer mask from " + token.Type);
			return 0;
		}

		/// <summary>[1, 2, 3] for a struct such as Vector3 or Color: calls its constructor with that many numbers.</summary>
		private static object FromNumberArray(JArray arr, Type t)
		{
			foreach (ConstructorInfo ctor in t.GetConstructors())
			{
				ParameterInfo[] ps = ctor.GetParameters();
				if (ps.Length != arr.Count)
				{
					continue;
				}
				bool numeric = true;
				foreach (ParameterInfo p in ps)
				{
					if (!p.ParameterType.IsPrimitive || p.ParameterType == typeof(bool) || p.ParameterType == typeof(char))
					{
						numeric = false;
					}
				}
				if (!numeric)
				{
					continue;
				}
				object[] args = new object[ps.Length];
				for (int i = 0; i < ps.Length; i++)
				{
					args[i] = Convert.ChangeType(((JValue)arr[i]).Value, ps[i].ParameterType, CultureInfo.InvariantCulture);
				}
				return ctor.Invoke(args);
			}
			return null;
		}
	}
}
