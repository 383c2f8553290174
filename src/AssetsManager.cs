using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads prefabs from Resources and keeps a pool of spent instances by type and name, so objects
/// given back through DestroyGameObject are reused by the next load of the same name.
/// </summary>
public class AssetsManager
{
    public enum ResType
    {
        Effect,
        Projectile,
        Item,
        UIObject,
        Aircraft,
        Armor,
        Boss,
        Pet
    }

    private class PoolTask
    {
        public GameObject Go;
        public string Key;
        public float Time;
        public float PoolLife;
        // false: give the object back to the pool at Time; true: destroy it at Time if still pooled
        public bool Expire;
    }

    private static AssetsManager msSingleton;

    public static AssetsManager Singleton
    {
        get
        {
            if (msSingleton == null)
            {
                msSingleton = new AssetsManager();
            }
            return msSingleton;
        }
    }

    private Dictionary<string, List<GameObject>> mPool = new Dictionary<string, List<GameObject>>();
    private List<PoolTask> mTasks = new List<PoolTask>();
    private List<KeyValuePair<string, Action<GameObject>>> mLoadTasks = new List<KeyValuePair<string, Action<GameObject>>>();

    public void Initialize()
    {
        mPool.Clear();
        mTasks.Clear();
    }

    /// <summary>The Resources folder of each type.</summary>
    public static string RestType2PathName(ResType t)
    {
        switch (t)
        {
            case ResType.Effect: return "Prefabs/Effects";
            case ResType.Projectile: return "Prefabs/Projectiles";
            case ResType.Item: return "Prefabs/Items";
            case ResType.UIObject: return "Prefabs/UI";
            case ResType.Aircraft: return "Prefabs/Aircrafts";
            case ResType.Armor: return "Prefabs/Armors";
            case ResType.Boss: return "Prefabs/Bosses";
            default: return "Prefabs/Pets";
        }
    }

    /// <summary>The prefab folder/name, or an active instance of it.</summary>
    public GameObject LoadObjectFromPath(string name, string path, bool instantiate)
    {
        GameObject prefab = Resources.Load(path + "/" + name, typeof(GameObject)) as GameObject;
        if (prefab == null || !instantiate)
        {
            return prefab;
        }
        GameObject go = UnityEngine.Object.Instantiate(prefab);
        go.SetActive(true);
        return go;
    }

    public GameObject LoadObjectFromPath(string name, ResType t, bool instantiate)
    {
        return LoadObjectFromPath(name, RestType2PathName(t), instantiate);
    }

    /// <summary>
    /// An instance of path/name. Pooled objects are taken from the pool first and named after the
    /// prefab, so DestroyGameObject(go, t, go.name) gives them back; unpooled ones keep Unity's
    /// "(Clone)" name.
    /// </summary>
    public GameObject LoadGameObjectByResType(string name, string path, ResType t, bool active = true, bool pooled = true)
    {
        GameObject go = pooled ? FindNPopFromPool(name, t) : null;
        if (go == null)
        {
            GameObject prefab = Resources.Load(path + "/" + name, typeof(GameObject)) as GameObject;
            if (prefab == null)
            {
                KXDebug.LogError("prefab not found: " + path + "/" + name);
                return null;
            }
            go = UnityEngine.Object.Instantiate(prefab);
            if (pooled)
            {
                go.name = name;
            }
        }
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Gives an instance back to the pool of t/name after delay seconds. With poolLife above 0 it
    /// is destroyed if it is still unused that many seconds later.
    /// </summary>
    public void DestroyGameObject(GameObject go, ResType t, string name, float delay = 0f, float poolLife = 0f)
    {
        string key = Key(name, t);
        if (delay <= 0f)
        {
            PutInPool(go, key, poolLife);
            return;
        }
        PoolTask task = new PoolTask();
        task.Go = go;
        task.Key = key;
        task.Time = Time.time + delay;
        task.PoolLife = poolLife;
        mTasks.Add(task);
    }

    /// <summary>A pooled instance of t/name, made active, or null when the pool has none.</summary>
    public GameObject FindNPopFromPool(string name, ResType t)
    {
        List<GameObject> list;
        if (!mPool.TryGetValue(Key(name, t), out list))
        {
            return null;
        }
        while (list.Count > 0)
        {
            GameObject go = list[list.Count - 1];
            list.RemoveAt(list.Count - 1);
            // Objects of a scene that has been unloaded are gone.
            if (go != null)
            {
                go.SetActive(true);
                return go;
            }
        }
        return null;
    }

    /// <summary>Queues a load of the prefab t/name; UpdateTasks loads it and calls back.</summary>
    public void AddLoadTask(string name, ResType t, Action<GameObject> loaded)
    {
        mLoadTasks.Add(new KeyValuePair<string, Action<GameObject>>(RestType2PathName(t) + "/" + name, loaded));
    }

    /// <summary>
    /// Runs the queued loads and the delayed pool returns and expiries that are due. Called every
    /// frame.
    /// </summary>
    public void UpdateTasks()
    {
        if (mLoadTasks.Count > 0)
        {
            List<KeyValuePair<string, Action<GameObject>>> loads = mLoadTasks;
            mLoadTasks = new List<KeyValuePair<string, Action<GameObject>>>();
            foreach (KeyValuePair<string, Action<GameObject>> load in loads)
            {
                load.Value(Resources.Load(load.Key, typeof(GameObject)) as GameObject);
            }
        }
        float now = Time.time;
        List<PoolTask> due = mTasks.FindAll(task => task.Time <= now);
        foreach (PoolTask task in due)
        {
            mTasks.Remove(task);
            if (task.Go == null)
            {
                continue;
            }
            if (!task.Expire)
            {
                PutInPool(task.Go, task.Key, task.PoolLife);
            }
            else
            {
                List<GameObject> list;
                if (mPool.TryGetValue(task.Key, out list) && list.Remove(task.Go))
                {
                    UnityEngine.Object.Destroy(task.Go);
                }
            }
        }
    }

    private void PutInPool(GameObject go, string key, float poolLife)
    {
        go.SetActive(false);
        List<GameObject> list;
        if (!mPool.TryGetValue(key, out list))
        {
            list = new List<GameObject>();
            mPool.Add(key, list);
        }
        list.Add(go);
        if (poolLife > 0f)
        {
            PoolTask expire = new PoolTask();
            expire.Go = go;
            expire.Key = key;
            expire.Time = Time.time + poolLife;
            expire.Expire = true;
            mTasks.Add(expire);
        }
    }

    private static string Key(string name, ResType t)
    {
        return t + "/" + name;
    }
}
