/// <summary>
/// A private message that waits for the player to act on it.
/// </summary>
public abstract class PrivateActionMessage : PrivateMessage
{
    public ActionMessageState actionState = ActionMessageState.NotStarted;
}
