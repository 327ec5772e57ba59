/*
 * Shows a character's stereotype icon and name behind a paid reveal button until the stereotype is
 * revealed. Populate decides whether the button or the revealed panel is visible and, while the
 * stereotype is hidden, loads the current price. RevealButtonPressed spends that price, swaps the
 * views with a pop-in animation and records the reveal on the character.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIBioTypeReveal : MonoBehaviour
{
    public RectTransform revealedRT;
    public Button revealButton;
    public UIImage stereotypeIconImage;
    public TextMeshProUGUI stereotypeText;
    public TextMeshProUGUI costText;

    private Character character;
    /// <summary>
    /// The value 75 stays in effect only if Populate never reaches the unrevealed branch, which
    /// refreshes it from PriceHelper.
    /// </summary>
    private UInt32 cost = 75;
    
    // Methods
    /////////////////
    public void Populate(Character character)
    {
        this.character = character;

        if (character.Personality.outerTypeRevealed)
        {
            SceneToolbox.SetActive(revealButton.gameObject, false);
            SceneToolbox.SetActive(revealedRT.gameObject, true);
        }
        else
        {
            SceneToolbox.SetActive(revealButton.gameObject, true);
            SceneToolbox.SetActive(revealedRT.gameObject, false);

            cost = PriceHelper.GetPrice("#cost_reveal_stereotype");
            costText.text = cost.ToString();
        }

        // The icon and text are filled in both cases, so they are ready when the revealed panel
        // appears.
        SetStereotypeImage(character);
        // The key is "#stereo0" followed by the number; for example, type 3 gives "#stereo03".
        stereotypeText.text = GameText.GetString("#stereo0" + character.outerTypeNumber);
    }

    public void RevealButtonPressed()
    {
        // A failed purchase leaves everything unchanged, and the button stays available.
        if (Top.Instance.TryToMakePurchase(cost))
        {
            SceneToolbox.SetActive(revealButton.gameObject, false);
            SceneToolbox.SetActive(revealedRT.gameObject, true);
            PlayRevealedAnimation();

            character.Personality.outerTypeRevealed = true;
        }
    }

    private void PlayRevealedAnimation()
    {
        revealedRT.localScale = SceneToolbox.UIVec3Zero();
        // Scales from zero to full size over half a second; easeOutBack overshoots slightly before
        // settling.
        LTDescr tween = LeanTween.scale(revealedRT.gameObject, SceneToolbox.UIVec3One(), 0.5f);
        tween.setEase(LeanTweenType.easeOutBack);
    }
    
    private void SetStereotypeImage(Character character)
    {
        // Types outside 0 to 9 change no sprite, leaving whatever icon was shown before.
        switch (character.outerTypeNumber)
        {
            case 0:
                stereotypeIconImage.ChangeSprite("edgy_icon");
                break;
            case 1:
                stereotypeIconImage.ChangeSprite("vintage_icon");
                break;
            case 2:
                stereotypeIconImage.ChangeSprite("hippy_icon");
                break;
            case 3:
                stereotypeIconImage.ChangeSprite("chic_icon");
                break;
            case 4:
                stereotypeIconImage.ChangeSprite("arty_icon");
                break;
            case 5:
                stereotypeIconImage.ChangeSprite("practical_icon");
                break;
            case 6:
                stereotypeIconImage.ChangeSprite("sporty_icon");
                break;
            case 7:
                stereotypeIconImage.ChangeSprite("glam_icon");
                break;
            case 8:
                stereotypeIconImage.ChangeSprite("geeky_icon");
                break;
            case 9:
                stereotypeIconImage.ChangeSprite("hipster_icon");
                break;
        }
    }
}
