// Stand-in for UnityEngine's PlayerPrefs: key-value storage in memory, kept in a file only if UNITY_PLAYERPREFS_FILE names one.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine {
	public static class PlayerPrefs {
		static Dictionary<string, object> data;
		static string FileName => Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS_FILE");
		static readonly CultureInfo inv = CultureInfo.InvariantCulture;

		// Loaded from the file on first use: entries [type, key, value] with type "i", "f" or "s".
		static Dictionary<string, object> Data {
			get {
				if (data != null) return data;
				data = new Dictionary<string, object>();
				string f = FileName;
				string text = !string.IsNullOrEmpty(f) && File.Exists(f) ? File.ReadAllText(f) : "";
				if (text.Trim().Length > 0)
					foreach (var e in JsonSerializer.Deserialize<string[][]>(text))
						data[e[1]] = e[0] == "i" ? int.Parse(e[2], inv) : e[0] == "f" ? float.Parse(e[2], inv) : (object)e[2];
				return data;
			}
		}

		public static void Save() {
			string f = FileName;
			if (string.IsNullOrEmpty(f)) return;
			File.WriteAllText(f, JsonSerializer.Serialize(Data.Select(kv =>
				new[] { kv.Value is int ? "i" : kv.Value is float ? "f" : "s", kv.Key, Convert.ToString(kv.Value, inv) })));
		}
		static void Set(string key, object value) { Data[key] = value; Save(); }

		public static void SetInt(string key, int value) => Set(key, value);
		public static void SetFloat(string key, float value) => Set(key, value);
		public static void SetString(string key, string value) => Set(key, value);
		// A key stored with another type gives the default, as in Unity.
		public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0f) => Data.TryGetValue(key, out var v) && v is float x ? x : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
		public static void DeleteKey(string key) { if (Data.Remove(key)) Save(); }

		internal static void Reset() => data = new Dictionary<string, object>();
	}
}
