/*
 * Pools objects by string key. MoveObjectToPool deactivates an object through ReturnToPool and
 * stores it. GetObjectFromPool hands back the most recently stored object, or instantiates the
 * given prefab when none is left, and activates it through CreateFromPool. Both calls need the
 * same key for an object to be reused.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps returned objects by key and hands them out again before making new ones.
/// </summary>
public class PoolManager : MonoBehaviourSingleton<PoolManager>
{
    [SerializeField]
    private MonolithPoolHelper monolithLink;

    private Dictionary<string, List<PoolableObject>> pools = new Dictionary<string, List<PoolableObject>>();

    public MonolithPoolHelper MonolithLink
    {
        get
        {
            return monolithLink;
        }
    }

    private void Awake()
    {
        MonoBehaviourSingleton<PoolManager>.Instance = this;
    }

    public PoolableObject GetObjectFromPool(string key, PoolableObject link)
    {
        List<PoolableObject> pool;
        PoolableObject obj = null;
        if (pools.TryGetValue(key, out pool))
        {
            // Drops objects that were destroyed while pooled. Unity's overloaded == makes them
            // equal null.
            pool.RemoveAll(x => x == null);
            if (pool.Count > 0)
            {
                obj = pool[pool.Count - 1];
                pool.RemoveAt(pool.Count - 1);
            }
        }
        if (obj == null)
        {
            obj = Instantiate(link);
            // A new instance is named after the key, not after the prefab.
            obj.name = key;
        }
        obj.CreateFromPool();
        return obj;
    }

    public void MoveObjectToPool(string key, PoolableObject obj)
    {
        List<PoolableObject> pool;
        if (!pools.TryGetValue(key, out pool))
        {
            pool = new List<PoolableObject>();
            pools.Add(key, pool);
        }
        obj.ReturnToPool();
        // Returning the same object twice adds it only once, so it cannot later be handed to two
        // users.
        if (!pool.Contains(obj))
        {
            pool.Add(obj);
        }
    }
}
