/// <summary>
/// Button highlight behaviours: None, OnClick or Explicit, None at zero.
/// </summary>
public enum UIButtonHighlightBehaviour {
    None,
    OnClick,
    Explicit
}
