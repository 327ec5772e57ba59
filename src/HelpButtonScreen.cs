/// <summary>
/// Three help button screens: Intervention, Proposal and Confrontation.
/// </summary>
public enum HelpButtonScreen {
    Intervention,
    Proposal,
    Confrontation
}
