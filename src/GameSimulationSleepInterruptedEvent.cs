/*
 * A timed event that records a lack-of-sleep opinion with the stored score for one character and
 * posts an interrupted-sleep status.
 */
using System;

public class GameSimulationSleepInterruptedEvent : GameSimulationEventBase
{
    public int wakeUpCharacterID;
    public int score = -1;

    public GameSimulationSleepInterruptedEvent(DateTime eventTime, int characterID, int score)
    {
        this.dateTime = eventTime;
        wakeUpCharacterID = characterID;
        this.score = score;
    }

    public override void ProcessEvent(GameState gameState)
    {
        Character affectedCharacter = gameState.GetCharacterByID(wakeUpCharacterID);
        // Nothing happens if the character is missing or no longer lives in town.
        if (affectedCharacter != null && gameState.DoesCharacterLiveInTown(wakeUpCharacterID))
        {
            OpinionHelper.UpdateLackOfSleepOpinion(affectedCharacter, score, dateTime);
			SocialMediaPostingCriteria sleepPostingCriteria = new SocialMediaPostingCriteria();
			sleepPostingCriteria.Add("interrupted_sleep");
			GameTools.socialMediaPosting.PostInterruptedSleepStatus(affectedCharacter, dateTime, sleepPostingCriteria, score);
        }
    }
}
