// Stand-in for UnityEngine.PlayerPrefs: values kept in memory and written by Save to playerprefs.json under persistentDataPath.
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class PlayerPrefs
    {
        private static JObject _values;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); }
        }

        private static JObject Values
        {
            get { return _values ??= File.Exists(FilePath) ? JObject.Parse(File.ReadAllText(FilePath)) : new JObject(); }
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
        }

        public static string GetString(string key)
        {
            return GetString(key, "");
        }

        public static string GetString(string key, string defaultValue)
        {
            return Values[key] is JToken t && t.Type == JTokenType.String ? (string)t : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Values[key] is JToken t && t.Type == JTokenType.Integer ? (int)t : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            Values[key] = new JValue((double)value);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            return Values[key] is JToken t && t.Type == JTokenType.Float ? (float)t : defaultValue;
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
        }

        public static void DeleteAll()
        {
            Values.RemoveAll();
        }

        public static void Save()
        {
            // Only this writes the file here; Unity also saves these values when the application
            // quits.
            File.WriteAllText(FilePath, Values.ToString());
        }

        // Tests and the host: forget the in-memory values so the next read comes from the file.
        internal static void Reload()
        {
            _values = null;
        }
    }
}
