// Stand-in for the Unity engine (UnityEngine): PlayerPrefs, kept as JSON in playerprefs.json under
// Application.persistentDataPath; written on Save() (and on every Set, so nothing is lost if the host stops).
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, JValue> s_Values;

        static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); }
        }

        static Dictionary<string, JValue> Values
        {
            get
            {
                if (s_Values == null)
                {
                    s_Values = new Dictionary<string, JValue>();
                    if (File.Exists(FilePath))
                    {
                        try
                        {
                            JObject o = JObject.Parse(File.ReadAllText(FilePath));
                            foreach (KeyValuePair<string, JToken> p in o)
                            {
                                JValue v = p.Value as JValue;
                                if (v != null)
                                {
                                    s_Values[p.Key] = v;
                                }
                            }
                        }
                        catch (JsonException e)
                        {
                            Debug.LogWarning("PlayerPrefs file unreadable, starting empty: " + e.Message);
                        }
                    }
                }
                return s_Values;
            }
        }

        static void Set(string key, JValue value)
        {
            Values[key] = value;
            // Each Set writes the whole file straight away here, whereas Unity keeps changes in
            // memory until Save or a normal quit.
            Save();
        }

        public static void SetInt(string key, int value) { Set(key, new JValue(value)); }
        public static void SetFloat(string key, float value) { Set(key, new JValue(value)); }
        public static void SetString(string key, string value) { Set(key, new JValue(value)); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            JValue v;
            return Values.TryGetValue(key, out v) && v.Type == JTokenType.Integer ? (int)v : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            JValue v;
            return Values.TryGetValue(key, out v) && v.Type == JTokenType.Float ? (float)v : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            JValue v;
            return Values.TryGetValue(key, out v) && v.Type == JTokenType.String ? (string)v : defaultValue;
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key))
            {
                // Deleting a key also rewrites the file at once in this stub, while Unity only
                // changes the in-memory values until the next save.
                Save();
            }
        }

        public static void Save()
        {
            JObject o = new JObject();
            foreach (KeyValuePair<string, JValue> p in Values)
            {
                o[p.Key] = p.Value;
            }
            File.WriteAllText(FilePath, o.ToString());
        }

        internal static void Forget()
        {
            s_Values = null;
        }
    }
}
