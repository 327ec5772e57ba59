/// <summary>
/// Fourteen advice categories, from Character at zero through Sleep and MissedMeals.
/// </summary>
public enum AdviceCategory {
    Character,
    InteractionConversation,
    Activity,
    Food,
    Chores,
    Location,
    ActivityCategory,
    ActivityCharacter,
    Work,
    Subject,
    House,
    FriendsActivity,
    Sleep,
    MissedMeals
}
