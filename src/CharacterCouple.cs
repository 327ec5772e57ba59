/*
 * Holds the two characters that CharacterCoupleMaker creates together.
 */
using UnityEngine;

public class CharacterCouple
{
    public Character character1;
    public Character character2;
}
