/*
 * Forwards a character to the difficulty popup, which is shown centred on screen.
 */
using UnityEngine;

public class UIWheelOfFortuneDifficulty : MonoBehaviour
{
	public UIDifficultyPopup difficultyPopup;

	public void Populate(Character difficultyCharacter)
	{
		this.difficultyPopup.Populate(difficultyCharacter, UIDifficultyPopup.ScreenPosition.Center, false);
	}
}
