/*
 * Drives the debug panel on the character overview screen. It writes mood and relationship-level
 * text for the client and the other character, and opens the relationship graph for either one.
 * Both graph buttons route through ShowRelationshipGraphForCharacter, which reaches the top-level
 * debug screen through Top.Instance.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CharacterOverviewScreenDebug : MonoBehaviour
{
    // All of the debug text on screen.
    public Text clientMoodText;
    public Text clientRelationshipLevelText;
    public Text clientRelationshipScoreText;
    public Text otherMoodText;
    public Text otherRelationshipLevelText;
    public Text otherRelationshipScoreText;

    public CharacterOverviewScreen characterOverviewScreen;

    // Debug transforms that need to be shown and hidden.
    public RectTransform clientComparisonDebugRT;
    public RectTransform otherCharacterDebugRT;

    public void ViewClientRelationshipGraphButtonPressed()
    {
        ShowRelationshipGraphForCharacter(characterOverviewScreen.characterVisuals.character);
    }

    /// <summary>
    /// The partner slot may hold no character, so this button does nothing until one is shown; the
    /// client button has no such check.
    /// </summary>
    public void ViewOtherCharacterRelationshipGraphButtonPressed()
    {
        if (characterOverviewScreen.characterPartnerVisuals.character != null)
        {
            ShowRelationshipGraphForCharacter(characterOverviewScreen.characterPartnerVisuals.character);
        }
    }

    public void ShowComparisonDebug(bool show)
    {
        SceneToolbox.SetActive(otherCharacterDebugRT.gameObject, show);
        SceneToolbox.SetActive(clientComparisonDebugRT.gameObject, show);
    }

    /// <summary>
    /// Mood here is the character's Relationships.loveScore, e.g. a score of 12 reads "Mood = 12".
    /// </summary>
    public void UpdateClientMood()
    {
        clientMoodText.text = string.Format("Mood = {0}", characterOverviewScreen.characterVisuals.character.Relationships.loveScore);
    }

    /// <summary>
    /// Looks up the relationship in each direction separately, because the client's view of the
    /// other character and the reverse are stored on different characters and can differ in type
    /// and level. A level-3 relationship shows as its title followed by "(Level 3)". Only the other
    /// character's mood is refreshed here; the client's mood comes from UpdateClientMood.
    /// </summary>
    public void UpdateComparisonText(Character client, Character otherCharacter)
    {
        // Client's stuff.
        CharacterRelationship clientToOtherCharacterRelationship = client.Relationships.GetRelationshipWithCharacter(otherCharacter.GetCharacterID());
        clientRelationshipLevelText.text = string.Format("{0} (Level {1})", CharacterRelationshipHelper.GetRelationshipTitleForLevel(clientToOtherCharacterRelationship.relationshipType, clientToOtherCharacterRelationship.level, false), clientToOtherCharacterRelationship.level);

        // Attracted otherCharacter's stuff.
        CharacterRelationship otherCharacterToClientRelationship = otherCharacter.Relationships.GetRelationshipWithCharacter(client.GetCharacterID());
        otherRelationshipLevelText.text = string.Format("{0} (Level {1})", CharacterRelationshipHelper.GetRelationshipTitleForLevel(otherCharacterToClientRelationship.relationshipType, otherCharacterToClientRelationship.level, false), otherCharacterToClientRelationship.level);
        otherMoodText.text = string.Format("Mood = {0}", otherCharacter.Relationships.loveScore);
    }

    /// <summary>
    /// Opens the relationships debug view first and then selects the character, so the selection
    /// applies to the view just shown. If no TopDebugScreen exists under Top.Instance, the call
    /// does nothing.
    /// </summary>
    private void ShowRelationshipGraphForCharacter(Character character)
    {
        TopDebugScreen topDebug = Top.Instance.GetComponentInChildren<TopDebugScreen>();
        if (topDebug != null)
        {
            topDebug.CharacterRelationshipsDebugButtonPressed();
            topDebug.relationshipDebug.SetSelectedCharacter(character.GetCharacterID());
        }
    }
}
