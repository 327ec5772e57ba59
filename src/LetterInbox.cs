using System;
using FullSerializer;

/// <summary>
/// The letters (applications) the player has received. Removing letters tells listeners the new
/// number of unread letters.
/// </summary>
public class LetterInbox
{
    public event Action onNewApplicationReceived;
    public event Action<int> onUnreadLettersChanged;

    [fsProperty]
    private BetterList<LetterBase> letters = new BetterList<LetterBase>();

    public LetterInbox()
    {
    }

    public int UnreadLetters
    {
        get
        {
            int count = 0;
            for (int i = 0; i < letters.size; i++)
            {
                if (!letters[i].letterRead)
                {
                    count++;
                }
            }

            return count;
        }
    }

    /// <summary>
    /// A new game starts with an empty inbox.
    /// </summary>
    public void Init()
    {
        letters.Clear();
        UnreadLettersChanged();
    }

    /// <summary>
    /// Removes the application sent by the character (the first character of the applying
    /// couple).
    /// </summary>
    public void RemoveApplicationLetter(int senderCharacterID)
    {
        bool removed = false;
        for (int i = letters.size - 1; i >= 0; i--)
        {
            ApplicationLetter letter = letters[i] as ApplicationLetter;
            if (letter != null && letter.senderCharacterID == senderCharacterID)
            {
                letters.RemoveAt(i);
                removed = true;
            }
        }

        if (removed)
        {
            UnreadLettersChanged();
        }
    }

    public void RemoveExpiredLetters()
    {
        DateTime now = GameWorld.GameTime.CurrentDateTime;
        bool removed = false;
        for (int i = letters.size - 1; i >= 0; i--)
        {
            if (letters[i].IsExpired(now))
            {
                letters.RemoveAt(i);
                removed = true;
            }
        }

        if (removed)
        {
            UnreadLettersChanged();
        }
    }

    private void UnreadLettersChanged()
    {
        if (onUnreadLettersChanged != null)
        {
            onUnreadLettersChanged(UnreadLetters);
        }
    }
}
