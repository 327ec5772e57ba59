/// <summary>
/// Advice about a topic of conversation with the target character.
/// </summary>
public class InteractionTopicAdvice : Advice
{
    public CharacterInfoCategory infoCategory = CharacterInfoCategory.None;

    public override AdviceCategory Category
    {
        get { return AdviceCategory.InteractionConversation; }
    }

    public override bool Equals(object obj)
    {
        return base.Equals(obj) && ((InteractionTopicAdvice)obj).infoCategory == infoCategory;
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
}
