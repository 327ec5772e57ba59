using UnityEngine;

/// <summary>
/// A fixed start-up pool of copies of one component prefab. The copies are made up front under a
/// pool root object; Instantiate hands out a free copy (making another when all are out) and
/// Destroy takes it back. GenericPool&lt;T&gt; adds the parenting and activation.
/// </summary>
public class GenericObjectPool<T> where T : Component
{
    protected T _prefab;
    protected Transform _poolRoot;

    private BetterList<T> freeItems = new BetterList<T>();
    private int itemCount = 0;

    public GenericObjectPool(T prefab, int numPoolItems)
    {
        _prefab = prefab;

        GameObject root = new GameObject("_Pool_" + prefab.name);
        _poolRoot = root.transform;

        for (int i = 0; i < numPoolItems; ++i)
        {
            freeItems.Add(CreateItem(itemCount++));
        }
    }

    protected virtual T CreateItem(int index)
    {
        T item = Object.Instantiate<T>(_prefab);
        item.name = _prefab.name + " " + index;
        return item;
    }

    public virtual T Instantiate(Vector3 position, Quaternion rotation)
    {
        T item = null;
        // Items destroyed from outside the pool are dropped.
        while (freeItems.size > 0 && item == null)
        {
            item = freeItems.Pop();
        }

        if (item == null)
        {
            item = CreateItem(itemCount++);
        }

        item.transform.position = position;
        item.transform.rotation = rotation;
        return item;
    }

    public virtual void Destroy(T item)
    {
        if (item != null && !freeItems.Contains(item))
        {
            freeItems.Add(item);
        }
    }
}
