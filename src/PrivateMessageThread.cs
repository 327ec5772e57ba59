using System;
using FullSerializer;

/// <summary>
/// The private messages from one character, oldest first. Messages dated ahead wait in the
/// thread until the inbox delivers them (see PrivateMessageInbox.UpdateFutureMessages).
/// </summary>
public class PrivateMessageThread
{
    public int characterID;
    public BetterList<PrivateMessage> messages = new BetterList<PrivateMessage>();

    [fsProperty]
    private BetterList<PrivateMessage> futureMessages = new BetterList<PrivateMessage>();

    public PrivateMessageThread()
    {
    }

    public PrivateMessageThread(int characterID)
    {
        this.characterID = characterID;
    }

    public int CountUnreadMessages()
    {
        int count = 0;
        for (int i = 0; i < messages.size; i++)
        {
            if (!messages[i].messageRead)
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// A relationship inaction message whose results the player has not seen holds up the
    /// simulation, unless the debug switch turns that off.
    /// </summary>
    public bool DoesContainBlockingMessage()
    {
        if (PrivateMessageInbox.supressInactionMessageBlocking)
        {
            return false;
        }

        for (int i = 0; i < messages.size; i++)
        {
            RelationshipInactionMessage inactionMessage = messages[i] as RelationshipInactionMessage;
            if (inactionMessage != null && inactionMessage.actionState == ActionMessageState.NotStarted)
            {
                return true;
            }
        }

        return false;
    }

    public bool DoesContainMessageWhichNeedsAction()
    {
        for (int i = 0; i < messages.size; i++)
        {
            PrivateActionMessage actionMessage = messages[i] as PrivateActionMessage;
            if (actionMessage != null && actionMessage.actionState == ActionMessageState.NotStarted)
            {
                return true;
            }

            PrivateSubjectActionMessage subjectActionMessage = messages[i] as PrivateSubjectActionMessage;
            if (subjectActionMessage != null && subjectActionMessage.actionState == ActionMessageState.NotStarted)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Whether an unfinished threshold message about the character is waiting in this thread.
    /// </summary>
    public bool DoesContainRelationshipThresholdMessageForCharacter(Character character)
    {
        int subjectID = character.GetCharacterID();
        return Find<RelationshipThresholdMessage>(message => message.subjectCharacterID == subjectID && message.actionState != ActionMessageState.Finished) != null;
    }

    public T Find<T>(Predicate<T> match) where T : PrivateMessage
    {
        for (int i = 0; i < messages.size; i++)
        {
            T message = messages[i] as T;
            if (message != null && match(message))
            {
                return message;
            }
        }

        return null;
    }

    /// <summary>
    /// Drops messages from or about characters the game no longer knows.
    /// </summary>
    public void RemoveInvalidMessages(GameState gameState)
    {
        for (int i = messages.size - 1; i >= 0; i--)
        {
            PrivateMessage message = messages[i];
            PrivateSubjectMessage subjectMessage = message as PrivateSubjectMessage;
            if (gameState.GetCharacterByID(message.senderCharacterID) == null ||
                (subjectMessage != null && gameState.GetCharacterByID(subjectMessage.subjectCharacterID) == null))
            {
                messages.RemoveAt(i);
            }
        }
    }

    internal void AddFutureMessage(PrivateMessage message)
    {
        futureMessages.Add(message);
    }

    /// <summary>
    /// Moves the waiting messages that are due by dateTime into the thread, in date order.
    /// </summary>
    internal void DeliverDueMessages(DateTime dateTime)
    {
        while (true)
        {
            int dueIndex = -1;
            for (int i = 0; i < futureMessages.size; i++)
            {
                if (futureMessages[i].messageSendDateTime <= dateTime &&
                    (dueIndex < 0 || futureMessages[i].messageSendDateTime < futureMessages[dueIndex].messageSendDateTime))
                {
                    dueIndex = i;
                }
            }

            if (dueIndex < 0)
            {
                return;
            }

            messages.Add(futureMessages[dueIndex]);
            futureMessages.RemoveAt(dueIndex);
        }
    }
}
