/*
 * Tracks one info category and whether it has been revealed; Clone copies both into a new object.
 */
using UnityEngine;

public class CharacterInfoCategoryTracking
{
    public CharacterInfoCategory category;
    public bool revealed = false;

    public CharacterInfoCategoryTracking(CharacterInfoCategory category)
    {
        this.category = category;
    }

    public CharacterInfoCategoryTracking Clone()
    {
        CharacterInfoCategoryTracking copy = new CharacterInfoCategoryTracking(category);
        copy.revealed = revealed;
        return copy;
    }
}
