/// <summary>
/// Easing modes: In, Out, or InOut for easing at both ends.
/// </summary>
public enum EasingMode {
    In,
    Out,
    InOut
}
