/// <summary>
/// Advice not to miss meals.
/// </summary>
public class MissedMealsAdvice : Advice
{
    public override AdviceCategory Category
    {
        get { return AdviceCategory.MissedMeals; }
    }
}
