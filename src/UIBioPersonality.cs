/*
 * Shows five two-sided personality traits as icons and, when comparing against another character,
 * highlights shared traits and dims the ones the relationship has not yet uncovered. Populate
 * caches the parent UIBio and picks each icon's sprite from the character's own reveal flags. It
 * then calls UpdateComparisonUI with no partner, which clears the highlights and restores full
 * colour. Two separate reveal notions are used: personalityRevealed on the character chooses
 * between the trait sprite and a question mark, while the relationship's info tracking only
 * controls icon opacity.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBioPersonality : MonoBehaviour
{
    /// <summary>
    /// Icons, backings and personalityRevealed slots 0 to 4 line up in the same order:
    /// active/relaxed, control/free, intro/extro, old/new, romantic/spicy.
    /// </summary>
    public Image activeRelaxedImage;
    public Image controlCarefreeImage;
    public Image introExtraImage;
    public Image oldNewImage;
    public Image romSpicyImage;

    public Image backingImageAR;
    public Image backingImageCC;
    public Image backingImageIE;
    public Image backingImageON;
    public Image backingImageRS;

    private UIBio parentBio;

    public Button ARButton;
    public Button CCButton;
    public Button IEButton;
    public Button ONButton;
    public Button RSButton;

    /// <summary>
    /// Image colour tints the sprite, so white at 0.25 alpha keeps the icon's own colours but draws
    /// it at a quarter of its opacity.
    /// </summary>
    Color fadedOutIconColor = new Color(1.0f, 1.0f, 1.0f, 0.25f);

    //-------------------------------------
    public void Populate(Character character)
    {
        if (parentBio == null)
        {
            parentBio = GetComponentInParent<UIBio>();
        }

        // Sprites are chosen before comparison state is reset. parentBio must already be set,
        // because its sprite collection supplies every sprite.
        FillPersonality(character);

        UpdateComparisonUI(character, null, null);
    }

    private void FillPersonality(Character character)
    {
        // Setting up Personality (Icons)
        if (character.Personality.personalityRevealed[0])
        {
            if (character.Personality.pActive)
            {
                activeRelaxedImage.sprite = parentBio.commonUISpriteCollection.GetSpriteByName("active");
            }
            else
            {
                activeRelaxedImage.sprite = parentBio.commonUISpriteCollection.GetSpriteByName("relaxed");
            }
        }
        else
        {
            activeRelaxedImage.sprite = parentBio.commonUISpriteCollection.GetSpriteByName("Question");
        }
        
        if (character.Personality.personalityRevealed[1])
        {
            if (character.Personality.pControl)
            {
                controlCarefreeImage.sprite = parentBio.commonUISpriteCollection.GetSpriteByName("control");
            }
            else
            {
                controlCarefreeImage.sprite = parentBio.commonUISpriteCollection.GetSpriteByName("free");
            }
        }
        else
        {
            controlCarefreeImage.sprite = parentBio.commonUISpriteCollection.GetSpriteByName("Question");
        }

        if (character.Personality.personalityRevealed[2])
        {
            if (character.Personality.pIntro)
            {
                introExtraImage.sprite = parentBio.commonUISpriteCollection.GetSpriteByName("introvert");
            }
            else
            {
                introExtraImage.sprite = parentBio.commonUISpriteCollection.GetSpriteByName("extrovert");
            }
        }
        else
        {
            introExtraImage.sprite = parentBio.commonUISpriteCollection.GetSpriteByName("Question");
        }        

        if (character.Personality.personalityRevealed[3])
        {
            if (character.Personality.pOld)
            {
                oldNewImage.sprite = parentBio.commonUISpriteCollection.GetSpriteByName("oldschool");
            }
            else
            {
                oldNewImage.sprite = parentBio.commonUISpriteCollection.GetSpriteByName("experimental");
            }
        }
        else
        {
            oldNewImage.sprite = parentBio.commonUISpriteCollection.GetSpriteByName("Question");
        }

        if (character.Personality.personalityRevealed[4])
        {
            if (character.Personality.pRom)
            {
                romSpicyImage.sprite = parentBio.commonUISpriteCollection.GetSpriteByName("romantic");
            }
            else
            {
                romSpicyImage.sprite = parentBio.commonUISpriteCollection.GetSpriteByName("spicy");
            }
        }
        else
        {
            romSpicyImage.sprite = parentBio.commonUISpriteCollection.GetSpriteByName("Question");
        }

        // Sprites can differ in size, so each image is resized to its new sprite's native
        // dimensions after every swap.
        activeRelaxedImage.SetNativeSize();
        controlCarefreeImage.SetNativeSize();
        introExtraImage.SetNativeSize();
        oldNewImage.SetNativeSize();
        romSpicyImage.SetNativeSize();
    }

    public void UpdateComparisonUI(Character character, Character otherCharacter, CharacterRelationship relationship)
    {        
        // -------------------------------
        // COMPARISON MODE IS ACTIVE
        // -------------------------------
        if (relationship!=null && otherCharacter!=null)
        {
            // A backing lights only when both characters hold the same value for the trait and
            // both have it revealed. Two hidden traits therefore never count as a match, even if
            // their values agree.
            SceneToolbox.SetActive(backingImageAR.gameObject, (character.Personality.pActive == otherCharacter.Personality.pActive && character.Personality.personalityRevealed[0] == true && otherCharacter.Personality.personalityRevealed[0] == true));
            SceneToolbox.SetActive(backingImageCC.gameObject, (character.Personality.pControl == otherCharacter.Personality.pControl && character.Personality.personalityRevealed[1] == true && otherCharacter.Personality.personalityRevealed[1] == true));
            SceneToolbox.SetActive(backingImageIE.gameObject, (character.Personality.pIntro == otherCharacter.Personality.pIntro && character.Personality.personalityRevealed[2] == true && otherCharacter.Personality.personalityRevealed[2] == true));
            SceneToolbox.SetActive(backingImageON.gameObject, (character.Personality.pOld == otherCharacter.Personality.pOld && character.Personality.personalityRevealed[3] == true && otherCharacter.Personality.personalityRevealed[3] == true));
            SceneToolbox.SetActive(backingImageRS.gameObject, (character.Personality.pRom == otherCharacter.Personality.pRom && character.Personality.personalityRevealed[4] == true && otherCharacter.Personality.personalityRevealed[4] == true));

            // Opacity comes from the relationship's tracking for each category, independently of
            // the backing highlights above.
            UpdateIconBasedOnCharacterInfoRevealed(relationship, CharacterInfoCategory.PersonalityActiveRelaxed, activeRelaxedImage);
            UpdateIconBasedOnCharacterInfoRevealed(relationship, CharacterInfoCategory.PersonalityMethodicalCarefree, controlCarefreeImage);
            UpdateIconBasedOnCharacterInfoRevealed(relationship, CharacterInfoCategory.PersonalityExtrovertIntrovert, introExtraImage);
            UpdateIconBasedOnCharacterInfoRevealed(relationship, CharacterInfoCategory.PersonalityTraditionalExperimental, oldNewImage);
            UpdateIconBasedOnCharacterInfoRevealed(relationship, CharacterInfoCategory.PersonalityRomanticSpicy, romSpicyImage);
        }

        // -------------------------------
        // COMPARISON MODE IS NOT ACTIVE
        // -------------------------------
        else
        {
            SceneToolbox.SetActive(backingImageAR.gameObject, false);
            SceneToolbox.SetActive(backingImageCC.gameObject, false);
            SceneToolbox.SetActive(backingImageIE.gameObject, false);
            SceneToolbox.SetActive(backingImageON.gameObject, false);
            SceneToolbox.SetActive(backingImageRS.gameObject, false);

            // White clears any fading left over from a previous comparison.
            activeRelaxedImage.color = Color.white;
            controlCarefreeImage.color = Color.white;
            introExtraImage.color = Color.white;
            oldNewImage.color = Color.white;
            romSpicyImage.color = Color.white;
        }
    }

    /// <summary>
    /// Dims the icon unless the relationship holds tracking for the category with revealed set; a
    /// missing entry is treated as not revealed.
    /// </summary>
    private void UpdateIconBasedOnCharacterInfoRevealed(CharacterRelationship relationship, CharacterInfoCategory category, Image icon)
    {
        CharacterInfoCategoryTracking tracking = relationship.GetInfoTracking(category);
        if(tracking != null && tracking.revealed == false || tracking == null)
        { 
            icon.color = fadedOutIconColor;
        }
        else
        {
            icon.color = Color.white;
        }
    }
}
