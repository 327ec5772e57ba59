/*
 * For an in-town character who has not yet revealed their inner type, lowers their score and posts
 * a complaint, unless a coming-out planned event already exists for them.
 */
using UnityEngine;

public class GameSimulationInnerTypeComplaintEvent : GameSimulationEventBase
{
    public int characterID;

    public override void ProcessEvent(GameState gameState)
    {
        Character character = gameState.GetCharacterByID(this.characterID);
        if (character != null && gameState.DoesCharacterLiveInTown(this.characterID) && !character.Personality.hasRevealedInnerType)
        {
            PlannedEvent comingOutEvent = null;
            // Scans the planned events in order and stops at the first ComingOut event whose
            // client is this character.
            for (int i = 0; i < gameState.plannedEvents.Count; i++)
            {
                PlannedEvent plannedEvent = gameState.plannedEvents[i];
                if (plannedEvent.clientCharacterID == character.GetCharacterID() && plannedEvent.eventType == PlannedEventType.ComingOut)
                {
                    comingOutEvent = plannedEvent;
                    break;
                }
            }
            if (comingOutEvent == null)
            {
                // The scoring update and the emoticon both use the same fixed -2.
                GameSimulationScoring.InnerTypeNotRevealedUpdate(character, -2, this.dateTime);
                GameTools.socialMediaPosting.Post(character, "inner_type_complaints_status", this.dateTime, null, -2, (string text) => GameTools.socialMediaPosting.AppendEmoticon(-2, text), 0);
            }
        }
    }
}
