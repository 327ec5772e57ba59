/// <summary>
/// Three building kinds: House, KittyHQ and PlaceOfInterest, with House at zero.
/// </summary>
public enum BuildingType {
    House,
    KittyHQ,
    PlaceOfInterest
}
