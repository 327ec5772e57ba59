/*
 * Mirrors the bad-habits section for the good habit. It fills three text slots, greys each slot by
 * relationship tracking from GoodHabit onward, and turns on backing 0 when the comparison
 * character has the same habit and this character's habit is revealed. Populate must cache the
 * parent before any direct repaint.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

//------------------------------------------------------------------------

public class UIBioGoodHabits : MonoBehaviour
{
    //------------------------------------------------------------------------

    public TextMeshProUGUI[] ghTextArray;
    /// <summary>
    /// Only index 0 is ever reactivated after the reset loop.
    /// </summary>
    public Image[] ghBackingImage;
    
    private UIBio parentBio;
    
//------------------------------------------------------------------------
    
    public void Populate(Character character)
    {
        if(parentBio == null)
        {
            parentBio = GetComponentInParent<UIBio>();
        }
        
        // With no comparison character the backing stays off and all text uses the regular colour.
        UpdateComparisonUI(character, null, null);
    }
    
    //------------------------------------------------------------------------

	public void UpdateComparisonUI(Character character, Character otherCharacter, CharacterRelationship relationship)
	{
        // Make sure all backings are off
        for (int c = 0; c < ghBackingImage.Length; ++c)
        {
            SceneToolbox.SetActive(ghBackingImage[c].gameObject, false);
        }

        // Turn on the backing box for this character's item if the other has the same good habit
        if (otherCharacter != null
            && ToolBox.StringCompare(character.Personality.goodHabit, otherCharacter.Personality.goodHabit)
            && character.Personality.goodHabitRevealed)
        {
            SceneToolbox.SetActive(ghBackingImage[0].gameObject, true);
        }

        // Every slot shows the same localized good-habit key, or "???" until it is revealed. Slot
        // i reads tracking category GoodHabit + i; a missing or unrevealed entry greys the slot.
        for (int i = 0; i < 3; ++i)
        {
            ghTextArray[i].color = parentBio.regularTextColour;
            if (relationship != null)
            {
                CharacterInfoCategoryTracking category = relationship.GetInfoTracking(
                    (CharacterInfoCategory)((int)CharacterInfoCategory.GoodHabit + i));
                if ((category != null && !category.revealed) || category == null)
                {
                    ghTextArray[i].color = parentBio.comparisonNotRevealedTextColour;
                }
            }

            if (character.Personality.goodHabitRevealed)
            {
                ghTextArray[i].text = GameText.GetString(character.Personality.goodHabit);
            }
            else
            {
                ghTextArray[i].text = "???";
            }
        }
    }
}
