/*
 * Base for Kittyville screens: it finds and caches the KittyvilleSceneRoot among its parents on
 * first access, and shows or hides a screen by toggling its own GameObject.
 */
using UnityEngine;

public abstract class KittyvilleScreenBase : MonoBehaviour
{
    private KittyvilleSceneRoot sceneRoot;

    public KittyvilleSceneRoot SceneRoot
    {
        get 
        { 
            if (sceneRoot == null)
            {
                sceneRoot = GetComponentInParent<KittyvilleSceneRoot>();
            }
            return sceneRoot; 
        }
    }

    public virtual void Show()
    {
        SceneToolbox.SetActive(gameObject, true);
    }

    public virtual void Hide()
    {
        SceneToolbox.SetActive(gameObject, false);
    }
}
