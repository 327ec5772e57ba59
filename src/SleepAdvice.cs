/// <summary>
/// Advice about sleep.
/// </summary>
public class SleepAdvice : Advice
{
    public override AdviceCategory Category
    {
        get { return AdviceCategory.Sleep; }
    }
}
