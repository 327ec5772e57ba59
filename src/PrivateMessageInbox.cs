using System;
using FullSerializer;

/// <summary>
/// The player's private messages, one thread per character. A message dated ahead of the game
/// clock waits in its thread until UpdateFutureMessages reaches its time.
/// </summary>
public class PrivateMessageInbox
{
    /// <summary>
    /// Debug switch: when set, inaction messages no longer hold up the simulation.
    /// </summary>
    public static bool supressInactionMessageBlocking;

    [fsProperty]
    private BetterList<PrivateMessageThread> threads = new BetterList<PrivateMessageThread>();

    public PrivateMessageInbox()
    {
    }

    /// <summary>
    /// The thread with the character, made when there is none yet.
    /// </summary>
    public PrivateMessageThread GetThreadForCharacter(int characterID)
    {
        for (int i = 0; i < threads.size; i++)
        {
            if (threads[i].characterID == characterID)
            {
                return threads[i];
            }
        }

        PrivateMessageThread thread = new PrivateMessageThread(characterID);
        threads.Add(thread);
        return thread;
    }

    public void RemoveThreadForCharacter(int characterID)
    {
        for (int i = threads.size - 1; i >= 0; i--)
        {
            if (threads[i].characterID == characterID)
            {
                threads.RemoveAt(i);
            }
        }
    }

    public void AddMessageToThread(PrivateMessageThread thread, PrivateMessage message)
    {
        if (message.messageSendDateTime > GameWorld.GameTime.CurrentDateTime)
        {
            thread.AddFutureMessage(message);
        }
        else
        {
            thread.messages.Add(message);
        }
    }

    /// <summary>
    /// Delivers the waiting messages whose time has come.
    /// </summary>
    public void UpdateFutureMessages()
    {
        DateTime now = GameWorld.GameTime.CurrentDateTime;
        for (int i = 0; i < threads.size; i++)
        {
            threads[i].DeliverDueMessages(now);
        }
    }

    public int CountInboxUnreadMessages()
    {
        int count = 0;
        for (int i = 0; i < threads.size; i++)
        {
            count += threads[i].CountUnreadMessages();
        }

        return count;
    }

    public bool DoesInboxContainBlockingMessage()
    {
        for (int i = 0; i < threads.size; i++)
        {
            if (threads[i].DoesContainBlockingMessage())
            {
                return true;
            }
        }

        return false;
    }

    public bool DoesInboxContainMessageWhichNeedsAction()
    {
        for (int i = 0; i < threads.size; i++)
        {
            if (threads[i].DoesContainMessageWhichNeedsAction())
            {
                return true;
            }
        }

        return false;
    }
}
