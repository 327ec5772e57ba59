/*
 * Handles a day without intimacy for an in-town character who has a partner. The skipped-intimacy
 * score applies whenever the partner is found. Only when the partner relationship already holds a
 * domestic intimacy opinion does a problem score follow, together with a -1 status post that names
 * the relationship and tags the partner.
 */
using System;

public class GameSimulationNoDailyIntimacyEvent : GameSimulationEventBase
{
    public int concernedCharacterID;

    public GameSimulationNoDailyIntimacyEvent(DateTime eventTime, int characterID)
    {
        this.dateTime = eventTime;
        this.concernedCharacterID = characterID;
    }

    public override void ProcessEvent(GameState gameState)
    {
        Character character = gameState.GetCharacterByID(this.concernedCharacterID);
        if (character != null && gameState.DoesCharacterLiveInTown(this.concernedCharacterID))
        {
            // The partner is looked up through the global GameWorld state, not the gameState
            // passed in.
            Character partner = GameWorld.GameState.GetCharacterByID(character.Relationships.partnerID);
            if (partner != null)
            {
                GameSimulationScoring.IntimacySkippedUpdate(character, partner, this.dateTime);
                PartnerRelationship partnerRelationship = character.Relationships.PartnerRelationship;
                // An existing intimacy opinion is what escalates the event to a problem score and
                // a public post.
                CharacterOpinion characterOpinion = partnerRelationship.opinions.Find("domestic", OpinionType.Intimacy);
                if (characterOpinion != null)
                {
                    GameSimulationScoring.IntimacyProblemUpdate(character, partner, this.dateTime);
                    // The description depends on the relationship type and level, the poster's
                    // voice and the partner's gender.
                    string detailedRelationshipStr = CharacterRelationshipHelper.GetRelationshipDescriptionForLevel(partnerRelationship.relationshipType, partnerRelationship.level, character.speechVoice, (Gender)partner.genderNumber);
                    SocialMediaPostingCriteria socialMediaPostingCriteria = new SocialMediaPostingCriteria();
                    socialMediaPostingCriteria.Add("no-intimacy");
                    int postIndex = GameTools.socialMediaPosting.PostIntimacyStatus(character, this.dateTime, socialMediaPostingCriteria, -1, delegate(string text)
                    {
                        // With a description, the placeholder becomes the description followed by
                        // the tag; without one, only "@tag1" is left, with no leading space.
                        if (!string.IsNullOrEmpty(detailedRelationshipStr))
                        {
                            text = text.Replace("@tag1Detailed", string.Format("{0} @tag1", detailedRelationshipStr));
                        }
                        else
                        {
                            text = text.Replace("@tag1Detailed", "@tag1");
                        }
                        return text;
                    });
                    // Tagging needs a real post index; -1 or lower means nothing was posted.
                    if (postIndex > -1)
                    {
                        GameTools.socialMediaPosting.TagCharacterInPost(partner, this.dateTime, postIndex);
                    }
                }
            }
        }
    }
}
