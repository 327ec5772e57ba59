/*
 * Fills the basics page with occupation, job stars, shift icon, birthday and star sign, horoscope
 * belief and vegetarian badge. UpdateComparisonUI colours five backings with the match colour
 * where a second character shares the value. Populate must run first because it caches the parent
 * bio, whose sprite collection and colours every other method reads.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

//------------------------------------------------------------------------

public class UIBioBasics : MonoBehaviour
{
    //------------------------------------------------------------------------

    public TextMeshProUGUI occupationText;
    /// <summary>
    /// Three star images show the success level; the VIP label stands in for a fourth step.
    /// </summary>
    public Image[] jobStarImageArray;
    public TextMeshProUGUI vipText;

    public Image jobShiftImage;
    public Image shiftBackingImage;
    public Image occupationBackingImage;

    public Image horoscopeBackingImage;
    public Image horoscopeImage;

    public Image horoscopeBeliefBackingImage;
    public Image horoscopeBeliefImage;

    public Image birthdayBackingImage;
    public TextMeshProUGUI birthdayText;
    /// <summary>
    /// The birthday backing uses the short width while the vegetarian badge is shown, and the
    /// regular width otherwise.
    /// </summary>
    public float birthdayBackingRegularWidth;
    public float birthdayBackingShortWidth;

    public Image vegetarianBackingImage;

    private UIBio parentBio;

    //------------------------------------------------------------------------

    public void Populate(Character character)
    {
        // The parent is cached first; every sprite and colour below comes from it.
        if (parentBio == null)
        {
            parentBio = GetComponentInParent<UIBio>();
        }

        // The text is built from keys. For example, month 3, day 14 and horoscope 11 give the
        // localized "#months3", then " 14 - ", then the localized "#horoscope11".
        birthdayText.text = GameText.GetString("#months" + character.birthdayMonth)
            + " " + character.birthdayDay + " - " + GameText.GetString("#horoscope" + character.horoscopeNumber);
        occupationText.text = GameText.GetString(character.Occupation.occupationKey);

        // Shift type
        switch (character.Occupation.shiftType)
        {
            case OccupationShiftType.Day:
                jobShiftImage.sprite = parentBio.commonUISpriteCollection.GetSpriteByName("shift_day_icon");
                break;

            case OccupationShiftType.Night:
                jobShiftImage.sprite = parentBio.commonUISpriteCollection.GetSpriteByName("shift_night_icon");
                break;

            case OccupationShiftType.Early:
                jobShiftImage.sprite = parentBio.commonUISpriteCollection.GetSpriteByName("shift_early_icon");
                break;

            case OccupationShiftType.Late:
                jobShiftImage.sprite = parentBio.commonUISpriteCollection.GetSpriteByName("shift_late_icon");
                break;

            case OccupationShiftType.Mixed:
                jobShiftImage.sprite = parentBio.commonUISpriteCollection.GetSpriteByName("shift_mixed_icon");
                break;
        }
        // A shift value with no case keeps the previous sprite, which is still resized here.
        jobShiftImage.SetNativeSize();

        FillJobStars(character);
        FillHoroscope(character);
        FillVegetarian(character);

        // Repainting with no comparison character resets all five backings to the regular colour.
        UpdateComparisonUI(character, null, null);
    }

    //------------------------------------------------------------------------

    private void FillJobStars(Character character)
    {
        // Star i is filled when i + 1 ≤ successLevel. For example, level 2 fills stars 1 and 2 and
        // leaves star 3 empty; level 0 leaves all three empty, and level 4 fills all three.
        for (int i = 0; i < 3; ++i)
        {
            if (i + 1 <= character.Occupation.successLevel)
            {
                jobStarImageArray[i].sprite = parentBio.commonUISpriteCollection.GetSpriteByName("star");
            }
            else
            {
                jobStarImageArray[i].sprite = parentBio.commonUISpriteCollection.GetSpriteByName("star_empty");
            }
        }

        // The VIP label appears only at exactly level 4.
        SceneToolbox.SetActive(vipText.gameObject, character.Occupation.successLevel == 4);
    }

    //------------------------------------------------------------------------

    private void FillHoroscope(Character character)
    {
        // Numbers 0 to 11 select a sign sprite. Any other number logs a warning and keeps the
        // previous sprite.
        switch (character.horoscopeNumber)
        {
            case 0:
                horoscopeImage.sprite = parentBio.commonUISpriteCollection.GetSpriteByName("Aries");
                break;
            case 1:
                horoscopeImage.sprite = parentBio.commonUISpriteCollection.GetSpriteByName("Taurus");
                break;
            case 2:
                horoscopeImage.sprite = parentBio.commonUISpriteCollection.GetSpriteByName("Gemini");
                break;
            case 3:
                horoscopeImage.sprite = parentBio.commonUISpriteCollection.GetSpriteByName("Cancer");
                break;
            case 4:
                horoscopeImage.sprite = parentBio.commonUISpriteCollection.GetSpriteByName("Leo");
                break;
            case 5:
                horoscopeImage.sprite = parentBio.commonUISpriteCollection.GetSpriteByName("Virgo");
                break;
            case 6:
                horoscopeImage.sprite = parentBio.commonUISpriteCollection.GetSpriteByName("Libra");
                break;
            case 7:
                horoscopeImage.sprite = parentBio.commonUISpriteCollection.GetSpriteByName("Scorpio");
                break;
            case 8:
                horoscopeImage.sprite = parentBio.commonUISpriteCollection.GetSpriteByName("Sagittarius");
                break;
            case 9:
                horoscopeImage.sprite = parentBio.commonUISpriteCollection.GetSpriteByName("Capricorn");
                break;
            case 10:
                horoscopeImage.sprite = parentBio.commonUISpriteCollection.GetSpriteByName("Aquarius");
                break;
            case 11:
                horoscopeImage.sprite = parentBio.commonUISpriteCollection.GetSpriteByName("Pisces");
                break;
            default:
                Debug.LogWarning("error with horoscope number");
                break;
        }
        
        horoscopeImage.SetNativeSize();

        // Each branch sets its own scale, so switching between accept, cancel and question never
        // keeps another icon's scale.
        if (character.Personality.horoscopeBeliefRevealed)
        {
            if (character.Personality.horoscopeBelief)
            {
                horoscopeBeliefImage.sprite = parentBio.commonUISpriteCollection.GetSpriteByName("accept");
                horoscopeBeliefImage.transform.localScale = new Vector3(0.5f, 0.5f);
            }
            else
            {
                horoscopeBeliefImage.sprite = parentBio.commonUISpriteCollection.GetSpriteByName("cancel");
                horoscopeBeliefImage.transform.localScale = new Vector3(0.45f, 0.45f);
            }
        }
        else
        {
            horoscopeBeliefImage.sprite = parentBio.commonUISpriteCollection.GetSpriteByName("Question");
            horoscopeBeliefImage.transform.localScale = new Vector3(0.55f, 0.55f);
        }
    }
    
    //------------------------------------------------------------------------

    private void FillVegetarian(Character character)
    {
        // Showing or hiding the badge also resizes the birthday backing, so the two must be set
        // together.
        if (character.Personality.isVegetarian)
        {
            SceneToolbox.SetActive(vegetarianBackingImage.rectTransform.gameObject, true);
            
            birthdayBackingImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, birthdayBackingShortWidth);
        }
        else
        {
            SceneToolbox.SetActive(vegetarianBackingImage.rectTransform.gameObject, false);
            
            birthdayBackingImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, birthdayBackingRegularWidth);
        }
    }

    //------------------------------------------------------------------------

	public void UpdateComparisonUI(Character character, Character otherCharacter, CharacterRelationship relationship)
	{
	    // Occupation keys are compared with ToolBox.StringCompare; the remaining checks compare
	    // values directly. Each backing falls back to the regular colour when there is no
	    // comparison character.
	    if (otherCharacter != null
            && ToolBox.StringCompare(character.Occupation.occupationKey, otherCharacter.Occupation.occupationKey))
        {
            occupationBackingImage.color = parentBio.backingMatchColour;
        }
        else
        {
            occupationBackingImage.color = parentBio.backingRegularColour;
        }

	    if (otherCharacter != null
            && character.Occupation.shiftType == otherCharacter.Occupation.shiftType)
        {
            shiftBackingImage.color = parentBio.backingMatchColour;
        }
        else
        {
            shiftBackingImage.color = parentBio.backingRegularColour;
        }

	    if (otherCharacter != null
            && character.horoscopeNumber == otherCharacter.horoscopeNumber)
        {
            horoscopeBackingImage.color = parentBio.backingMatchColour;
        }
        else
        {
            horoscopeBackingImage.color = parentBio.backingRegularColour;
        }

	    // Belief only counts as a match when both characters have revealed it, so two hidden
	    // beliefs never highlight.
	    if (otherCharacter != null
            && character.Personality.horoscopeBelief == otherCharacter.Personality.horoscopeBelief
            && character.Personality.horoscopeBeliefRevealed
            && otherCharacter.Personality.horoscopeBeliefRevealed)
        {
            horoscopeBeliefBackingImage.color = parentBio.backingMatchColour;
        }
        else
        {
            horoscopeBeliefBackingImage.color = parentBio.backingRegularColour;
        }

	    // Two non-vegetarians also count as equal, but this character's badge is hidden in that
	    // case, so the colour is not seen.
	    if (otherCharacter != null
            && character.Personality.isVegetarian == otherCharacter.Personality.isVegetarian)
        {
            vegetarianBackingImage.color = parentBio.backingMatchColour;
        }
        else
        {
            vegetarianBackingImage.color = parentBio.backingRegularColour;
        }
	}
}
