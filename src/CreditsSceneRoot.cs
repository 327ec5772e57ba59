/*
 * Runs the credits scene. On load it chooses between the end-of-game run and the regular one, then
 * prepares the controller and the background. On begin it fades a dedication text in and out
 * before starting the credits and the music. The end-of-game flag decides the music, whether the
 * background runs, where Continue leads and when the tap-to-continue prompt appears.
 */
using UnityEngine;
using System;
using System.Collections;
using DarkTonic.MasterAudio;
using TMPro;
using UnityEngine.UI;

public class CreditsSceneRoot : SceneRoot
{
	public RectTransform tapToContinue;
	public CreditsController controller;
	public CreditsBackground creditsBackground;
	public TextMeshProUGUI dedicationText;
	public Image dedicationBackground;
	public bool testEndCredits = false;

	[NonSerialized]
	public bool isEndOfGame = false;

	private PlaySoundResult musicSound;

	public override bool IsLoaded ()
	{
		return true;
	}

	/// <summary>
	/// The dedication fades in after 0.5 s, holds 2.5 s and fades out. Only then, about 4 s in, do
	/// the credits and music start.
	/// </summary>
	public override void SceneBegin ()
	{
		base.SceneBegin ();

		SceneToolbox.SetActive (dedicationText.gameObject, true);
		LTDescr tween = TweenHelper.TweenAlpha (dedicationText, 0f, 1f, 0.5f);
		tween.setDelay (0.5f);
		tween.setOnComplete (() => {
			tween = TweenHelper.TweenAlpha (dedicationText, 1f, 0f, 0.5f);
			tween.setDelay (2.5f);
			tween.setOnComplete (() => { 
				controller.StartAnimation ();
				if (isEndOfGame) {
					LeanTween.alpha (dedicationBackground.rectTransform, 0f, 0.2f);
					musicSound = MasterAudio.PlaySound ("end_game_song");

					// In the end-of-game run the prompt appears early only after an earlier
					// completion; otherwise it waits for OnCreditsFinished.
					if (GameWorld.GameState.player.gameCompletedCount > 0) {
						StartCoroutine (ShowTapToContinueCoroutine ());
					}
				} else {
					musicSound = MasterAudio.PlaySound ("title_music");

					// In the regular run the prompt appears 3 s after start, and OnCreditsFinished
					// later shows it again.
					StartCoroutine (ShowTapToContinueCoroutine ());
				}
			});
		});
	}

	/// <summary>
	/// Populate runs here, before SceneBegin starts the controller. The callbacks are assigned
	/// after it.
	/// </summary>
	public override void SceneLoaded (int flow)
	{
		base.SceneLoaded (flow);

		testEndCredits = false;

		if (GameWorld.GameState.player.progression.notificationsRequired.endGame || testEndCredits) {
			isEndOfGame = true;
		} else {
			isEndOfGame = false;
		}

		SceneToolbox.SetActive (tapToContinue.gameObject, false);
		SceneToolbox.SetActive (Top.Instance.kittyPauseButton.gameObject, false);
		SceneToolbox.SetActive (creditsBackground.gameObject, isEndOfGame);
		SceneToolbox.SetActive (dedicationBackground.gameObject, isEndOfGame);
		controller.Populate ();
		controller.onLastCredit = new Action (OnLastCredit);
		controller.onCreditsFinished = new Action (OnCreditsFinished);

		if (isEndOfGame) {
			// The background is populated only in the end-of-game run, because only that run uses
			// its intro and outro.
			creditsBackground.Populate ();
		}
	}

	public void ContinuePressed ()
	{
		SceneToolbox.SetActive (tapToContinue.gameObject, false);

		if (isEndOfGame) {
			Top.Instance.innerFlow = -1;
			Top.Instance.ChangeScene ("Kittyville", true);
		} else {
			Top.Instance.ChangeScene ("Title Scene", true);
		}

		SceneToolbox.SetActive (Top.Instance.kittyPauseButton.gameObject, true);
		// Fades out whichever track SceneBegin started.
		musicSound.ActingVariation.FadeOutNow (1f);
	}

	private void OnCreditsFinished ()
	{
		StartCoroutine (ShowTapToContinueCoroutine ());
	}

	private void OnLastCredit ()
	{
		if (isEndOfGame) {
			creditsBackground.DoOutro ();
		}
	}

	private IEnumerator ShowTapToContinueCoroutine ()
	{
		yield return new WaitForSeconds (3f);
		SceneToolbox.SetActive (tapToContinue.gameObject, true);
	}
}
