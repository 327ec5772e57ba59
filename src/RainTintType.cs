/// <summary>
/// Rain tint types, with Sky as the single value at zero.
/// </summary>
public enum RainTintType {
    Sky
}
