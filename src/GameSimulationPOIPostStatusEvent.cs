/// <summary>
/// Makes the place-of-interest character for a location post a status about a random interest found
/// there. This happens only if the location is in the game world and has such a character.
/// </summary>
public class GameSimulationPOIPostStatusEvent : GameSimulationEventBase
{
    public string locationKey;

    public override void ProcessEvent(GameState gameState)
    {
        if (LocationHelper.IsLocationKeyInGameWorld(this.locationKey))
        {
            Character placeOfInterestCharacter = GameWorld.GameState.GetPlaceOfInterestCharacter(this.locationKey);
            if (placeOfInterestCharacter != null)
            {
                string interestKey = InterestOccupationHelper.GetRandomInterestKeyForLocation(this.locationKey, true);
                // A location that yields no interest key gets no post.
                if (!string.IsNullOrEmpty(interestKey))
                {
                    GameTools.socialMediaPosting.Post(placeOfInterestCharacter, "poi_status", this.dateTime, null, 0, delegate(string text)
                    {
                        text = ActivityHelper.ReplaceActivityStringsInText(text, "#activityName02", interestKey, true);
                        // The "@location" placeholder is replaced with the location's display text
                        // from GameText.
                        text = text.Replace("@location", GameText.Hardcoded(GameText.GetString(this.locationKey)));
                        return text;
                    }, 0);
                }
            }
        }
    }
}
