/// <summary>
/// Ways a choice button can be shown, including hidden, disabled, truth and lie.
/// </summary>
public enum ChoiceButtonDisplayType {
    Display,
    Hidden,
    Disabled,
    Truth,
    Lie
}
