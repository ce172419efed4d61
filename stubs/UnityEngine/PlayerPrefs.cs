// Engine stand-in (UnityEngine): PlayerPrefs in memory; Save writes them to Host.PlayerPrefsPath when one is set.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public sealed class PlayerPrefs
    {
        static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();

        public static void SetInt(string key, int value) { s_Values[key] = value; }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return s_Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
        public static void DeleteAll() { s_Values.Clear(); }

        /// <summary>Writes every key, one a line: type, key and value separated by tabs (\\, \t, \n, \r escaped).</summary>
        public static void Save()
        {
            string path = Host.PlayerPrefsPath;
            if (string.IsNullOrEmpty(path)) return;
            var sb = new StringBuilder();
            foreach (var kv in s_Values)
            {
                string type, value;
                switch (kv.Value)
                {
                    case int i: type = "int"; value = i.ToString(CultureInfo.InvariantCulture); break;
                    case float f: type = "float"; value = f.ToString("R", CultureInfo.InvariantCulture); break;
                    default: type = "string"; value = (string)kv.Value; break;
                }
                sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(value)).Append('\n');
            }
            try
            {
                string dir = Path.GetDirectoryName(Path.GetFullPath(path));
                if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
                File.WriteAllText(path, sb.ToString());
            }
            catch (Exception e) { Debug.LogError("PlayerPrefs.Save: " + e.Message); }
        }

        /// <summary>Replaces the keys in memory with the file's.</summary>
        internal static void LoadFile(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return;
            s_Values.Clear();
            foreach (var line in File.ReadAllText(path).Split('\n'))
            {
                var parts = line.Split('\t');
                if (parts.Length != 3) continue;
                string key = Unescape(parts[1]), value = Unescape(parts[2]);
                switch (parts[0])
                {
                    case "int": if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i)) s_Values[key] = i; break;
                    case "float": if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var f)) s_Values[key] = f; break;
                    case "string": s_Values[key] = value; break;
                }
            }
        }

        internal static void Clear() { s_Values.Clear(); }

        static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }
        static string Unescape(string s)
        {
            var sb = new StringBuilder(s.Length);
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
