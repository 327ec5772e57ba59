/// <summary>
/// Timeline update kinds: latest, newer, older or current, Latest at zero.
/// </summary>
public enum TimelineUpdateType {
    Latest,
    Newer,
    Older,
    Current
}
