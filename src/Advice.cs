using System;

/// <summary>
/// Advice a character has agreed to follow until endDate. Each subclass is one AdviceCategory.
/// Two pieces of advice are equal when they ask the same thing of the same target character,
/// whatever their dates, which is how duplicates are found.
/// </summary>
public abstract class Advice
{
    public int targetCharacterID;
    public int problemID;
    public DateTime startDate;
    public DateTime endDate;
    /// <summary>
    /// The character's problems as they stood when the advice was accepted.
    /// </summary>
    public BetterList<CharacterProblem> problems;

    public abstract AdviceCategory Category { get; }

    public override bool Equals(object obj)
    {
        Advice other = obj as Advice;
        return other != null && other.GetType() == GetType() && other.targetCharacterID == targetCharacterID;
    }

    public override int GetHashCode()
    {
        return (int)Category * 397 ^ targetCharacterID;
    }
}
