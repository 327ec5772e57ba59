using UnityEngine;

/// <summary>
/// The pool of one prefab. Instances handed out are active; returned ones are switched off, leave
/// their parent (which then holds only what is in use) and wait in the free list for the next
/// Instantiate. Every instance carries a PooledObject that points back here, so
/// PooledObject.Destroy and ObjectPool.Destroy return it to this pool.
/// </summary>
public class GameObjectPool
{
    public GameObject prefab;

    private BetterList<GameObject> freeObjects = new BetterList<GameObject>();
    private BetterList<GameObject> usedObjects = new BetterList<GameObject>();

    public GameObjectPool(GameObject prefab)
    {
        this.prefab = prefab;
    }

    /// <summary>
    /// Takes objects that already exist (for example placed in a scene) into the pool as free
    /// objects.
    /// </summary>
    public void AddExistingObjects(GameObject[] pooledObjects)
    {
        if (pooledObjects == null)
        {
            return;
        }

        for (int i = 0; i < pooledObjects.Length; i++)
        {
            GameObject go = pooledObjects[i];
            if (go == null || freeObjects.Contains(go) || usedObjects.Contains(go))
            {
                continue;
            }

            AttachToPool(go);
            go.SetActive(false);
            freeObjects.Add(go);
        }
    }

    private void AttachToPool(GameObject go)
    {
        PooledObject pooledObject = go.GetComponent<PooledObject>();
        if (pooledObject == null)
        {
            pooledObject = go.AddComponent<PooledObject>();
        }
        pooledObject.pool = this;
    }

    public GameObject Instantiate(Transform parent)
    {
        GameObject go = null;

        // Objects destroyed from outside the pool (for example with their scene) are dropped.
        while (freeObjects.size > 0 && go == null)
        {
            go = freeObjects.Pop();
        }

        if (go == null)
        {
            go = Object.Instantiate(prefab, parent);
            go.name = prefab.name;
            AttachToPool(go);
        }
        else if (go.transform.parent != parent)
        {
            go.transform.SetParent(parent, false);
        }

        usedObjects.Add(go);
        go.SetActive(true);
        return go;
    }

    public bool Owns(GameObject go)
    {
        return usedObjects.Contains(go) || freeObjects.Contains(go);
    }

    /// <summary>
    /// Returns the object to the pool; an object handed out by another pool is left alone.
    /// </summary>
    public void Destroy(GameObject go)
    {
        if (go == null || !usedObjects.Remove(go))
        {
            return;
        }

        go.SetActive(false);
        go.transform.SetParent(null, false);
        freeObjects.Add(go);
    }

    /// <summary>
    /// Returns every object handed out by this pool.
    /// </summary>
    public void ResetPool()
    {
        while (usedObjects.size > 0)
        {
            GameObject go = usedObjects.Pop();
            if (go != null)
            {
                go.SetActive(false);
                go.transform.SetParent(null, false);
                freeObjects.Add(go);
            }
        }
    }

    /// <summary>
    /// Destroys every object of this pool, handed out or free.
    /// </summary>
    public void DestroyAll()
    {
        for (int i = 0; i < usedObjects.size; i++)
        {
            if (usedObjects[i] != null)
            {
                Object.Destroy(usedObjects[i]);
            }
        }
        for (int i = 0; i < freeObjects.size; i++)
        {
            if (freeObjects[i] != null)
            {
                Object.Destroy(freeObjects[i]);
            }
        }
        usedObjects.Clear();
        freeObjects.Clear();
    }
}
