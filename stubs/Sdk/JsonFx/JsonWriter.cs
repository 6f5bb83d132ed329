// Stand-in for the JsonFx.Json writer (not the real library): Newtonsoft.Json writes the text.
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace JsonFx.Json
{
	/// <summary>
	/// Serialize(object) writes compact JSON: dictionaries as objects (keys as text), arrays and lists as arrays,
	/// enums by name, DateTime as ISO 8601 text, other objects by their public fields and properties.
	/// </summary>
	public class JsonWriter
	{
		private static readonly JsonSerializerSettings Settings = CreateSettings();

		private static JsonSerializerSettings CreateSettings()
		{
			JsonSerializerSettings settings = new JsonSerializerSettings();
			settings.Formatting = Formatting.None;
			settings.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
			settings.DateFormatHandling = DateFormatHandling.IsoDateFormat;
			settings.NullValueHandling = NullValueHandling.Include;
			settings.Converters.Add(new StringEnumConverter());
			return settings;
		}

		public static string Serialize(object data)
		{
			return JsonConvert.SerializeObject(data, Settings);
		}
	}
}
