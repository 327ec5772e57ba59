using UnityEngine;
using DarkTonic.MasterAudio;

/// <summary>
/// Sits beside a scene's conversation controller and holds Kitty's voice-over sound groups for the
/// scene. LoadVO creates them in Master Audio, once, and only while voice-over is switched on in
/// the options.
/// </summary>
public class KittyVOLoader : MonoBehaviour
{
    private bool voLoaded;

    public void LoadVO()
    {
        if (voLoaded || !GameWorld.GameView.useKittyVO)
        {
            return;
        }

        // Same as SceneToolbox.LoadDynamicSceneObject: the first creator found makes its groups.
        DynamicSoundGroupCreator dynamicSoundGroupCreator = GetComponentInChildren<DynamicSoundGroupCreator>();
        if (dynamicSoundGroupCreator != null)
        {
            dynamicSoundGroupCreator.CreateItems();
            voLoaded = true;
        }
    }
}
