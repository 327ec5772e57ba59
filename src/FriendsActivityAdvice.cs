/// <summary>
/// Advice to do more with friends.
/// </summary>
public class FriendsActivityAdvice : Advice
{
    public override AdviceCategory Category
    {
        get { return AdviceCategory.FriendsActivity; }
    }
}
