/// <summary>
/// Button platform conditions covering all seven non-empty combinations of touch, pointer and dpad
/// input.
/// </summary>
public enum UIButtonPlatformCondition {
    TouchOnly,
    PointerOnly,
    DpadOnly,
    TouchAndPointer,
    TouchAndDpad,
    PointerAndDpad,
    TouchAndPointerAndDpad
}
