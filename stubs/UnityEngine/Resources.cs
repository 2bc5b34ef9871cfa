// Stand-in for Unity 4's Resources.Load. A path resolves to, in this order:
//   1. the asset the host put there (Host.PutResource);
//   2. a TextAsset read from <program folder>/Resources/<path>.txt (the game's data, shipped beside the build);
//   3. a blank placeholder (missing art): an empty asset GameObject named after the last part of the path.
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

        public static Object Load(string path)
        {
            string key = Normalize(path);

            Object put;
            if (s_Put.TryGetValue(key, out put) && put != null) return put;

            Object loaded;
            if (s_Loaded.TryGetValue(key, out loaded) && loaded != null) return loaded;

            string file = Path.Combine(AppContext.BaseDirectory, "Resources", key + ".txt");
            if (File.Exists(file))
            {
                TextAsset text = new TextAsset(File.ReadAllText(file));
                text.m_Name = LastPart(key);
                return s_Loaded[key] = text;
            }

            GameObject go = new GameObject(LastPart(key));
            go.isAsset = true;
            return s_Loaded[key] = go;
        }

        static string Normalize(string path) { return (path ?? "").Replace('\\', '/').Trim().Trim('/'); }
        static string LastPart(string key) { int i = key.LastIndexOf('/'); return i >= 0 ? key.Substring(i + 1) : key; }

        // ---- host side ----
        internal static void Put(string path, Object asset) { s_Put[Normalize(path)] = asset; }
        internal static void Reset() { s_Put.Clear(); s_Loaded.Clear(); }
    }
}
