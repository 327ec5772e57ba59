/*
 * Serializable payload naming the character who revealed the information and its category.
 */
using UnityEngine;

[System.Serializable]
public class DBInformationRevealEventData
{
    public int revealingCharacterID;
    public CharacterInfoCategory infoRevealed;
}
