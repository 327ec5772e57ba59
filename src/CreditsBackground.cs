/*
 * Drives the credits backdrop in stages. Populate writes the town name on both signs, hides the
 * bird and the welcome sign, and turns Update off. DoIntro starts both scroll layers and the
 * bird's entry clip, after which Update slides the leaving sign left and fires the intro callback
 * once the sign passes the off-screen x. DoOutro waits five game seconds, then Update slides the
 * welcome sign in until it reaches its final x, where it snaps into place, stops both layers,
 * plays the bird's exit clip and turns itself off.
 */
using System;
using TMPro;
using UnityEngine;

public class CreditsBackground : MonoBehaviour
{
	public Action onIntroFinished = null;

	public Animation birdAnimation;
	public CreditsBackgroundScrollLayer foregroundScrollLayer;
	public CreditsBackgroundScrollLayer backgroundScrollLayer;

	public GameObject leavingSignGO;
	public TextMeshProUGUI oldTownNameText;
	public float leavingSignOffScreenPosition;

	public GameObject welcomeSignGO;
	public TextMeshProUGUI newTownNameText;
	public float welcomeSignFinalPosition;

	private bool animateLeavingSign;
	private bool animateWelcomeSign;

	private bool introFinished;

	public void Populate()
	{
		SceneToolbox.SetActive(birdAnimation.gameObject, false);

		oldTownNameText.text = GameWorld.GameState.townName;
		newTownNameText.text = GameWorld.GameState.townName;

		SceneToolbox.SetActive(welcomeSignGO.gameObject, false);

		// Update stays off until DoIntro or DoOutro turns it back on.
		this.enabled = false;
	}

	public void DoIntro(Action introFinishedCallback)
	{
		onIntroFinished = introFinishedCallback;
		foregroundScrollLayer.Scroll();
		backgroundScrollLayer.Scroll();

		SceneToolbox.SetActive(birdAnimation.gameObject, true);
		birdAnimation.Play("birdCreditsEnter");

		this.enabled = true;
		animateLeavingSign = true;
	}

	public void DoOutro()
	{
		CoroutineUtils.AfterGameSecondsCoroutine(5.0f, () =>
		{
			SceneToolbox.SetActive(welcomeSignGO.gameObject, true);
			this.enabled = true;
			animateWelcomeSign = true;
		});
	}

	private void Update()
	{
		if (animateLeavingSign)
		{
			// Moves at the foreground layer's speed so the sign keeps pace with that layer, and it
			// keeps moving after the intro has finished.
			leavingSignGO.transform.position -= new Vector3(foregroundScrollLayer.scrollSpeed * Time.deltaTime, 0.0f, 0.0f);

			// introFinished is never reset, so the callback fires at most once for each component
			// instance.
			if (!introFinished)
			{
				Vector3 leavingSignPosition = leavingSignGO.transform.position;
				if (leavingSignPosition.x < leavingSignOffScreenPosition)
				{
					introFinished = true;
					if (onIntroFinished != null)
					{
						onIntroFinished();
					}
				}
			}
		}

		if (animateWelcomeSign)
		{
			welcomeSignGO.transform.position -= new Vector3(foregroundScrollLayer.scrollSpeed * Time.deltaTime, 0.0f, 0.0f);

			Vector3 welcomeSignPosition = welcomeSignGO.transform.position;
			if (welcomeSignPosition.x <= welcomeSignFinalPosition)
			{
				// Snaps to the final x so an overshoot from a large frame delta does not remain on
				// screen.
				welcomeSignGO.transform.position = new Vector3(welcomeSignFinalPosition, welcomeSignGO.transform.position.y, welcomeSignGO.transform.position.z);

				this.enabled = false;
				animateWelcomeSign = false;

				birdAnimation.Play("birdCreditsExit");

				foregroundScrollLayer.Stop();
				backgroundScrollLayer.Stop();
			}
		}
	}
}
