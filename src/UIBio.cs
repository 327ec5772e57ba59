/*
 * Fills a character bio panel and routes the player's taps on its icons to short pop-ups. Populate
 * caches the character and display name, sets the gender, sexuality and character-type badges,
 * then hands the character to six section components. Those sections find this component with
 * GetComponentInParent and read its sprite collection and colours, so the fields below are shared
 * state for them. ShowPage shows one of five pages. UpdateComparisonUI passes a second character
 * and its relationship to those five pages. The click handlers read the character stored by
 * Populate, so Populate must run before any of them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;

//------------------------------------------------------------------------

public class UIBio : MonoBehaviour
{
    //------------------------------------------------------------------------

    public SpriteCollection commonUISpriteCollection;
    /// <summary>
    /// Populate is called on all six section components; only the first five are toggled by
    /// ShowPage and repainted by UpdateComparisonUI.
    /// </summary>
    public UIBioBasics bioBasics;
    public UIBioLikes bioLikes;
    public UIBioPersonality bioPersonality;
    public UIBioGuiltyPleasures bioGuiltyPleasures;
    public UIBioHabits bioHabits;
    public UIBioTypeReveal bioTypeReveal;

    public TextMeshProUGUI characterNameText;
    public Image genderImage;
    public Image sexualityImage;
    public Image characterTypeImage;
    public RawImage friendProfileRawImage;

    /// <summary>
    /// The section components read these colours: text colour for a revealed or unrevealed item,
    /// and backing colour for a regular or matching item.
    /// </summary>
    public Color regularTextColour;
    public Color comparisonNotRevealedTextColour;
    public Color backingRegularColour;
    public Color backingMatchColour;
    
    /// <summary>
    /// The group's alpha is the pop-up's only visibility control. Populate and ShowPage set it to
    /// 0, and ShowPopUp sets it to 1 and then tweens it back to 0.
    /// </summary>
    public CanvasGroup popUpGroup;
    public TextMeshProUGUI popUpText;

    /// <summary>
    /// The display name is cached so UpdateCharacterName can rebuild the label, with or without a
    /// suffix, without touching the character again.
    /// </summary>
    private string nameStr;
    private Character character;

//------------------------------------------------------------------------

    public void Populate(Character character)
    {
        // Name & gender
        nameStr = character.GetDisplayName();
        // A null suffix writes the bare cached name.
        UpdateCharacterName(null);
        // A genderNumber of 0 gets the male sprite; any other value gets the female sprite.
        if (character.genderNumber == 0)
        {
            genderImage.sprite = commonUISpriteCollection.GetSpriteByName("male");
        }
        else
        {
            genderImage.sprite = commonUISpriteCollection.GetSpriteByName("female");
        }

        // Sexuality
        LikesGender likesGender = character.GetLikesGender();
        // Men maps to the male icon and Women to the female icon; any other LikesGender value
        // falls through to the both-genders icon.
        if (likesGender == LikesGender.Men)
        {
            sexualityImage.sprite = commonUISpriteCollection.GetSpriteByName("male");
        }
        else if (likesGender == LikesGender.Women)
        {
            sexualityImage.sprite = commonUISpriteCollection.GetSpriteByName("female");
        }
        else
        {
            sexualityImage.sprite = commonUISpriteCollection.GetSpriteByName("both_gender");
        }

        // Character type
        this.character = character;
        // Both badges are hidden first, so a panel reused for a new character drops the old badge.
        // At most one case turns a badge back on, and a Generated character shows neither.
        SceneToolbox.SetActive(characterTypeImage.gameObject, false);
        SceneToolbox.SetActive(friendProfileRawImage.transform.parent.gameObject, false);
        if (character.characterType != CharacterType.Generated)
        {
            switch (character.characterType)
            {
                case CharacterType.MatchmakerImport:
                    SceneToolbox.SetActive(characterTypeImage.gameObject, true);
                    characterTypeImage.sprite = commonUISpriteCollection.GetSpriteByName("imported_globe_m");
                    break;

                case CharacterType.Online:
                    SceneToolbox.SetActive(characterTypeImage.gameObject, true);
                    characterTypeImage.sprite = commonUISpriteCollection.GetSpriteByName("imported_globe");
                    break;

                case CharacterType.OnlineFriend:
                    SceneToolbox.SetActive(friendProfileRawImage.transform.parent.gameObject, true);
                    SetupOnlineFriendPicture();
                    break;
            }
            // This runs for every non-generated type, including OnlineFriend, where the type image
            // stays hidden.
            characterTypeImage.SetNativeSize();
        }

        // Populate each section
        bioBasics.Populate(character);
        bioLikes.Populate(character);
        bioPersonality.Populate(character);
        bioGuiltyPleasures.Populate(character);
        bioHabits.Populate(character);
        bioTypeReveal.Populate(character);
        // Hides any pop-up still fading from the previous character.
        popUpGroup.alpha = 0.0f;
    }

    //------------------------------------------------------------------------

    public void ShowPage(int tabIndex)
    {
        // The pop-up and all five pages are hidden and the name is reset before one page is
        // enabled. Index 3 is habits and 4 is guilty pleasures, which differs from the field
        // order. Any index outside 0 to 4 leaves every page hidden.
        popUpGroup.alpha = 0.0f;
        HideAllBioPages();
        UpdateCharacterName(null);

        switch (tabIndex)
        {
            case 0:
                SceneToolbox.SetActive(bioBasics.gameObject, true);
                break;

            case 1:
                SceneToolbox.SetActive(bioLikes.gameObject, true);
                break;

            case 2:
                SceneToolbox.SetActive(bioPersonality.gameObject, true);
                break;

            case 3:
                SceneToolbox.SetActive(bioHabits.gameObject, true);
                break;

            case 4:
                SceneToolbox.SetActive(bioGuiltyPleasures.gameObject, true);
                break;
        }
    }

    //------------------------------------------------------------------------

    public void UpdateComparisonUI(Character character, Character otherCharacter)
    {
        // The relationship is looked up from the other character's side, using this character's
        // ID. With no other character it stays null, and the sections then keep every item in the
        // regular text colour.
        CharacterRelationship relationship = null;
        if (otherCharacter != null)
        {
            relationship = otherCharacter.Relationships.GetRelationshipWithCharacter(character.GetCharacterID());
        }

        // All five comparable sections get the same three arguments; the type-reveal section is
        // not refreshed here.
        bioBasics.UpdateComparisonUI(character, otherCharacter, relationship);
        bioLikes.UpdateComparisonUI(character, otherCharacter, relationship);
        bioPersonality.UpdateComparisonUI(character, otherCharacter, relationship);
        bioGuiltyPleasures.UpdateComparisonUI(character, otherCharacter, relationship);
        bioHabits.UpdateComparisonUI(character, otherCharacter, relationship);
    }
    
    //------------------------------------------------------------------------
	
	private void UpdateCharacterName(string appendStr)
	{
	    // A null or empty suffix writes just the cached name; otherwise the suffix is appended
	    // directly with no separator.
	    if (String.IsNullOrEmpty(appendStr))
        {
            characterNameText.text = nameStr;
        }
        else
        {
            characterNameText.text = nameStr + appendStr;
        }
	}
    
    //------------------------------------------------------------------------
    //------------------------------------------------------------------------

    public void EyeColourPreferenceClicked()
    {
        // Row eyeColourPreference, column 0 of the eye-colour asset table for this character gives
        // the colour name substituted for "@eyeColour". The preference must therefore be a valid
        // row index in that table.
        string text = GameText.GetString("#bioPopUpEye");
        SpreadsheetTable table = CharacterAppearance.GetSpreadsheetTableForCharacterAssets(
            AssetCategory.EyeColor, character);
        string eyeColourStr = table.arrayData[character.Personality.eyeColourPreference][0];
        text = text.Replace("@eyeColour", eyeColourStr);
        ShowPopUp(bioLikes.eyePreferenceImage, text);
    }

    //------------------------------------------------------------------------

    public void HairColourPreferenceClicked()
    {
        // Same lookup as the eye-colour handler, using the hair-colour table, the
        // hairColourPreference row and the "@hairColour" placeholder.
        string text = GameText.GetString("#bioPopUpHair");
        SpreadsheetTable table = CharacterAppearance.GetSpreadsheetTableForCharacterAssets(
            AssetCategory.HairColor, character);
        string hairColourStr = table.arrayData[character.Personality.hairColourPreference][0];
        text = text.Replace("@hairColour", hairColourStr);
        ShowPopUp(bioLikes.hairPreferenceImage, text);
    }

    //------------------------------------------------------------------------

    public void ShiftButtonClicked()
    {
        // Each shift enum value maps to a lowercase word inserted as-is into the localized
        // template. Any value without a case leaves the placeholder replaced by an empty string.
        string text = string.Empty;
        switch (character.Occupation.shiftType)
        {
            case OccupationShiftType.Day:
                text = "day";
                break;
            case OccupationShiftType.Early:
                text = "early";
                break;
            case OccupationShiftType.Late:
                text = "late";
                break;
            case OccupationShiftType.Mixed:
                text = "mixed";
                break;
            case OccupationShiftType.Night:
                text = "night";
                break;
        }

        text = GameText.GetString("#bioPopUpShift").Replace("@shiftType", text);
        ShowPopUp(bioBasics.jobShiftImage, text);
    }

    //------------------------------------------------------------------------

    public void VegetarianButtonClicked()
    {
        // The pop-up is anchored to the Image on the backing's first child, so the vegetarian
        // backing must have a child carrying an Image.
        ShowPopUp(bioBasics.vegetarianBackingImage.transform.GetChild(0).GetComponent<Image>(), GameText.GetString("#bioPopUpVegetarian"));
    }

    //------------------------------------------------------------------------

    public void HoroscopeBeliefButtonClicked()
    {
        // The unrevealed text is shown whatever the belief value is; the yes or no text only
        // appears once the belief is revealed.
        if (character.Personality.horoscopeBeliefRevealed)
        {
            if (character.Personality.horoscopeBelief)
            {
                ShowPopUp(bioBasics.horoscopeBeliefImage, GameText.GetString("#bioPopUpHoroscopeBeliefYes"));
            }
            else
            {
                ShowPopUp(bioBasics.horoscopeBeliefImage, GameText.GetString("#bioPopUpHoroscopeBeliefNo"));
            }
        }
        else
        {
            ShowPopUp(bioBasics.horoscopeBeliefImage, GameText.GetString("#bioPopUpHoroscopeBeliefUnrevealed"));
        }
    }

    //------------------------------------------------------------------------

    public void PersonalityARButtonClicked()
    {
        // The unrevealed text is the default. Slot 0 of personalityRevealed controls this axis:
        // once it is revealed, pActive picks #perscat01 when true and #perscat02 when false. The
        // five personality handlers use slots 0 to 4 with the key pairs 01/02 through 09/10.
        string text = GameText.GetString("#bioPopUpPersonalityUnrevealed");

        if (character.Personality.personalityRevealed[0])
        {
            if (character.Personality.pActive == true)
            {
                text = GameText.GetString("#perscat01");
            }
            else
            {
                text = GameText.GetString("#perscat02");
            }
        }

        ShowPopUp(bioPersonality.activeRelaxedImage, text);
    }

    //------------------------------------------------------------------------

    public void PersonalityCFButtonClicked()
    {
        // Slot 1 controls this axis; pControl picks #perscat03 or #perscat04.
        string text = GameText.GetString("#bioPopUpPersonalityUnrevealed");

        if (character.Personality.personalityRevealed[1])
        {
            if (character.Personality.pControl == true)
            {
                text = GameText.GetString("#perscat03");
            }
            else
            {
                text = GameText.GetString("#perscat04");
            }
        }

        ShowPopUp(bioPersonality.controlCarefreeImage, text);
    }

    //------------------------------------------------------------------------

    public void PersonalityIEButtonClicked()
    {
        // Slot 2 controls this axis; pIntro picks #perscat05 or #perscat06.
        string text = GameText.GetString("#bioPopUpPersonalityUnrevealed");

        if (character.Personality.personalityRevealed[2])
        {
            if (character.Personality.pIntro == true)
            {
                text = GameText.GetString("#perscat05");
            }
            else
            {
                text = GameText.GetString("#perscat06");
            }
        }

        ShowPopUp(bioPersonality.introExtraImage, text);
    }

    //------------------------------------------------------------------------

    public void PersonalityONButtonClicked()
    {
        // Slot 3 controls this axis; pOld picks #perscat07 or #perscat08.
        string text = GameText.GetString("#bioPopUpPersonalityUnrevealed");

        if (character.Personality.personalityRevealed[3])
        {
            if (character.Personality.pOld == true)
            {
                text = GameText.GetString("#perscat07");
            }
            else
            {
                text = GameText.GetString("#perscat08");
            }
        }

        ShowPopUp(bioPersonality.oldNewImage, text);
    }

    //------------------------------------------------------------------------

    public void PersonalityRSButtonClicked()
    {
        // Slot 4 controls this axis; pRom picks #perscat09 or #perscat10.
        string text = GameText.GetString("#bioPopUpPersonalityUnrevealed");

        if (character.Personality.personalityRevealed[4])
        {
            if (character.Personality.pRom == true)
            {
                text = GameText.GetString("#perscat09");
            }
            else
            {
                text = GameText.GetString("#perscat10");
            }
        }

        ShowPopUp(bioPersonality.romSpicyImage, text);
    }

    //------------------------------------------------------------------------
    //------------------------------------------------------------------------

    private void ShowPopUp(Image image, string text)
    {
        // The pop-up sits above the image's position by half the image's rect height converted to
        // world units. For example, a height of 80 at a lossy Y scale of 0.5 gives an offset of 80
        // × 0.5 × 0.5 = 20.
        popUpGroup.transform.position = new Vector3(
            0.0f,
            image.rectTransform.rect.height * 0.5f * image.transform.lossyScale.y,
            0.0f) + image.transform.position;
        // Any running fade on the group is cancelled before the new one starts; otherwise a fade
        // from an earlier tap could hide this pop-up early. The pop-up stays fully visible for 1.5
        // s and then fades over 0.5 s, about 2 s in total.
        popUpGroup.alpha = 1.0f;
        LeanTween.cancel(popUpGroup.gameObject);
        LeanTween.alphaCanvas(popUpGroup, 0.0f, 0.5f).setDelay(1.5f);

        // "[nl]" markers in the localized strings become line breaks. ForceMeshUpdate rebuilds the
        // text mesh right away instead of waiting for the next layout pass.
        popUpText.text = text.Replace("[nl]", "\n");
        popUpText.ForceMeshUpdate();
    }

    //------------------------------------------------------------------------
    //------------------------------------------------------------------------

    private void HideAllBioPages()
    {
        // Only the five tabbed pages are hidden here; the type-reveal section is left as it is.
        SceneToolbox.SetActive(bioBasics.gameObject, false);
        SceneToolbox.SetActive(bioLikes.gameObject, false);
        SceneToolbox.SetActive(bioPersonality.gameObject, false);
        SceneToolbox.SetActive(bioGuiltyPleasures.gameObject, false);
        SceneToolbox.SetActive(bioHabits.gameObject, false);
    }

    //------------------------------------------------------------------------
	
	private void SetupOnlineFriendPicture()
	{
        // With no Top instance, nothing changes and the raw image keeps whatever texture it
        // already had.
        if (Top.Instance != null)
        {
            string onlinePlatformID = string.Empty;
            // The first search matches this character's ID against the online-player mapping in
            // the game state; the first matching entry supplies the platform ID.
            foreach (KeyValuePair<string, OnlinePlayerGameWorldData> pair in GameWorld.GameState.onlinePlayerToCharacterDict)
            {
                if (character.GetCharacterID() == pair.Value.characterID)
                {
                    onlinePlatformID = pair.Value.onlinePlatformID;
                    break;
                }
            }

            if (!string.IsNullOrEmpty(onlinePlatformID))
            {
                // With a platform ID found, the picture is loaded through the online service for
                // that ID.
                friendProfileRawImage.texture = Top.Instance.Online.LoadPictureForPlatformID(onlinePlatformID);
            }
            else
            {
                //Check for 'my' picture
                friendProfileRawImage.texture = null;
                // The second search matches the current online player list by avatar reference,
                // not by ID.
                BetterList<OnlinePlayer> playerList = Top.Instance.Online.GetCurrentPlayerList();
                for (int i = 0; i < playerList.Count; ++i)
                {
                    if (playerList[i].avatarCharacter == character)
                    {
                        friendProfileRawImage.texture = playerList[i].pictureTexture;
                        break;
                    }
                }

                // Falls back to the placeholder texture when no player matched; the texture is
                // cleared before the search, so only a matched player's picture skips this fallback.
                if (friendProfileRawImage.texture == null)
                {
                    friendProfileRawImage.texture = Top.Instance.Online.noOnlinePictureTexture;
                }
            }
        }
	}
}
