/*
 * A two-button picker that shows both characters' portraits, highlights the chosen button and
 * reports a newly chosen character through CharacterSelectedDelegate. Populate shows the overlay,
 * stores both characters and selects the first one. Each button press routes to the same selection
 * method, which compares against the last reported character so that only real changes are
 * announced.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIOverlayCharacterChanger : MonoBehaviour
{
    public delegate void CharacterSelectedHandler(Character selectedCharacter);
    public CharacterSelectedHandler CharacterSelectedDelegate;
    
    public Image character1Pic;
    public Image character1ButtonImage;

    public Image character2Pic;
    public Image character2ButtonImage;

    public Sprite regularButtonSprite;
    public Sprite selectedButtonSprite;

    private Character character1;
    public Character character2;
    
    /// <summary>
    /// The last character passed to the delegate; it survives repopulation, so Populate notifies
    /// only if the first character differs from it.
    /// </summary>
    private Character currentCharacter;
    
    public void Populate(Character character1, Character character2)
    {
        SceneToolbox.SetActive(gameObject, true);

        this.character1 = character1;
        this.character2 = character2;
        
        character1Pic.sprite = CharacterPictureMaker.GetCharacterUIPortrait(character1.GetCharacterID());
        character2Pic.sprite = CharacterPictureMaker.GetCharacterUIPortrait(character2.GetCharacterID());
        
        ChangeCharacter(character1);
    }

    public void Character1ButtonPressed()
    {
        ChangeCharacter(this.character1);
    }

    public void Character2ButtonPressed()
    {
        ChangeCharacter(this.character2);
    }

    private void ChangeCharacter(Character character)
    {
        // Pressing the already-selected button only refreshes the buttons and sends no notification.
        character1ButtonImage.sprite = character == this.character1 ? selectedButtonSprite : regularButtonSprite;
        // If both slots hold the same character, both buttons show as selected.
        character2ButtonImage.sprite = character == this.character2 ? selectedButtonSprite : regularButtonSprite;
        
        if (character != currentCharacter)
        {
            currentCharacter = character;
            
            if (CharacterSelectedDelegate != null)
            {
                CharacterSelectedDelegate(character);
            }
        }
        
    }

}
