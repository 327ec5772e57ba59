/*
 * Plays the "kitty_walk" sound through MasterAudio without keeping a handle to it.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class FullKittyMove : MonoBehaviour
{
    public void PlayHeelSFX()
    {
        MasterAudio.PlaySoundAndForget("kitty_walk");
    }
}
