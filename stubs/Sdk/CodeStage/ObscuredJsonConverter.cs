// Stand-in for CodeStage Anti-Cheat Toolkit (not the real toolkit): writes obscured values to JSON as their plain numbers.
using System;
using Newtonsoft.Json;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	/// <summary>
	/// Lets JsonWriter.Serialize (and any Newtonsoft call) write ObscuredInt/ObscuredUInt as numbers and read them back.
	/// </summary>
	internal sealed class ObscuredJsonConverter : JsonConverter
	{
		public override bool CanConvert(Type objectType)
		{
			return objectType == typeof(ObscuredInt) || objectType == typeof(ObscuredUInt);
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			if (value is ObscuredInt)
			{
				writer.WriteValue((int)(ObscuredInt)value);
			}
			else
			{
				writer.WriteValue((uint)(ObscuredUInt)value);
			}
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			if (objectType == typeof(ObscuredInt))
			{
				return (ObscuredInt)Convert.ToInt32(reader.Value);
			}
			return (ObscuredUInt)Convert.ToUInt32(reader.Value);
		}
	}
}
