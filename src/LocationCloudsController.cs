/*
 * Loops two cloud clips on the object's AnimationPlayer, switching to the other clip whenever one
 * completes; the first clip starts at a random offset between 0 and 0.5.
 */
using UnityEngine;

public class LocationCloudsController : MonoBehaviour
{
    private AnimationPlayer animPlayer;
    private bool playingAnimation1 = true;

    private void Awake()
    {
        animPlayer = GetComponent<AnimationPlayer>();
    }

    // Use this for initialization
    void Start()
    {
        if (animPlayer != null)
        {
            float random = Random.Range(0.0f, 0.5f);
            PlayAnimation("poiClouds1", random);;
            playingAnimation1 = true;
        }
    }

    /// <summary>
    /// The flag records which clip just finished, so the other one is played next.
    /// </summary>
    void OnAnimationComplete(string clipName)
    {
        if (playingAnimation1)
        {
            PlayAnimation("poiClouds2", 0);
            playingAnimation1 = false;
        }
        else
        {
            PlayAnimation("poiClouds1", 0);
            playingAnimation1 = true;
        }
    }

    void PlayAnimation(string animName, float clipOffset = 0)
    {
       
        animPlayer.Play(animName, AnimationDirection.Forward, clipOffset, OnAnimationComplete);
        print("playing anim " + animName);
    }
}
