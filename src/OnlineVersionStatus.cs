/// <summary>
/// Online version status; the zero default is Valid, not NotChecked, which is two.
/// </summary>
public enum OnlineVersionStatus {
    Valid,
    Invalid,
    NotChecked
}
