/// <summary>
/// Two fortune wheel types: Misfortune at zero and Destiny at one.
/// </summary>
public enum WheelOfFortuneType {
    Misfortune,
    Destiny
}
