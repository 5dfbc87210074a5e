// Stand-in for JsonFx (JsonFx.Json.JsonReader): hands the text on to Newtonsoft.Json.
using Newtonsoft.Json;

namespace JsonFx.Json
{
	public class JsonReader
	{
		static readonly JsonSerializerSettings settings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore, MissingMemberHandling = MissingMemberHandling.Ignore };

		// Public fields, lists and arrays; empty text gives the default value, as JsonFx does.
		public static T Deserialize<T>(string value)
		{
			if (string.IsNullOrEmpty(value)) return default(T);
			return JsonConvert.DeserializeObject<T>(value, settings);
		}
	}
}
