/// <summary>
/// Advice about doing an activity, with the rule the character follows for it.
/// </summary>
public abstract class ActivityAdviceBase : Advice
{
    public enum ActivityAdviceRule
    {
        DoMore,
        DoLess,
        Stop,
        StopInviting,
        OrganiseWithTargetCharacter
    }

    public ActivityAdviceRule rule;

    public override bool Equals(object obj)
    {
        return base.Equals(obj) && ((ActivityAdviceBase)obj).rule == rule;
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
}
