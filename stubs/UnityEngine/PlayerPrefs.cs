// Stand-in for the Unity engine: PlayerPrefs (kept in memory, written to a file in persistentDataPath by Save and when the app pauses or quits) and SystemInfo.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        const string FileName = "playerprefs.dat";
        static Dictionary<string, object> values;
        static string loadedFrom;

        static string FilePath
        {
            get { return Path.Combine(Host.PersistentDataPath, FileName); }
        }

        static Dictionary<string, object> Values
        {
            get
            {
                string path = FilePath;
                if (values == null || loadedFrom != path)
                {
                    values = Load(path);
                    loadedFrom = path;
                }
                return values;
            }
        }

        internal static void ResetCache()
        {
            values = null;
        }

        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value ?? string.Empty; }

        public static int GetInt(string key) { return Get(key, 0); }
        public static string GetString(string key) { return Get(key, string.Empty); }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        static T Get<T>(string key, T defaultValue)
        {
            object value;
            return Values.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
        }

        public static void Save()
        {
            var all = Values;
            Directory.CreateDirectory(Host.PersistentDataPath);
            using (var w = new BinaryWriter(File.Create(FilePath)))
            {
                w.Write(all.Count);
                foreach (var pair in all)
                {
                    w.Write(pair.Key);
                    if (pair.Value is int)
                    {
                        w.Write('i');
                        w.Write((int)pair.Value);
                    }
                    else
                    {
                        w.Write('s');
                        w.Write((string)pair.Value);
                    }
                }
            }
        }

        static Dictionary<string, object> Load(string path)
        {
            var read = new Dictionary<string, object>();
            if (!File.Exists(path))
            {
                return read;
            }
            using (var r = new BinaryReader(File.OpenRead(path)))
            {
                for (int n = r.ReadInt32(); n > 0; n--)
                {
                    string key = r.ReadString();
                    char type = r.ReadChar();
                    read[key] = type == 'i' ? (object)r.ReadInt32() : r.ReadString();
                }
            }
            return read;
        }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// This stub makes a random GUID and keeps it in a file under PersistentDataPath, making a
        /// new one when the file is missing or empty, while Unity derives the identifier from the
        /// device.
        /// </summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string path = Path.Combine(Host.PersistentDataPath, "device_id.txt");
                string id = File.Exists(path) ? File.ReadAllText(path).Trim() : null;
                if (string.IsNullOrEmpty(id))
                {
                    id = Guid.NewGuid().ToString("N");
                    Directory.CreateDirectory(Host.PersistentDataPath);
                    File.WriteAllText(path, id);
                }
                return id;
            }
        }

        /// <summary>
        /// This stub always returns this fixed string, while Unity reports the system it is running
        /// on.
        /// </summary>
        public static string operatingSystem
        {
            get { return "Android OS 6.0.1 / API-23 (MMB29M/3585142)"; }
        }
    }
}
