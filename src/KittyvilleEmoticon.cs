/*
 * Plays one pooled emoticon pop-up: the notification's code picks a sprite, then chained tweens
 * move it up, fade it in, scale it up and fade it out, with every timing divided by the current
 * game speed. When the last fade ends it calls its listener and returns itself to the pool.
 */
using UnityEngine;
using System;

public class KittyvilleEmoticon : MonoBehaviour
{
	public Action<KittyvilleEmoticon> onAnimationComplete;
	public UIImage image;
	public CanvasGroup group;
	public string townKey;
	
	private GameSimulationController controller;

	public void Populate(KittyvilleEmoticonManager.EmoticonNotification notification)
	{
		// The controller is found lazily from the scene root; if none is found the pop-up shows
		// nothing, no tween starts and OnComplete never runs.
		if(controller == null && Top.Instance != null)
		{
			KittyvilleSceneRoot sceneRoot = Top.Instance.sceneRoot as KittyvilleSceneRoot;

			if(sceneRoot != null)
			{
				controller = sceneRoot.gameSimulationController;
			}
		}

		if(controller != null)
		{
			// Codes not listed below fall back to the neutral sprite.
			string spriteName = "neutral";
			switch(notification.emoticon)
			{
			case "@:)":
					spriteName = "happy_2";
					break;
				
			case "@:]":
					spriteName = "happy_1";
					break;

			case "@:|":
					spriteName = "neutral";
					break;

			case "@:[":
					spriteName = "angry_1";
					break;

			case "@:(":
					spriteName = "angry_2";
					break;

				default:
					break;
			}

			image.ChangeSprite(spriteName);
			townKey = notification.townKey;

			// Timings shrink as the game runs faster, e.g. speed 2 gives a 0.4 s rise and 0.1 s
			// fades.
			float duration = 0.8f / controller.currentNormalizedGameSpeed;

			float delayMax = 0.25f / controller.currentNormalizedGameSpeed;
			float delay = UnityEngine.Random.Range(0, delayMax);

            System.DateTime currentDateTime = GameWorld.GameTime.CurrentDateTime;

            // Past minute 50 of the game hour the random start delay is dropped.
            if(currentDateTime.Minute > 50)
            {
                delay = 0;
            }
			
            float fadeDuration = 0.2f / controller.currentNormalizedGameSpeed;
			
			// Pooled instances are reused, so position and scale are reset before the tweens
			// start.
			group.transform.localPosition = new Vector3(0,0,0);
			group.transform.localScale = new Vector3(0.25f, 0.25f, 1f);

			LeanTween.moveLocalY(group.gameObject, 75, duration).setEase(LeanTweenType.easeOutQuad).setDelay(delay);
			
			group.alpha = 0;
			LeanTween.alphaCanvas(group, 1.0f, fadeDuration).setDelay(delay);
			LeanTween.scale(group.gameObject, Vector3.one, duration - fadeDuration).setEase(LeanTweenType.easeOutBack).setDelay((0.1f / controller.currentNormalizedGameSpeed) + delay);
			// The fade-out begins once the rise finishes, so the whole pop-up lasts duration +
			// delay + fadeDuration.
			LeanTween.alphaCanvas(group, 0, fadeDuration).setDelay(duration + delay).setOnComplete(OnComplete);
		}
	}

	void OnComplete()
	{
		// The listener runs before the object goes back to the pool, so the manager can drop it
		// from its showing list.
		if(onAnimationComplete != null)
		{
			onAnimationComplete(this);
		}

		ObjectPool.Destroy(gameObject);
	}
}
