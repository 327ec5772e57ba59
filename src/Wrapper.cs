/// <summary>
/// Struct wrapping one IBetterList in its single container field.
/// </summary>
public struct Wrapper {
    public IBetterList container;
}
