using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's pools, one per prefab, made on first use (or up front by PoolCreator). Instantiate
/// hands out a free instance of the prefab or makes a new one; Destroy returns an instance to its
/// pool, and destroys an object that came from no pool.
/// </summary>
public static class ObjectPool
{
    private static Dictionary<GameObject, GameObjectPool> pools = new Dictionary<GameObject, GameObjectPool>();

    private static GameObjectPool GetPool(GameObject prefab)
    {
        GameObjectPool pool;
        if (!pools.TryGetValue(prefab, out pool))
        {
            pool = new GameObjectPool(prefab);
            pools.Add(prefab, pool);
        }
        return pool;
    }

    public static void InitPool(GameObject prefab)
    {
        InitPool(prefab, null);
    }

    /// <summary>
    /// Makes the prefab's pool, taking the given existing objects in as its free objects.
    /// </summary>
    public static void InitPool(GameObject prefab, GameObject[] pooledObjects)
    {
        if (prefab == null)
        {
            return;
        }
        GetPool(prefab).AddExistingObjects(pooledObjects);
    }

    public static GameObject Instantiate(GameObject prefab)
    {
        return GetPool(prefab).Instantiate(null);
    }

    public static GameObject Instantiate(GameObject prefab, Transform parent)
    {
        return GetPool(prefab).Instantiate(parent);
    }

    public static GameObject Instantiate(GameObject prefab, Vector3 position)
    {
        return Instantiate(prefab, position, prefab.transform.rotation, null);
    }

    public static GameObject Instantiate(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        return Instantiate(prefab, position, rotation, null);
    }

    public static GameObject Instantiate(GameObject prefab, Vector3 position, Quaternion rotation, Transform parent)
    {
        GameObject go = GetPool(prefab).Instantiate(parent);
        go.transform.position = position;
        go.transform.rotation = rotation;
        return go;
    }

    /// <summary>
    /// For a component prefab, its GameObject is pooled and the same component of the instance is
    /// returned.
    /// </summary>
    public static T Instantiate<T>(T prefab) where T : Object
    {
        return Instantiate<T>(prefab, null);
    }

    public static T Instantiate<T>(T prefab, Transform parent) where T : Object
    {
        GameObject prefabGO = prefab as GameObject;
        if (prefabGO != null)
        {
            return GetPool(prefabGO).Instantiate(parent) as T;
        }

        Component prefabComponent = prefab as Component;
        if (prefabComponent != null)
        {
            GameObject go = GetPool(prefabComponent.gameObject).Instantiate(parent);
            return go.GetComponent(prefab.GetType()) as T;
        }

        // Anything else (an asset) is not pooled.
        return Object.Instantiate<T>(prefab, parent);
    }

    public static void Destroy(GameObject go)
    {
        if (go == null)
        {
            return;
        }

        PooledObject pooledObject = go.GetComponent<PooledObject>();
        if (pooledObject != null && pooledObject.pool != null && pooledObject.pool.Owns(go))
        {
            pooledObject.pool.Destroy(go);
        }
        else
        {
            Object.Destroy(go);
        }
    }

    /// <summary>
    /// Returns every instance of the prefab that is handed out.
    /// </summary>
    public static void ResetPool(GameObject prefab)
    {
        GameObjectPool pool;
        if (prefab != null && pools.TryGetValue(prefab, out pool))
        {
            pool.ResetPool();
        }
    }

    /// <summary>
    /// Destroys every pooled object and forgets every pool.
    /// </summary>
    public static void DestroyObjectPool()
    {
        foreach (GameObjectPool pool in pools.Values)
        {
            pool.DestroyAll();
        }
        pools.Clear();
    }
}
