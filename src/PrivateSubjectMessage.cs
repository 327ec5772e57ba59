/// <summary>
/// A private message about another character, the subject.
/// </summary>
public abstract class PrivateSubjectMessage : PrivateMessage
{
    public int subjectCharacterID;
}
