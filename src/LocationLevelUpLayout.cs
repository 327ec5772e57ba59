/*
 * Moves its background and foreground objects under the scene's layers, refreshes their sorting,
 * then destroys its own holder object.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocationLevelUpLayout : MonoBehaviour
{
    public GameObject backgroundGO;
    public GameObject foregroundGO;
    
    public void Setup(GameObject sceneBackgroundGO, GameObject sceneForegroundGO)
    {
        SceneToolbox.SetParent(backgroundGO, sceneBackgroundGO, false);
        SceneToolbox.SetParent(foregroundGO, sceneForegroundGO, false);

        sceneBackgroundGO.GetComponent<SetSortingLayer>().Refresh();
        sceneForegroundGO.GetComponent<SetSortingLayer>().Refresh();

        Destroy(this.gameObject);
    }
}
