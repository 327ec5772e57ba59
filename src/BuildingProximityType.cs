/// <summary>
/// Three proximity kinds for buildings: neighbour, short distance and long distance.
/// </summary>
public enum BuildingProximityType {
    Neighbour,
    ShortDistance,
    LongDistance
}
