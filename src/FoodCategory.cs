/// <summary>
/// Food categories; UnknownIngredient is -2 and UnknownType -1, so Plain starts at zero.
/// </summary>
public enum FoodCategory {
    UnknownIngredient = -2,
    UnknownType,
    Plain,
    Rich,
    Saucy,
    Spicy,
    Weird,
    Fried,
    Dairy,
    Wheat
}
