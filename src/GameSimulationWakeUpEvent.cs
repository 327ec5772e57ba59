/*
 * Posts a start-of-day status tagged "no_work" at wake-up time, for a character who exists and
 * lives in town.
 */
using System;

public class GameSimulationWakeUpEvent : GameSimulationEventBase
{
    public int wakeUpCharacterID;

    public GameSimulationWakeUpEvent(System.DateTime eventTime, int characterID)
    {
        this.dateTime = eventTime;
        this.wakeUpCharacterID = characterID;
    }

    public override void ProcessEvent(GameState gameState)
    {
        Character character = gameState.GetCharacterByID(this.wakeUpCharacterID);
        if (character != null && gameState.DoesCharacterLiveInTown(this.wakeUpCharacterID))
        {
            SocialMediaPostingCriteria socialMediaPostingCriteria = new SocialMediaPostingCriteria();
            // This is the only criterion, so the start-of-day post is always picked as a
            // non-working day.
            socialMediaPostingCriteria.Add("no_work");
            GameTools.socialMediaPosting.PostStartOfDayStatus(character, this.dateTime, socialMediaPostingCriteria);
        }
    }
}
