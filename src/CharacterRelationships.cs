/*
 * Tracks one character's ties to others, keyed by the other character's ID, along with a love
 * score kept between thresholds and a three-day history of that score. The relationships live in a
 * dictionary that FullSerializer saves. A parallel list mirrors it for indexed loops, and it is
 * rebuilt from the dictionary after loading, through the processor at the end, or whenever the two
 * counts differ. Lookups create a relationship on demand, so GetRelationshipWithCharacter always
 * returns one. The partner relationship is found by scanning the dictionary and is cached until it
 * is removed. Score changes go through SetLoveScore, and UpdateRelationshipsForEndOfDay shifts the
 * history once per day.
 */
using FullSerializer;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The processor attribute makes FullSerializer call AfterDeserialize, which rebuilds
/// relationshipList from the loaded dictionary.
/// </summary>
[fsObject(Processor = typeof(CharacterRelationshipsProcessor))]
public class CharacterRelationships
{
    public int ownerID;

    /// <summary>
    /// The setter is private, so the score changes only through SetLoveScore, which clamps it
    /// between VeryBadLoveScore and PerfectLoveScore.
    /// </summary>
    public int loveScore { get; private set; }
    public int houseHappiness = 50;
    /// <summary>
    /// Index 0 holds the most recent day; each end of day pushes the older entries one slot toward
    /// the end.
    /// </summary>
    public int[] previousDaysLoveScore = new int[3];
    public DateTime lastTimeReportedClampedMood = DateTime.MinValue;

    public int partnerID;

    public int affairID;

    public CharacterOpinions personalOpinions = new CharacterOpinions();
    public CharacterProblems problems = new CharacterProblems();

    public bool hasAffairGuilt;
    public bool hadAffair;
    public bool revealedAffair;

    public bool reportedBadLoveScore;
    /// <summary>
    /// Set by SetLoveScore when the requested score reached the maximum while that maximum is no
    /// higher than the VeryGood threshold.
    /// </summary>
    public bool clampedLoveScore;

    public CharacterLoveLevel lastLoveScoreDropReported = CharacterLoveLevel.Normal;
    /// <summary>
    /// Cleared at every end of day by UpdateRelationshipsForEndOfDay.
    /// </summary>
    public bool reportedLoveScoreDrop = false;

    /// <summary>
    /// Filled lazily by the PartnerRelationship property and cleared when that relationship is
    /// removed.
    /// </summary>
    private PartnerRelationship partnerRelationship;

    /// <summary>
    /// The fsProperty attribute makes this private dictionary part of the saved data; it is the
    /// source from which relationshipList is rebuilt.
    /// </summary>
    [fsProperty]
    private Dictionary<int, CharacterRelationship> characterRelationshipDict = new Dictionary<int, CharacterRelationship>();

    /// <summary>
    /// Mirrors the dictionary's values so loops can index by position; additions and removals
    /// update both collections together.
    /// </summary>
    private BetterList<CharacterRelationship> relationshipList = new BetterList<CharacterRelationship>();

    public CharacterRelationships()
    {
        // Starts the history and the score at the mid score, so the first averages are not pulled
        // down by zeros.
        ResetLoveScore();
    }

    public PartnerRelationship PartnerRelationship
    {
        get
        {
            // Scans only while the cache is empty; if no PartnerRelationship exists this returns
            // null and scans again on every call.
            if (partnerRelationship == null)
            {
                foreach (KeyValuePair<int, CharacterRelationship> kp in characterRelationshipDict)
                {
                    if (kp.Value is PartnerRelationship)
                    {
                        partnerRelationship = kp.Value as PartnerRelationship;
                        break;
                    }
                }
            }

            return partnerRelationship;
        }
    }

    public void SetCharacterID(int id)
    {
        ownerID = id;
        personalOpinions.SetCharacterID(id);
    }

    // This is the public function that you should be using
    public CharacterRelationship GetRelationshipWithCharacter(int characterID)
    {
        if (DoesRelationshipExist(characterID))
        {
            return characterRelationshipDict[characterID];
        }

        return CreateNewRelationship(characterID);
    }

    public bool DoesRelationshipExist(int characterID)
    {
        return characterRelationshipDict.ContainsKey(characterID);
    }

    // This is the public function that you should be using
    public CharacterRelationship CreateNewRelationship(int characterID)
    {
        return CreateNewRelationship(characterID, CharacterRelationshipType.NotEstablished);
    }

    public CharacterRelationship CreateNewRelationship(int characterID, CharacterRelationshipType relationshipType)
    {
        // Only logs the error; execution continues, so a relationship with the owner's own ID is
        // still created.
        if (characterID == ownerID)
        {
            Debug.LogError("Character is creating a relationship with themself.");
        }

        if (!DoesRelationshipExist(characterID))
        {
            CharacterRelationship newRelationship;
            // Only the Partner type gets the PartnerRelationship subclass, which is what the
            // PartnerRelationship property looks for.
            if (relationshipType == CharacterRelationshipType.Partner)
            {
                newRelationship = new PartnerRelationship(characterID);
            }
            else
            {
                newRelationship = new CharacterRelationship(characterID);
            }

            newRelationship.relationshipType = relationshipType;
            newRelationship.level = 0;

            CharacterInfoCategoryHelper.SetupBasicCategories(newRelationship);

            // Adding to both collections here keeps their counts equal, which
            // GetListOfRelationships relies on to skip a rebuild.
            characterRelationshipDict.Add(characterID, newRelationship);
            relationshipList.Add(newRelationship);

            return newRelationship;
        }
        else
        {
            // An existing relationship is returned unchanged, even if its type differs from the
            // one requested.
            return characterRelationshipDict[characterID];
        }
    }

    public void RemoveRelationshipWithCharacter(int characterID)
    {
        if (DoesRelationshipExist(characterID))
        {
            CharacterRelationship relationship = characterRelationshipDict[characterID];
            relationshipList.Remove(relationship);
            characterRelationshipDict.Remove(characterID);

            // Clearing the cache makes the PartnerRelationship property scan again on its next
            // read.
            if (relationship == partnerRelationship)
            {
                partnerRelationship = null;
            }
        }
    }

    public void UpdateRelationshipsForEndOfDay()
    {
        // With three entries [a, b, c], this loop gives [a, a, b], and the next line puts today's
        // score first, giving [today, a, b]; c is dropped.
        for (int i = previousDaysLoveScore.Length - 1; i >= 1; i--)
        {
            previousDaysLoveScore[i] = previousDaysLoveScore[i-1];
        }

        previousDaysLoveScore[0] = loveScore;

        reportedLoveScoreDrop = false;

        // this code is in here for the case of when the player's previous love score was bad, but their new previous love score is okay.
        // the code would have not set the last love score reported, so that needs to be done if it's not done already
        CharacterLoveLevel level = GetLoveScoreLevel(GetPreviousDaysAverageLoveScore());
        // This compares the enums' underlying values: only when the average level exceeds the last
        // reported level by more than one step is the last reported level raised to it.
        if (level - lastLoveScoreDropReported > 1)
        {
            lastLoveScoreDropReported = GetLoveScoreLevel(GetPreviousDaysAverageLoveScore());
        }
    }

    public void UpdateLoveScore(int scoreChange)
    {
        // Only gains count, and only when the partner relationship's level is at least 1; a
        // partner relationship must exist, because the property is read without a null check.
        if (scoreChange > 0 && PartnerRelationship.level >= 1)
        {
            Character owner = GameWorld.GameState.GetCharacterByID(ownerID);
            // Habit control is lowered only for an owner who is neither using a bad habit nor has
            // stopped one.
            if (owner.Personality.useBadHabit == false && owner.State.stoppedDoingBadHabit == false)
            {
                Character partner = GameWorld.GameState.GetCharacterByID(partnerID);
                bool prevHabitState = owner.Personality.useBadHabit;
                // Each love point removes five habit-control points: a gain of 3 subtracts 15, and
                // the result is clamped to the range -100 to 100.
                owner.Personality.habitControl -= Mathf.Abs(scoreChange * 5f);
                owner.Personality.habitControl = Mathf.Clamp(owner.Personality.habitControl, -100f, 100f);

                // The state is captured before the change, so this logs when reading useBadHabit
                // after the change gives a different value.
                if (prevHabitState != owner.Personality.useBadHabit)
                {
                    Debug.Log("habit changed for " + owner.GetDisplayName());
                }
            }
        }

        // The score change applies whether or not the habit branch ran.
        SetLoveScore(loveScore + scoreChange);
    }

    // Should only be called when the partner is initialized. 
    // Otherwise don't call this directly, use SetLoveScore and provide Thresholds.MidLoveScore()
    public void ResetLoveScore()
    {
        // Filling the whole history with the mid score makes GetPreviousDaysAverageLoveScore
        // return exactly the mid score until days pass.
        int midLoveScore = Thresholds.MidLoveScore();
        for (int i = 0; i < previousDaysLoveScore.Length; i++)
        {
            previousDaysLoveScore[i] = midLoveScore;
        }

        SetLoveScore(midLoveScore);
        // The last reported level starts at the level of the mid score.
        lastLoveScoreDropReported = GetLoveScoreLevel(midLoveScore);
    }

    public int GetMaxScore()
    {
        return Thresholds.PerfectLoveScore();
    }

    public void SetLoveScore(int score)
    {
        int maxScore = GetMaxScore();
        if (score >= maxScore && maxScore <= Thresholds.VeryGoodLoveScore())
        {
            clampedLoveScore = true;
        }
        else
        {
            clampedLoveScore = false;
        }

        // The lower bound is always VeryBadLoveScore and the upper bound is the Perfect threshold
        // from GetMaxScore.
        loveScore = Mathf.Clamp(score, Thresholds.VeryBadLoveScore(), maxScore);
    }

    public int GetPreviousDaysAverageLoveScore()
    {
        int total = 0;
        for (int i = 0; i < previousDaysLoveScore.Length; i++)
        {
            total += previousDaysLoveScore[i];
        }

        // Integer division truncates: a history of 50, 51, 51 totals 152, and 152 / 3 gives 50.
        return total / previousDaysLoveScore.Length;
    }

    public BetterList<CharacterRelationship> GetListOfRelationships()
    {
        // Only a count mismatch triggers a rebuild; lists with equal counts but different contents
        // are returned as they are.
        if (relationshipList.Count != characterRelationshipDict.Count)
        {
            RefreshRelationshipList();
        }

        return relationshipList;
    }

    public BetterList<Character> GetListOfRelationshipCharacters(GameState gameState)
    {
        // A null argument falls back to the global game state.
        if (gameState == null)
        {
            gameState = GameWorld.GameState;
        }

        BetterList<Character> list = new BetterList<Character>();
        foreach (KeyValuePair<int, CharacterRelationship> kp in characterRelationshipDict)
        {
            // Skips the owner's own ID and any ID for which the game state returns no character.
            if (kp.Key != ownerID)
            {
                Character relationshipCharacter = gameState.GetCharacterByID(kp.Key);
                if (relationshipCharacter != null)
                {
                    list.Add(relationshipCharacter);
                }
            }
        }

        return list;
    }

    public CharacterLoveLevel GetLoveScoreLevel()
    {
        return GetLoveScoreLevel(loveScore);
    }

    /// <summary>
    /// Thresholds are checked in ascending order, and each lower bound is inclusive: a value equal
    /// to BadLoveScore is Bad, not VeryBad.
    /// </summary>
    public static CharacterLoveLevel GetLoveScoreLevel(int value)
    {
        if (value < Thresholds.BadLoveScore())
        {
            return CharacterLoveLevel.VeryBad;
        }
        else if (value < Thresholds.NormalLoveScore())
        {
            return CharacterLoveLevel.Bad;
        }
        else if (value < Thresholds.GoodLoveScore())
        {
            return CharacterLoveLevel.Normal;
        }
        else if (value < Thresholds.VeryGoodLoveScore())
        {
            return CharacterLoveLevel.Good;
        }
        else
        {
            return CharacterLoveLevel.VeryGood;
        }
    }

    public void NormalizeOpinions(Character character, DateTime dateTime)
    {
        personalOpinions.Normalize(character, dateTime);
        // Normalizes the partner's opinions as well, so a partner relationship must exist.
        PartnerRelationship.opinions.Normalize(character, dateTime);
    }

    public void NormalizeProblems(Character character, DateTime dateTime)
    {
        problems.Normalize(character, dateTime);
    }

    public int GetNumberOfFriendRelationships(bool includeAcquaintances = false)
    {
        int count = 0;
        for (int i = 0; i < relationshipList.size; i++)
        {
            // Counts Friend relationships above level 0, plus those at exactly level 0 when
            // acquaintances are included; negative levels are never counted.
            if ((relationshipList[i].level > 0 && relationshipList[i].relationshipType == CharacterRelationshipType.Friend) || 
                (includeAcquaintances && relationshipList[i].level == 0 && relationshipList[i].relationshipType == CharacterRelationshipType.Friend))
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Counts interest activities shared with friends that have no planned event yet. It first
    /// checks the character's own planned activities, then those of friends that point at this
    /// character.
    /// </summary>
    public int GetNumberOfInterestsDoneWithFriends(Character character, GameState gameState, int exitEarlyAmount)
    {
        int count = 0;
        for (int i = 0; i < character.State.plannedActivities.size; i++)
        {
            PlannedActivity plannedActivity = character.State.plannedActivities[i];
            // An otherCharacterID of 0 marks an activity with no partner character.
            if (plannedActivity.activityType == ScheduleActivityType.Interest && plannedActivity.otherCharacterID != 0)
            {
                // This call creates a NotEstablished relationship when none exists, so counting
                // can add entries to the dictionary.
                CharacterRelationship relationship = GetRelationshipWithCharacter(plannedActivity.otherCharacterID);
                if (relationship.relationshipType == CharacterRelationshipType.Friend)
                {
                    PlannedEvent plannedEvent = gameState.GetPlannedEventForPlannedActivity(plannedActivity);
                    if (plannedEvent == null)
                    {
                        count++;
                    }
                }
            }
        }

        // The early exit is checked only between the two loops, so the first loop always runs in
        // full.
        if (exitEarlyAmount > 0 && count >= exitEarlyAmount)
        {
            return count;
        }

        // This second pass looks only at Friend relationships above level 0, unlike the first
        // pass, which accepts any level.
        for (int i = 0; i < relationshipList.size; i++)
        {
            if (relationshipList[i].relationshipType == CharacterRelationshipType.Friend && relationshipList[i].level > 0)
            {
                Character otherCharacter = gameState.GetCharacterByID(relationshipList[i].characterID);
                PlannedActivity plannedActivity = otherCharacter.State.GetPlannedActivityWithCharacter(character.GetCharacterID());
                if (plannedActivity != null && plannedActivity.activityType == ScheduleActivityType.Interest)
                {
                    PlannedEvent plannedEvent = gameState.GetPlannedEventForPlannedActivity(plannedActivity);
                    if (plannedEvent == null)
                    {
                        count++;
                    }
                }
            }
        }

        return count;
    }

    public void ResetWeeklyTopics()
    {
        // Only these three topics are cleared each week; any other discussed topics stay recorded.
        PartnerRelationship.topicsDiscussedInChat.Remove("weather");
        PartnerRelationship.topicsDiscussedInChat.Remove("chores");
        PartnerRelationship.topicsDiscussedInChat.Remove("food");
    }

    public void AfterDeserialize()
    {
        RefreshRelationshipList();
    }

    /// <summary>
    /// Rebuilds the list in the dictionary's enumeration order, discarding whatever order the list
    /// had before.
    /// </summary>
    private void RefreshRelationshipList()
    {
        relationshipList.Clear();
        foreach(KeyValuePair<int, CharacterRelationship> kp in characterRelationshipDict)
        {
            relationshipList.Add(kp.Value);
        }
    }
}

// Script that rebuilds the relationship list of the CharacterRelationships class after deserialization.
public class CharacterRelationshipsProcessor : fsObjectProcessor
{
    public override void OnAfterDeserialize(Type storageType, object instance)
    {
        base.OnAfterDeserialize(storageType, instance);

        // The cast yields null for any other instance type, in which case nothing is rebuilt.
        CharacterRelationships relationships = instance as CharacterRelationships;
        if (relationships != null)
        {
            relationships.AfterDeserialize();
        }
    }
}
