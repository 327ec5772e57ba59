/*
 * Posts a sleep status for an in-town character when their go-to-sleep event fires, then records
 * the event time as their last sleep post.
 */
using System;

public class GameSimulationGoToSleepEvent : GameSimulationEventBase
{
    public int sleepingCharacterID;

    public GameSimulationGoToSleepEvent(DateTime eventTime, int characterID)
    {
        this.dateTime = eventTime;
        this.sleepingCharacterID = characterID;
    }

    public override void ProcessEvent(GameState gameState)
    {
        Character character = gameState.GetCharacterByID(this.sleepingCharacterID);
        if (character != null && gameState.DoesCharacterLiveInTown(this.sleepingCharacterID))
        {
            // The status always goes out with a neutral score of zero and the "before" criterion.
            int score = 0;
            SocialMediaPostingCriteria socialMediaPostingCriteria = new SocialMediaPostingCriteria();
            socialMediaPostingCriteria.Add("before");
            GameTools.socialMediaPosting.PostSleepStatus(character, this.dateTime, socialMediaPostingCriteria, score);
            // The timeline stores the event's own time, not the time at which it was processed.
            character.State.timelineTracking.lastSleepPostTime = this.dateTime;
        }
    }
}
