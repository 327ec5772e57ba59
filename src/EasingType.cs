/// <summary>
/// Easing curve families: Step, Linear, Sine, then polynomial powers from Quadratic to Quintic.
/// </summary>
public enum EasingType {
    Step,
    Linear,
    Sine,
    Quadratic,
    Cubic,
    Quartic,
    Quintic
}
