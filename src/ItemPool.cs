using UnityEngine;

/// <summary>
/// A list screen's pool of row items made from one prefab. An item is free while its GameObject is
/// inactive: GetItemFromPool hands out the first free item in the pool's order, beside the prefab (making a new one
/// there when none is free) and switches it on; ResetPool and ReturnItemToPool switch
/// items off again. Items are never destroyed, so the pool grows to the longest list shown.
/// </summary>
public class ItemPool<T> where T : Component
{
    public BetterList<T> itemPool = new BetterList<T>();

    private T prefab;

    public void Setup(T prefab)
    {
        this.prefab = prefab;
    }

    /// <summary>
    /// For screens that hold the prefab as a GameObject: the pool uses its T component.
    /// </summary>
    public void Setup(GameObject prefab)
    {
        this.prefab = prefab.GetComponent<T>();
    }

    public T GetItemFromPool()
    {
        for (int i = 0; i < itemPool.size; i++)
        {
            T pooled = itemPool[i];
            if (pooled != null && !pooled.gameObject.activeSelf)
            {
                // Back beside the prefab: a free item may still sit in the entry that last held it (a comment in its post).
                pooled.transform.SetParent(prefab.transform.parent, false);
                pooled.gameObject.SetActive(true);
                return pooled;
            }
        }

        T item = Object.Instantiate<T>(prefab, prefab.transform.parent);
        item.gameObject.SetActive(true);
        itemPool.Add(item);
        return item;
    }

    public void ReturnItemToPool(T item)
    {
        if (item != null)
        {
            item.gameObject.SetActive(false);
        }
    }

    public void ResetPool()
    {
        for (int i = 0; i < itemPool.size; i++)
        {
            if (itemPool[i] != null)
            {
                itemPool[i].gameObject.SetActive(false);
            }
        }
    }
}
