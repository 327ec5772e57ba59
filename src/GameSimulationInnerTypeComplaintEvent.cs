using UnityEngine;

public class GameSimulationInnerTypeComplaintEvent : GameSimulationEventBase
{
    public int characterID;

    public override void ProcessEvent(GameState gameState)
    {
        Character characterByID = gameState.GetCharacterByID(this.characterID);
        // Once the inner type is revealed, the complaint never fires again.
        if (characterByID != null && gameState.DoesCharacterLiveInTown(this.characterID) && !characterByID.Personality.hasRevealedInnerType)
        {
            PlannedEvent plannedEvent = null;
            // A pending ComingOut event for this character suppresses the complaint, because a
            // reveal is already on the way.
            for (int i = 0; i < gameState.plannedEvents.Count; i++)
            {
                PlannedEvent plannedEvent2 = gameState.plannedEvents[i];
                if (plannedEvent2.clientCharacterID == characterByID.GetCharacterID() && plannedEvent2.eventType == PlannedEventType.ComingOut)
                {
                    plannedEvent = plannedEvent2;
                    break;
                }
            }
            if (plannedEvent == null)
            {
                // The same fixed -2 drives both the opinion penalty and the emoticon, so the
                // post's mood matches the scoring.
                GameSimulationScoring.InnerTypeNotRevealedUpdate(characterByID, -2, this.dateTime);
                GameTools.socialMediaPosting.Post(characterByID, "inner_type_complaints_status", this.dateTime, null, -2, (string text) => GameTools.socialMediaPosting.AppendEmoticon(-2, text), 0);
            }
        }
    }
}
