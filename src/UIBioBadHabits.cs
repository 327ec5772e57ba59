/*
 * Shows a character's bad habit in three text slots, greying each slot whose matching relationship
 * tracking entry is missing or unrevealed, and highlighting the first backing when a comparison
 * character has the same revealed habit. Populate caches the parent bio and repaints with no
 * comparison. UpdateComparisonUI reads the parent's colours, so it needs Populate to have run
 * first.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

//------------------------------------------------------------------------

public class UIBioBadHabits : MonoBehaviour
{
    //------------------------------------------------------------------------

    public TextMeshProUGUI[] bhTextArray;
    /// <summary>
    /// Every backing is switched off on each repaint, but only index 0 is ever switched back on.
    /// The text array needs at least three entries.
    /// </summary>
    public Image[] bhBackingImage;
    
    private UIBio parentBio;
    
//------------------------------------------------------------------------
    
    public void Populate(Character character)
    {
        if(parentBio == null)
        {
            parentBio = GetComponentInParent<UIBio>();
        }
        
        // A null comparison character and relationship mean no backing is shown and every slot
        // uses the regular text colour.
        UpdateComparisonUI(character, null, null);
    }
    
    //------------------------------------------------------------------------
    
	public void UpdateComparisonUI(Character character, Character otherCharacter, CharacterRelationship relationship)
	{
	    // Make sure all backings are off
        for (int c = 0; c < bhBackingImage.Length; ++c)
        {
            SceneToolbox.SetActive(bhBackingImage[c].gameObject, false);
        }

        // Turn on the backing box for this character's item if the other has the same bad habit
        if (otherCharacter != null
            && ToolBox.StringCompare(character.Personality.badHabit, otherCharacter.Personality.badHabit)
            && character.Personality.badHabitRevealed)
        {
            // Only this character's reveal flag is checked; the other character's bad habit is
            // compared whether or not it has been revealed.
            SceneToolbox.SetActive(bhBackingImage[0].gameObject, true);
        }
        
	    // All three slots get the same text: the localized bad-habit key once revealed, otherwise
	    // "???". Slot i reads tracking category BadHabit + i, so the two enum values after
	    // BadHabit must exist.
	    for (int i = 0; i < 3; ++i)
        {
            bhTextArray[i].color = parentBio.regularTextColour;
            if (relationship != null)
            {
                CharacterInfoCategoryTracking category = relationship.GetInfoTracking(
                    (CharacterInfoCategory)((int) CharacterInfoCategory.BadHabit + i));
                // This reduces to "no tracking entry, or an entry not yet revealed"; either case
                // greys the slot.
                if ((category != null && !category.revealed) || category == null)
                {
                    bhTextArray[i].color = parentBio.comparisonNotRevealedTextColour;
                }
            }

            if (character.Personality.badHabitRevealed)
            {
                bhTextArray[i].text = GameText.GetString(character.Personality.badHabit);
            }
            else
            {
                bhTextArray[i].text = "???";
            }
        }
	}
}
