/// <summary>
/// Screen aspect ratios, with Unknown taking the zero default value.
/// </summary>
public enum AspectRatio {
    Unknown,
    ThreeByTwo,
    FourByThree,
    SixteenByNine,
    SixteenByTen,
    FiveByFour,
    SixtyFourByFourtyFive,
    EighteenPointFiveByNine
}
