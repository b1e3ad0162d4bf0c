// Stand-in for the Unity engine: Resources.Load from the Resources folders of the asset trees (plain prefab files, art, sound, text).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly string[] Extensions = { ".prefab", ".png", ".jpg", ".mp3", ".wav", ".ogg", ".txt" };
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static readonly Dictionary<string, Type> componentTypes = new Dictionary<string, Type>();

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        static Object Load(string path, Type type)
        {
            foreach (string root in Host.AssetRoots.Where(Directory.Exists))
            {
                foreach (string dir in Directory.GetDirectories(root, "Resources", SearchOption.AllDirectories))
                {
                    foreach (string ext in Extensions)
                    {
                        string file = Path.Combine(dir, path + ext);
                        if (!File.Exists(file))
                        {
                            continue;
                        }
                        Object asset = Asset(file);
                        if (type.IsInstanceOfType(asset))
                        {
                            return asset;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// This does nothing in this stub, while Unity frees assets that are no longer referenced.
        /// </summary>
        public static void UnloadUnusedAssets()
        {
        }

        static Object Asset(string file)
        {
            Object asset;
            if (loaded.TryGetValue(file, out asset) && asset != null)
            {
                return asset;
            }
            string name = Path.GetFileNameWithoutExtension(file);
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".prefab":
                    asset = Prefab(name, file);
                    break;
                // An image loads only as a Sprite here, so Load<Texture2D> on it gives null,
                // unlike Unity, which returns the texture.
                case ".png":
                case ".jpg":
                    var texture = new Texture2D(0, 0) { name = name };
                    texture.LoadImage(File.ReadAllBytes(file));
                    asset = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                    break;
                // A sound file gives an AudioClip that holds only its name, and no audio data is
                // read, unlike Unity's imported clips.
                case ".mp3":
                case ".wav":
                case ".ogg":
                    asset = new AudioClip { name = name };
                    break;
                default:
                    asset = new TextAsset { name = name, text = File.ReadAllText(file) };
                    break;
            }
            loaded[file] = asset;
            return asset;
        }

        /// <summary>
        /// This stub reads prefabs from a line format, unlike Unity's serialized prefabs: each line
        /// names a child path, an optional x,y[,z] local position, and components with
        /// {field=value;...} settings.
        /// </summary>
        static GameObject Prefab(string name, string file)
        {
            var made = new Dictionary<string, GameObject>();
            made["."] = GameObject.CreateAsset(name);
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line[0] == '#')
                {
                    continue;
                }
                string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                GameObject obj = Node(made, parts[0]);
                if (parts.Length > 1)
                {
                    obj.transform.localPosition = Vector(parts[1]);
                }
                for (int i = 2; i < parts.Length; i++)
                {
                    string[] spec = parts[i].TrimEnd('}').Split('{');
                    Type type = ComponentType(spec[0]);
                    if (type == null)
                    {
                        Debug.LogError("The prefab " + file + " names an unknown component " + parts[i]);
                        continue;
                    }
                    Component added = obj.AddComponent(type);
                    foreach (string assignment in spec.Skip(1).SelectMany(f => f.Split(';')))
                    {
                        string[] kv = assignment.Split('=');
                        FieldInfo field = type.GetField(kv[0], BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                        field.SetValue(added, field.FieldType == typeof(Vector2) ? (Vector2)Vector(kv[1]) : Convert.ChangeType(kv[1], field.FieldType, CultureInfo.InvariantCulture));
                    }
                }
            }
            return made["."];
        }

        static Vector3 Vector(string text)
        {
            float[] xyz = text.Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            return new Vector3(xyz[0], xyz[1], xyz.Length > 2 ? xyz[2] : 0f);
        }

        static GameObject Node(Dictionary<string, GameObject> made, string path)
        {
            GameObject obj;
            if (!made.TryGetValue(path, out obj))
            {
                int slash = path.LastIndexOf('/');
                GameObject parent = Node(made, slash < 0 ? "." : path.Substring(0, slash));
                obj = GameObject.CreateAsset(path.Substring(slash + 1));
                obj.transform.SetParent(parent.transform);
                made[path] = obj;
            }
            return obj;
        }

        static Type ComponentType(string name)
        {
            Type found;
            if (!componentTypes.TryGetValue(name, out found) || found == null)
            {
                var assemblies = new[] { typeof(Component).Assembly }.Concat(AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic));
                found = assemblies.SelectMany(Types).Where(t => t.Name == name && typeof(Component).IsAssignableFrom(t))
                    .OrderBy(t => t.Namespace == "UnityEngine" ? 0 : t.Namespace == "UnityEngine.UI" ? 1 : string.IsNullOrEmpty(t.Namespace) ? 2 : 3)
                    .FirstOrDefault();
                componentTypes[name] = found;
            }
            return found;
        }

        static IEnumerable<Type> Types(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }
}
