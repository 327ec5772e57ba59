/*
 * Base for each scene's root object: derived scenes must report IsLoaded and may override the
 * empty lifecycle and save hooks. VocalTools is found among the children on first access and
 * cached.
 */
using UnityEngine;

public abstract class SceneRoot : MonoBehaviour
{
    private VocalTools vocalTools;
    public VocalTools VocalTools
    {
        get
        {
            // Searches again on each access until a component is found.
            if (vocalTools == null)
            {
                vocalTools = GetComponentInChildren<VocalTools>();
            }
            return vocalTools;
        }
    }

    public abstract bool IsLoaded();
    public virtual void SceneLoaded(int flow)
    {
    }
    public virtual void SceneBegin()
    {
    }
    public virtual void PreSceneChange()
    {
    }
    public virtual void SaveSceneData()
    {
    }
}
