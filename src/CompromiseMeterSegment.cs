/// <summary>
/// Five colour segments of a compromise meter, from Red at zero to Pink.
/// </summary>
public enum CompromiseMeterSegment {
    Red,
    Orange,
    Yellow,
    Green,
    Pink
}
