using System;

/// <summary>
/// The relationship with the partner: besides the shared fields it holds the owner's opinions of
/// the partner and the topics the simulation picks for the couple's conversations.
/// </summary>
public class PartnerRelationship : CharacterRelationship
{
    public CharacterOpinions opinions = new CharacterOpinions();

    public int levelUpAttempts;
    public DateTime lastLevelChangeEventDateTime = DateTime.MinValue;
    public DateTime lastPartnerChatEventDateTime = DateTime.MinValue;

    /// <summary>
    /// Rebuilt by the simulation when rebuildDiscussionTopics is set or when either list is null.
    /// </summary>
    public BetterList<CharacterInfoCategory> positiveDiscussionTopics = new BetterList<CharacterInfoCategory>();
    public BetterList<CharacterInfoCategory> negativeDiscussionTopics = new BetterList<CharacterInfoCategory>();
    public bool rebuildDiscussionTopics = true;

    public PartnerRelationship()
    {
    }

    /// <summary>
    /// The opinions are about the partner, so they name the partner as their target
    /// (CharacterRelationshipUpdater and ProblemHelper compare it with partnerID).
    /// </summary>
    public PartnerRelationship(int characterID)
        : base(characterID)
    {
        opinions.SetCharacterID(characterID);
    }
}
