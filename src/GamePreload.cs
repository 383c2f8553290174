using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Prefabs loaded ahead of a battle and handed out as active instances. AddLoadTask queues a load
/// that AssetsManager.UpdateTasks runs on a later frame.
/// </summary>
public class GamePreload
{
    private Dictionary<string, GameObject> mPrefabs = new Dictionary<string, GameObject>();
    private HashSet<string> mPending = new HashSet<string>();

    public void AddLoadTask(string name, AssetsManager.ResType t)
    {
        string key = t + "/" + name;
        if (mPrefabs.ContainsKey(key) || !mPending.Add(key))
        {
            return;
        }
        AssetsManager.Singleton.AddLoadTask(name, t, prefab =>
        {
            mPending.Remove(key);
            if (prefab == null)
            {
                KXDebug.LogError("preload failed: " + key);
                return;
            }
            mPrefabs[key] = prefab;
        });
    }

    /// <summary>
    /// An active instance of a preloaded prefab, taken from the pool when one is there. A prefab
    /// not loaded yet gives null, or is loaded now when loadIfMissing is true.
    /// </summary>
    public GameObject FetchPreloadedItem(string name, AssetsManager.ResType t, bool loadIfMissing = false)
    {
        string key = t + "/" + name;
        GameObject prefab;
        if (!mPrefabs.TryGetValue(key, out prefab))
        {
            if (!loadIfMissing)
            {
                return null;
            }
            prefab = AssetsManager.Singleton.LoadObjectFromPath(name, t, false);
            if (prefab == null)
            {
                KXDebug.LogError("prefab not found: " + key);
                return null;
            }
            mPrefabs.Add(key, prefab);
        }
        GameObject go = AssetsManager.Singleton.FindNPopFromPool(name, t);
        if (go == null)
        {
            go = Object.Instantiate(prefab);
            go.name = name;
            go.SetActive(true);
        }
        return go;
    }

    public void Reset()
    {
        mPrefabs.Clear();
    }
}
