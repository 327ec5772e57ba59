/// <summary>
/// Advice about the house.
/// </summary>
public class HouseAdvice : Advice
{
    public override AdviceCategory Category
    {
        get { return AdviceCategory.House; }
    }
}
