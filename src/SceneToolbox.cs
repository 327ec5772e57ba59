/*
 * Static helpers for common Unity scene chores: guarded activation, parenting that handles both
 * Transform and RectTransform, recursive layer and sorting-layer assignment, child instantiation,
 * play-mode and edit-mode destruction, sprite-driven UI pivots, and loading prefabs from
 * Resources. A loaded prefab is parented through SetParent, and then its canvases are pointed at
 * the given camera. The recursive helpers walk the transform hierarchy directly, so inactive
 * children are included.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public static class SceneToolbox
{
    // GameObjects
    public static void SetActive(GameObject go, bool value)
    {
        // A null object is ignored, and SetActive is called only when the state actually changes.
        if (go != null && go.activeSelf != value)
        {
            go.SetActive(value);
        }
    }

    /// <summary>
    /// worldPositionStays applies only to RectTransforms, because assigning transform.parent always
    /// keeps the world position. A null parent moves the object to the scene root.
    /// </summary>
    public static void SetParent(this GameObject go, GameObject parent, bool worldPositionStays = false)
    {
        // Generic parenting function (for use with UI objects as well.
        Transform parentTransform = null;
        if (parent != null)
        {
            parentTransform = parent.transform;
        }
        // UI objects go through RectTransform.SetParent so that the worldPositionStays flag can be
        // honoured.
        RectTransform rectTransform = go.GetComponent<RectTransform>();
        if (rectTransform != null)
        {
            rectTransform.SetParent(parentTransform, worldPositionStays);
        }
        else
        {
            go.transform.parent = parentTransform;
        }
    }

    public static void SetLayer(GameObject go, int layer, bool recursive)
    {
        go.layer = layer;
        // Loop thru children
        if (recursive)
        {
            // The child count is read once; the recursion changes only layers, not the hierarchy,
            // so the count stays valid.
            int cnt = go.transform.childCount;
            for (int i = 0; i < cnt; i++)
            {
                // Recursive call children
                SetLayer(go.transform.GetChild(i).gameObject, layer, recursive);
            }
        }
    }

	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
        // When parent is null, the clone is returned as instantiated and stays at the scene root.
        GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
		if (go != null && parent != null)
		{
			Transform t = go.transform;
            SceneToolbox.SetParent(t.gameObject, parent, false);
			// The local transform is reset so the child sits exactly at its parent's origin, with
			// the prefab's own position, rotation and scale discarded.
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
            // Only the root takes the parent's layer; its children keep the layers they had in the
            // prefab.
            go.layer = parent.layer;
		}
		return go;
	}

	public static void Destroy(GameObject go)
	{
        // Object.Destroy takes effect only at the end of the frame, so the object is detached
        // first to drop it from its parent's child list at once.
        RectTransform rectTransform = go.GetComponent<RectTransform>();
        if (rectTransform != null)
        {
            rectTransform.SetParent(null);
        }
        else
        {
            go.transform.parent = null;
        }
		UnityEngine.Object.Destroy(go);
	}

	public static void EditorDestroy(GameObject go)
	{
		// Object.Destroy cannot be used in edit mode, so DestroyImmediate is used outside play
		// mode.
		if (Application.isPlaying)
		{
			SceneToolbox.Destroy(go);
		}
		else
		{
			UnityEngine.Object.DestroyImmediate(go);
		}
	}

    // UI Vectors
    public static Vector3 UIVec3Zero()
    {
        return new Vector3(0f, 0f, 1f);
    }
    public static Vector3 UIVec3One()
    {
        return new Vector3(1f, 1f, 1f);
    }
    public static void UIUpdateImagePivotFromSprite(Image image, bool keepPosition = false)
    {
        if (image.sprite != null)
        {
            Vector3 position = image.rectTransform.position;
            Vector2 size = image.rectTransform.sizeDelta;
            // Sprite pivots are measured in pixels, so the rect size is scaled by pixelsPerUnit to
            // get a 0..1 pivot. For example, a 100x50 rect at 1 pixel per unit with a sprite pivot
            // of (50,25) gives (0.5, 0.5).
            size *= image.pixelsPerUnit;
            Vector2 p = image.sprite.pivot;
            Vector2 pivot = new Vector2(p.x/size.x, p.y/size.y);
            // Changing the pivot moves the rect's world position; keepPosition puts back the
            // position saved before the change.
            image.rectTransform.pivot = pivot;
            if (keepPosition)
            {
                image.rectTransform.position = position;
            }
        }
    }

    public static T GetComponentInChildren<T>(GameObject go) where T : MonoBehaviour
    {
        // Recursive search of the game object and its children
        T t = null;
        // Depth-first search: the object itself is checked first, then each child subtree in
        // order, and the first match wins.
        t = go.GetComponent<T>();
        if (t != null) return t;
        int cnt = go.transform.childCount;
        for (int i = 0; i < cnt; ++i)
        {
            t = SceneToolbox.GetComponentInChildren<T>(go.transform.GetChild(i).gameObject);
            if (t != null) return t;
        }
        return null;
    }

    public static GameObject LoadDynamicSceneObject(string name, GameObject parent, Camera camera=null)
    {
        // Load any generic game object from a Resource folder
        GameObject prefab = (GameObject)Resources.Load(name);
        // Resources.Load returns null when no asset with that name exists under a Resources
        // folder.
        if (prefab == null)
        {
            Debug.LogError("Could not load dynamic scene object with name "+name);
            return null;
        }
        GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
        SceneToolbox.SetParent(go, parent, false);

        // First find the canvases
        Canvas[] canvases = go.GetComponentsInChildren<Canvas>(true);
        // The canvases were gathered with inactive ones included, and each one gets the camera,
        // which is null when none was given.
        foreach(Canvas canvas in canvases)
        {
            if (canvas != null)
            {
                // Set the world camera to the given camera
                canvas.worldCamera = camera;
                // Also pass the camera to the resize screen component
                UIResizeCanvasToScreen resizeCmp = canvas.GetComponent<UIResizeCanvasToScreen>();
                if (resizeCmp != null)
                {
                    resizeCmp.renderCamera = camera;
                }
            }
        }

        // CreateItems is called only on the first DynamicSoundGroupCreator found in the hierarchy.
        DarkTonic.MasterAudio.DynamicSoundGroupCreator dynamicSoundGroupCreator = go.GetComponentInChildren<DarkTonic.MasterAudio.DynamicSoundGroupCreator>();
        if (dynamicSoundGroupCreator != null)
        {
            dynamicSoundGroupCreator.CreateItems();
        }

        return go;
    }

    public static T LoadDynamicSceneObject<T>(string name, GameObject parent, Camera camera = null) where T : MonoBehaviour
    {
        // Helper function to load the game object and return its component
        T t = null;
        GameObject go = LoadDynamicSceneObject(name, parent, camera);
        if (go != null)
        {
            // Only the root object is searched for T, so a component on a child gives null.
            t = go.GetComponent<T>();
        }
        else
        {
            // This error is logged in addition to the one the non-generic loader already logged.
            Debug.LogError("Failed to load "+name+".");
        }
        return t;
    }

    public static void SetSortingLayer(GameObject go, int sortingLayerID, bool recursive)
    {
        // Only SpriteRenderers are changed; other renderers keep their sorting layer.
        SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
        if (sr != null)
        {
            sr.sortingLayerID = sortingLayerID;
        }
        // Loop thru children
        if (recursive)
        {
            int cnt = go.transform.childCount;
            for (int i = 0; i < cnt; i++)
            {
                // Recursive call children
                SceneToolbox.SetSortingLayer(go.transform.GetChild(i).gameObject, sortingLayerID, recursive);
            }
        }
    }

}
