/// <summary>
/// Five personality types: activity, organisation, social, tradition and spiciness.
/// </summary>
public enum PersonalityType {
    Activity,
    Organisation,
    Social,
    Tradition,
    Spiciness
}
