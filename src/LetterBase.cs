/*
 * Base class for letters, holding a send time, a read flag and an expiry; IsExpired counts the
 * expiry instant itself as expired.
 */
using System;
using FullSerializer;
using DB = SQLite4Unity3d;

public abstract class LetterBase {
    public DateTime letterSendDateTime;
    public bool letterRead;

    public abstract string GetText();

    public DateTime letterExpiryDate = DateTime.MaxValue;

    protected LetterBase() { }

    public bool IsExpired(DateTime dateTime) {
        return dateTime >= letterExpiryDate;
    }
}
