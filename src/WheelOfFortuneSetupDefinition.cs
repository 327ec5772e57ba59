/// <summary>
/// Describes a wheel as wheelType plus an ordered list of segment data. MakeDefault builds twelve
/// entries in order: six Bad/Wrong, four Good/Correct and two Fabulous/Correct worth 5 coins each,
/// leaving wheelType at its default. Each kind's entries share one data object, so changing one
/// entry in the default list changes every entry of that kind.
/// </summary>
public class WheelOfFortuneSetupDefinition 
{
    public WheelOfFortuneType wheelType;
    public BetterList<WheelOfFortuneSegmentData> definitionList = new BetterList<WheelOfFortuneSegmentData>();

    //=========================================================================================

    public static WheelOfFortuneSetupDefinition MakeDefault()
    {
        WheelOfFortuneSetupDefinition definition = new WheelOfFortuneSetupDefinition();

        WheelOfFortuneSegmentData kick = new WheelOfFortuneSegmentData(WheelOfFortuneSegmentType.Bad, WheelOfFortuneSegmentContentType.Wrong);
        definition.definitionList.Add(kick);
        definition.definitionList.Add(kick);
        definition.definitionList.Add(kick);
        definition.definitionList.Add(kick);
        definition.definitionList.Add(kick);
        definition.definitionList.Add(kick);

        WheelOfFortuneSegmentData heart = new WheelOfFortuneSegmentData(WheelOfFortuneSegmentType.Good, WheelOfFortuneSegmentContentType.Correct);
        definition.definitionList.Add(heart);
        definition.definitionList.Add(heart);
        definition.definitionList.Add(heart);
        definition.definitionList.Add(heart);

        WheelOfFortuneSegmentData coins = new WheelOfFortuneSegmentData(WheelOfFortuneSegmentType.Fabulous, WheelOfFortuneSegmentContentType.Correct, 5);
        definition.definitionList.Add(coins);
        definition.definitionList.Add(coins);

        return definition;
    }
}
