/// <summary>
/// Advice about the meals cooked for the target character.
/// </summary>
public class FoodAdvice : Advice
{
    public override AdviceCategory Category
    {
        get { return AdviceCategory.Food; }
    }
}
