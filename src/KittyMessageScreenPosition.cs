/// <summary>
/// Screen positions for a kitty message; None is zero and Explicit comes last.
/// </summary>
public enum KittyMessageScreenPosition {
    None,
    TopCenter,
    TopLeft,
    TopLeftBelowPause,
    MiddleCenter,
    BottomCenter,
    BottomLeft,
    Explicit
}
