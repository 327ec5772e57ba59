/// <summary>
/// Wedding vows topics: eight named topics, then Wrong1 to Wrong4, then None.
/// </summary>
public enum WeddingVowsGameTopic {
    Health,
    Wealth,
    Love,
    Death,
    Time,
    Loyalty,
    Future,
    Strength,
    Wrong1,
    Wrong2,
    Wrong3,
    Wrong4,
    None
}
