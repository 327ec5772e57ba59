/*
 * Shows a character's hobbies and preferred eye and hair colours on the bio panel and, in
 * comparison mode, highlights the ones that match another character. Populate finds the parent
 * UIBio, resets highlights and hobby text through UpdateComparisonUI, then tints the two
 * preference swatches. UpdateComparisonUI reads colours from parentBio, so Populate must have run
 * once before it is called directly.
 */
using UnityEngine;
using TMPro;
using System;
using UnityEngine.UI;

public class UIBioLikes : MonoBehaviour
{
    public TextMeshProUGUI[] hobbyTextArray;
    public Image eyePreferenceImage;
    public Image hairPreferenceImage;

    /// <summary>
    /// Backing i is lit for the character's hobby i, so this array needs at least as many entries
    /// as the character has hobbies.
    /// </summary>
    public Image[] hobbyBackingImage;
    public Image eyeColourBackingImage;
    public Image hairColourBackingImage;

    private UIBio parentBio;

    //-------------------------------------
    public void Populate(Character character)
    {
        if (parentBio == null)
        {
            parentBio = GetComponentInParent<UIBio>();
        }

        UpdateComparisonUI(character, null, null);

        // Preference 0 hides the swatch; any other value is used as a row index into the colour
        // sheet.
        if (character.Personality.eyeColourPreference != 0)
        {
            SpreadsheetTable eyeColourSheet = CharacterAppearance.GetSpreadsheetTableForCharacterAssets(0, character);
            // Column 1 of the row holds "r/g/b" with values from 0 to 255. Splitting on '/' and
            // dividing by 255 turns 255/128/0 into (1, 0.502, 0).
            string[] colorData = eyeColourSheet.arrayData[character.Personality.eyeColourPreference][1].Split("/"[0]);

            float r_x = ToolBox.ParseFloat(colorData[0]) / 255f;
            float g_x = ToolBox.ParseFloat(colorData[1]) / 255f;
            float b_x = ToolBox.ParseFloat(colorData[2]) / 255f;

            eyePreferenceImage.color = new Color(r_x, g_x, b_x);
            SceneToolbox.SetActive(eyePreferenceImage.gameObject, true);
        }
        else
        {
            SceneToolbox.SetActive(eyePreferenceImage.gameObject, false);
        }

        if (character.Personality.hairColourPreference != 0)
        {
            SpreadsheetTable hairColourSheet = CharacterAppearance.GetSpreadsheetTableForCharacterAssets(8, character);
            // The hair colour sheet is decoded the same way as the eye colour sheet.
            string[] colorData2 = hairColourSheet.arrayData[character.Personality.hairColourPreference][1].Split("/"[0]);

            float r_y = ToolBox.ParseFloat(colorData2[0]) / 255f;
            float g_y = ToolBox.ParseFloat(colorData2[1]) / 255f;
            float b_y = ToolBox.ParseFloat(colorData2[2]) / 255f;

            hairPreferenceImage.color = new Color(r_y, g_y, b_y);
            SceneToolbox.SetActive(hairPreferenceImage.gameObject, true);
        }
        else
        {
            SceneToolbox.SetActive(hairPreferenceImage.gameObject, false);
        }
    }

    public void UpdateComparisonUI(Character character, Character otherCharacter, CharacterRelationship relationship)
    {
        // Every hobby highlight starts hidden, so only the matches found below stay lit.
        for (int i = 0; i < hobbyBackingImage.Length; i++)
        {
            SceneToolbox.SetActive(hobbyBackingImage[i].gameObject, false);
        }

        // -------------------------------
        // COMPARISON MODE IS ACTIVE
        // -------------------------------
        if (otherCharacter != null)
        {
            for (int i = 0; i < character.Personality.hobbies.Length; i++)
            {
                for (int j = 0; j < otherCharacter.Personality.hobbies.Length; j++)
                {
                    // The inner break stops at the first match, because one shared hobby is enough
                    // to light backing i.
                    if (ToolBox.StringCompare(character.Personality.hobbies[i], otherCharacter.Personality.hobbies[j]))
                    {
                        SceneToolbox.SetActive(hobbyBackingImage[i].gameObject, true);
                        break;
                    }
                }
            }
            
            // Lit when this character's preferred colour index equals the other character's actual
            // colour index.
            SceneToolbox.SetActive(eyeColourBackingImage.gameObject, character.Personality.eyeColourPreference == otherCharacter.Appearance.colour_eyes);
            SceneToolbox.SetActive(hairColourBackingImage.gameObject, character.Personality.hairColourPreference == otherCharacter.Appearance.colour_hair);
        }
        // -------------------------------
        // COMPARISON MODE IS NOT ACTIVE
        // -------------------------------
        else
        {
            SceneToolbox.SetActive(eyeColourBackingImage.gameObject, false);
            SceneToolbox.SetActive(hairColourBackingImage.gameObject, false);
        }

        // The count is fixed at three hobbies, so both hobbyTextArray and hobbies need at least
        // three entries. Without a relationship, every text keeps the regular colour.
        for (int i = 0; i < 3; i++)
        {
            hobbyTextArray[i].color = parentBio.regularTextColour;

            if (relationship != null)
            {
                CharacterInfoCategoryTracking tracking = relationship.GetInfoTracking((CharacterInfoCategory)i + 7); // Number + 7 matches the ENUM of the key
                // The test reduces to "tracking is missing or not revealed", and either case dims
                // the text.
                if (tracking != null && tracking.revealed == false || tracking == null)
                {
                    hobbyTextArray[i].color = parentBio.comparisonNotRevealedTextColour;
                }
            }            

            hobbyTextArray[i].text = GameText.GetString(character.Personality.hobbies[i]);
        }
    }
}
