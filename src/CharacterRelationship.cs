using System;

/// <summary>
/// One side of a relationship: what the owner thinks of the character with characterID. Each
/// character keeps its own copy, so the two sides are written together by the updater.
/// </summary>
public class CharacterRelationship
{
    public int characterID;
    public CharacterRelationshipType relationshipType;
    /// <summary>
    /// Friends run from -1 (enemies) through 0 (acquaintances) to 1 (friends); partners from 0 up
    /// to 3 (fully levelled), with -1 after a level down.
    /// </summary>
    public int level;
    public CharacterRelationshipHistory history;

    public int overallCompatibilityLevel;
    public int currentCompatibilityLevel;
    public bool compatibilityCalculated;

    public bool needsResolving;
    public int strike;

    public DateTime lastTimeLevelUpdated = DateTime.MinValue;
    public DateTime lastSignificantTimeTogether = DateTime.MinValue;
    public DateTime lastChatMinorEventDateTime = DateTime.MinValue;

    public BetterList<CharacterInfoCategoryTracking> categoryTracking = new BetterList<CharacterInfoCategoryTracking>();
    public BetterList<string> topicsDiscussedInChat = new BetterList<string>();
    public BetterList<string> successfulScheduledActivities = new BetterList<string>();
    public BetterList<string> unsuccessfulScheduledActivities = new BetterList<string>();

    public CharacterRelationship()
    {
    }

    public CharacterRelationship(int characterID)
    {
        this.characterID = characterID;
    }

    /// <summary>
    /// Returns the tracking entry for the category, or null when this relationship does not track
    /// it yet.
    /// </summary>
    public CharacterInfoCategoryTracking GetInfoTracking(CharacterInfoCategory category)
    {
        for (int i = 0; i < categoryTracking.size; i++)
        {
            if (categoryTracking[i].category == category)
            {
                return categoryTracking[i];
            }
        }

        return null;
    }

    public void ResetStrikes()
    {
        strike = 0;
    }
}
