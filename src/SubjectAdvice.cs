/// <summary>
/// Advice about a subject (an interest or another topic, by its key) to do with the target
/// character.
/// </summary>
public class SubjectAdvice : Advice
{
    public string activityKey;
    public bool isInterest;

    public override AdviceCategory Category
    {
        get { return AdviceCategory.Subject; }
    }

    public override bool Equals(object obj)
    {
        return base.Equals(obj) && ToolBox.StringCompare(((SubjectAdvice)obj).activityKey, activityKey);
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
}
