/// <summary>
/// Intimacy opinion kinds: personality match, personality difference, or no intimacy.
/// </summary>
public enum IntimacyOpinionType {
    PersonalityMatch,
    PersonalityDifference,
    NoIntimacy
}
