// Stands in for UnityEngine.Resources.Load. A path answers, in order: the template of the prefab
// builder registered for it (EngineHost.RegisterPrefab; a component type asks for that component on
// it); a TextAsset of <DataPath>/Resources/<path>.{txt,bytes,json,csv}; for art (Texture,
// AudioClip) a blank object of the asked type named after the path; else null, as Unity.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly string[] msTextExtensions = { ".txt", ".bytes", ".json", ".csv" };
        internal static readonly System.Collections.Generic.Dictionary<string, Object> msCache =
            new System.Collections.Generic.Dictionary<string, Object>();

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            GameObject prefab = EngineHost.GetPrefab(path);
            if (prefab != null)
            {
                if (systemTypeInstance.IsAssignableFrom(typeof(GameObject)))
                {
                    return prefab;
                }
                if (typeof(Component).IsAssignableFrom(systemTypeInstance))
                {
                    return prefab.GetComponent(systemTypeInstance);
                }
            }
            string key = path + "|" + systemTypeInstance.FullName;
            Object cached;
            if (msCache.TryGetValue(key, out cached))
            {
                return cached;
            }
            Object asset = null;
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                foreach (string extension in msTextExtensions)
                {
                    string file = Path.Combine(Path.Combine(EngineHost.DataPath, "Resources"), path + extension);
                    if (File.Exists(file))
                    {
                        asset = new TextAsset(File.ReadAllBytes(file));
                        break;
                    }
                }
            }
            else if (typeof(Texture).IsAssignableFrom(systemTypeInstance) || systemTypeInstance == typeof(AudioClip))
            {
                asset = (Object)Activator.CreateInstance(systemTypeInstance, true);
            }
            if (asset != null)
            {
                asset.name = Path.GetFileName(path);
                msCache[key] = asset;
            }
            return asset;
        }
    }
}
