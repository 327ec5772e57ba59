using UnityEngine;

public class InstantiateOnInstantiate : MonoBehaviour {

    /*
        This can be used to instantiate other prefabs (using the pool system) on instantiate.
    */

    [SerializeField]
    GameObject[] _objectsToInstantiate     = default(GameObject[]);

    /// <summary>
    /// Called by the pool via SendMessage. Each listed prefab is spawned once at this object's
    /// current position and rotation.
    /// </summary>
    void OnPoolInstantiate() {
        for ( int i = 0; i < _objectsToInstantiate.Length; ++i ) {
            ObjectPool.Instantiate( _objectsToInstantiate[i], this.transform.position, this.transform.rotation );
        }
    }

}
