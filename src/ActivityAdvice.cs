/// <summary>
/// Advice about one activity or interest, by its key.
/// </summary>
public class ActivityAdvice : ActivityAdviceBase
{
    public string activityKey;
    public bool isInterest;

    public override AdviceCategory Category
    {
        get { return AdviceCategory.Activity; }
    }

    public override bool Equals(object obj)
    {
        return base.Equals(obj) && ToolBox.StringCompare(((ActivityAdvice)obj).activityKey, activityKey);
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
}
