/*
 * Shows three guilty pleasures and the character's inner type. In a comparison, it highlights each
 * revealed guilty pleasure that the other character has also revealed, and greys slots by
 * relationship tracking. Populate caches the parent bio and repaints with no comparison; the
 * repaint reads the parent's colours.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

//------------------------------------------------------------------------

public class UIBioGuiltyPleasures : MonoBehaviour
{
    //------------------------------------------------------------------------

    public TextMeshProUGUI[] gpTextArray;
    /// <summary>
    /// Backing a belongs to guilty pleasure a, so this array must be at least as long as the
    /// character's guiltyPleasures array.
    /// </summary>
    public Image[] gpBackingImage;
    
    private UIBio parentBio;
    /// <summary>
    /// The inner-type icon, label and question mark are switched as a group by the reveal flag.
    /// </summary>
    public UIImage innerTypeImage;
    public TextMeshProUGUI innerTypeText;
    public GameObject questionImage;
    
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
        for (int c = 0; c < gpBackingImage.Length; ++c)
        {
            SceneToolbox.SetActive(gpBackingImage[c].gameObject, false);
        }

        // Turn on the backing box for each of this character's items that the other also has as a guilty pleasure
        if (otherCharacter != null)
        {
            // Each revealed item of this character is checked against the other's revealed items,
            // and the first equal item lights its backing. For example, own [x, y, z] against
            // other [z, q, x], all revealed, lights backings 0 and 2.
            for (int a = 0; a < character.Personality.guiltyPleasures.Length; ++a)
            {
                if (character.Personality.guiltyPleasureRevealed[a])
                {
                    for (int b = 0; b < otherCharacter.Personality.guiltyPleasures.Length; ++b)
                    {
                        if (otherCharacter.Personality.guiltyPleasureRevealed[b])
                        {
                            if (ToolBox.StringCompare(character.Personality.guiltyPleasures[a],
                                    otherCharacter.Personality.guiltyPleasures[b]))
                            {
                                SceneToolbox.SetActive(gpBackingImage[a].gameObject, true);
                                break;
                            }
                        }
                    }
                }
            }
        }
        
        // Slot i reads tracking category GuiltyPleasure1 + i and reveal flag i, so the character
        // needs at least three guilty pleasures.
        for (int i = 0; i < 3; ++i)
        {
            gpTextArray[i].color = parentBio.regularTextColour;
            if (relationship != null)
            {
                
                CharacterInfoCategoryTracking category = relationship.GetInfoTracking(
                    (CharacterInfoCategory)((int) CharacterInfoCategory.GuiltyPleasure1 + i));
                if ((category != null && !category.revealed) || category == null)
                {
                    gpTextArray[i].color = parentBio.comparisonNotRevealedTextColour;
                }
            }

            if (character.Personality.guiltyPleasureRevealed[i])
            {
                gpTextArray[i].text = GameText.GetString(character.Personality.guiltyPleasures[i]);
            }
            else
            {
                gpTextArray[i].text = "???";
            }
        }

        // Until the inner type is revealed, the question mark replaces the icon and the label is
        // cleared. Numbers 0 to 9 give keys "#stereo00" to "#stereo09" and a matching icon; any
        // other number keeps the previous icon.
        if (character.Personality.hasRevealedInnerTypeToPlayer == false)
        {
            SceneToolbox.SetActive(questionImage.gameObject, true);
            SceneToolbox.SetActive(innerTypeImage.transform.gameObject, false);
            innerTypeText.text = string.Empty;
        }
        else
        {
            SceneToolbox.SetActive(questionImage.gameObject, false);
            SceneToolbox.SetActive(innerTypeImage.transform.gameObject, true);
            innerTypeText.text = GameText.GetString("#stereo0" + character.innerTypeNumber);
            switch (character.innerTypeNumber)
            {
                case 0: innerTypeImage.ChangeSprite("edgy_icon"); break;
                case 1: innerTypeImage.ChangeSprite("vintage_icon"); break;
                case 2: innerTypeImage.ChangeSprite("hippy_icon"); break;
                case 3: innerTypeImage.ChangeSprite("chic_icon"); break;
                case 4: innerTypeImage.ChangeSprite("arty_icon"); break;
                case 5: innerTypeImage.ChangeSprite("practical_icon"); break;
                case 6: innerTypeImage.ChangeSprite("sporty_icon"); break;
                case 7: innerTypeImage.ChangeSprite("glam_icon"); break;
                case 8: innerTypeImage.ChangeSprite("geeky_icon"); break;
                case 9: innerTypeImage.ChangeSprite("hipster_icon"); break;
            }
        }
    }
}
