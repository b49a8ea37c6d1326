// Stand-in for the Unity engine's Resources. LoadAll of a folder of text reads the files under
// Assets/Resources; missing art comes back as a blank placeholder of the asked type, the same
// object for the same path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; private set; }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>();

        /// <summary>
        /// The Assets/Resources folder: the host may name it; otherwise it is looked for above the
        /// running program and the working folder.
        /// </summary>
        public static string Root = FindRoot();

        private static string FindRoot()
        {
            foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
            {
                for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    string candidate = Path.Combine(dir.FullName, "Assets", "Resources");
                    if (Directory.Exists(candidate))
                    {
                        return candidate;
                    }
                }
            }
            return Path.Combine(Directory.GetCurrentDirectory(), "Assets", "Resources");
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(GameObject));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (systemTypeInstance == typeof(TextAsset))
            {
                string file = Directory.Exists(Root) ? Directory.GetFiles(Root, path + ".*").FirstOrDefault() : null;
                return file == null ? null : ReadText(file);
            }
            string key = systemTypeInstance.FullName + ":" + path;
            Object placeholder;
            if (!placeholders.TryGetValue(key, out placeholder))
            {
                placeholder = MakePlaceholder(path, systemTypeInstance);
                placeholders[key] = placeholder;
            }
            return placeholder;
        }

        /// <summary>
        /// Art is not on this machine, so a folder of it holds one blank placeholder.
        /// </summary>
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            return systemTypeInstance == typeof(TextAsset) ? LoadAll(path) : new[] { Load(path, systemTypeInstance) };
        }

        public static Object[] LoadAll(string path)
        {
            string folder = Path.Combine(Root, path);
            if (!Directory.Exists(folder))
            {
                return new Object[0];
            }
            return Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal).Select(f => (Object)ReadText(f)).ToArray();
        }

        private static TextAsset ReadText(string file)
        {
            return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
        }

        private static Object MakePlaceholder(string path, Type type)
        {
            string name = Path.GetFileName(path);
            if (type == typeof(GameObject))
            {
                return new GameObject(name, false);
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                return new GameObject(name, false).AddComponent(type);
            }
            var asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }
    }
}
