/// <summary>
/// Salon screen button modes: none, back, or skip, None at zero.
/// </summary>
public enum SalonScreenButtonMode {
    None,
    Back,
    Skip
}
