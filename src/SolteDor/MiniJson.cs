using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace SolteDor
{
	/// <summary>
	/// JSON と Dictionary&lt;string, object&gt; / List&lt;object&gt; / string / long / double / bool / null との相互変換。
	/// </summary>
	public static class MiniJson
	{
		/// <summary>JSON を読み取る。JSON として読めなければ null。</summary>
		public static object Deserialize(string json)
		{
			// Null input, text that cannot be parsed and the JSON literal null all give null.
			if (json == null) return null;
			try
			{
				using (var doc = JsonDocument.Parse(json))
				{
					return ToObject(doc.RootElement);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static object ToObject(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					var dict = new Dictionary<string, object>();
					// For a repeated key the last value wins.
					foreach (var p in e.EnumerateObject()) dict[p.Name] = ToObject(p.Value);
					return dict;
				case JsonValueKind.Array:
					var list = new List<object>();
					foreach (var x in e.EnumerateArray()) list.Add(ToObject(x));
					return list;
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number:
					long l;
					// Integers that fit in a long come back as long, and anything else as double:
					// 42 gives a long, 3.5 and 1e20 give doubles.
					return e.TryGetInt64(out l) ? (object)l : e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}

		public static string Serialize(object obj)
		{
			using (var stream = new MemoryStream())
			{
				using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				{
					Write(writer, obj);
				}
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		static void Write(Utf8JsonWriter w, object obj)
		{
			switch (obj)
			{
				case null: w.WriteNullValue(); break;
				// A string is matched before IEnumerable, and a dictionary before a list, because
				// both are enumerable too.
				case string s: w.WriteStringValue(s); break;
				case bool b: w.WriteBooleanValue(b); break;
				case char c: w.WriteStringValue(c.ToString()); break;
				case IDictionary dict:
					w.WriteStartObject();
					foreach (DictionaryEntry entry in dict)
					{
						w.WritePropertyName(entry.Key.ToString());
						Write(w, entry.Value);
					}
					w.WriteEndObject();
					break;
				case IEnumerable list:
					w.WriteStartArray();
					foreach (var x in list) Write(w, x);
					w.WriteEndArray();
					break;
				case float f: w.WriteNumberValue(f); break;
				case double d: w.WriteNumberValue(d); break;
				case decimal m: w.WriteNumberValue(m); break;
				// Enums are written as their numeric value, not their name.
				case Enum en: w.WriteNumberValue(Convert.ToInt64(en)); break;
				// Integer types from SByte to UInt64 are written as invariant digits. Anything
				// else unmatched is written as a string from ToString.
				case IConvertible n when n.GetTypeCode() >= TypeCode.SByte && n.GetTypeCode() <= TypeCode.UInt64:
					w.WriteRawValue(n.ToString(CultureInfo.InvariantCulture)); break;
				default: w.WriteStringValue(obj.ToString()); break;
			}
		}
	}
}

namespace MiniJSON
{
	/// <summary>
	/// <see cref="SolteDor.MiniJson"/> の別名。
	/// </summary>
	public static class Json
	{
		public static string Serialize(object obj)
		{
			return SolteDor.MiniJson.Serialize(obj);
		}
	}
}
