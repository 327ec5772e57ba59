/*
 * Applies a missed-meal opinion change and posts a skipped-meal status for an in-town character,
 * both using the event's score.
 */
using System;
public class GameSimulationMealInterruptedEvent : GameSimulationEventBase
{
    public int characterID;
    /// <summary>
    /// The constructor overwrites this -2 default with its score argument.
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
        Character character = gameState.GetCharacterByID(this.characterID);
        if (character != null && gameState.DoesCharacterLiveInTown(this.characterID))
        {
            OpinionHelper.UpdateMissedMealsOpinion(character, this.score, this.dateTime);
            // The status uses the "skipped_meals" criterion and the same score as the opinion
            // change.
            SocialMediaPostingCriteria socialMediaPostingCriteria = new SocialMediaPostingCriteria();
            socialMediaPostingCriteria.Add("skipped_meals");
            GameTools.socialMediaPosting.PostSkippedMealStatus(character, this.dateTime, socialMediaPostingCriteria, this.score);
        }
    }
}
