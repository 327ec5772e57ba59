/*
 * Groups four small enums for animation or tween playback: direction, when to disable, whether to
 * enable before playing, and which input triggers playback.
 */
namespace AnimationOrTween {
    public enum Direction {
        Reverse = -1,
        Toggle = 0,
        Forward = 1
    }

    /// <summary>
    /// Signed like Direction: negative disables after reverse, positive after forward, and zero
    /// never disables.
    /// </summary>
    public enum DisableCondition {
        DisableAfterReverse = -1,
        DoNotDisable = 0,
        DisableAfterForward = 1
    }

    public enum EnableCondition {
        DoNothing,
        EnableThenPlay
    }

    public enum Trigger {
        OnClick,
        OnHover,
        OnPress,
        OnHoverTrue,
        OnHoverFalse,
        OnPressTrue,
        OnPressFalse,
        OnActivate,
        OnActivateTrue,
        OnActivateFalse,
        OnDoubleClick,
        OnSelect,
        OnSelectTrue,
        OnSelectFalse
    }
}
