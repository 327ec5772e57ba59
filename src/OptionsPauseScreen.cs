/*
 * Drives the options panel of the pause menu. It lists the display's distinct resolutions, lets
 * the player step through them and toggle fullscreen, and applies a change on request. Populate
 * must run each time the panel opens, because it snapshots the current screen size and fullscreen
 * flag. Both the accept button's state and any revert depend on that snapshot. Applying a change
 * starts a timed confirmation: Update counts down in real time and calls RevertResolution unless
 * KeepResolution is pressed first, which re-runs Populate to adopt the new mode as the stored one.
 * The large-text and voice-over toggles write straight to GameWorld.GameView.
 */
using UnityEngine;
using System.Collections;
using IsoTools;
using TMPro;
using System;
using UnityEngine.UI;

public class OptionsPauseScreen : MonoBehaviour
{
	public PauseMenu pauseMenu;
	public KittyMessage smallKitty;
	public GameObject homeButtons;
	public GameObject revertButtons;
	public TextMeshProUGUI countdownLabel;
	/// <summary>
	/// True only between ApplySelectedResolution and the keep, revert or timeout that ends the
	/// confirmation; Update does nothing while it is false.
	/// </summary>
	bool allowCountdown;
	float countdownSeconds = 10;
	float countdownTimer;
	float countdownStartTime;
	public UIButtonStateController acceptResolutionChangeButton;

	public Toggle checkBox;
	public Toggle largeTextCheckBox;
	public Toggle useVoiceOverCheckBox;

	public TextMeshProUGUI resolutionLabel;

	public TextMeshProUGUI[] largeTexts;

	/// <summary>
	/// Distinct width and height pairs from Screen.resolutions, in their listed order;
	/// selectedResolution and storedResolution are indices into this list.
	/// </summary>
	BetterList<Resolution> resolutions = new BetterList<Resolution>();

	int storedWidth;
	int storedHeight;
	bool storedFullscreen;
	/// <summary>
	/// Index of the entry matching the screen size when the panel was last populated or the aspect
	/// fix finished; if no entry matches, it keeps its previous value.
	/// </summary>
	int storedResolution;

	int selectedResolution;

	public Action onCloseScreen;

	public UIImage fullScreenIcon;
	public UIImage largeTextIcon;
	public UIImage useVoiceOverIcon;

	/// <summary>
	/// Matches on width and height only, so modes that differ just in refresh rate count as one.
	/// </summary>
	bool ResolutionExists (Resolution res)
	{
		for (int i = 0; i < resolutions.size; ++i)
		{
			if (res.width == resolutions[i].width && res.height == resolutions[i].height)
			{
				return true;
			}
		}
		return false;
	}

	public void Populate ()
	{
		resolutions.Clear ();

		BetterList<Resolution> cull = new BetterList<Resolution>();
		cull.AddRange(Screen.resolutions);

		// Keeps the first occurrence of each size, so 1920x1080 at 60 Hz and at 144 Hz become a
		// single entry.
		for (int i = 0; i < cull.size; ++i)
		{
			if (!ResolutionExists (cull[i]))
			{
				resolutions.Add(cull [i]);
			}
		}

		allowCountdown = false;

		StoreCurrentResolution ();
		KittyLine (true);
		SceneToolbox.SetActive (revertButtons, false);
		SceneToolbox.SetActive (homeButtons, true);
		checkBox.isOn = Screen.fullScreen;
		largeTextIcon.ChangeSprite (largeTextCheckBox.isOn ? "accept" : "cancel");


		useVoiceOverCheckBox.isOn = GameWorld.GameView.useKittyVO;
		useVoiceOverIcon.ChangeSprite (useVoiceOverCheckBox.isOn ? "accept" : "cancel");

		GetCurrentResolution ();
		UpdateAcceptResolutionButton();
	}

	void GetCurrentResolution ()
	{
		int lastWidth = 0;
		int lastHeight = 0;

		int width = Screen.width;
		int height = Screen.height;

		for (int i = 0; i < resolutions.size; ++i)
		{
			if(resolutions[i].width != lastWidth || resolutions[i].height != lastHeight)
			{
				if (resolutions [i].width == width && resolutions [i].height == height)
				{
					storedResolution = i;
					Debug.Log ("Res: "+ resolutions[i].ToString());
					break;
				}
			}

			lastWidth = resolutions [i].width;
			lastHeight = resolutions [i].height;
		}

		selectedResolution = storedResolution;
		// The label shows the live screen size, which may not equal any list entry.
		resolutionLabel.text = width + " x " + height;
	}

	public void ApplySelectedResolution ()
	{
		// Nothing is applied and no countdown starts when neither the chosen entry nor the
		// fullscreen toggle differs from the snapshot.
		if(storedResolution == selectedResolution && checkBox.isOn == storedFullscreen)
		{
			Debug.Log ("Settings haven't changed");
			return;
		}

		int newWidth = 0;
		int newHeight = 0;

		newWidth = resolutions[selectedResolution].width;
		newHeight = resolutions[selectedResolution].height;

		Screen.SetResolution(newWidth, newHeight, checkBox.isOn);

		StartCoroutine(FixAspectRatio());

		// Real time is used so the countdown still runs when pausing has set Time.timeScale to 0.
		countdownStartTime = Time.realtimeSinceStartup;
		countdownTimer = countdownSeconds;
		allowCountdown = true;

		KittyLine (false);

		SceneToolbox.SetActive (revertButtons, true);
		SceneToolbox.SetActive (homeButtons, false);

		pauseMenu.PlaySelectSFX (0);
	}

	/// <summary>
	/// Waits several end-of-frame points and clears colour and depth to black twice, then re-reads
	/// the screen size into storedResolution and the label.
	/// </summary>
	IEnumerator FixAspectRatio ()
	{
		//Rebuild all UI
		yield return new WaitForEndOfFrame ();

		//Clear the buffer
		GL.Clear(true, true, Color.black);

		//try to re-render the frame
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();

		//Just in case, clear the buffer again
		GL.Clear(true, true, Color.black);

		//Rebuild UI again with the new resolution
		yield return new WaitForEndOfFrame ();

		GetCurrentResolution ();
	}

	public void ResolutionUp ()
	{
		selectedResolution++;
		// Clamps at the last entry instead of wrapping; ResolutionDown clamps at 0 the same way.
		if (selectedResolution > resolutions.size-1)
		{
			selectedResolution = resolutions.size-1;
		}

		Debug.Log (selectedResolution + ": " + resolutions [selectedResolution]);
		resolutionLabel.text = resolutions[selectedResolution].width + " x " + resolutions[selectedResolution].height;

		pauseMenu.PlaySelectSFX (1);
		UpdateAcceptResolutionButton();
	}

	public void ResolutionDown ()
	{
		selectedResolution--;
		if (selectedResolution < 0)
		{
			selectedResolution = 0;
		}

		Debug.Log (selectedResolution + ": " + resolutions [selectedResolution]);
		resolutionLabel.text = resolutions[selectedResolution].width + " x " + resolutions[selectedResolution].height;

		pauseMenu.PlaySelectSFX (2);
		UpdateAcceptResolutionButton();
	}

	public void CheckBox ()
	{
		fullScreenIcon.ChangeSprite (checkBox.isOn ? "accept" : "cancel");
		pauseMenu.PlaySelectSFX (1);
		UpdateAcceptResolutionButton();
	}

	void UpdateAcceptResolutionButton ()
	{
		// Enabled only when the chosen entry or the fullscreen toggle differs from the snapshot.
		acceptResolutionChangeButton.interactable = storedResolution != selectedResolution || checkBox.isOn != storedFullscreen;
	}

	public void CheckLargeTextBox ()
	{
		largeTextIcon.ChangeSprite (largeTextCheckBox.isOn ? "accept" : "cancel");
		pauseMenu.PlaySelectSFX (1);
		GameWorld.GameView.largeTextMode = largeTextCheckBox.isOn;
	}

	public void CheckUseVoiceOverTextBox ()
	{
		useVoiceOverIcon.ChangeSprite (useVoiceOverCheckBox.isOn ? "accept" : "cancel");
		pauseMenu.PlaySelectSFX (1);
		GameWorld.GameView.useKittyVO = useVoiceOverCheckBox.isOn;
	}

	void Update ()
	{
		if (allowCountdown)
		{
			// With countdownSeconds at 10, the timer is 5.7 four point three seconds after
			// applying, and the label reads 6.
			countdownTimer = countdownSeconds - (Time.realtimeSinceStartup - countdownStartTime);
			countdownLabel.text = Mathf.RoundToInt (countdownTimer)+ string.Empty;

			// The revert fires once the timer reaches 0.5, which is 9.5 seconds after applying
			// with the default length.
			if (countdownTimer <= 0.5f)
			{
				allowCountdown =false;

				RevertResolution ();
			}
		}
	}

	public void BackToPauseMenu ()
	{
		if (onCloseScreen != null)
		{
			onCloseScreen ();
		}
		pauseMenu.PlayBackSFX ();
	}

	public void KeepResolution ()
	{
		// Re-populating makes the newly applied mode the stored snapshot, and it ends the
		// countdown by clearing allowCountdown.
		Populate ();
		pauseMenu.PlaySelectSFX (0);
	}

	public void RevertResolution ()
	{
		// Restores the snapshot taken by Populate, not the entry that was selected before
		// applying.
		Screen.SetResolution(storedWidth, storedHeight, storedFullscreen);

		allowCountdown = false;

		KittyLine (true);

		SceneToolbox.SetActive (revertButtons, false);
		SceneToolbox.SetActive (homeButtons, true);

		checkBox.isOn = storedFullscreen;

		StartCoroutine(FixAspectRatio());

		pauseMenu.PlayBackSFX ();
		UpdateAcceptResolutionButton();
	}

	void StoreCurrentResolution ()
	{
		storedWidth = Screen.width;
		storedHeight = Screen.height;
		storedFullscreen = Screen.fullScreen;
	}

	void KittyLine (bool mainScreen)
	{
		string tone;
		int stringRange;
		string kittyStringKey;
		if(mainScreen)
		{
			tone = "positive";
			// Random.Range with integer bounds excludes the upper one, so this picks key suffix 1
			// to 10; the revert branch picks 1 to 5.
			stringRange = UnityEngine.Random.Range(1, 11);
			kittyStringKey = "#kittyOptions" + stringRange;
		}
		else
		{
			tone = "neutral";
			stringRange = UnityEngine.Random.Range(1, 6);
			kittyStringKey = "#kittyRevert" + stringRange;
		}

		string kittyString = GameText.GetString(kittyStringKey);
		smallKitty.ShowSpeechAndTitle (kittyString, null, "positive");

		// Voice playback is skipped when the scene root has no VocalTools.
		VocalTools vocalTools = Top.Instance.sceneRoot.VocalTools;
		if(vocalTools != null)
		{
			vocalTools.PlayKittyVoice(tone, kittyStringKey);
		}
	}
}
