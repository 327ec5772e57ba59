/// <summary>
/// Advice to avoid a place or to go there more.
/// </summary>
public class LocationAdvice : Advice
{
    public enum LocationAdviceRule
    {
        Avoid,
        GoMore
    }

    public string locationKey;
    public LocationAdviceRule rule;

    public override AdviceCategory Category
    {
        get { return AdviceCategory.Location; }
    }

    public override bool Equals(object obj)
    {
        return base.Equals(obj) && ((LocationAdvice)obj).rule == rule && ToolBox.StringCompare(((LocationAdvice)obj).locationKey, locationKey);
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
}
