/*
 * Handles the "playSFX" story node. Awake registers the handler with the story manager. The node's
 * data gives a sound name and an autoAdvance flag. With autoAdvance, the sound plays without being
 * tracked and the story moves on at once. Otherwise the context and node are stored in the base
 * class's fields, and a coroutine waits for the sound to finish before advancing.
 */
using System.Collections;
using DarkTonic.MasterAudio;
using UnityEngine;

// This class holds functions to play SFX through nodes
// NOTE: The Wait Node totally handles delays in SFX, people.  Nothing in here needs to worry about durations.
public class SceneSoundHandler : SceneNodeHandler
{
    private void Awake()
    {
        Setup(Top.Instance.StoryManager);
    }

    public override void Setup(StoryManager storyManager)
    {
        base.Setup(storyManager);

        SetNodeHandler("playSFX", PlaySFXHandler);
    }

    private void PlaySFXHandler(StoryContext context, FullSerializer.fsData nodeData, FullSerializer.fsData inputData)
    {
        FullSerializer.fsData data = nodeData.AsDictionary["data"];

        string sfxName = data.GetDictionaryString("name");

        // Reading through AsDictionary means the data must contain an autoAdvance entry for the
        // handler to continue.
        bool autoAdvance = data.AsDictionary["autoAdvance"].AsBool;

        if (!autoAdvance)
        {
            // These stored fields hold one waiting node at a time, and ContinueAfterSFXPlayed
            // advances whatever they hold when it finishes.
            currentStoryContext = context;
            currentNodeData = nodeData;

            PlaySoundResult soundResult = MasterAudio.PlaySound(sfxName, 1.0f);

            StartCoroutine(ContinueAfterSFXPlayed(soundResult));
        }
        else
        {
            MasterAudio.PlaySoundAndForget(sfxName, 1.0f);

            context.GoToDefaultOutput(nodeData); // Continue story
        }
    }

    private IEnumerator ContinueAfterSFXPlayed(PlaySoundResult soundResult)
    {
        // If MasterAudio did not play the sound, the loop is skipped and the story advances
        // straight away.
        if (soundResult.SoundPlayed)
        {
            while (soundResult.ActingVariation.IsPlaying)
            {
                // The variation is polled once per fixed-update step until it stops playing.
                yield return new WaitForFixedUpdate();
            }
        }

        currentStoryContext.GoToDefaultOutput(currentNodeData);
    }
}
