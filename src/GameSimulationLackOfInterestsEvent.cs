/// <summary>
/// For an in-town character, scores and posts about not sharing interests with friends, then
/// schedules the next opinion update for one day after this event.
/// </summary>
public class GameSimulationLackOfInterestsEvent : GameSimulationEventBase
{
    public int characterID;
    public int interestsDoneWithFriends;

    public override void ProcessEvent(GameState gameState)
    {
        Character character = gameState.GetCharacterByID(this.characterID);
        if (character != null && gameState.DoesCharacterLiveInTown(this.characterID))
        {
            // Characters with pIntro set get the milder -1 and others get -2; the same value
            // drives both the score and the emoticon.
            int score = !character.Personality.pIntro ? -2 : -1;
            GameSimulationScoring.LackOfInterestsWithFriendsUpdate(character, score, this.dateTime);
            GameTools.socialMediaPosting.Post(character, "lack_of_interests_with_friends_status", this.dateTime, null, score, (string text) => GameTools.socialMediaPosting.AppendEmoticon(score, text), 0);
            character.State.timeToUpdateOpinionOnInterestsWithFriends = this.dateTime.AddDays(1.0);
        }
    }
}
