/// <summary>
/// Opinion subjects, with Unknown at zero, covering appearance, interests, personality, habits,
/// occupation, home life, activities, affairs, sleep and missed meals.
/// </summary>
public enum OpinionType {
    Unknown,
    EyeColour,
    HairColour,
    Hairstyle,
    Facial,
    Clothes,
    Interest,
    GuiltyPleasure,
    Personality,
    GoodHabit,
    BadHabit,
    Occupation,
    Horoscope,
    Chores,
    Intimacy,
    SharedMeals,
    Location,
    House,
    Work,
    SoloActivity,
    InterestsWithFriends,
    InnerTypeNotRevealed,
    Affair,
    Sleep,
    MissedMeals
}
