// Stand-in for UnityEngine's JsonUtility: JSON of an object's serialized fields (not properties), as Unity's serializer sees them.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine {
	public static class JsonUtility {
		static readonly CultureInfo inv = CultureInfo.InvariantCulture;

		public static string ToJson(object obj, bool prettyPrint = false) {
			if (obj == null) return "";
			var ms = new MemoryStream();
			using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				WriteObject(w, obj, 0);
			return Encoding.UTF8.GetString(ms.ToArray());
		}

		public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
		public static object FromJson(string json, Type type) {
			if (string.IsNullOrEmpty(json)) return null;
			var o = Engine.New(type);
			FromJsonOverwrite(json, o);
			return o;
		}
		// Fields missing from the JSON keep their values; object references are not read.
		public static void FromJsonOverwrite(string json, object objectToOverwrite) {
			if (!(JsonNode.Parse(json) is JsonObject j)) throw new ArgumentException("JSON must represent an object type.");
			Fill(objectToOverwrite, j, 0);
			Serial.FillNulls(objectToOverwrite);
		}

		static void Fill(object o, JsonObject j, int depth) {
			foreach (var f in Serial.Fields(o.GetType(), false))
				if (j.TryGetPropertyValue(f.Name, out var n)) f.SetValue(o, Read(n, f.FieldType, f.GetValue(o), depth));
		}

		static object Read(JsonNode n, Type t, object old, int depth) {
			if (n == null || typeof(Object).IsAssignableFrom(t) || depth > 10) return old;
			if (n is JsonArray a) {
				Type e = t.IsArray ? t.GetElementType() : Serial.IsList(t) ? t.GetGenericArguments()[0] : null;
				if (e == null) return old;
				var items = a.Select(x => Read(x, e, e.IsValueType ? Activator.CreateInstance(e) : null, depth + 1)).ToList();
				IList r = t.IsArray ? Array.CreateInstance(e, items.Count) : (IList)Activator.CreateInstance(t);
				for (int i = 0; i < items.Count; i++) { if (t.IsArray) r[i] = items[i]; else r.Add(items[i]); }
				return r;
			}
			if (n is JsonObject jo) {
				if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return old;
				var r = old ?? Engine.New(t);
				Fill(r, jo, depth + 1);
				return r;
			}
			var v = (JsonValue)n;
			string raw = v.GetValueKind() == JsonValueKind.String ? v.GetValue<string>() : v.ToJsonString();
			if (t == typeof(string)) return raw;
			if (t == typeof(bool)) return raw == "true";
			if (t.IsEnum) return long.TryParse(raw, out var l) ? Enum.ToObject(t, l) : Enum.Parse(t, raw, true);
			if (t == typeof(float) || t == typeof(double)) return Convert.ChangeType(double.Parse(raw, NumberStyles.Float, inv), t, inv);
			if (t.IsPrimitive) return Convert.ChangeType(decimal.Parse(raw, NumberStyles.Float, inv), t, inv);
			return old;
		}

		static void WriteObject(Utf8JsonWriter w, object o, int depth) {
			w.WriteStartObject();
			foreach (var f in Serial.Fields(o.GetType(), false)) {
				w.WritePropertyName(f.Name);
				Write(w, f.GetValue(o), f.FieldType, depth);
			}
			w.WriteEndObject();
		}

		static void Write(Utf8JsonWriter w, object v, Type t, int depth) {
			if (typeof(Object).IsAssignableFrom(t)) {
				w.WriteStartObject();
				w.WriteNumber("instanceID", v is Object o && o ? o.GetInstanceID() : 0);
				w.WriteEndObject();
			} else if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
			else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
			else if (t.IsEnum) w.WriteNumberValue(Convert.ToInt64(v));
			else if (t == typeof(float)) w.WriteNumberValue((float)v);
			else if (t == typeof(double)) w.WriteNumberValue((double)v);
			else if (t.IsPrimitive) w.WriteNumberValue(Convert.ToDecimal(v));
			else if (t.IsArray || Serial.IsList(t)) {
				Type e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				w.WriteStartArray();
				if (v != null) foreach (var x in (IEnumerable)v) Write(w, x, e, depth + 1);
				w.WriteEndArray();
			} else if (depth > 10) w.WriteNullValue();
			else WriteObject(w, v ?? Engine.New(t), depth + 1);
		}
	}
}
