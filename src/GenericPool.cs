using UnityEngine;

/// <summary>
/// A GenericObjectPool<T> specialization for easy reuse with Components.
/// </summary>
public class GenericPool<T> : GenericObjectPool<T> where T : MonoBehaviour {


    // --------- protected/private methods ---------

    private GenericPool( T prefab, int numPoolItems = 10 ) : base( prefab, numPoolItems ) {
    }

    /// <summary>
    /// Pool items are parented under the pool root and start inactive, so unused items stay hidden
    /// and grouped in one place.
    /// </summary>
    protected override T CreateItem( int index ) {

        T item = base.CreateItem( index );

        // set item's parent transform to pool root
        item.transform.parent = _poolRoot;

        // pool items are inactive by default
        item.gameObject.SetActive( false );

        return item;

    }


    // --------- public methods ---------

    public override T Instantiate( Vector3 position, Quaternion rotation ) {

        // The base call also receives the pose, but it is applied again here. The item is
        // activated before OnPoolInstantiate is sent, and it is detached from the pool root only
        // afterwards.
        T item = base.Instantiate( position, rotation );

        // update item transform and set its active
        item.transform.position = position;
        item.transform.rotation = rotation;
        item.gameObject.SetActive( true );

        // optionally, send message to item that it has been instantiated from the pool
        item.SendMessage( "OnPoolInstantiate", SendMessageOptions.DontRequireReceiver );

        // detach from pool root
        item.transform.parent = null;

        return item;

    }


    /// <summary>
    /// OnPoolDestroy is sent while the item is still active. Only after that is it hidden,
    /// re-parented and handed back to the base pool.
    /// </summary>
    public override void Destroy( T item ) {

        // optionally, send message to item that it is being returned to its pool
        item.SendMessage( "OnPoolDestroy", SendMessageOptions.DontRequireReceiver );

        // pool items are inactive by default
        item.gameObject.SetActive( false );

        // restore pool root transform parent
        if ( _poolRoot != null ) {
            // Skipped when the pool root no longer exists, so the item keeps its current parent.
            item.transform.parent = _poolRoot;
        }

        base.Destroy( item );

    }

    /// <summary>
    /// Create a GenericPool<T> for a given prefab with a given pool size.
    /// </summary>
    public static GenericPool<T> CreatePool( T prefab, int numPoolItems = 10 ) {
        // The constructor is private, so this is the only way to create a pool.
        return new GenericPool<T>( prefab, numPoolItems );
    }


}
