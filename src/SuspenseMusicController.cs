using UnityEngine;
using DarkTonic.MasterAudio;

/// <summary>
/// Plays a mini-game's suspense music while the player waits on the outcome (the pinball ball in
/// play, the ice cracking) and fades it out when the game ends. Stopping when nothing plays does
/// nothing.
/// </summary>
public class SuspenseMusicController : MonoBehaviour
{
    /// <summary>
    /// The Master Audio sound group of the suspense music, set in the scene.
    /// </summary>
    public string suspenseMusicSoundGroup;
    public float fadeOutTime = 1f;

    private bool isPlaying;

    public void PlaySuspenseMusic()
    {
        // Playing again while it already plays would start a second copy of the loop.
        if (isPlaying)
        {
            return;
        }

        MasterAudio.PlaySound(suspenseMusicSoundGroup);
        isPlaying = true;
    }

    public void StopSuspenseMusic()
    {
        if (!isPlaying)
        {
            return;
        }

        MasterAudio.FadeOutAllOfSound(suspenseMusicSoundGroup, fadeOutTime);
        isPlaying = false;
    }
}
