// Stand-in for the Unity engine (UnityEngine): Resources and TextAsset.
// Text assets are read from the Resources folder beside the running program (the game's Resources as copied
// to the output), by path without extension; prefabs are the ones the host registers (EngineHost.RegisterPrefab).
// Anything that is not there answers null, as in Unity.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;

        public TextAsset() : this(string.Empty)
        {
        }

        public TextAsset(string text)
        {
            m_Bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
        }

        internal TextAsset(byte[] bytes)
        {
            m_Bytes = bytes;
        }

        public string text
        {
            get
            {
                // a UTF-8 byte order mark is not part of the text
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }

        public byte[] bytes
        {
            get { return m_Bytes; }
        }

        public override string ToString()
        {
            return text;
        }
    }

    public static class Resources
    {
        internal static string Root
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        // The file at the path, whatever its extension (Unity's resource paths have none).
        static string FindFile(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            string full = Path.Combine(Root, path.Replace('\\', '/'));
            string dir = Path.GetDirectoryName(full);
            string name = Path.GetFileName(full);
            if (!Directory.Exists(dir))
            {
                return null;
            }
            foreach (string f in Directory.GetFiles(dir, name + ".*"))
            {
                if (Path.GetFileNameWithoutExtension(f) == name && !f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
                {
                    return f;
                }
            }
            return null;
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (systemTypeInstance.IsAssignableFrom(typeof(GameObject)))
            {
                GameObject prefab = EngineHost.LoadPrefab(path);
                if (prefab != null)
                {
                    return prefab;
                }
            }
            if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                // only text assets and the host's prefabs are there headless; art and audio are not
                return null;
            }
            string file = FindFile(path);
            if (file == null)
            {
                return null;
            }
            TextAsset asset = new TextAsset(File.ReadAllBytes(file));
            asset.name = Path.GetFileNameWithoutExtension(file);
            return asset;
        }

        // the text assets in the folder at the path (only text assets are there headless)
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(Root, path.Replace('\\', '/'));
            System.Collections.Generic.List<T> found = new System.Collections.Generic.List<T>();
            if (Directory.Exists(dir) && typeof(T).IsAssignableFrom(typeof(TextAsset)))
            {
                foreach (string f in Directory.GetFiles(dir))
                {
                    if (!f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
                    {
                        found.Add((T)Load(Path.Combine(path, Path.GetFileNameWithoutExtension(f)), typeof(T)));
                    }
                }
            }
            return found.ToArray();
        }

        public static ResourceRequest LoadAsync(string path)
        {
            return LoadAsync(path, typeof(Object));
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            return LoadAsync(path, typeof(T));
        }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            ResourceRequest request = new ResourceRequest();
            request.m_OnActivate = () => request.m_Asset = Load(path, type);
            Engine.s_PendingOperations.Add(request);
            return request;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            Engine.s_PendingOperations.Add(op);
            return op;
        }
    }
}
