/*
 * Runs a shop screen where the player picks stereotypes from a grid of StereotypeShopItem buttons
 * and unlocks locked ones. Populate must run first. It clears the selection, sets up the kitty
 * message UI, and uses progression to decide whether an unlock is still owed. Pressing an item
 * calls SetSelectedItem. An already unlocked type is reported through onTypeSelected; a locked one
 * opens the buy screen. Confirming there records the unlock and starts UnlockSequence, which
 * animates the item and then reports it. An input cover blocks the screen from BuyButtonPressed
 * until ConfirmPurchase.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;
using System;

public class StereotypeShop : MonoBehaviour 
{
	public System.Action onTypePurchased;
	public System.Action<StereotypeShopItem> onTypeSelected;
	public System.Action onBuyButtonPressed;
	public TextMeshProUGUI infoText;
	public TextMeshProUGUI instructionText;
	public StereotypeShopItem[] shopItems;
	private StereotypeShopItem selectedItem;
	private KittyMessageUI kittyMessageUI;
	public GameObject backButton;
	public GameObject confirmButton;
	public Image outline;
	public Color outlineColor1;
	public Color outlineColor2;
	/// <summary>
	/// True while progression allows more unlocked stereotypes than are unlocked. It shows
	/// instruction text instead of info text and makes locked items clickable.
	/// </summary>
	private bool needToUnlock;
	private bool unlockType;
	
	public GameObject buyScreen;
	public Image buyBackground;
	public GameObject buyBubble;
	public StereotypeCompatibility buyCompatibility;
	public UIImage buyTypeIcon;
	public TextMeshProUGUI buyTypeText;

	public GameObject inputCover;

	public bool UnlockType
	{
		get {return unlockType;}
	}

	/// <summary>
	/// Call before showing the screen. A true unlockType hides the back button through
	/// UpdateButtonStates and makes the kitty prompt for a choice.
	/// </summary>
	public void Populate (bool unlockType)
    {
		this.unlockType = unlockType;
		selectedItem = null;
		UpdateInfoText();

		if(kittyMessageUI == null)
		{
			kittyMessageUI = KittyMessageUI.MakeDefault();
			kittyMessageUI.tapToContinue = false;
			kittyMessageUI.position = KittyMessageScreenPosition.Explicit;
			kittyMessageUI.explicitPosition = new Vector2(0, 206);
		}

		if(unlockType)
		{
			Top.Instance.Kitty.ShowTitle("#kittyUIChooseWebsite", kittyMessageUI, TopKittyMessage.MessageType.UI, true);
			Top.Instance.Kitty.SetScale(0.8f);
		}

		SceneToolbox.SetActive(outline.gameObject, false);
		// Cancelling first stops repeated Populate calls from stacking extra ping-pong tweens on
		// the outline.
		LeanTween.cancel(outline.gameObject);
		outline.color = outlineColor1;
		LeanTween.color(outline.GetComponent<RectTransform>(), outlineColor2, 0.5f).setLoopPingPong();

		Progression progression = GameWorld.GameState.player.progression;
		// For example, a cap of 3 with 2 unlocked gives true, so locked items become clickable; 3
		// of 3 gives false.
		needToUnlock = progression.maxUnlockableStereoTypes > progression.unlockedSterotypes.size;
		SceneToolbox.SetActive(infoText.gameObject, !needToUnlock);
		SceneToolbox.SetActive(instructionText.gameObject, needToUnlock);
		SceneToolbox.SetActive(buyScreen, false);
		SceneToolbox.SetActive(confirmButton, false);
		// No time is passed, so item visuals tween over zero seconds and appear in their state at
		// once.
		UpdateButtonStates();

		Top.Instance.kittyPauseButton.Show();

		SceneToolbox.SetActive(inputCover, false);
	}

	public void SetSelectedItem(StereotypeShopItem item)
	{
		selectedItem = item;
		UpdateButtonStates();

		// Stops a running UnlockSequence so its delayed steps cannot report or clear this new
		// selection.
		StopAllCoroutines();

		GameState gameState = GameWorld.GameState;
		if(!gameState.player.progression.IsStereotypeUnlocked(item.stereoType))
		{
			string tipKey;
			// Tip keys are one-based and two digits: stereotype value 0 gives #kittyTipType01, and
			// value 9 gives #kittyTipType10.
			tipKey = string.Format("#kittyTipType{0:00}", ((int)item.stereoType + 1));
			string vo = GetVOForType((int)item.stereoType);

			Top.Instance.Kitty.ShowMessage(vo, GameText.GetString(tipKey), "positive", kittyMessageUI);

			Top.Instance.Kitty.SetScale(0.9f);
			ShowBuyScreen();
		}
		else
		{
			if(onTypeSelected != null)
			{
				onTypeSelected(item);
			}
		}
	}

	public void ShowBuyScreen()
	{
		// Reads selectedItem, so SetSelectedItem must have set it. Sprite names are the lowercased
		// enum name plus _icon.
		buyTypeIcon.ChangeSprite(string.Format("{0}_icon", selectedItem.stereoType.ToString().ToLower()));
		// Name keys append the raw enum value, so value 3 gives #stereo03.
		buyTypeText.text = GameText.GetString("#stereo0" + (int) selectedItem.stereoType);
		buyCompatibility.Populate(selectedItem.stereoType);

		SceneToolbox.SetActive(buyScreen, true);
		buyBubble.transform.localScale = Vector3.zero;
		buyBackground.color = new Color(0, 0, 0, 0);
		LeanTween.alpha(buyBackground.rectTransform, 0.5f, 0.3f);
		LeanTween.scale(buyBubble, Vector3.one, 0.4f).setDelay(0.1f).setEase(LeanTweenType.easeOutBack);
	}

	public void HideBuyScreen()
	{
		LeanTween.alpha(buyBackground.rectTransform, 0.0f, 0.3f);
		// The screen is deactivated only when the shrink tween completes, so it stays visible
		// while animating out.
		LeanTween.scale(buyBubble, Vector3.zero, 0.3f).setEase(LeanTweenType.easeInBack).setOnComplete(()=>SceneToolbox.SetActive(buyScreen, false));

		if(unlockType)
		{
			Top.Instance.Kitty.ShowTitle(GameText.Hardcoded("Choose a website to advertise on!"), "positive", kittyMessageUI, true);
			Top.Instance.Kitty.SetScale(0.8f);
		}
	}

	public void OnConfirmPurchase()
	{
		Top.Instance.Kitty.Hide(true);
		HideBuyScreen();
		BuyButtonPressed();
	}

	public void OnCancelPurchase()
	{
		Top.Instance.Kitty.Hide(true);
		HideBuyScreen();
	}

	/// <summary>
	/// Button states and info text are refreshed before StereotypeUnlocked, so they still show the
	/// old state. UnlockSequence refreshes again afterwards to animate the newly unlocked item.
	/// </summary>
	public void BuyButtonPressed ()
	{
		Progression progression = GameWorld.GameState.player.progression;

		UpdateButtonStates();
		UpdateInfoText();
		Top.Instance.Kitty.Hide();

		progression.StereotypeUnlocked(selectedItem.stereoType);

		// Pending couples are discarded whenever a stereotype is unlocked.
		GameWorld.GameState.pendingCouples.Clear();

		// The cover stays up through the whole sequence until ConfirmPurchase lowers it.
		SceneToolbox.SetActive(inputCover, true);
		StartCoroutine(UnlockSequence());
	}

	/// <summary>
	/// This is the second step of a purchase. It runs after UnlockSequence swaps the back button
	/// for the confirm button, fires both listeners and releases the input cover.
	/// </summary>
	public void ConfirmPurchase()
	{
		if(onBuyButtonPressed != null)
			onBuyButtonPressed();
		if(onTypePurchased != null)
			onTypePurchased();

		SceneToolbox.SetActive(inputCover, false);
	}

	IEnumerator UnlockSequence()
	{
		yield return new WaitForSeconds(0.4f);
		// Progression now includes the new type, so its item tweens to the unlocked look over one
		// second.
		UpdateButtonStates(1);

		yield return new WaitForSeconds(0.75f);

		// Indexes shopItems by enum value, so the array must be ordered to match StereoType.
		shopItems[(int)selectedItem.stereoType].Flash();
		DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("gui_continue_default");

		yield return new WaitForSeconds(1.0f);

		if(onTypeSelected != null)
		{
			onTypeSelected(selectedItem);
		}

		// A later BuyButtonPressed needs a fresh SetSelectedItem after this.
		selectedItem = null;
		SceneToolbox.SetActive(backButton, false);
		SceneToolbox.SetActive(confirmButton, true);
		yield return 0;
	}

	/// <summary>
	/// time only affects unlocked items. Locked items use SetDefault's own 0.4 second tween and
	/// become clickable only while needToUnlock is true.
	/// </summary>
	private void UpdateButtonStates(float time = 0)
	{
		Progression progression = GameWorld.GameState.player.progression;
		for(int i = 0; i < shopItems.Length; i++)
		{
			if(progression.unlockedSterotypes.Contains(shopItems[i].stereoType))
			{
				shopItems[i].SetUnlocked(needToUnlock, time);
			}
			else
			{
				shopItems[i].SetDefault(needToUnlock);
			}
		}

		SceneToolbox.SetActive(backButton, !unlockType);
	}

	private void UpdateInfoText()
	{
		Progression progression = GameWorld.GameState.player.progression;

		// Only a count of exactly ten rewrites the text; any other count leaves the current text.
		if(progression.unlockedSterotypes.Count == 10)
		{
			infoText.text = GameText.Hardcoded("You are advertising to all types!");
		}
	}

	private IEnumerator HideKittyTimeout()
	{
		yield return new WaitForSeconds(3.5f);

		Top.Instance.Kitty.Hide(true);
	}
	
	private string GetVOForType(int stereotypeNumber)
	{
		VocalTools vocalTools = null;
		bool voiceOverOn = false;
		if(voiceOverOn)
		{
			if (vocalTools == null)
			{
				vocalTools = Top.Instance.sceneRoot.VocalTools;
			}

			string stereoTypeVO = string.Empty;
			switch(stereotypeNumber)
			{
				case 0:
				{
					stereoTypeVO = "kittyEdgyTypes";
					break;
				}
				case 1:
				{
					stereoTypeVO = "kittyVintageTypes";
					break;
				}					
				case 2:
				{
					stereoTypeVO = "kittyHippyTypes";
					break;
				}
				case 3:
				{
					stereoTypeVO = "kittyChicTypes";
					break;
				}
				case 4:
				{
					stereoTypeVO = "kittyArtyTypes";
					break;
				}
				case 5:
				{
					stereoTypeVO = "kittyPracticalTypes";
					break;
				}
				case 6:
				{
					stereoTypeVO = "kittySportyTypes";
					break;
				}
				case 7:
				{
					stereoTypeVO = "kittyGlamTypes";
					break;
				}
				case 8:
				{
					stereoTypeVO = "kittyGeekyTypes";
					break;
				}
				case 9:
				{
					stereoTypeVO = "kittyHipsterTypes";
					break;
				}
			}

			return stereoTypeVO;
		}
		return string.Empty;
	}
}
