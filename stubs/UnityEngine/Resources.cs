// Part of the stand-in for Unity's engine: assets loaded by path from the Resources folder beside the program.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;
        internal TextAsset(byte[] data) { this.data = data; }
        public string text { get { return new StreamReader(new MemoryStream(data), true).ReadToEnd(); } }
        public byte[] bytes { get { return data; } }
    }

    public static class Resources
    {
        static readonly string[] textExtensions = { ".xml", ".txt", ".json", ".csv", ".bytes" };
        static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        /// <summary>
        /// A TextAsset from &lt;program folder&gt;/Resources/&lt;path&gt;.&lt;ext&gt; (.xml, .txt, .json, .csv, .bytes, then any extension;
        /// a plain Object load leaves .json to views). A GameObject, component or plain Object load reads the view
        /// &lt;path&gt;.json as a prefab (ViewLoader); anything else is null. Loads are cached.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (loaded.TryGetValue((path, systemTypeInstance), out var cached) && cached != null) return cached;
            Object found = null;
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                string file = FindFile(path);
                if (file != null && (systemTypeInstance == typeof(TextAsset) || !file.EndsWith(".json", StringComparison.OrdinalIgnoreCase)))
                    found = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
            }
            if (found == null) found = ViewLoader.Load(path, systemTypeInstance);
            if (found != null) loaded[(path, systemTypeInstance)] = found;
            return found;
        }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }

        internal static void Reset() { loaded.Clear(); ViewLoader.Reset(); }

        /// <summary>The file for a resource path, by preferred extension, matching the name without regard to case.</summary>
        static string FindFile(string path)
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            string best = null;
            int bestRank = int.MaxValue;
            foreach (var f in Directory.GetFiles(dir))
            {
                if (!string.Equals(Path.GetFileNameWithoutExtension(f), Path.GetFileName(path), StringComparison.OrdinalIgnoreCase)) continue;
                int rank = Array.IndexOf(textExtensions, Path.GetExtension(f).ToLowerInvariant());
                if (rank < 0) rank = textExtensions.Length;
                if (rank < bestRank || (rank == bestRank && string.CompareOrdinal(f, best) < 0)) { best = f; bestRank = rank; }
            }
            return best;
        }
    }
}
