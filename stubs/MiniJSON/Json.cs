// Stand-in for MiniJSON (MiniJSON.Json), on System.Text.Json
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (string.IsNullOrEmpty(json)) return null;
            // JsonDocument refuses nesting deeper than 64 levels by default, so such input also
            // yields null here, unlike MiniJSON's own recursive parser.
            try { using (var doc = JsonDocument.Parse(json)) return Read(doc.RootElement); }
            catch (JsonException) { return null; }
        }

        static object Read(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var d = new Dictionary<string, object>();
                    foreach (var p in e.EnumerateObject()) d[p.Name] = Read(p.Value);
                    return d;
                case JsonValueKind.Array:
                    var l = new List<object>();
                    foreach (var i in e.EnumerateArray()) l.Add(Read(i));
                    return l;
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.TryGetInt64(out var n) ? n : (object)e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }

        public static string Serialize(object obj)
        {
            var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping })) Write(w, obj);
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        static void Write(Utf8JsonWriter w, object v)
        {
            switch (v)
            {
                case null: w.WriteNullValue(); break;
                case string s: w.WriteStringValue(s); break;
                case bool b: w.WriteBooleanValue(b); break;
                case IDictionary d:
                    w.WriteStartObject();
                    foreach (DictionaryEntry en in d) { w.WritePropertyName(en.Key.ToString()); Write(w, en.Value); }
                    w.WriteEndObject();
                    break;
                case IList l:
                    w.WriteStartArray();
                    foreach (var i in l) Write(w, i);
                    w.WriteEndArray();
                    break;
                case sbyte or byte or short or ushort or int or uint or long: w.WriteNumberValue(Convert.ToInt64(v)); break;
                case ulong u: w.WriteNumberValue(u); break;
                case decimal m: w.WriteNumberValue(m); break;
                case float f when float.IsFinite(f): w.WriteNumberValue(f); break;
                case double x when double.IsFinite(x): w.WriteNumberValue(x); break;
                case float or double: w.WriteNullValue(); break;
                default: w.WriteStringValue(v.ToString()); break;
            }
        }
    }
}
