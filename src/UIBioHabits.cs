/*
 * Shows the good habit in slot 0 and the bad habit in slot 1, greying a slot until this character
 * has revealed it. One backing highlights the habit in effect. Populate caches the parent bio
 * before repainting, because the repaint reads its colours.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

//------------------------------------------------------------------------

public class UIBioHabits : MonoBehaviour
{
    //------------------------------------------------------------------------

    public TextMeshProUGUI[] hTextArray;
    public Image[] hBackingImage;
    
    private UIBio parentBio;
    
//------------------------------------------------------------------------
    
    public void Populate(Character character)
    {
        if(parentBio == null)
        {
            parentBio = GetComponentInParent<UIBio>();
        }
        
        UpdateComparisonUI(character, null, null);
    }
    
    //------------------------------------------------------------------------
    
	public void UpdateComparisonUI(Character character, Character otherCharacter, CharacterRelationship relationship)
	{
	    // Make sure all backings are off
        for (int c = 0; c < hBackingImage.Length; ++c)
        {
            SceneToolbox.SetActive(hBackingImage[c].gameObject, false);
        }

        // Backing 1 lights only when useBadHabit is set and the bad habit is revealed; otherwise
        // backing 0 lights if either habit is revealed. For example, with useBadHabit true and
        // only the good habit revealed, backing 0 lights. With neither revealed, no backing
        // lights.
        if (character.Personality.badHabitRevealed || character.Personality.goodHabitRevealed)
	    {
	        if (character.Personality.useBadHabit && character.Personality.badHabitRevealed)
	        {
	            SceneToolbox.SetActive(hBackingImage[1].gameObject, true);
	        }
	        else
	        {
	            SceneToolbox.SetActive(hBackingImage[0].gameObject, true);
	        }
	    }

	    // Slot colour follows the character's own reveal flag for that slot rather than
	    // relationship tracking: slot 0 uses goodHabitRevealed and slot 1 uses badHabitRevealed.
	    for (int i = 0; i < 2; ++i)
        {
            bool infoRevealed = character.Personality.goodHabitRevealed;
            if (i == 1)
            {
                infoRevealed = character.Personality.badHabitRevealed;
            }
            
            hTextArray[i].color = parentBio.regularTextColour;
            if (!infoRevealed)
            {
                hTextArray[i].color = parentBio.comparisonNotRevealedTextColour;
            }

            if (i == 0 && character.Personality.goodHabitRevealed)
            {
                hTextArray[i].text = GameText.GetString(character.Personality.goodHabit);
            }
            else if (i == 1 && character.Personality.badHabitRevealed)
            {
                hTextArray[i].text = GameText.GetString(character.Personality.badHabit);
            }
            else
            {
                hTextArray[i].text = "???";
            }
        }
	}
}
