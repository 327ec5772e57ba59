/*
 * On Awake, walks this object and every descendant recursively and turns masking off on each
 * MaskableGraphic found, so masks no longer clip them.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDisableMaskable : MonoBehaviour
{
    void Awake()
    {
        DisableObject(gameObject);
    }

    private void DisableObject(GameObject go)
    {
        MaskableGraphic currentMG = go.GetComponent<MaskableGraphic>();
        if(currentMG != null)
        {
            currentMG.maskable = false;
        }

        for(int i = 0; i < go.transform.childCount; ++i)
        {
            DisableObject(go.transform.GetChild(i).gameObject);
        }
    }
}
