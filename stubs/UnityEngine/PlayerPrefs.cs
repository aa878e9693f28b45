// Stand-in of the Unity engine: PlayerPrefs, kept in a file between runs (GAME_PREFS names it).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine {
    public static class PlayerPrefs {
        static Dictionary<string, string> values;
        public static string path {
            // Unity keeps prefs in a store chosen per platform; here one text file holds escaped
            // key, tab, value lines.
            get { return Environment.GetEnvironmentVariable("GAME_PREFS") ?? Path.Combine(Application.persistentDataPath, "playerprefs.txt"); }
        }
        static Dictionary<string, string> Values {
            get {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(path))
                    foreach (string line in File.ReadAllLines(path)) {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
                    }
                return values;
            }
        }
        static string Get(string key) { return Values.TryGetValue(key, out string v) ? v : null; }
        static void Set(string key, string value) { Values[key] = value; }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }
        /// <summary>
        /// Values are kept as untyped text, so GetInt also parses a value set by SetString; Unity
        /// gives the default for a key of another type.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) {
            string v = Get(key);
            return v != null && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int r) ? r : defaultValue;
        }
        public static float GetFloat(string key, float defaultValue = 0f) {
            string v = Get(key);
            return v != null && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float r) ? r : defaultValue;
        }
        public static string GetString(string key, string defaultValue = "") { return Get(key) ?? defaultValue; }
        public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, value.ToString("R", CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        /// <summary>
        /// Only Save writes the file; Unity also writes prefs on application quit.
        /// </summary>
        public static void Save() {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllLines(path, Values.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)));
        }
        /// Forgets what is in memory, so the next read comes from the file (a new run of the game).
        public static void Reload() { values = null; }
    }
}
