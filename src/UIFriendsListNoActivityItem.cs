/*
 * Shows how many weeks the friend has planned no activities, read from the friend's relationship
 * toward the character.
 */
using TMPro;
using UnityEngine;

public class UIFriendsListNoActivityItem : MonoBehaviour
{
    public TextMeshProUGUI text;

    public void Populate(Character character, Character friend)
    {
        CharacterRelationship relationshipWithCharacter = friend.Relationships.GetRelationshipWithCharacter(character.GetCharacterID());
        // A strike count of 0 or 1 gives the one-week text; 3 gives "last 3 weeks".
        if (relationshipWithCharacter.strike <= 1)
        {
            text.text = "Planned no activities in the last week.";
        }
        else
        {
            text.text = $"Planned no activities in the last {relationshipWithCharacter.strike} weeks.";
        }
    }
}
