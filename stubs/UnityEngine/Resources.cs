// Stand-in for Unity's Resources (UnityEngine): loads assets by path. A text asset is read from
// <RootPath>/<path> with the extension .txt, .bytes, .json or .csv, or as named; anything else
// (prefab, sprite, texture, sound, material...) is a blank placeholder of the type asked for (with
// no type: of the class its "<path>.asset" text names, else a prefab), and a prefab placeholder
// fills in the children and components asked of it.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static partial class Resources
    {
        private static readonly string[] TextExtensions = { ".txt", ".bytes", ".json", ".csv", "" };
        private static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();
        private static string s_RootPath;

        /// <summary>The folder assets are read from; by default Resources/ beside the program.</summary>
        public static string RootPath
        {
            get { return s_RootPath ?? Path.Combine(AppContext.BaseDirectory, "Resources"); }
            set { s_RootPath = value; }
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        /// <summary>The asset at path (without extension, '/' between folders) as the given type; the
        /// same object each time.</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null)
            {
                return null;
            }
            string key = path + "|" + systemTypeInstance.FullName;
            Object asset;
            if (s_Loaded.TryGetValue(key, out asset) && asset != null)
            {
                return asset;
            }
            asset = Find(path, systemTypeInstance);
            s_Loaded[key] = asset;
            return asset;
        }

        private static Object Find(string path, Type type)
        {
            string name = Path.GetFileName(path);
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                byte[] bytes = ReadText(path);
                if (bytes != null)
                {
                    return new TextAsset(bytes) { name = name };
                }
                if (type == typeof(TextAsset))
                {
                    return null;
                }
            }
            if (type == typeof(Object))
            {
                // Loaded without a type: an asset other than a prefab (a material...) is described
                // by the text "<path>.asset" naming its class.
                TextAsset described = Find(path + ".asset", typeof(TextAsset)) as TextAsset;
                type = (described == null ? null : typeof(Object).Assembly.GetType(described.text.Trim())) ?? type;
            }
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject prefab = SceneObjects.CreatePlaceholderPrefab(name);
                return type == typeof(Object) || type == typeof(GameObject) ? prefab : prefab.GetComponent(type);
            }
            if (type.IsAbstract || type.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
            {
                return null;
            }
            Object placeholder = (Object)Activator.CreateInstance(type, true);
            placeholder.name = name;
            return placeholder;
        }

        private static byte[] ReadText(string path)
        {
            string basePath = Path.Combine(RootPath, path.Replace('/', Path.DirectorySeparatorChar));
            foreach (string extension in TextExtensions)
            {
                string file = basePath + extension;
                if (File.Exists(file))
                {
                    return File.ReadAllBytes(file);
                }
            }
            return null;
        }

        internal static void Reset()
        {
            s_Loaded.Clear();
        }
    }
}
