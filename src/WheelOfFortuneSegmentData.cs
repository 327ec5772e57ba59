/// <summary>
/// Holds the data for one wheel segment: its outcome type, its content type and a coin reward. The
/// two-argument constructor leaves coins at 0; the three-argument one chains to it and then sets
/// coins.
/// </summary>
public class WheelOfFortuneSegmentData 
{
    public WheelOfFortuneSegmentType segmentType;
    public WheelOfFortuneSegmentContentType contentType;
    public uint coins;

    public WheelOfFortuneSegmentData(WheelOfFortuneSegmentType segmentType, WheelOfFortuneSegmentContentType contentType)
    {
        this.segmentType = segmentType;
        this.contentType = contentType;
    }

    public WheelOfFortuneSegmentData(WheelOfFortuneSegmentType segmentType, WheelOfFortuneSegmentContentType contentType, uint coins) : this(segmentType, contentType)
    {
        this.coins = coins;
    }
}
