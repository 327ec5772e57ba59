/*
 * Holds prefabs for timeline pictures; Reset resets the object pools of the food and parent
 * profile prefabs.
 */
using UnityEngine;

public class UISocialTimelinePicturePrefabs : MonoBehaviour
{
    public GameObject pictureContentPrefab;

    public GameObject foodPicturePrefab;
    public GameObject parentProfilePicturePrefab;

    public void Reset()
    {
        ObjectPool.ResetPool(foodPicturePrefab);
        ObjectPool.ResetPool(parentProfilePicturePrefab);
    }
}
