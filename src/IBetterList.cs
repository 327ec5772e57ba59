/// <summary>
/// Minimal list contract exposing an item count and a Clear method.
/// </summary>
public interface IBetterList {
    int Count { get; }
    void Clear();
}
