/// <summary>
/// Signed direction values: Reverse is -1, Forward is 1, and Toggle sits at zero.
/// </summary>
public enum AnimationDirection {
    Reverse = -1,
    Toggle = 0,
    Forward = 1
}
