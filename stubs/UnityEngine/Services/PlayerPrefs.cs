// Stand-in for UnityEngine.PlayerPrefs (kept in PlayerPrefs.json under Application.persistentDataPath).
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        static readonly object sync = new object();
        static Store store;
        static string loadedFile;

        static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        // Loads the file of the current data folder (again when GAME_DATA_PATH has changed).
        static Store Current
        {
            get
            {
                string file = FilePath;
                if (store == null || file != loadedFile)
                {
                    loadedFile = file;
                    store = File.Exists(file) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(file)) : null;
                    if (store == null)
                        store = new Store();
                }
                return store;
            }
        }

        static void Remove(Store s, string key)
        {
            s.ints.Remove(key);
            s.floats.Remove(key);
            s.strings.Remove(key);
        }

        static void Write(Store s)
        {
            File.WriteAllText(loadedFile, JsonConvert.SerializeObject(s, Formatting.Indented));
        }

        public static void SetInt(string key, int value)
        {
            lock (sync)
            {
                Store s = Current;
                Remove(s, key);
                s.ints[key] = value;
                Write(s);
            }
        }

        public static void SetFloat(string key, float value)
        {
            lock (sync)
            {
                Store s = Current;
                Remove(s, key);
                s.floats[key] = value;
                Write(s);
            }
        }

        public static void SetString(string key, string value)
        {
            lock (sync)
            {
                Store s = Current;
                Remove(s, key);
                s.strings[key] = value ?? string.Empty;
                Write(s);
            }
        }

        public static int GetInt(string key, int defaultValue)
        {
            lock (sync)
            {
                int value;
                return Current.ints.TryGetValue(key, out value) ? value : defaultValue;
            }
        }

        public static float GetFloat(string key, float defaultValue)
        {
            lock (sync)
            {
                float value;
                return Current.floats.TryGetValue(key, out value) ? value : defaultValue;
            }
        }

        public static string GetString(string key, string defaultValue)
        {
            lock (sync)
            {
                string value;
                return Current.strings.TryGetValue(key, out value) ? value : defaultValue;
            }
        }

        public static void DeleteAll()
        {
            lock (sync)
            {
                Store s = Current;
                s.ints.Clear();
                s.floats.Clear();
                s.strings.Clear();
                Write(s);
            }
        }

        public static void Save()
        {
            lock (sync)
            {
                Write(Current);
            }
        }
    }
}
