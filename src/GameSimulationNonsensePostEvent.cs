/// <summary>
/// Passes a fresh info object for the event's character to MakeNonsensePost. Unlike most events
/// here, it does not check whether the character lives in town.
/// </summary>
public class GameSimulationNonsensePostEvent : GameSimulationActivityBaseEvent
{
    public override void ProcessEvent(GameState gameState)
    {
        GameSimulationActivityBaseEvent.ActivityCharacterInfo activityCharacterInfo = new GameSimulationActivityBaseEvent.ActivityCharacterInfo();
        activityCharacterInfo.character = gameState.GetCharacterByID(this.characterID);
        if (activityCharacterInfo.character != null)
        {
            this.MakeNonsensePost(gameState, activityCharacterInfo);
        }
    }
}
