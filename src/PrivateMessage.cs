using System;

/// <summary>
/// A message on the phone from a character to the player. Subclasses build their text from the
/// game text tables on first use and keep it in cachedText, so a message reads the same after a
/// save and load.
/// </summary>
public abstract class PrivateMessage
{
    public int senderCharacterID;
    public DateTime messageSendDateTime;
    public bool messageRead;
    public string cachedText;

    public abstract string GetText();
}
