/*
 * Holds the character a minigame is played against and turns that character's occupation level
 * into a difficulty from 1 to 3.
 */
using UnityEngine;

public static class MiniGameHelper
{
    public static Character character;

    public static void SetCharacter(Character newCharacter)
    {
        character = newCharacter;
    }

    public static int GetDifficulty()
    {
        //for now just use elevation, but we could use on average, strongest, weakest, etc
        if (character.Occupation != null)
        {
            // A successLevel of 3 or more gives 3, above 1 but below 3 gives 2, and anything lower
            // gives 1. Having no occupation also gives 1.
            if (character.Occupation.successLevel >= 3)
                return 3;
            else if (character.Occupation.successLevel > 1)
                return 2;
            else
                return 1;
        }
        else
        {
            return 1;
        }
    }

    public static void SetCharacterAsClient()
    {
        character = GameWorld.GameState.client;
    }

    public static void SetCharacterAsOtherCharacter()
    {
        character = GameWorld.GameState.otherCharacter;
    }
}
