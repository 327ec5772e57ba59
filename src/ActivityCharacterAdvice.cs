using FullSerializer;

/// <summary>
/// Advice about how much time to spend with the target character. Its rule is a CharacterRule
/// rather than an activity rule (saved as "characterRule").
/// </summary>
public class ActivityCharacterAdvice : ActivityAdviceBase
{
    public enum CharacterRule
    {
        SpendTime,
        SpendLessTime,
        Avoid
    }

    [fsProperty("characterRule")]
    public new CharacterRule rule;

    public override AdviceCategory Category
    {
        get { return AdviceCategory.ActivityCharacter; }
    }

    public override bool Equals(object obj)
    {
        return base.Equals(obj) && ((ActivityCharacterAdvice)obj).rule == rule;
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
}
