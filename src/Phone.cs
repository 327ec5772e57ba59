/*
 * Runs a keypad minigame in which the player types a digit sequence and presses accept to check it
 * against the target series. Populate must be called first: it sizes the digit boxes, resets
 * entry, and starts the slide-in animation, the battery drain and the attempt bar. NumberButton
 * fills enteredNumbers, Accept hands off to CheckIfWon, and GameEnd reports the result through
 * onNumberEntered after the phone animates away. Cheat instead buys a skip and fires onCheatUsed.
 * Meanwhile Update and Signal blink the signal bars at random intervals.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DarkTonic.MasterAudio;

public class Phone : MonoBehaviour {
	public Action<bool> onNumberEntered;
	public Action onCheatUsed;

	public Animation phoneAnim;
	public UnityEngine.UI.Button[] phoneButtons;
	public Image[] signalBars;

	public TextMeshProUGUI phoneScreen;
	public Material redTitleMaterial;
	public Material greenTitleMaterial;
	public TextMeshProUGUI batteryLabel;
	public Image batteryFillSprite;
	public UnityEngine.UI.Button cheatButton;
	public TextMeshProUGUI cheatCostLabel;
	private uint cheatCost;

	private int noOfDigits;
	public int difficulty = 1;
	private int[] phoneNumber;

	public string phoneNo;
	private float timer;
	private float flickerInterval;
	private int batteryLevel;
	private int startBatteryLevel;

	public bool keypadEntry;
	public int[] desiredSeries;
	public int[] enteredNumbers;

	public GameObject boxesParent;
	public GameObject[] boxes;
	public TextMeshProUGUI[] digits;

	private int currentDigit;
	public string enteredNo = string.Empty;
	public int signalLevel = 3;
	private bool fullBars = true;
	private bool hasCheated;

	public GameObject attemptBarContainer;
	public AttemptBar attemptBar;
	public int attemptsAllowed = 3;
	public int attemptsRemaining = 3;
	public Sprite attemptIcon;

	private bool inited;

	/// <summary>
	/// Creates the attempt bar only once per instance; because of the inited flag, later Populate
	/// calls reuse it.
	/// </summary>
	private void Init() {
		if (inited) {
			return;
		}

		GameObject attemptBarGO = SceneToolbox.LoadDynamicSceneObject("Attempts Bar Horizontal", attemptBarContainer);
		attemptBar = attemptBarGO.GetComponent<AttemptBar>();

		inited = true;
	}

	public void Populate(int[] desiredSeries) {
		Init();

		this.desiredSeries = desiredSeries;

		noOfDigits = desiredSeries.Length;

		for (int i = 0; i < boxes.Length; i++) {
			SceneToolbox.SetActive(boxes[i], i < desiredSeries.Length);
		}

		string seriesText = string.Empty;
		for (int i = 0; i < desiredSeries.Length; i++) {
			seriesText += desiredSeries[i];
		}
		Debug.Log(seriesText);
		enteredNumbers = new int[desiredSeries.Length];

		SceneToolbox.SetActive(phoneScreen.gameObject, false);
		SceneToolbox.SetActive(boxesParent.gameObject, true);

		ResetNumber();
		FillPhoneScreen();

		flickerInterval = UnityEngine.Random.Range(0.25f, 1.5f);
		signalLevel = 3;
		PhoneButtons(true);
		cheatCost = PriceHelper.GetPrice("#cheat_phone");
		cheatCostLabel.text = cheatCost.ToString();
		// hasCheated persists on this instance, so once a cheat is bought the button stays hidden
		// on later rounds.
		SceneToolbox.SetActive(cheatButton.gameObject, !hasCheated);

		SceneToolbox.SetActive(gameObject, true);

		AnimationPlayer animPlayer = phoneAnim.GetComponent<AnimationPlayer>();
		animPlayer.playbackSpeed = 1;
		animPlayer.Play(AnimationDirection.Forward);

		startBatteryLevel = UnityEngine.Random.Range(30, 95);
		batteryLevel = startBatteryLevel;
		batteryFillSprite.color = Color.green;

		UpdateBattery(batteryLevel);
		StartCoroutine(UpdateBatteryLevelCoroutine());

		// attemptsRemaining is not reset here, so the count of used attempts carries over between
		// rounds.
		attemptBar.Populate(attemptsAllowed, attemptsAllowed, attemptIcon);
		RefreshRemainingMovesDisplay();
	}

	private void RefreshRemainingMovesDisplay() {
		// The bar receives attempts used, not attempts left: with 3 allowed and 1 remaining it is
		// passed 2.
		attemptBar.UpdateValues(attemptsAllowed - attemptsRemaining);
	}

	private void Update() {
		timer += Time.deltaTime;
		// Signal resets timer and picks a new interval, so a blink happens once per interval of
		// 0.25 to 1.5 seconds.
		if (timer > flickerInterval) {
			Signal(signalLevel);
		}
	}


	private void Signal(int signalLevel) {
		timer = 0;
		flickerInterval = UnityEngine.Random.Range(0.25f, 1.5f);
		// Alternating fullBars makes the highest visible bar blink, since it is hidden on every
		// other call.
		fullBars = !fullBars;

		Image thisImage = signalBars[3];
		switch (signalLevel) {
			case 3:
				thisImage = signalBars[3];
				SceneToolbox.SetActive(signalBars[0].gameObject, true);
				SceneToolbox.SetActive(signalBars[1].gameObject, true);
				SceneToolbox.SetActive(signalBars[2].gameObject, true);
				SceneToolbox.SetActive(signalBars[3].gameObject, true);
				break;
			case 2:
				thisImage = signalBars[2];
				SceneToolbox.SetActive(signalBars[0].gameObject, true);
				SceneToolbox.SetActive(signalBars[1].gameObject, true);
				SceneToolbox.SetActive(signalBars[2].gameObject, true);
				SceneToolbox.SetActive(signalBars[3].gameObject, false);
				break;
			case 1:
				thisImage = signalBars[1];
				SceneToolbox.SetActive(signalBars[0].gameObject, true);
				SceneToolbox.SetActive(signalBars[1].gameObject, true);
				SceneToolbox.SetActive(signalBars[2].gameObject, false);
				SceneToolbox.SetActive(signalBars[3].gameObject, false);
				break;
			case 0:
				thisImage = signalBars[0];
				SceneToolbox.SetActive(signalBars[0].gameObject, true);
				SceneToolbox.SetActive(signalBars[1].gameObject, false);
				SceneToolbox.SetActive(signalBars[2].gameObject, false);
				SceneToolbox.SetActive(signalBars[3].gameObject, false);
				break;
			// For an unknown level only bar 0 is toggled, and the other bars keep their previous
			// state.
			default:
				thisImage = signalBars[0];
				Debug.LogWarning("error with signal level: " + signalLevel);
				break;
		}
		if (fullBars) {
			SceneToolbox.SetActive(thisImage.gameObject, true);
		}
		else {
			SceneToolbox.SetActive(thisImage.gameObject, false);
		}
	}

	private void PhoneButtons(bool on) {
		keypadEntry = on;
		for (int i = 0; i < phoneButtons.Length; i++) {
			phoneButtons[i].GetComponent<UnityEngine.UI.Button>().interactable = on;
		}
	}

	public void Accept() {
		if (currentDigit > 0) {
			CheckIfWon();
		}
	}

	public void Cancel() {
		if (currentDigit > 0) {
			ResetNumber();
			FillPhoneScreen();
		}
	}

	public void NumberButton(int buttonNumber) {

		// Typing past the series length starts a fresh entry, so the new digit becomes the first
		// one again.
		if (currentDigit >= noOfDigits) {
			ResetNumber();
		}

		enteredNo += buttonNumber;
		enteredNumbers[currentDigit] = buttonNumber;
		currentDigit++;
		FillPhoneScreen();

		// Click sounds follow the keypad column: 1-4-7, then 2-5-8-0, then 3-6-9.
		switch (buttonNumber) {
			case 1:
			case 4:
			case 7:
				MasterAudio.PlaySoundAndForget("cell_button_01");
				break;
			case 0:
			case 2:
			case 5:
			case 8:
				MasterAudio.PlaySoundAndForget("cell_button_02");
				break;
			case 3:
			case 6:
			case 9:
				MasterAudio.PlaySoundAndForget("cell_button_03");
				break;
			default:
				Debug.LogWarning("Error with button number: " + buttonNumber);
				break;
		}
	}

	public void ResetNumber() {
		currentDigit = 0;
		for (int i = 0; i < enteredNumbers.Length; i++) {
			enteredNumbers[i] = 0;
		}
		enteredNo = string.Empty;
		phoneScreen.text = enteredNo;
		phoneScreen.color = Color.white;
	}

	private void FillPhoneScreen() {
		string screenText = string.Empty;
		// Boxes up to currentDigit show the typed digits and the rest are blanked; phoneScreen
		// itself is left empty while the boxes are in use.
		for (int i = 0; i < digits.Length; i++) {
			if (i < currentDigit) {
				digits[i].text = enteredNumbers[i] + "";
			}
			else {
				digits[i].text = string.Empty;
			}
		}
		phoneScreen.text = screenText;
		phoneScreen.color = Color.white;
	}

	private void CheckIfWon() {
		// Once an answer is checked, the cheat can no longer be bought for this round.
		SceneToolbox.SetActive(cheatButton.gameObject, false);
		bool AreAllEqual = true;
		for (int i = 0; i < enteredNumbers.Length; i++) {
			if (enteredNumbers[i] != desiredSeries[i]) {
				AreAllEqual = false;
			}
		}

		// The boxes are swapped for the result text, and the keypad stays locked until the next
		// Populate.
		SceneToolbox.SetActive(phoneScreen.gameObject, true);
		SceneToolbox.SetActive(boxesParent.gameObject, false);
		PhoneButtons(false);

		if (AreAllEqual) {
			phoneScreen.text = GameText.Hardcoded("CORRECT");
			phoneScreen.color = Color.green;
			phoneScreen.fontSharedMaterial = greenTitleMaterial;
			MasterAudio.PlaySound("phone_unlock_correct");
		}
		else {
			phoneScreen.text = GameText.Hardcoded("INCORRECT");
			phoneScreen.color = Color.red;
			phoneScreen.fontSharedMaterial = redTitleMaterial;
			MasterAudio.PlaySound("phone_unlock_wrong");
		}

		StartCoroutine(GameEnd(AreAllEqual));
		enteredNo = string.Empty;
	}

	private IEnumerator GameEnd(bool success) {
		// Each checked answer, right or wrong, uses up an attempt.
		attemptsRemaining--;
		yield return new WaitForSeconds(0.25f);

		// On failure with attempts left, the coroutine waits for the attempt bar's notification to
		// finish before refreshing the count.
		if (!success) {
			if (attemptsRemaining > 0) {
				attemptBar.DoTextNotification(GameText.Hardcoded(attemptsRemaining + " Attempts Remaining"), attemptsAllowed - attemptsRemaining, null, true);
				while (attemptBar.doingNotification) {
					yield return 0;
				}
			}
			RefreshRemainingMovesDisplay();
		}

		yield return new WaitForSeconds(0.25f);

		AnimationPlayer player = phoneAnim.GetComponent<AnimationPlayer>();
		player.playbackSpeed = 2;
		// Reverse playback at double speed slides the phone out before the result callback fires.
		player.Play(AnimationDirection.Reverse);

		yield return new WaitForSeconds(0.25f);

		if (onNumberEntered != null) {
			onNumberEntered(success);
		}

		// Deactivating the object also stops this component's coroutines, including the battery
		// drain that Populate restarts.
		SceneToolbox.SetActive(gameObject, false);

		yield return 0;
	}

	public void Cheat() {
		// On a successful purchase the phone closes without calling onNumberEntered, so the caller
		// learns of the skip only through onCheatUsed.
		if (Top.Instance.TryToMakePurchase(cheatCost, true)) {
			SceneToolbox.SetActive(gameObject, false);
			SceneToolbox.SetActive(cheatButton.gameObject, false);
			hasCheated = true;

			if (onCheatUsed != null) {
				onCheatUsed();
			}
		}
	}

	void UpdateBattery(int percent) {
		batteryLabel.text = percent.ToString() + "%";
		batteryFillSprite.fillAmount = percent / 100f;
	}

	IEnumerator UpdateBatteryLevelCoroutine() {
		// Drains at most 10 points, one per random wait of 20 to 60 seconds; for example, a
		// battery starting at 80 goes down to 70.
		while (batteryLevel > startBatteryLevel - 10) {
			yield return new WaitForSeconds(UnityEngine.Random.Range(20f, 60f));
			batteryLevel--;
			UpdateBattery(batteryLevel);
		}
	}
}
