/// <summary>
/// Character info categories; None is -1, interests and guilty pleasures take three numbered slots
/// each, and the five personality entries each name a pair of opposite traits.
/// </summary>
public enum CharacterInfoCategory {
    None = -1,
    Horoscope,
    Occupation,
    EyeColour,
    HairColour,
    Hairstyle,
    Facial,
    Clothes,
    Interest1,
    Interest2,
    Interest3,
    GuiltyPleasure1,
    GuiltyPleasure2,
    GuiltyPleasure3,
    PersonalityActiveRelaxed,
    PersonalityMethodicalCarefree,
    PersonalityExtrovertIntrovert,
    PersonalityTraditionalExperimental,
    PersonalityRomanticSpicy,
    GoodHabit,
    BadHabit,
    Contact
}
