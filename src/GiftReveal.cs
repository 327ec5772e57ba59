/*
 * Stages a gift reveal in a sequence. Populate shows the root with the box and present hidden, and
 * BringInBox shows the box and plays its entrance animation. BringInPresent fires particles, sets
 * the present sprite by name and runs ShowPresent. HidePresent bounces the present out. Each step
 * reports completion through an AnimationPlayer callback, so callers chain the steps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GiftReveal : MonoBehaviour
{
    // Box children
    public GameObject boxParent;
    public GameObject presentParent;
    public ParticleSystem giftParticles;
    public SpriteRenderer presentImage;

    // Gift sprites
    public SpriteCollection giftsSpriteCollection;

    /// <summary>
    /// Resets the reveal. It activates the root, which the ShowPresent coroutine needs, and hides
    /// both the box and the present.
    /// </summary>
    public void Populate()
    {
        SceneToolbox.SetActive(gameObject, true);

        SceneToolbox.SetActive(boxParent, false);
        SceneToolbox.SetActive(presentParent, false);
    }

    public void BringInBox(AnimationPlayer.AnimationCompleteHandler callback)
    {
        SceneToolbox.SetActive(boxParent, true);

        AnimationPlayer animPlayer = boxParent.GetComponent<AnimationPlayer>();

        animPlayer.Play("enterGift", AnimationDirection.Forward, callback);
    }

    public void BringInPresent(string spriteName, AnimationPlayer.AnimationCompleteHandler callback)
    {
        giftParticles.Play();

        presentImage.sprite = giftsSpriteCollection.GetSpriteByName(spriteName);

        // Only the present's bounce-in gets the callback, so the caller is told when the present
        // has fully appeared, not when this method returns.
        StartCoroutine(ShowPresent(callback));
    }

    public void HidePresent(AnimationPlayer.AnimationCompleteHandler callback)
    {
        AnimationPlayer animPlayer = presentParent.GetComponent<AnimationPlayer>();

        animPlayer.Play("generalBounceOut", AnimationDirection.Forward, callback);
    }

    private IEnumerator ShowPresent(AnimationPlayer.AnimationCompleteHandler callback)
    {
        // The first 0.6 s leaves the particles playing on their own before the box bounces out.
        yield return new WaitForSeconds(0.6f);

        // Make the gift box fade out
        AnimationPlayer boxAnimPlayer = boxParent.GetComponent<AnimationPlayer>();
        boxAnimPlayer.Play("generalBounceOut", AnimationDirection.Forward);

        // The present is shown 0.2 s after the box starts leaving, so the two animations overlap
        // briefly.
        yield return new WaitForSeconds(0.2f);

        SceneToolbox.SetActive(presentParent, true);

        //Bring in the present
        AnimationPlayer presentAnimPlayer = presentParent.GetComponent<AnimationPlayer>();
        presentAnimPlayer.Play("generalBounceIn", AnimationDirection.Forward, callback);
    }
}
