/// <summary>
/// Segment contents for a fortune wheel: correct, wrong, kick, heart or broken heart.
/// </summary>
public enum WheelOfFortuneSegmentContentType {
    Correct,
    Wrong,
    Kick,
    Heart,
    BrokenHeart
}
