/*
 * Adds a sender character ID to the base letter, for letters that come from characters.
 */
using FullSerializer;

public abstract class CharacterLetter : LetterBase {
    public int senderCharacterID;

    protected CharacterLetter() { }
}
