// Stand-in for the JsonFx library: JsonReader.Deserialize and JsonWriter.Serialize, done with System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace JsonFx.Json
{
	public static class JsonWriter
	{
		static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		// Dictionaries become objects, lists and arrays become arrays, values are written by their run-time type.
		public static string Serialize(object value)
		{
			return JsonSerializer.Serialize(value, s_Options);
		}
	}

	public static class JsonReader
	{
		// Reads objects as Dictionary<string, object>, arrays as object[], numbers as int, long or double,
		// then fits the result to T (a Dictionary<string, V> gets each value converted to V, e.g. numbers to text).
		public static T Deserialize<T>(string json)
		{
			using (JsonDocument doc = JsonDocument.Parse(json))
				return (T)Fit(Read(doc.RootElement), typeof(T));
		}

		static object Read(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> dict = new Dictionary<string, object>();
					foreach (JsonProperty p in e.EnumerateObject())
						dict[p.Name] = Read(p.Value);
					return dict;
				case JsonValueKind.Array:
					List<object> list = new List<object>();
					foreach (JsonElement item in e.EnumerateArray())
						list.Add(Read(item));
					return list.ToArray();
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				case JsonValueKind.Number:
					int i;
					long l;
					if (e.TryGetInt32(out i))
						return i;
					if (e.TryGetInt64(out l))
						return l;
					return e.GetDouble();
			}
			return null;
		}

		static object Fit(object value, Type type)
		{
			if (value == null || type.IsInstanceOfType(value))
				return value;
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>) && value is Dictionary<string, object>)
			{
				IDictionary result = (IDictionary)Activator.CreateInstance(type);
				Type valueType = type.GetGenericArguments()[1];
				foreach (KeyValuePair<string, object> kv in (Dictionary<string, object>)value)
					result[kv.Key] = Fit(kv.Value, valueType);
				return result;
			}
			if (type == typeof(string))
				return value is bool ? ((bool)value ? "true" : "false") : value is IConvertible ? Convert.ToString(value, CultureInfo.InvariantCulture) : JsonWriter.Serialize(value);
			return Convert.ChangeType(value, Nullable.GetUnderlyingType(type) ?? type, CultureInfo.InvariantCulture);
		}
	}
}

// The game imports JsonFx.IO but uses nothing from it; this keeps the namespace in the assembly.
namespace JsonFx.IO
{
	internal static class Namespace { }
}
