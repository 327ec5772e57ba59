using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The PoolCreator will pre-populate the pools for the specified prefabs at startup.
/// This is a convenience class and is not necessary to use the Pool System; use ObjectPool.Instantiate() to create a pool dynamically.
/// </summary>
public class PoolCreator : MonoBehaviour {

    /**
     * By default, when an object is spawned from a pool (i.e. Instantiate), it is the calling code's responsibility
     * to manage this object's life. 
     * 
     * The `PooledObject.cs` script adds a utility function to automatically return the instance to its pool 
     * on calling the function `PooledObject.Destroy()`.
    */

    #region PUBLIC
    public List<CreatedPool> createdPools = new List<CreatedPool>();

    public GameObject[]             pooledObjectPrefabs     = default(GameObject[]);


    /// <summary>
    /// Get a created pool for a given prefab.
    /// </summary>
    public CreatedPool GetCreatedPool( GameObject prefab ) {

        // find matching pool
        for ( int i = 0; i < createdPools.Count; ++i ) {
            // Matching is by prefab reference. On a miss, an entry with an empty object list is
            // added, so later calls for the same prefab return that entry.
            var createdPool = createdPools[i];
            if ( createdPool.prefab == prefab ) {
                return createdPool;
            }
        }

        // no matching pool found; create one
        var newCreatedPool = new CreatedPool();
        newCreatedPool.prefab = prefab;
        newCreatedPool.pooledObjects = new GameObject[0];
        createdPools.Add( newCreatedPool );

        return newCreatedPool;

    }
    #endregion

    #region PRIVATE
    [System.Serializable]
    public class CreatedPool {
        public string name;
        public GameObject prefab;
        public GameObject[] pooledObjects;
    }

    /// <summary>
    /// Awake runs before Start, so pools from the serialized createdPools entries exist before the
    /// prefab-only pools are set up.
    /// </summary>
    void Awake() {
        this.name = "_Pools";

        for ( int i = 0; i < createdPools.Count; ++i ) {
            var createdPool = createdPools[i];
            ObjectPool.InitPool( createdPool.prefab, createdPool.pooledObjects );
        }
    }

    void Start() {
        for ( int i = 0; i < pooledObjectPrefabs.Length; ++i ) {
            // These prefabs get pools without any pre-existing objects.
            ObjectPool.InitPool( pooledObjectPrefabs[i] );
        }
    }

    /// <summary>
    /// Tearing this object down destroys every pool, including pools created elsewhere through
    /// ObjectPool.
    /// </summary>
    void OnDestroy() {
        
        DebugUtils.enableLogging = true;

        // make sure all pool items are destroyed
        ObjectPool.DestroyObjectPool(); // destroys all pools and clears all cached values
    }
    #endregion
}
