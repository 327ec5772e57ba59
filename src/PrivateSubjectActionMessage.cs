/// <summary>
/// A private message about another character that waits for the player to act on it.
/// </summary>
public abstract class PrivateSubjectActionMessage : PrivateSubjectMessage
{
    public ActionMessageState actionState = ActionMessageState.NotStarted;
}
