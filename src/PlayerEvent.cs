/// <summary>
/// Plain data record of a player event; minuteStart defaults to 0, minuteEnd to 59.
/// </summary>
public class PlayerEvent
{
    public PlayerEventType eventType;
    public int clientCharacterID;
    public int otherCharacterID;
    public string location;
    public int minuteStart;
    public int minuteEnd = 59;

    public PlayerEvent()
    {
    }
}
