/// <summary>
/// Advice to do the chores.
/// </summary>
public class ChoresAdvice : Advice
{
    public override AdviceCategory Category
    {
        get { return AdviceCategory.Chores; }
    }
}
