/// <summary>
/// Makes the icon sprite follow the reward: after the base class updates the coin label, a positive
/// amount shows coinsSpriteName and zero or less shows regularSpriteName.
/// </summary>
public class WheelOfFortuneCoinSwitchSegmentContent : WheelOfFortuneSegmentContent 
{
    public string regularSpriteName;
    public string coinsSpriteName;

    //=========================================================================================

    public override void SetCoins(int amount)
    {
        base.SetCoins(amount);

        if(amount > 0)
        {
            iconImage.ChangeSprite(coinsSpriteName);
        }
        else
        {
            iconImage.ChangeSprite(regularSpriteName);
        }
    }
}
