// Stand-in for the JsonFx.Json library (not the library itself): the reader and writer calls the game
// makes, with the parsing handed on to System.Text.Json. Objects read as Dictionary<string, object>,
// whole numbers that fit as int, arrays of strings as string[], other arrays as object[], other
// numbers as double.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace JsonFx.Json
{
	public class JsonReader
	{
		readonly string text;

		public JsonReader(string text) { this.text = text; }

		/// <summary>Throws a JsonException on text that is not JSON, or an InvalidCastException when it
		/// does not read as T.</summary>
		public T Deserialize<T>()
		{
			using (JsonDocument doc = JsonDocument.Parse(text))
			{
				return (T)Convert(doc.RootElement);
			}
		}

		static object Convert(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					var map = new Dictionary<string, object>();
					foreach (JsonProperty p in e.EnumerateObject()) map[p.Name] = Convert(p.Value);
					return map;
				case JsonValueKind.Array:
					object[] items = e.EnumerateArray().Select(Convert).ToArray();
					if (items.Length > 0 && items.All(i => i is string)) return items.Cast<string>().ToArray();
					return items;
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number: return e.TryGetInt32(out int i) ? (object)i : e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}
	}

	public static class JsonWriter
	{
		public static string Serialize(object value) { return ToNode(value)?.ToJsonString() ?? "null"; }

		static JsonNode ToNode(object value)
		{
			switch (value)
			{
				case null: return null;
				case string s: return JsonValue.Create(s);
				case bool b: return JsonValue.Create(b);
				case int i: return JsonValue.Create(i);
				case long l: return JsonValue.Create(l);
				case float f: return JsonValue.Create(f);
				case double d: return JsonValue.Create(d);
				case System.Enum en: return JsonValue.Create(System.Convert.ToInt32(en));
				case IDictionary dict:
					var obj = new JsonObject();
					foreach (DictionaryEntry entry in dict) obj[entry.Key.ToString()] = ToNode(entry.Value);
					return obj;
				case IEnumerable list:
					var array = new JsonArray();
					foreach (object item in list) array.Add(ToNode(item));
					return array;
				default: return JsonValue.Create(value.ToString());
			}
		}
	}
}
