// Stand-in for the JsonFx.Json reader (not the real library): Newtonsoft.Json parses, and the result is shaped the way JsonFx callers cast it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Numerics;
using Newtonsoft.Json;

namespace JsonFx.Json
{
	/// <summary>
	/// Deserialize(string) gives untyped values:
	/// objects are Dictionary&lt;string, object&gt;; whole numbers are int when they fit, else long (double past long);
	/// other numbers are double; strings stay strings (dates are not converted); true/false are bool; null is null.
	/// Arrays are typed by their items: all strings gives string[], all ints int[], all objects
	/// Dictionary&lt;string, object&gt;[] (nulls allowed among reference items), ints mixed with longs long[],
	/// numbers mixed with doubles double[], anything else object[]. An empty array is an empty string[].
	/// Arrays of reference items can still be cast to object[].
	/// Empty or blank text gives null; malformed JSON throws Newtonsoft.Json.JsonReaderException.
	/// </summary>
	public class JsonReader
	{
		public static object Deserialize(string value)
		{
			if (string.IsNullOrWhiteSpace(value))
			{
				return null;
			}

			using (JsonTextReader reader = new JsonTextReader(new StringReader(value)))
			{
				reader.DateParseHandling = DateParseHandling.None;
				reader.FloatParseHandling = FloatParseHandling.Double;
				reader.MaxDepth = 256;
				if (!ReadToken(reader))
				{
					return null;
				}
				return ReadValue(reader);
			}
		}

		private static bool ReadToken(JsonTextReader reader)
		{
			while (reader.Read())
			{
				if (reader.TokenType != JsonToken.Comment)
				{
					return true;
				}
			}
			return false;
		}

		private static object ReadValue(JsonTextReader reader)
		{
			switch (reader.TokenType)
			{
				case JsonToken.StartObject:
					return ReadObject(reader);
				case JsonToken.StartArray:
					return ReadArray(reader);
				case JsonToken.Integer:
					return ToWholeNumber(reader.Value);
				case JsonToken.Float:
					return Convert.ToDouble(reader.Value, System.Globalization.CultureInfo.InvariantCulture);
				case JsonToken.String:
					return (string)reader.Value;
				case JsonToken.Boolean:
					return (bool)reader.Value;
				case JsonToken.Null:
				case JsonToken.Undefined:
					return null;
				default:
					throw new JsonReaderException("Unexpected JSON token " + reader.TokenType + " at " + reader.Path + ".");
			}
		}

		private static object ToWholeNumber(object value)
		{
			if (value is BigInteger)
			{
				return (double)(BigInteger)value;
			}
			long number = Convert.ToInt64(value, System.Globalization.CultureInfo.InvariantCulture);
			if (number >= int.MinValue && number <= int.MaxValue)
			{
				return (int)number;
			}
			return number;
		}

		private static Dictionary<string, object> ReadObject(JsonTextReader reader)
		{
			Dictionary<string, object> result = new Dictionary<string, object>();
			while (ReadToken(reader))
			{
				if (reader.TokenType == JsonToken.EndObject)
				{
					return result;
				}
				string key = (string)reader.Value;
				if (!ReadToken(reader))
				{
					break;
				}
				result[key] = ReadValue(reader);
			}
			throw new JsonReaderException("Unterminated JSON object.");
		}

		private static Array ReadArray(JsonTextReader reader)
		{
			List<object> items = new List<object>();
			while (ReadToken(reader))
			{
				if (reader.TokenType == JsonToken.EndArray)
				{
					return ToTypedArray(items);
				}
				items.Add(ReadValue(reader));
			}
			throw new JsonReaderException("Unterminated JSON array.");
		}

		private static Array ToTypedArray(List<object> items)
		{
			if (items.Count == 0)
			{
				return new string[0];
			}

			Type itemType = CommonItemType(items);
			if (itemType == null || itemType == typeof(object))
			{
				return items.ToArray();
			}

			Array result = Array.CreateInstance(itemType, items.Count);
			for (int i = 0; i < items.Count; ++i)
			{
				object item = items[i];
				if (item != null && item.GetType() != itemType)
				{
					item = Convert.ChangeType(item, itemType, System.Globalization.CultureInfo.InvariantCulture);
				}
				result.SetValue(item, i);
			}
			return result;
		}

		/// <summary>
		/// The one type all items share, widening int to long to double among numbers; null when there is none.
		/// </summary>
		private static Type CommonItemType(List<object> items)
		{
			Type common = null;
			bool hasNull = false;
			foreach (object item in items)
			{
				if (item == null)
				{
					hasNull = true;
					continue;
				}
				Type type = item.GetType();
				if (common == null || common == type)
				{
					common = type;
				}
				else if (IsNumber(common) && IsNumber(type))
				{
					common = NumberRank(common) > NumberRank(type) ? common : type;
				}
				else
				{
					return null;
				}
			}
			if (common == null || (hasNull && common.IsValueType))
			{
				return null;
			}
			return common;
		}

		private static bool IsNumber(Type type)
		{
			return type == typeof(int) || type == typeof(long) || type == typeof(double);
		}

		private static int NumberRank(Type type)
		{
			if (type == typeof(int))
			{
				return 0;
			}
			return type == typeof(long) ? 1 : 2;
		}
	}
}
