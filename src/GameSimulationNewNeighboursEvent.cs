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
        Character characterByID = gameState.GetCharacterByID(this.characterID);
        if (characterByID != null && gameState.DoesCharacterLiveInTown(this.characterID))
        {
            SocialMediaPostingCriteria socialMediaPostingCriteria = new SocialMediaPostingCriteria();
            // If the poster is scheduled to be asleep at this hour, the "sleeping" criterion is
            // added to the post.
            ScheduleActivity scheduleActivity = characterByID.schedule.Today.GetScheduleActivityForHour(this.dateTime.Hour);
            if (scheduleActivity != null && scheduleActivity.scheduleType == ScheduleActivityType.Sleep)
            {
                socialMediaPostingCriteria.Add("sleeping");
            }
            Character characterByID2 = gameState.GetCharacterByID(this.newCharacter1ID);
            Character characterByID3 = gameState.GetCharacterByID(this.newCharacter2ID);
            // Randomly swaps the two newcomers so that neither is always named first in the post.
            if (UnityEngine.Random.value > 0.5f)
            {
                Character character = characterByID3;
                characterByID3 = characterByID2;
                characterByID2 = character;
            }
            if (characterByID2 != null && characterByID3 != null)
            {
                // The partner is looked up before posting; a missing partner means no comment,
                // though the status is still posted.
                Character characterByID4 = gameState.GetCharacterByID(characterByID.Relationships.partnerID);
                int num = GameTools.socialMediaPosting.PostNewNeighbourStatus(characterByID, characterByID2, characterByID3, this.dateTime, socialMediaPostingCriteria, 0);
                // A result above -1 is the post index; without a post there is nothing to comment
                // on.
                if (num > -1)
                {
                    float num2 = UnityEngine.Random.Range(5f, 10f);
                    // The comment is stamped 5 to 10 minutes after the post, and the partner's
                    // sleep check uses that later hour.
                    this.dateTime += TimeSpan.FromMinutes((double)num2);
                    // The criteria are reset so that the poster's "sleeping" flag does not carry
                    // over to the partner's comment.
                    socialMediaPostingCriteria.Clear();
                    socialMediaPostingCriteria.Add("comment");
                    if (characterByID4 != null)
                    {
                        scheduleActivity = characterByID4.schedule.Today.GetScheduleActivityForHour(this.dateTime.Hour);
                        if (scheduleActivity != null && scheduleActivity.scheduleType == ScheduleActivityType.Sleep)
                        {
                            socialMediaPostingCriteria.Add("sleeping");
                        }
                        GameTools.socialMediaPosting.PostNewNeighbourComment(characterByID4, num, this.dateTime, socialMediaPostingCriteria, 0);
                    }
                }
            }
        }
    }
}
