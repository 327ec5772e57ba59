/*
 * Shows five personality trait icons for a character. Each is a question mark until revealed, then
 * one of two sprites chosen by the trait's boolean. Two characters are compared with green or red
 * backings. Index 0–4 stands for active, control, intro, old and rom across iconImages,
 * backingImages, glowImages and personalityRevealed. Enter and Exit slide the set in or out, each
 * only once per change, guarded by isDisplayed. The pulse methods scale icons with LeanTween, and
 * StopTweens returns them to the resting scale.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPersonalityIcons : MonoBehaviour
{
	/// <summary>
	/// Resting icon scale; pulses grow from this to 1.0 or 1.1.
	/// </summary>
	private const float iconImageScale = 0.85f;

    // Note the order of the personality traits and the UIPersonalityIcons prefab images must match.
    public SpriteCollection uiSpriteCollection = null;
    public Image[] iconImages = null;
    public Image[] backingImages = null;
    public Image[] glowImages = null;

    public AnimationPlayer animationPlayer = null;

    /// <summary>
    /// Stops Enter or Exit from replaying a slide the set is already in.
    /// </summary>
    private bool isDisplayed = false;

    public void Enter()
    {
        if (!isDisplayed) {
            isDisplayed = true;
            SceneToolbox.SetActive(this.gameObject, true);
            // Stopping first keeps a half-played slide-out from continuing under the slide-in.
            animationPlayer.Stop();
            animationPlayer.Play("personalityIconsLocationSlideIn", AnimationDirection.Forward);
        }
    }

    public void Exit()
    {
        if (isDisplayed) {
            isDisplayed = false;
            animationPlayer.Stop();
            animationPlayer.Play("personalityIconsLocationSlideOut", AnimationDirection.Forward);
            // Exit leaves the object active; only the slide-out clip and the icon tweens are
            // handled here.
            StopTweens();
        }
    }
    public void Fill(Character character, bool forceShow)
	{
        // forceShow reveals every trait regardless of personalityRevealed. Example: revealed =
        // {true, false, …}, forceShow false → icon 0 shows active or relaxed, icon 1 shows the
        // question mark.
        var questionSprite = uiSpriteCollection.GetSpriteByName("Question");

        if (!character.Personality.personalityRevealed[0] && !forceShow) {
            iconImages[0].sprite = questionSprite;
        } else {
            if (character.Personality.pActive) {
                iconImages[0].sprite = uiSpriteCollection.GetSpriteByName("active");
            } else {
                iconImages[0].sprite = uiSpriteCollection.GetSpriteByName("relaxed");
            }
        }

        if (!character.Personality.personalityRevealed[1] && !forceShow) {
            iconImages[1].sprite = questionSprite;
        } else {
            if (character.Personality.pControl) {
                iconImages[1].sprite = uiSpriteCollection.GetSpriteByName("control");
            } else {
                iconImages[1].sprite = uiSpriteCollection.GetSpriteByName("free");
            }
        }

        if (!character.Personality.personalityRevealed[2] && !forceShow) {
            iconImages[2].sprite = questionSprite;
        } else {
            if (character.Personality.pIntro) {
                iconImages[2].sprite = uiSpriteCollection.GetSpriteByName("introvert");
            } else {
                iconImages[2].sprite = uiSpriteCollection.GetSpriteByName("extrovert");
            }
        }

        if (!character.Personality.personalityRevealed[3] && !forceShow) {
            iconImages[3].sprite = questionSprite;
        } else {
            if (character.Personality.pOld) {
                iconImages[3].sprite = uiSpriteCollection.GetSpriteByName("oldschool");
            } else {
                iconImages[3].sprite = uiSpriteCollection.GetSpriteByName("experimental");
            }
        }

        if (!character.Personality.personalityRevealed[4] && !forceShow) {
            iconImages[4].sprite = questionSprite;
        } else {
            if (character.Personality.pRom) {
                iconImages[4].sprite = uiSpriteCollection.GetSpriteByName("romantic");
            } else {
                iconImages[4].sprite = uiSpriteCollection.GetSpriteByName("spicy");
            }
        }

        for (int i = 0; i < iconImages.Length; i++) {
            // Resized after every sprite swap, since the question mark and trait sprites may
            // differ in size.
            iconImages[i].SetNativeSize();
        }
	}

    public void Reveal(Character character, int traitIndex)
    {
        // Refills with revealed traits only, then pulses the newly revealed icon.
        Fill(character, false);
        PlayRevealAnimation(traitIndex);
    }

    public void Compare(int indexToCompare, Character characterA, Character characterB)
    {
        // indexToCompare -1 compares all five traits; any other value shows only that trait's
        // backing and turns the rest off.
        UpdateBackingForComparison(indexToCompare, 0, characterA, characterB, characterA.Personality.pActive == characterB.Personality.pActive);
        UpdateBackingForComparison(indexToCompare, 1, characterA, characterB, characterA.Personality.pControl == characterB.Personality.pControl);
        UpdateBackingForComparison(indexToCompare, 2, characterA, characterB, characterA.Personality.pIntro == characterB.Personality.pIntro);
        UpdateBackingForComparison(indexToCompare, 3, characterA, characterB, characterA.Personality.pOld == characterB.Personality.pOld);
        UpdateBackingForComparison(indexToCompare, 4, characterA, characterB, characterA.Personality.pRom == characterB.Personality.pRom);
    }

    public void TurnOffBackings()
    {
        // Loops by backingImages length, so glowImages must be at least as long.
        for (int i = 0; i < backingImages.Length; i++) {
            SceneToolbox.SetActive(backingImages[i].gameObject, false);
            SceneToolbox.SetActive(glowImages[i].gameObject, false);
        }
    }

	public void QuickPulseIcon(int iconIndex)
    {
		var icon = iconImages[iconIndex];
		// Cancelling first keeps pulses from stacking; the scale resets to rest before the new
		// tween.
		LeanTween.cancel(icon.gameObject);
		icon.transform.localScale = new Vector3(iconImageScale, iconImageScale);
		// From 0.85 up to 1.1 in 0.25 s, ping-ponging for 6 repeats, then it stops.
		var tween = LeanTween.scale(icon.gameObject, new Vector3(1.1f, 1.1f), 0.25f);
		tween.setLoopPingPong();
        tween.setRepeat(6);
	}

	public void PulseIcon(int iconIndex)
    {
        var icon = iconImages[iconIndex];
        LeanTween.cancel(icon.gameObject);
        icon.transform.localScale = new Vector3(iconImageScale, iconImageScale);
        // From 0.85 to 1.0 and back every 0.5 s with no repeat limit, until StopTweens or another
        // pulse on this icon cancels it.
        var tween = LeanTween.scale(icon.gameObject, new Vector3(1f, 1f), 0.5f);
        tween.setLoopPingPong();
    }

	public void StopTweens()
    {
        for (int i = 0; i < iconImages.Length; i++) {
			LeanTween.cancel(iconImages[i].gameObject);
			iconImages[i].transform.localScale = new Vector3(iconImageScale, iconImageScale);
        }
	}

    public void HighlightSingleIcon(int iconIndex, bool usePositiveHighlightColor)
    {
        // Clears every backing first so only this icon stays highlighted.
        TurnOffBackings();

        SceneToolbox.SetActive(backingImages[iconIndex].gameObject, true);
        SceneToolbox.SetActive(glowImages[iconIndex].gameObject, true);
        if (usePositiveHighlightColor) {
            backingImages[iconIndex].color = Color.green;
        } else {
            backingImages[iconIndex].color = Color.red;
        }
    }

    private void UpdateBackingForComparison(int indexToCompare, int indexBeingChecked, Character characterA, Character characterB, bool matches)
    {
        // A backing appears only for the selected trait (or all, with -1) and only when both
        // characters have that trait revealed; otherwise it is hidden.
        if ((indexToCompare == indexBeingChecked || indexToCompare == -1) 
            && characterA.Personality.personalityRevealed[indexBeingChecked] 
            && characterB.Personality.personalityRevealed[indexBeingChecked])
        {
            SceneToolbox.SetActive(backingImages[indexBeingChecked].gameObject, true);
            SceneToolbox.SetActive(glowImages[indexBeingChecked].gameObject, true);
            if (matches) {
                backingImages[indexBeingChecked].color = Color.green;
            } else {
                backingImages[indexBeingChecked].color = Color.red;
            }
        } else {
            SceneToolbox.SetActive(backingImages[indexBeingChecked].gameObject, false);
            SceneToolbox.SetActive(glowImages[indexBeingChecked].gameObject, false);
        }
    }

    private void PlayRevealAnimation(int traitIndex)
    {
        var icon = iconImages[traitIndex];
        // Two ping-pong repeats toward 1.1 at 0.25 s per leg, starting from the icon's current
        // scale. Earlier tweens on the icon are not cancelled.
        var tween = LeanTween.scale(icon.gameObject, new Vector3(1.1f, 1.1f), 0.25f);
        tween.setRepeat(2);
        tween.setLoopPingPong();
    }
}
