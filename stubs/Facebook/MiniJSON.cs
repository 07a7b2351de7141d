// Stand-in for Facebook.MiniJSON (the SDK's JSON helper), written on System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Facebook.MiniJSON
{
    /// <summary>
    /// Enums are written as numbers here; the SDK's MiniJSON writes an enum as its name in a
    /// string.
    /// </summary>
    public static class Json
    {
        // Objects become Dictionary<string, object>, arrays List<object>, integers long, other numbers double;
        // strings, bools and null as they are. Invalid JSON gives null.
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json)) return ToObject(doc.RootElement);
            }
            catch (JsonException) { return null; }
        }

        static object ToObject(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var d = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject()) d[p.Name] = ToObject(p.Value);
                    return d;
                case JsonValueKind.Array:
                    var l = new List<object>();
                    foreach (JsonElement i in e.EnumerateArray()) l.Add(ToObject(i));
                    return l;
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number:
                    long n;
                    if (e.TryGetInt64(out n)) return n;
                    return e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }

        public static string Serialize(object obj)
        {
            var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                Write(w, obj);
            return System.Text.Encoding.UTF8.GetString(ms.ToArray());
        }

        static void Write(Utf8JsonWriter w, object v)
        {
            switch (v)
            {
                case null: w.WriteNullValue(); break;
                case string s: w.WriteStringValue(s); break;
                case bool b: w.WriteBooleanValue(b); break;
                case char c: w.WriteStringValue(c.ToString()); break;
                case IDictionary d:
                    w.WriteStartObject();
                    foreach (DictionaryEntry kv in d)
                    {
                        w.WritePropertyName(kv.Key.ToString());
                        Write(w, kv.Value);
                    }
                    w.WriteEndObject();
                    break;
                case IEnumerable list:
                    w.WriteStartArray();
                    foreach (object i in list) Write(w, i);
                    w.WriteEndArray();
                    break;
                case float f: w.WriteRawValue(f.ToString("R", CultureInfo.InvariantCulture)); break;
                case double dbl: w.WriteRawValue(dbl.ToString("R", CultureInfo.InvariantCulture)); break;
                case decimal m: w.WriteNumberValue(m); break;
                case Enum en: w.WriteNumberValue(Convert.ToInt64(en)); break;
                case IConvertible cv when v is sbyte || v is byte || v is short || v is ushort || v is int || v is uint || v is long:
                    w.WriteNumberValue(cv.ToInt64(CultureInfo.InvariantCulture)); break;
                case ulong ul: w.WriteNumberValue(ul); break;
                default: w.WriteStringValue(v.ToString()); break;
            }
        }
    }
}
