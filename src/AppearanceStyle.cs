/// <summary>
/// Appearance style kinds; None is -1, so Haircolour takes the zero value.
/// </summary>
public enum AppearanceStyle {
    None = -1,
    Haircolour,
    Hairstyle,
    Facial,
    Outfit
}
