/*
 * Deactivates its own GameObject when Hide is called, and has a hideForLevelUps flag that defaults
 * to true.
 */
using UnityEngine;

public class HideSceneItem : MonoBehaviour
{
    public bool hideForLevelUps = true;

    public void Hide()
    {
        SceneToolbox.SetActive(gameObject, false);
    }
}
