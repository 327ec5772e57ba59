/*
 * Plays a footstep sound at full volume, exterior or interior by the useExterior flag, with a
 * random pitch from 0.9 to 1.1 so that repeated steps vary.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class CharacterFootsteps : MonoBehaviour
{
    public bool useExterior;

    public void OnFootstep()
    {
        float randomScale = Random.Range(0.9f,1.1f);
        if(useExterior)
            MasterAudio.PlaySoundAndForget("footstep_ext", 1, randomScale);
        else
            MasterAudio.PlaySoundAndForget("footstep_int", 1, randomScale);
    }
}
