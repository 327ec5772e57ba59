/*
 * Shows two directory entries side by side with an icon and title for the relationship from
 * character1 toward character2. Levels 1, 2 and 3 pick the partner, engaged and married sprites.
 * Any other level leaves the previous sprite. The title always comes from
 * CharacterRelationshipHelper. Hide turns off this row and both entries.
 */
using UnityEngine;
using TMPro;

public class UIDirectoryCoupleItem : MonoBehaviour
{
	public UIDirectoryItem directoryItem1;
	public UIDirectoryItem directoryItem2;

	public UIImage relationshipImage;
	public TextMeshProUGUI relationshipText;

	public void Populate( Character character1, Character character2 )
	{
		directoryItem1.Populate( character1 );
		directoryItem2.Populate( character2 );
		CharacterRelationship charRelationship = character1.Relationships.GetRelationshipWithCharacter( character2.GetCharacterID() );

		int level = charRelationship.level;

		switch( level )
		{
			case 1:
				relationshipImage.ChangeSprite( "relationship_partner" );
				break;
			case 2:
				relationshipImage.ChangeSprite( "relationship_engaged" );
				break;
			case 3:
				relationshipImage.ChangeSprite( "relationship_married" );
				break;
		}

		string titleString = CharacterRelationshipHelper.GetRelationshipTitleForLevel( charRelationship.relationshipType, charRelationship.level, false );

		relationshipText.text = titleString;
	}

	public void Hide()
	{
		SceneToolbox.SetActive( gameObject, false );
		directoryItem1.Hide();
		directoryItem2.Hide();
	}
}
