using UnityEngine;

public class PooledObject : MonoBehaviour {

    /*

    This helper class is used to add some additional lifecycle management to PoolCreator objects.

    The pool item will automatically return itself to its pool on calling `this.Destroy()`
    instead of being destroyed.

    Object Pooling doesn't necessarily enforce the usage of `ObjectPool.Instantiate()` and
    `ObjectPool.Destroy()`. With some experimentation, it was found that there were places
    in the code where relying on only these functions was impractical.

    For instance, a particle system's death is only determined after its OnDisable() has been
    called, so there was no chance to return that particle object back to its pool reliably.

    Because pool items are still representative of an instantiated object, it is also valid to
    call:

        `this.gameObject.SetActive( false ); // makes inactive`

    This sets the pool item inactive and will accomplish basically the same thing. Additional
    code can be added to the object's OnDisable() method to add additional cleanup behaviour.

    */

    #region PUBLIC
    public bool                 broadcastPoolMessagesToChildren;
    #endregion

    #region PRIVATE
    /// <summary>
    /// Stays null unless assigned. Destroy() uses it to choose between returning the object to a
    /// pool and destroying it.
    /// </summary>
    public GameObjectPool       pool;
    
    public int                  initPoolSize = 10;

    #endregion

    #region PUBLIC
    /// <summary>
    /// Returns the object to its pool when one is assigned. Without a pool it falls back to Unity's
    /// Object.Destroy, so the call is valid either way.
    /// </summary>
    public void Destroy() {
        if ( pool != null ) {
            pool.Destroy( this.gameObject );
        } else {
            Destroy( this.gameObject );
        }
    }
    #endregion

}
