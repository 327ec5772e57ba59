/*
 * Processes a scheduled affair-guilt moment for one character. The character must still exist,
 * live in town, have a nonzero affairID and have an activity in the event's hour. It then lowers
 * the score through GameSimulationScoring together with the affair partner and posts an
 * "affair_guilt_status" feed entry. The same score selects the emoticon that is appended to the
 * post text.
 */
using System;

/// <summary>
/// Simulates the scoring and feed post for a character's guilt over an affair.
/// </summary>
public class GameSimulationAffairGuiltEvent : GameSimulationEventBase
{
    public int characterID;
    public bool guiltyAfterTimeWithPartner;

    public GameSimulationAffairGuiltEvent(DateTime eventTime, int characterID, bool guiltyAfterTimeWithPartner)
    {
        this.dateTime = eventTime;
        this.characterID = characterID;
        this.guiltyAfterTimeWithPartner = guiltyAfterTimeWithPartner;
    }

    public override void ProcessEvent(GameState gameState)
    {
        var character = gameState.GetCharacterByID(this.characterID);
        // The early return is needed because the next line reads the character's schedule.
        if (character == null)
        {
            return;
        }
        var scheduleActivity = character.schedule.Today.GetScheduleActivityForHour(this.dateTime.Hour);
        if (character != null
            && gameState.DoesCharacterLiveInTown(this.characterID)
            && character.Relationships.affairID != 0
            && scheduleActivity.scheduleType != ScheduleActivityType.NoActivity)
        {
            // Guilt felt right after time with the partner costs -1, and guilt felt otherwise
            // costs -2. The same value goes to both the scoring update and the post.
            int score = this.guiltyAfterTimeWithPartner ? -1 : -2;
            var affairPartner = gameState.GetCharacterByID(character.Relationships.affairID);
            GameSimulationScoring.AffairGuiltUpdate(character, affairPartner, score, this.dateTime);

            // Criteria stay null unless the guilt follows time with the partner, in which case the
            // "partner" criterion is added.
            SocialMediaPostingCriteria criteria = null;
            if (this.guiltyAfterTimeWithPartner)
            {
                criteria = new SocialMediaPostingCriteria();
                criteria.Add("partner");
            }

            GameTools.socialMediaPosting.Post(
                character,
                "affair_guilt_status",
                dateTime,
                criteria,
                score,
                (string text) => { return GameTools.socialMediaPosting.AppendEmoticon(score, text); });
        }
    }
}
