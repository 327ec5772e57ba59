/// <summary>
/// Meat kinds for food; Unknown is -1, so RedMeat takes zero.
/// </summary>
public enum FoodMeat {
    Unknown = -1,
    RedMeat,
    WhiteMeat,
    Fish,
    Vegetarian
}
