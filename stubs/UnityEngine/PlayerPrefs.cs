// Stand-in for UnityEngine.PlayerPrefs: the values live in a file, so they survive a restart.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine {
	public static class PlayerPrefs {
		static string path;
		static Dictionary<string, string> values;

		// Default: env PLAYERPREFS_FILE, else playerprefs.prefs in the current directory.
		public static string filePath {
			get {
				if (path == null) path = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
				if (string.IsNullOrEmpty(path)) path = "playerprefs.prefs";
				return path;
			}
			set {
				path = value;
				values = null;
			}
		}

		// Forgets the cache; the next call reads the file again.
		public static void Reload() {
			values = null;
		}

		// Each value is kept with its type letter: i, f or s.
		static Dictionary<string, string> Values() {
			if (values != null) return values;
			values = new Dictionary<string, string>();
			if (!File.Exists(filePath)) return values;
			foreach (string line in File.ReadAllLines(filePath, Encoding.UTF8)) {
				int tab = line.IndexOf('\t');
				if (tab < 0) continue;
				values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
			}
			return values;
		}

		public static void Save() {
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, string> kv in Values()) {
				sb.Append(Escape(kv.Key)).Append('\t').Append(Escape(kv.Value)).Append('\n');
			}
			File.WriteAllText(filePath, sb.ToString(), new UTF8Encoding(false));
		}

		static string Escape(string s) {
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		static string Unescape(string s) {
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++) {
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length) {
					char n = s[++i];
					sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
				} else {
					sb.Append(c);
				}
			}
			return sb.ToString();
		}

		static void Set(string key, string typed) {
			Values()[key] = typed;
			Save();
		}

		static string Get(string key, char type) {
			string v;
			if (Values().TryGetValue(key, out v) && v.Length > 0 && v[0] == type) return v.Substring(1);
			return null;
		}

		/// <summary>
		/// Each change is written to the file at once through Save; Unity keeps PlayerPrefs changes
		/// in memory until Save is called or the application quits.
		/// </summary>
		public static void SetInt(string key, int value) {
			Set(key, "i" + value.ToString(CultureInfo.InvariantCulture));
		}

		public static void SetFloat(string key, float value) {
			Set(key, "f" + value.ToString("R", CultureInfo.InvariantCulture));
		}

		public static void SetString(string key, string value) {
			Set(key, "s" + value);
		}

		public static int GetInt(string key) {
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue) {
			string v = Get(key, 'i');
			return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
		}

		public static float GetFloat(string key, float defaultValue) {
			string v = Get(key, 'f');
			return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture);
		}

		public static string GetString(string key) {
			return GetString(key, string.Empty);
		}

		public static string GetString(string key, string defaultValue) {
			string v = Get(key, 's');
			return v == null ? defaultValue : v;
		}
	}
}
