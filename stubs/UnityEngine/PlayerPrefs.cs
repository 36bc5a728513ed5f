// Stand-in for Unity's PlayerPrefs: a typed key/value store kept in a text file in the data folder (written by Save).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		const string FileName = "PlayerPrefs.txt";

		static Dictionary<string, object> _values;

		static Dictionary<string, object> Values {
			get {
				if (_values == null) Reload();
				return _values;
			}
		}

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, FileName); } }

		public static int GetInt(string key, int defaultValue)
		{
			return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue)
		{
			return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
		}

		public static string GetString(string key)
		{
			return Values.TryGetValue(key, out object v) && v is string s ? s : "";
		}

		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetFloat(string key, float value) { Values[key] = value; }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; }

		// One line a key: type letter, tab, key, tab, value; backslash, tab and line breaks escaped.
		public static void Save()
		{
			// Values reach the file only through Save. Unity also writes its prefs when the
			// application quits; this stub has no such step.
			var text = new StringBuilder();
			foreach (KeyValuePair<string, object> pair in Values) {
				string type;
				string value;
				if (pair.Value is int i) {
					type = "i";
					value = i.ToString(CultureInfo.InvariantCulture);
				} else if (pair.Value is float f) {
					type = "f";
					value = f.ToString("R", CultureInfo.InvariantCulture);
				} else {
					type = "s";
					value = (string)pair.Value;
				}
				text.Append(type).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(value)).Append('\n');
			}
			string path = FilePath;
			string temp = path + ".tmp";
			File.WriteAllText(temp, text.ToString(), new UTF8Encoding(false));
			File.Move(temp, path, true);
		}

		// Forgets unsaved changes and reads the file again (EngineHost.Reset).
		internal static void Reload()
		{
			_values = new Dictionary<string, object>();
			string path = FilePath;
			if (!File.Exists(path)) return;
			foreach (string line in File.ReadAllLines(path, Encoding.UTF8)) {
				string[] parts = line.Split('\t');
				if (parts.Length != 3) continue;
				string key = Unescape(parts[1]);
				string value = Unescape(parts[2]);
				switch (parts[0]) {
					case "i":
						if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) _values[key] = i;
						break;
					case "f":
						if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) _values[key] = f;
						break;
					case "s":
						_values[key] = value;
						break;
				}
			}
		}

		static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		static string Unescape(string s)
		{
			if (s.IndexOf('\\') < 0) return s;
			var sb = new StringBuilder(s.Length);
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
	}
}
