/// <summary>
/// When an in-town character has no location for an interest or guilty pleasure, posts a status
/// naming it; a null or empty key means no post.
/// </summary>
public class GameSimulationNoActivityLocationEvent : GameSimulationActivityBaseEvent
{
    public string interestOrGuiltyPleasureKey;

    public override void ProcessEvent(GameState gameState)
    {
        Character character = gameState.GetCharacterByID(this.characterID);
        if (character != null && gameState.DoesCharacterLiveInTown(this.characterID))
        {
            if (!string.IsNullOrEmpty(this.interestOrGuiltyPleasureKey))
            {
                GameTools.socialMediaPosting.Post(character, "no_location_for_activity_status", this.dateTime, null, 0, delegate(string text)
                {
                    // The key fills the "#activityName02" placeholder in the chosen text.
                    text = ActivityHelper.ReplaceActivityStringsInText(text, "#activityName02", this.interestOrGuiltyPleasureKey, true);
                    return text;
                }, 0);
            }
        }
    }
}
