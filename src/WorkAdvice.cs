/// <summary>
/// Advice about work.
/// </summary>
public class WorkAdvice : Advice
{
    public override AdviceCategory Category
    {
        get { return AdviceCategory.Work; }
    }
}
