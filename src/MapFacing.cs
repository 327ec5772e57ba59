/// <summary>
/// Four diagonal map facings starting at SouthWest, then Unknown as value four.
/// </summary>
public enum MapFacing {
    SouthWest,
    SouthEast,
    NorthEast,
    NorthWest,
    Unknown
}
