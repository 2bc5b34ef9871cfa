// Stand-in for Unity 4's Resources.Load. A path resolves to, in this order:
//   1. the asset the host put there (Host.PutResource), if it is of the type asked for (a GameObject asset also
//      answers for one of its components);
//   2. a TextAsset read from <program folder>/Resources/<path>.txt (the game's data, shipped beside the build);
//   3. a blank placeholder (missing art): for the untyped Load and for GameObject, an empty asset GameObject named
//      after the last part of the path; for a component type, such a GameObject carrying that component; for any
//      other type (Material, Texture2D, AudioClip, ...), a blank instance of it.
// The untyped Load cannot know what art was meant, so `Resources.Load("X") as Material` gives null unless the host
// put a Material under "X". Every Load of a path returns the same object.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public sealed class Resources
    {
        static readonly Dictionary<string, Object> s_Put = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance ?? typeof(Object);
            string key = Normalize(path);

            Object put;
            if (s_Put.TryGetValue(key, out put) && put != null)
            {
                if (type.IsInstanceOfType(put)) return put;
                GameObject go = put as GameObject;
                if (go != null && typeof(Component).IsAssignableFrom(type))
                {
                    Component c = go.GetComponent(type);
                    if (c != null) return c;
                }
            }

            Object loaded;
            string cacheKey = key + "|" + type.FullName;
            if (s_Loaded.TryGetValue(cacheKey, out loaded) && loaded != null) return loaded;

            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", key + ".txt");
                if (File.Exists(file))
                {
                    TextAsset text = new TextAsset(File.ReadAllText(file));
                    text.m_Name = LastPart(key);
                    return s_Loaded[key + "|" + typeof(Object).FullName] = s_Loaded[key + "|" + typeof(TextAsset).FullName] = text;
                }
            }

            loaded = Placeholder(key, type);
            if (loaded != null) s_Loaded[cacheKey] = loaded;
            return loaded;
        }

        static Object Placeholder(string key, Type type)
        {
            string name = LastPart(key);
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject go = new GameObject(name);
                go.isAsset = true;
                if (type == typeof(Object) || type == typeof(GameObject)) return go;
                if (type == typeof(Transform)) return go.transform;
                return type.IsAbstract ? null : go.AddComponent(type);
            }
            if (type == typeof(Texture)) type = typeof(Texture2D);
            if (type.IsAbstract) return null;
            Object obj = (Object)Activator.CreateInstance(type, true);
            obj.m_Name = name;
            return obj;
        }

        static string Normalize(string path) { return (path ?? "").Replace('\\', '/').Trim().Trim('/'); }
        static string LastPart(string key) { int i = key.LastIndexOf('/'); return i >= 0 ? key.Substring(i + 1) : key; }

        // ---- host side ----
        internal static void Put(string path, Object asset) { s_Put[Normalize(path)] = asset; }
        internal static void Reset() { s_Put.Clear(); s_Loaded.Clear(); }
    }
}
