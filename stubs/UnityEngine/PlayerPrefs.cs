// Stand-in for UnityEngine.PlayerPrefs (Unity engine): typed keys kept in a text file whose path comes from the
// environment variable PLAYERPREFS_FILE (default ~/.config/unity-standin/playerprefs.txt). Read on first use,
// written by Save (and when the application quits).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> data;

        internal static string FilePath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
                if (!string.IsNullOrEmpty(p)) return p;
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity-standin", "playerprefs.txt");
            }
        }

        static Dictionary<string, object> Data
        {
            get
            {
                if (data != null) return data;
                data = new Dictionary<string, object>();
                string file = FilePath;
                if (!File.Exists(file)) return data;
                foreach (string line in File.ReadAllLines(file))
                {
                    string[] f = line.Split('\t');
                    if (f.Length != 3) continue;
                    string key = Unescape(f[1]), v = Unescape(f[2]);
                    switch (f[0])
                    {
                        case "int": data[key] = int.Parse(v, CultureInfo.InvariantCulture); break;
                        case "float": data[key] = float.Parse(v, CultureInfo.InvariantCulture); break;
                        default: data[key] = v; break;
                    }
                }
                return data;
            }
        }

        public static void SetInt(string key, int value) => Data[key] = value;
        public static void SetFloat(string key, float value) => Data[key] = value;
        public static void SetString(string key, string value) => Data[key] = value ?? "";
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Data.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Data.TryGetValue(key, out object v) && v is float x ? x : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Data.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Data.ContainsKey(key);

        /// <summary>
        /// Unity writes to platform storage, such as the registry on Windows or a plist on macOS;
        /// this writes tab-separated type, key and value lines to FilePath.
        /// </summary>
        public static void Save()
        {
            var sb = new StringBuilder();
            foreach (var kv in Data)
            {
                string type = kv.Value is int ? "int" : kv.Value is float ? "float" : "string";
                string value = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture)
                    : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(value)).Append('\n');
            }
            string file = FilePath;
            string dir = Path.GetDirectoryName(Path.GetFullPath(file));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            File.WriteAllText(file, sb.ToString());
        }

        internal static void SaveIfLoaded() { if (data != null) Save(); }

        // Forget what is in memory (unsaved changes too); the file is read again on next use.
        internal static void Unload() => data = null;

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    char n = s[++i];
                    sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
                }
                else sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
