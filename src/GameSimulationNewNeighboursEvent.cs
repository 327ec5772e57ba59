/*
 * Has an in-town character post about two newcomers, then, if the post was made, has the poster's
 * partner comment on it 5 to 10 minutes later. Each post gets the "sleeping" criterion when its
 * author's schedule shows sleep at the hour used. The order of the newcomers is randomised, and
 * the comment time is written back into the event's own dateTime.
 */
using System;
using UnityEngine;

public class GameSimulationNewNeighboursEvent : GameSimulationEventBase
{
    public int characterID;
    public int newCharacter1ID;
    public int newCharacter2ID;

    public GameSimulationNewNeighboursEvent(DateTime eventTime, int characterID, int newCharacter1ID, int newCharacter2ID)
    {
        this.dateTime = eventTime;
        this.characterID = characterID;
        this.newCharacter1ID = newCharacter1ID;
        this.newCharacter2ID = newCharacter2ID;
    }

    public override void ProcessEvent(GameState gameState)
    {
        Character poster = gameState.GetCharacterByID(this.characterID);
        if (poster != null && gameState.DoesCharacterLiveInTown(this.characterID))
        {
            SocialMediaPostingCriteria socialMediaPostingCriteria = new SocialMediaPostingCriteria();
            ScheduleActivity scheduleActivity = poster.schedule.Today.GetScheduleActivityForHour(this.dateTime.Hour);
            if (scheduleActivity != null && scheduleActivity.scheduleType == ScheduleActivityType.Sleep)
            {
                socialMediaPostingCriteria.Add("sleeping");
            }
            Character firstNewcomer = gameState.GetCharacterByID(this.newCharacter1ID);
            Character secondNewcomer = gameState.GetCharacterByID(this.newCharacter2ID);
            // When the random value is above 0.5, the newcomers swap places, so either one may be
            // named first.
            if (UnityEngine.Random.value > 0.5f)
            {
                Character character = secondNewcomer;
                secondNewcomer = firstNewcomer;
                firstNewcomer = character;
            }
            if (firstNewcomer != null && secondNewcomer != null)
            {
                // The partner is looked up before posting; a partner ID with no matching character
                // gives null, and the comment step is then skipped.
                Character partner = gameState.GetCharacterByID(poster.Relationships.partnerID);
                int postIndex = GameTools.socialMediaPosting.PostNewNeighbourStatus(poster, firstNewcomer, secondNewcomer, this.dateTime, socialMediaPostingCriteria, 0);
                // A negative index means no post was made, so there is nothing to comment on.
                if (postIndex > -1)
                {
                    float commentDelayMinutes = UnityEngine.Random.Range(5f, 10f);
                    // The delay can cross into the next hour: 10:57 plus 8 minutes is 11:05, so
                    // the partner's sleep check uses hour 11.
                    this.dateTime += TimeSpan.FromMinutes(commentDelayMinutes);
                    // The criteria object is reused, so the poster's tags must be cleared before
                    // the comment's are added.
                    socialMediaPostingCriteria.Clear();
                    socialMediaPostingCriteria.Add("comment");
                    if (partner != null)
                    {
                        scheduleActivity = partner.schedule.Today.GetScheduleActivityForHour(this.dateTime.Hour);
                        if (scheduleActivity != null && scheduleActivity.scheduleType == ScheduleActivityType.Sleep)
                        {
                            socialMediaPostingCriteria.Add("sleeping");
                        }
                        GameTools.socialMediaPosting.PostNewNeighbourComment(partner, postIndex, this.dateTime, socialMediaPostingCriteria, 0);
                    }
                }
            }
        }
    }
}
