// Stand-in for Unity's UnityEngine.PlayerPrefs: int and float preferences kept in PlayerPrefs.json under the folder
// named by UNITY_PERSISTENT_DATA_PATH (default ~/.local/share/TownGame). The file is read on first use (and again
// whenever that folder changes) and written on every Set/DeleteKey and on Save.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>
    /// Only int and float preferences exist here. Unity's GetString, SetString and DeleteAll have
    /// no counterpart in this stub.
    /// </summary>
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
        }

        static readonly object gate = new object();
        static string loadedPath;
        static Store store;

        static string FilePath()
        {
            string dir = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
            if (string.IsNullOrEmpty(dir))
                dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "TownGame");
            return Path.Combine(dir, "PlayerPrefs.json");
        }

        static Store Current()
        {
            string path = FilePath();
            if (store == null || path != loadedPath)
            {
                loadedPath = path;
                store = File.Exists(path) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(path)) ?? new Store() : new Store();
            }
            return store;
        }

        static void Write()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(loadedPath));
            File.WriteAllText(loadedPath, JsonConvert.SerializeObject(store, Formatting.Indented));
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            lock (gate) return Current().ints.TryGetValue(key, out int v) ? v : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            lock (gate) return Current().floats.TryGetValue(key, out float v) ? v : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            lock (gate) { var s = Current(); s.floats.Remove(key); s.ints[key] = value; Write(); }
        }

        public static void SetFloat(string key, float value)
        {
            lock (gate) { var s = Current(); s.ints.Remove(key); s.floats[key] = value; Write(); }
        }

        public static bool HasKey(string key)
        {
            lock (gate) { var s = Current(); return s.ints.ContainsKey(key) || s.floats.ContainsKey(key); }
        }

        public static void DeleteKey(string key)
        {
            lock (gate) { var s = Current(); if (s.ints.Remove(key) | s.floats.Remove(key)) Write(); }
        }

        public static void Save()
        {
            lock (gate) { Current(); Write(); }
        }
    }
}
