using System;
public class GameSimulationMealInterruptedEvent : GameSimulationEventBase
{
    public int characterID;
    /// <summary>
    /// Defaults to -2, but the constructor always overwrites it with the caller's score.
    /// </summary>
    public int score = -2;

    public GameSimulationMealInterruptedEvent(DateTime eventTime, int characterID, int score)
    {
        this.dateTime = eventTime;
        this.characterID = characterID;
        this.score = score;
    }

    public override void ProcessEvent(GameState gameState)
    {
        Character characterByID = gameState.GetCharacterByID(this.characterID);
        if (characterByID != null && gameState.DoesCharacterLiveInTown(this.characterID))
        {
            OpinionHelper.UpdateMissedMealsOpinion(characterByID, this.score, this.dateTime);
            SocialMediaPostingCriteria socialMediaPostingCriteria = new SocialMediaPostingCriteria();
            socialMediaPostingCriteria.Add("skipped_meals");
            GameTools.socialMediaPosting.PostSkippedMealStatus(characterByID, this.dateTime, socialMediaPostingCriteria, this.score);
        }
    }
}
