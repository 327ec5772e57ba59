/*
 * Pairs two character IDs; the parameterless constructor leaves both at 0.
 */
using UnityEngine;

public class CharacterIdCouple
{
    public int character1;
    public int character2;

    public CharacterIdCouple()
    {
    }

    public CharacterIdCouple( int characterId1, int characterId2 )
    {
        character1 = characterId1;
        character2 = characterId2;
    }
}
