using UnityEngine;

public class NameBadgeTesting : MonoBehaviour
{
	public NameBadge nameBadge;

	private void Start()
	{
		// make a character
		var character = Character.Create();
		character.NewRandomCharacter();

		// set them as the player so we can change their avatar
		GameWorld.GameState.player.avatar = character;
		nameBadge.Populate(GameWorld.GameState.player);
	}
}
