// Stand-in for Unity's Resources, TextAsset and AsyncOperation (the engine is not available here): assets are read from
// Assets/Resources, prefabs and ScriptableObjects in the plain JSON form; art is never shipped and loads as a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }

        internal void Finish()
        {
            isDone = true;
            progress = 1f;
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object asset;
    }

    public class TextAsset : Object
    {
        internal byte[] data = new byte[0];

        public string text { get { return new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF'); } }
        public byte[] bytes { get { return data; } }
    }

    public class Resources
    {
        private static readonly string[] prefabExtensions = { ".prefab" }, assetExtensions = { ".asset" }, textExtensions = { ".txt", ".xml", ".json", ".bytes" };
        private static readonly Type[] artTypes = { typeof(Sprite), typeof(Texture2D), typeof(Texture), typeof(Material), typeof(AudioClip), typeof(AnimationClip) };
        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        internal static void Reset() { loaded.Clear(); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        // A component type gives that component of the prefab's root.
        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance;
            Object asset = Read(path, type);
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(type))
                return go.GetComponent(type);
            if (asset != null && type.IsInstanceOfType(asset))
                return asset;
            // A missing art asset gives a blank object of the asked type in this stub, kept per
            // type and path, unlike Unity, whose Load gives null for a path it cannot find.
            if (Array.IndexOf(artTypes, type) < 0)
                return null;
            string key = type.Name + ":" + path;
            if (!loaded.TryGetValue(key, out asset))
            {
                asset = (Object)Activator.CreateInstance(type == typeof(Texture) ? typeof(Texture2D) : type, true);
                asset.name = Path.GetFileName(path);
                loaded[key] = asset;
            }
            return asset;
        }

        // Finished on the next frame.
        public static ResourceRequest LoadAsync(string path)
        {
            var request = new ResourceRequest { asset = Load(path) };
            EngineHost.NextFrame(request.Finish);
            return request;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // The operation is already done when it is returned in this stub, unlike Unity, where
            // the unloading finishes on a later frame.
            var operation = new AsyncOperation();
            operation.Finish();
            return operation;
        }

        public static T[] FindObjectsOfTypeAll<T>() { return EngineHost.FindAll(typeof(T), true).ConvertAll(o => (T)(object)o).ToArray(); }

        // The file of the asset, read once: a prefab stays an inactive template outside the scene.
        private static Object Read(string path, Type type)
        {
            string root = EngineHost.Options.ResourcesPath;
            if (root == null)
                return null;
            var extensions = new List<string>();
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
                extensions.AddRange(prefabExtensions);
            if (type == typeof(Object) || typeof(ScriptableObject).IsAssignableFrom(type))
                extensions.AddRange(assetExtensions);
            if (type == typeof(Object) || type == typeof(TextAsset))
                extensions.AddRange(textExtensions);
            foreach (string extension in extensions)
            {
                string file = Path.Combine(root, path + extension);
                Object asset;
                if (loaded.TryGetValue(file, out asset))
                    return asset;
                if (!File.Exists(file))
                    continue;
                if (extension == ".prefab")
                    asset = PlainForm.ReadPrefab(File.ReadAllText(file));
                else if (extension == ".asset")
                    asset = PlainForm.ReadAsset(File.ReadAllText(file));
                else
                    asset = new TextAsset { data = File.ReadAllBytes(file) };
                asset.name = Path.GetFileName(path);
                loaded[file] = asset;
                return asset;
            }
            return null;
        }
    }
}
