/// <summary>
/// Input states for a button: none, pressed or hovered.
/// </summary>
public enum UIButtonInputState {
    None,
    Pressed,
    Hovered
}
