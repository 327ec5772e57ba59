/// <summary>
/// Base button states: normal, highlighted or disabled, Normal at zero.
/// </summary>
public enum UIButtonBaseState {
    Normal,
    Highlighted,
    Disabled
}
