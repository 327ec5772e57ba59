/*
 * Applies relationship changes between two characters and keeps both sides in step: each level,
 * type, history flag and compatibility value written on one character's record about the other is
 * mirrored on the other's record. The public entry points cover partnering, acquaintance, friend
 * and enemy transitions, partner level-up and level-down outcomes, and forming, breaking up and
 * removing couples. Each one changes the records first and then fans out to side effects: timeline
 * posts, weekly progress lists, town stats, achievements, private messages and schedule rebuilds.
 * Most of that state is reached through GameWorld.GameState, even in methods that also take a
 * gameState parameter. The threshold message helper sets needsResolving on a record, and the
 * level-up and level-down handlers later clear that flag and close the pending threshold message.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds no fields, so any instance behaves the same; HandleCharactersBecomingNewCouple creates a
/// fresh one to call MakePartners.
/// </summary>
public class CharacterRelationshipUpdater
{
	public CharacterRelationshipUpdater()
	{

	}

	/// <summary>
	/// Ends each character's current partner record, then creates fresh Partner records between the
	/// two at level 0. Only the caller's side of an old partnership is removed here; the former
	/// partner's record pointing back is left as it was.
	/// </summary>
	public void MakePartners(Character character1, Character character2, DateTime dateTime, CharacterScoring scoring)
	{
		if(character1.Relationships.PartnerRelationship != null)
		{
			character1.Relationships.RemoveRelationshipWithCharacter(character1.Relationships.PartnerRelationship.characterID);
		}
		if(character2.Relationships.PartnerRelationship != null)
		{
			character2.Relationships.RemoveRelationshipWithCharacter(character2.Relationships.PartnerRelationship.characterID);
		}
		// Drops any earlier record between the two, such as a friendship, so the new partner
		// records start without the old level or history flags.
		character1.Relationships.RemoveRelationshipWithCharacter(character2.GetCharacterID());
		character2.Relationships.RemoveRelationshipWithCharacter(character1.GetCharacterID());

		CharacterRelationship newRelationship = character1.Relationships.CreateNewRelationship(character2.GetCharacterID(), CharacterRelationshipType.Partner);
		CharacterRelationship relationship2 = character2.Relationships.CreateNewRelationship(character1.GetCharacterID(), CharacterRelationshipType.Partner);

		// Type and level are set explicitly whatever CreateNewRelationship initialised them to.
		newRelationship.relationshipType = CharacterRelationshipType.Partner;
		relationship2.relationshipType = CharacterRelationshipType.Partner;

		newRelationship.level = 0;
		relationship2.level = 0;

		// loveScore lives on the character's Relationships rather than on a single record, so both
		// characters restart it for the new partnership.
		character1.Relationships.ResetLoveScore();
		character2.Relationships.ResetLoveScore();

		CharacterInfoCategoryHelper.UpdateCategoriesForRelationshipLevel(newRelationship);
		CharacterInfoCategoryHelper.UpdateCategoriesForRelationshipLevel(relationship2);

		character1.Personality.goodHabitRevealed = true;
		character2.Personality.goodHabitRevealed = true;

		// partnerID is what the rest of this class reads to find a partner, for example in
		// CalculateRelationshipCompatibilityForCharacters, the timeline comment logic and
		// RemoveProblemsAndAdviceAboutCharacterPartner.
		character1.Relationships.partnerID = character2.GetCharacterID();
		character2.Relationships.partnerID = character1.GetCharacterID();

		newRelationship.lastTimeLevelUpdated = dateTime;
		relationship2.lastTimeLevelUpdated = dateTime;
		UpdateRelationshipHistory(newRelationship, CharacterRelationshipHistory.Partners);
		UpdateRelationshipHistory(relationship2, CharacterRelationshipHistory.Partners);

		RelationshipDebug.AddRelationshipChange(character1, character2, dateTime);
		RelationshipDebug.AddRelationshipChange(character2, character1, dateTime);

		// Must run after both records exist, because CalculateRelationshipCompatibility looks both
		// up and dereferences them without a null check.
		CalculateRelationshipCompatibility(character1, character2, new CharacterCompatibility(), scoring);
	}

	/// <summary>
	/// Level 0 marks an acquaintance; the tutorial message is sent only until the player has seen
	/// it.
	/// </summary>
	public void MakeAcquaintances(GameState gameState, Character character1, Character character2, DateTime dateTime, CharacterScoring scoring)
	{
		NonPartnerRelationshipChange(gameState, character1, character2, 0, dateTime, scoring);
		if(!gameState.player.tutorial.HasSeenMessage("#tutAcquaintances1"))
		{
			gameState.gameSimulation.SendTutorialMessage("#tutAcquaintances1");
		}
	}

	public void MakeFriends(GameState gameState, Character character1, Character character2, DateTime dateTime, CharacterScoring scoring)
	{
		NonPartnerRelationshipChange(gameState, character1, character2, 1, dateTime, scoring);
	}

	/// <summary>
	/// Level -1 marks an enemy. If character1's affair is with character2, RemoveAffair clears it
	/// and also removes their shared plans; otherwise the plans are removed directly, so both paths
	/// drop what the two had scheduled together.
	/// </summary>
	public void MakeEnemies(GameState gameState, Character character1, Character character2, DateTime dateTime, CharacterScoring scoring)
	{
		NonPartnerRelationshipChange(gameState, character1, character2, -1, dateTime, scoring);

		if(character1.Relationships.affairID == character2.GetCharacterID())
		{
			RemoveAffair(gameState, character1, character2, dateTime);
		}
		else
		{
			RemoveActivitiesAndEventsBetweenFriends(gameState, character1, character2, dateTime);
		}
	}

	/// <summary>
	/// Acts only when character1's affairID points at character2, but then clears affairID and
	/// revealedAffair on both sides without checking character2's value.
	/// </summary>
	public void RemoveAffair(GameState gameState, Character character1, Character character2, DateTime dateTime)
	{
		if(character1.Relationships.affairID == character2.GetCharacterID())
		{
			character1.Relationships.affairID = 0;
			character2.Relationships.affairID = 0;

			character1.Relationships.revealedAffair = false;
			character2.Relationships.revealedAffair = false;

			RemoveActivitiesAndEventsBetweenFriends(gameState, character1, character2, dateTime);
		}
	}

	/// <summary>
	/// Removes three kinds of shared plans: each character's plannedActivities naming the other,
	/// global plannedEvents between the two in either direction, and schedule activities owned by
	/// one with the other as a participant. All loops run backwards so RemoveAt does not shift
	/// entries that have not been visited yet.
	/// </summary>
	private void RemoveActivitiesAndEventsBetweenFriends(GameState gameState, Character character1, Character character2, DateTime dateTime)
	{
		for(int i = character1.State.plannedActivities.Count - 1; i >= 0; i--)
		{
			if(character1.State.plannedActivities[i].otherCharacterID == character2.GetCharacterID())
			{
				character1.State.plannedActivities.RemoveAt(i);
			}
		}
		for(int i = character2.State.plannedActivities.Count - 1; i >= 0; i--)
		{
			if(character2.State.plannedActivities[i].otherCharacterID == character1.GetCharacterID())
			{
				character2.State.plannedActivities.RemoveAt(i);
			}
		}

		// Captured by the lambda below, so the schedule updater's calls to it can raise the flag.
		// Removals from the per-character plannedActivities lists alone never set it.
		bool scheduleNeedsUpdating = false;

		// Matches only when one of the pair owns the activity and the other is listed in it; an
		// activity owned by a third character that includes both is kept.
		ShouldRemoveActivityDelegate removeActivityDelegate = (ScheduleActivity activityBeingRemoved, Character scheduleOwningCharacter, ScheduleDay dayOfActivity) =>
		{
			if((activityBeingRemoved.eventOwnerID == character1.GetCharacterID() && activityBeingRemoved.otherCharacterIDs.Contains(character2.GetCharacterID())) ||
				(activityBeingRemoved.eventOwnerID == character2.GetCharacterID() && activityBeingRemoved.otherCharacterIDs.Contains(character1.GetCharacterID())))
			{
				scheduleNeedsUpdating = true;
				return true;
			}
			return false;
		};

		// Events are matched on client and other character in either order, so an event with A as
		// client and B as other is removed just as one with B as client and A as other.
		for(int i = gameState.plannedEvents.Count - 1; i >= 0; i--)
		{
			PlannedEvent plannedEvent = gameState.plannedEvents[i];
			if((plannedEvent.clientCharacterID == character1.GetCharacterID() && plannedEvent.otherCharacterID == character2.GetCharacterID()) ||
				(plannedEvent.clientCharacterID == character2.GetCharacterID() && plannedEvent.otherCharacterID == character1.GetCharacterID()))
			{
				scheduleNeedsUpdating = true;
				gameState.plannedEvents.RemoveAt(i);
			}
		}

		gameState.gameSimulation.ScheduleUpdater.RemoveActivitiesForCharacter(character1, removeActivityDelegate, dateTime.Hour);
		gameState.gameSimulation.ScheduleUpdater.RemoveActivitiesForCharacter(character2, removeActivityDelegate, dateTime.Hour);

		// The full per-character schedule rebuild runs only when an event or schedule activity was
		// actually removed.
		if(scheduleNeedsUpdating)
		{
			gameState.gameSimulation.ScheduleUpdater.FullUpdateForCharacter(character1);
			gameState.gameSimulation.ScheduleUpdater.FullUpdateForCharacter(character2);
		}
	}

	/// <summary>
	/// Acquaintance, friend and enemy all use the Friend type and differ only by level: 0, 1 and
	/// -1. Missing records are created, so callers do not need an existing relationship.
	/// </summary>
	private void NonPartnerRelationshipChange(GameState gameState, Character character1, Character character2, int level, DateTime dateTime, CharacterScoring scoring)
	{
		CharacterRelationship relationship1 = character1.Relationships.GetRelationshipWithCharacter(character2.GetCharacterID());
		CharacterRelationship relationship2 = character2.Relationships.GetRelationshipWithCharacter(character1.GetCharacterID());

		if(relationship1 == null)
		{
			relationship1 = character1.Relationships.CreateNewRelationship(character2.GetCharacterID());
		}

		if(relationship2 == null)
		{
			relationship2 = character2.Relationships.CreateNewRelationship(character1.GetCharacterID());
		}

		relationship1.relationshipType = CharacterRelationshipType.Friend;
		relationship2.relationshipType = CharacterRelationshipType.Friend;

		// Only relationship1's level is read; relationship2 is assumed to carry the same value,
		// which this class keeps true by always writing both.
		int previousLevel = relationship1.level;

		// Level 0 is always processed, even when the pair are already acquaintances, so each
		// MakeAcquaintances call posts a new-friends event and adds the Acquaintances flag. For a
		// non-zero level the body runs only on a real change: MakeFriends on a pair already at
		// level 1 only resets the type to Friend.
		if(level != previousLevel || level == 0)
		{
			relationship1.level = level;
			relationship2.level = level;
			CharacterInfoCategoryHelper.UpdateCategoriesForRelationshipLevel(relationship1);
			CharacterInfoCategoryHelper.UpdateCategoriesForRelationshipLevel(relationship2);

			if(level == 0)
			{
				PostNewFriendsTimelineEvent(character1, character2, dateTime);
			}
			else
			{
				PostRelationshipChangeTimelineEvent(character1, character2, previousLevel, relationship1, dateTime);

				// Picks the weekly list from the transition: 0 to 1 goes to friendsMade, -1 to 1
				// goes to enemiesBecameFriends, and any move to -1 goes to enemiesMade. A move
				// from a positive level to another positive level leaves the list null and records
				// nothing.
				BetterList<WeeklyProgressCharacterPair> accumulatedListAll = null;
				if(previousLevel == 0 && level > 0) // new friends
				{
					accumulatedListAll = gameState.weeklyProgress.friendsMade;
				}
				else if(previousLevel < 0 && level > 0) // Enemies Reconcile
				{
					accumulatedListAll = gameState.weeklyProgress.enemiesBecameFriends;
				}
				else if(level < 0) // New enemies
				{
					accumulatedListAll = gameState.weeklyProgress.enemiesMade;
				}

				if(accumulatedListAll != null)
				{
					// A pair counts as already listed in either order, and the scan covers the
					// whole list rather than stopping at the first match.
					bool addNewPair = true;
					foreach(WeeklyProgressCharacterPair characterPair in accumulatedListAll)
					{
						if(characterPair.character1.id == character1.GetCharacterID() && characterPair.character2.id == character2.GetCharacterID())
						{
							addNewPair = false;
						}
						else if(characterPair.character1.id == character2.GetCharacterID() && characterPair.character2.id == character1.GetCharacterID())
						{
							addNewPair = false;
						}
					}
					if(addNewPair)
					{
						// Each pair stores both characters' occupation success levels as they are
						// at the moment of the change.
						accumulatedListAll.Add(new WeeklyProgressCharacterPair(character1.GetCharacterID(),
							character1.Occupation.successLevel, character2.GetCharacterID(), character2.Occupation.successLevel));
					}
				}

				// Only a positive level can raise the friend count, so the achievement check is
				// skipped for enemies.
				if(level > 0)
				{
					CheckNumberOfFriendsAchievement(gameState, character1);
					CheckNumberOfFriendsAchievement(gameState, character2);
				}
			}

			relationship1.lastTimeLevelUpdated = dateTime;
			relationship2.lastTimeLevelUpdated = dateTime;

			// Friends and Enemies flags, and their town stats, are added only the first time for a
			// pair, checked on relationship1. Falling out and making up again does not add to
			// totalFriends twice.
			if(level == 0)
			{
				UpdateRelationshipHistory(relationship1, CharacterRelationshipHistory.Acquaintances);
				UpdateRelationshipHistory(relationship2, CharacterRelationshipHistory.Acquaintances);
			}
			else if(level > 0 && (relationship1.history & CharacterRelationshipHistory.Friends) == 0)
			{
				UpdateRelationshipHistory(relationship1, CharacterRelationshipHistory.Friends);
				UpdateRelationshipHistory(relationship2, CharacterRelationshipHistory.Friends);

				StatHelper.UpdateTownStat(gameState, StatStrings.totalFriends);
				// The weekly mission stat is updated through GameWorld.GameState rather than the
				// gameState parameter used on the line above.
				StatHelper.UpdateWeeklyMissionStat(GameWorld.GameState, StatStrings.totalFriends);
			}
			else if(level < 0 && (relationship1.history & CharacterRelationshipHistory.Enemies) == 0)
			{
				UpdateRelationshipHistory(relationship1, CharacterRelationshipHistory.Enemies);
				UpdateRelationshipHistory(relationship2, CharacterRelationshipHistory.Enemies);

				StatHelper.UpdateTownStat(gameState, StatStrings.totalEnemies);
			}

			// Reconciled counts any move from a negative level to zero or above. Example: -1 to 0
			// adds the flag and the town stat here, but enemiesBecameFriends above needed the
			// level to be above 0.
			if(level >= 0 && previousLevel < 0 && (relationship1.history & CharacterRelationshipHistory.Reconciled) == 0)
			{
				UpdateRelationshipHistory(relationship1, CharacterRelationshipHistory.Reconciled);
				UpdateRelationshipHistory(relationship2, CharacterRelationshipHistory.Reconciled);

				StatHelper.UpdateTownStat(gameState, StatStrings.totalFriendsReconciled);
			}
		}
	}

	/// <summary>
	/// Replaces Unknown outright instead of OR-ing into it, so Unknown is never combined with a
	/// real flag; later flags build up with bitwise OR.
	/// </summary>
	private void UpdateRelationshipHistory(CharacterRelationship relationship, CharacterRelationshipHistory historyToAdd)
	{
		if(relationship.history == CharacterRelationshipHistory.Unknown)
		{
			relationship.history = historyToAdd;
		}
		else
		{
			relationship.history |= historyToAdd;
		}
	}

	/// <summary>
	/// Each character's partner is found through partnerID and dereferenced, so every listed
	/// character must have a partner. When both members of a couple are in the list, the second
	/// pass finds compatibilityCalculated already set and skips the scoring.
	/// </summary>
	public void CalculateRelationshipCompatibilityForCharacters(GameState gameState, BetterList<Character> characterList, CharacterCompatibility compatibility, CharacterScoring scoring)
	{
		for(int i = 0; i < characterList.size; i++)
		{
			Character partner = gameState.GetCharacterByID(characterList[i].Relationships.partnerID);
			CalculateRelationshipCompatibility(characterList[i], partner, compatibility, scoring);
		}
	}

	/// <summary>
	/// Cached by the compatibilityCalculated flag on relationship1. Overall level comes from
	/// scoring all categories and current level from relationship scoring, and both records receive
	/// identical values. Either record missing makes this fail.
	/// </summary>
	public void CalculateRelationshipCompatibility(Character character1, Character character2, CharacterCompatibility compatibility, CharacterScoring scoring)
	{
		CharacterRelationship relationship1 = character1.Relationships.GetRelationshipWithCharacter(character2.GetCharacterID());
		CharacterRelationship relationship2 = character2.Relationships.GetRelationshipWithCharacter(character1.GetCharacterID());

		if(!relationship1.compatibilityCalculated)
		{
			CharacterCompatibility.CompatibilityResults compatibilityResult =  compatibility.ScoreCharactersByAllCategories(character1, character2, scoring, false);
			int overAllCompatibilityLevel = compatibility.GetCompatibilityLevel(compatibilityResult);
			relationship1.overallCompatibilityLevel = overAllCompatibilityLevel;
			relationship2.overallCompatibilityLevel = overAllCompatibilityLevel;

			compatibilityResult = compatibility.ScoreCharactersByRelationship(character1, character2, scoring);
			int currentCompatibility = compatibility.GetCompatibilityLevel(compatibilityResult);
			relationship1.currentCompatibilityLevel = currentCompatibility;
			relationship2.currentCompatibilityLevel = currentCompatibility;

			relationship1.compatibilityCalculated = true;
			relationship2.compatibilityCalculated = true;
		}
	}

	/// <summary>
	/// Does nothing at all for a NotEstablished record, including sending no message. On success
	/// the shared level goes up by one and the rest of the method resolves love scores, messages
	/// and debug output whether or not the attempt succeeded.
	/// </summary>
	public void HandlePartnerLevelUpAttempt(Character character1, Character character2, bool success, DateTime dateTime)
	{
		CharacterRelationship relationship1 = character1.Relationships.GetRelationshipWithCharacter(character2.GetCharacterID());
		CharacterRelationship relationship2 = character2.Relationships.GetRelationshipWithCharacter(character1.GetCharacterID());

		if(relationship1.relationshipType != CharacterRelationshipType.NotEstablished)
		{
			if(success)
			{
				int previousLevel = relationship1.level;
				relationship1.level++;
				relationship2.level = relationship1.level;

				// Level 3 skips category updates, the timeline post and the schedule change.
				// Example: 0 to 1 updates categories, sets habitControl to -1 for both, posts and
				// clears future schedules, while 2 to 3 only records the time and recomputes
				// compatibility.
				if(relationship1.level < 3) // update uses level assuming partners have levels 0-2 but maxes are being handled here
				{
					CharacterInfoCategoryHelper.UpdateCategoriesForRelationshipLevel(relationship1);
					CharacterInfoCategoryHelper.UpdateCategoriesForRelationshipLevel(relationship2);

					if(relationship1.level == 1)
					{
						character1.Personality.habitControl = -1;
						character2.Personality.habitControl = -1;
					}

					PostRelationshipChangeTimelineEvent(character1, character2, previousLevel, relationship1, dateTime);
					RelationshipChangedSimulationUpdate(character1, character2, false);
				}

				relationship1.lastTimeLevelUpdated = dateTime;
				relationship2.lastTimeLevelUpdated = dateTime;

				// Clearing the cache flag forces the next line to rescore with the new level.
				relationship1.compatibilityCalculated = false;
				relationship2.compatibilityCalculated = false;

				CalculateRelationshipCompatibility(character1, character2, new CharacterCompatibility(), ActivityHelper.characterScoring);
			}

			// Sent before the love scores are reset, for both success and failure.
			SendRelationshipResolvedPM(character1, character2, true, success, false, dateTime);

			int character1InitalLoveScore = character1.Relationships.loveScore;
			int character2InitalLoveScore = character2.Relationships.loveScore;

			character1.Relationships.ResetLoveScore();
			// On failure the change is the initial score minus the reset score. On success it is
			// the distance from initial up to perfect, plus the size of the very bad score, plus
			// the reset score. With illustrative values of perfect 100, very bad -100, initial 90
			// and a reset to 0: (100 - 90) + 100 + 0 = 110.
			int character1ScoreChange = !success ?
				character1InitalLoveScore - character1.Relationships.loveScore :
				((Thresholds.PerfectLoveScore() - character1InitalLoveScore) + (Mathf.Abs(Thresholds.VeryBadLoveScore())) + character1.Relationships.loveScore);
			int character2ScoreChange = 0;

			// On failure, character2 is reset only when its score is above the middle threshold;
			// otherwise its score is kept and its change stays 0.
			if(success || (character2.Relationships.loveScore > Thresholds.MidLoveScore() ))
			{
				character2.Relationships.ResetLoveScore();
				character2ScoreChange = !success ?
				character2InitalLoveScore - character2.Relationships.loveScore :
				((Thresholds.PerfectLoveScore() - character2InitalLoveScore) + (Mathf.Abs(Thresholds.VeryBadLoveScore())) + character2.Relationships.loveScore);
			}

			relationship1.needsResolving = false;
			relationship2.needsResolving = false;

			if(success)
			{
				// Finds the couple by character1 membership only; if no couple contains
				// character1, null is passed to CoupleLevelledUp.
				CharacterCouple couple = null;
				for(int i = 0; i < GameWorld.GameState.couples.size; i++)
				{
					if(GameWorld.GameState.couples[i].character1 == character1 || GameWorld.GameState.couples[i].character2 == character1)
					{
						couple = GameWorld.GameState.couples[i];
						break;
					}
				}
				GameWorld.GameState.player.progression.CoupleLevelledUp(GameWorld.GameState, couple);
			}
			
			string overrideActivity = !success ? "partnerLevelUpFailed" : "partnerLevelUp";

			SimulationDebug.WriteScoreChangeInformation(character1, character2, dateTime.Hour,
				overrideActivity, SimulationDebugScoreChangeType.LoveScore,
				character1ScoreChange, character1InitalLoveScore, character1.Relationships.loveScore);

			SimulationDebug.WriteScoreChangeInformation(character2, character1, dateTime.Hour,
				overrideActivity, SimulationDebugScoreChangeType.LoveScore,
				character2ScoreChange, character2InitalLoveScore, character2.Relationships.loveScore);

			RelationshipDebug.AddRelationshipChange(character1, character1, dateTime);
			RelationshipDebug.AddRelationshipChange(character2, character2, dateTime);
		}
	}

	/// <summary>
	/// With downgradeRelationship the shared level drops to GetLevelDownLevel's result. Without it
	/// the level is kept and only low love scores are reset.
	/// </summary>
	private void HandlePartnerLevelDown(Character character1, Character character2, bool downgradeRelationship, DateTime dateTime)
	{
		CharacterRelationship relationship1 = character1.Relationships.GetRelationshipWithCharacter(character2.GetCharacterID());
		CharacterRelationship relationship2 = character2.Relationships.GetRelationshipWithCharacter(character1.GetCharacterID());

		if(relationship1.relationshipType != CharacterRelationshipType.NotEstablished)
		{
			if(downgradeRelationship)
			{
				int previousLevel = relationship1.level;
				relationship1.level = GetLevelDownLevel(relationship1);
				relationship2.level = relationship1.level;

				// GetLevelDownLevel gives -1 for a Partner record, so a partner downgrade never
				// posts here while a Friend downgrade always does.
				if(relationship1.level >= 0 || relationship1.relationshipType != CharacterRelationshipType.Partner)
				{
					PostRelationshipChangeTimelineEvent(character1, character2, previousLevel, relationship1, dateTime);
				}

				relationship1.lastTimeLevelUpdated = dateTime;
				relationship2.lastTimeLevelUpdated = dateTime;
			}

			int character1InitalLoveScore = character1.Relationships.loveScore;
			int character2InitalLoveScore = character2.Relationships.loveScore;

			// A rescue leaves scores at or above the middle threshold untouched and resets only
			// those below it. A downgrade forces both scores to the very bad threshold.
			if(!downgradeRelationship) // save by inaction
			{
				if(character1.Relationships.loveScore < Thresholds.MidLoveScore()) 
				{
					character1.Relationships.ResetLoveScore();
				}
				if(character2.Relationships.loveScore < Thresholds.MidLoveScore()) 
				{
					character2.Relationships.ResetLoveScore();
				}
			}
			else
			{
				character1.Relationships.SetLoveScore(Thresholds.VeryBadLoveScore());
				character2.Relationships.SetLoveScore(Thresholds.VeryBadLoveScore());
			}

			// Measured as new minus initial, so a drop shows as a negative change here, unlike the
			// failure formula in the level-up handler.
			int character1ScoreChange = character1.Relationships.loveScore - character1InitalLoveScore;
			int character2ScoreChange = character2.Relationships.loveScore - character2InitalLoveScore;

			relationship1.needsResolving = false;
			relationship2.needsResolving = false;

			string overrideActivity = !downgradeRelationship ? "partnerLevelDownSaved" : "partnerLevelDown";

			SimulationDebug.WriteScoreChangeInformation(character1, character2, dateTime.Hour,
				overrideActivity, SimulationDebugScoreChangeType.LoveScore,
				character1ScoreChange, character1InitalLoveScore, character1.Relationships.loveScore);

			SimulationDebug.WriteScoreChangeInformation(character2, character1, dateTime.Hour,
				overrideActivity, SimulationDebugScoreChangeType.LoveScore,
				character2ScoreChange, character2InitalLoveScore, character2.Relationships.loveScore);

			RelationshipDebug.AddRelationshipChange(character1, character2, dateTime);
			RelationshipDebug.AddRelationshipChange(character2, character1, dateTime);
		}
	}

	/// <summary>
	/// Both established types drop to -1. Any other type logs an error and returns 0.
	/// </summary>
	private int GetLevelDownLevel(CharacterRelationship relationship)
	{
		if(relationship.relationshipType == CharacterRelationshipType.Partner)
		{
			return -1;
		}
		else if(relationship.relationshipType == CharacterRelationshipType.Friend)
		{
			return -1;
		}
		else
		{
			Debug.LogError("Levelling down characters that haven't established a relationship.");
			return 0;
		}
	}

	/// <summary>
	/// The resolved message reports success when the relationship was saved, which is why
	/// !downgradeRelationship is passed.
	/// </summary>
	public void HandlePartnerLevelDownAttempt(Character character1, Character character2, bool downgradeRelationship, DateTime dateTime)
	{
		HandlePartnerLevelDown(character1, character2, downgradeRelationship, dateTime);
		SendRelationshipResolvedPM(character1, character2, false, !downgradeRelationship, false, dateTime);
	}

	/// <summary>
	/// Touches only character1's side: resets its love score and clears needsResolving on
	/// relationship1, while character2's score and record are left unchanged and no message is
	/// sent.
	/// </summary>
	public void HandlePartnerLevelUpInaction(Character character1, Character character2, DateTime dateTime)
	{
		CharacterRelationship relationship1 = character1.Relationships.GetRelationshipWithCharacter(character2.GetCharacterID());
		int character1InitalLoveScore = character1.Relationships.loveScore;
		character1.Relationships.ResetLoveScore();
		relationship1.needsResolving = false;
		int character1ScoreChange = character1InitalLoveScore - character1.Relationships.loveScore;

		SimulationDebug.WriteScoreChangeInformation(character1, character2, dateTime.Hour,
			"partnerLevelUpFailed", SimulationDebugScoreChangeType.LoveScore,
			character1ScoreChange, character1InitalLoveScore, character1.Relationships.loveScore);

		RelationshipDebug.AddRelationshipChange(character1, character1, dateTime);
	}

	/// <summary>
	/// Inaction on a level-down always downgrades, and the resolved message is flagged as caused by
	/// inaction.
	/// </summary>
	public void HandlePartnerLevelDownInaction(Character character1, Character character2, DateTime dateTime)
	{
		HandlePartnerLevelDown(character1, character2, true, dateTime);
		SendRelationshipResolvedPM(character1, character2, false, false, true, dateTime);
	}

	/// <summary>
	/// Looks in the sender's thread for the first open threshold message about the subject. If that
	/// message's score was at or above the middle threshold, it is closed and the new message uses
	/// the relationship-changed text. If it was below and the new message is positive, nothing is
	/// sent. If there is no open message, a plain new one is sent.
	/// </summary>
	public void SendRelationshipThresholdPM(Character sender, Character subject, bool isPositiveMessage, DateTime dateTime)
	{
		PrivateMessageThread thread = GameWorld.GameState.privateMessageInbox.GetThreadForCharacter(sender.GetCharacterID());

		bool dealingWithMajorChange = false;

		for(int i = 0; i < thread.messages.size; i++)
		{
			if((thread.messages[i]) is RelationshipThresholdMessage)
			{
				RelationshipThresholdMessage priorMessage = (thread.messages[i]) as RelationshipThresholdMessage;
				if(priorMessage.actionState != ActionMessageState.Finished && priorMessage.subjectCharacterID == subject.GetCharacterID())
				{
					if(priorMessage.relationshipScore >= Thresholds.MidLoveScore())
					{
						priorMessage.actionState = ActionMessageState.Finished;
						dealingWithMajorChange = true;
					}
					else
					{
						if(isPositiveMessage)
						{
							return;
						}
					}
					break;
				}
			}
		}

		RelationshipThresholdMessage newMessage = new RelationshipThresholdMessage();
		newMessage.Create(sender, subject, isPositiveMessage, dateTime);
		newMessage.useRelationshipChangedText = dealingWithMajorChange;
		GameWorld.GameState.privateMessageInbox.AddMessageToThread(thread, newMessage);

		// Positive messages mark the sender's record about the subject as needing resolution;
		// negative ones mark the subject's record about the sender.
		if(isPositiveMessage)
		{
			CharacterRelationship relationshipWithSubject = sender.Relationships.GetRelationshipWithCharacter(subject.GetCharacterID());
			relationshipWithSubject.needsResolving = true;
		}
		else
		{
			CharacterRelationship relationshipWithSender = subject.Relationships.GetRelationshipWithCharacter(sender.GetCharacterID());
			relationshipWithSender.needsResolving = true;
		}
	}

	public void SendRelationshipInactionPM(Character clientCharacter, Character otherCharacter, bool levelUpInaction, DateTime dateTime)
	{
		PrivateMessageThread thread = GameWorld.GameState.privateMessageInbox.GetThreadForCharacter(clientCharacter.GetCharacterID());
		CharacterRelationship relationshipWith = clientCharacter.Relationships.GetRelationshipWithCharacter(otherCharacter.GetCharacterID());

		// Level-up inaction reports the current level; level-down inaction reports the level it
		// would drop to, -1 for established records.
		int levelUpDownLevel = relationshipWith.level;
		if(!levelUpInaction)
		{
			levelUpDownLevel = GetLevelDownLevel(relationshipWith);
		}

		RelationshipInactionMessage newMessage = new RelationshipInactionMessage();
		newMessage.Create(clientCharacter, otherCharacter, levelUpInaction, levelUpDownLevel, dateTime);
		GameWorld.GameState.privateMessageInbox.AddMessageToThread(thread, newMessage);
	}

	/// <summary>
	/// Searches otherCharacter's thread, not the client's, for the first open threshold message
	/// whose subject is clientCharacter, and closes it. If none is found nothing is sent.
	/// </summary>
	public void SendRelationshipResolvedPM(Character clientCharacter, Character otherCharacter, bool levelUpAttempt, bool success, bool causedByInaction, DateTime dateTime)
	{
		PrivateMessageThread thread = GameWorld.GameState.privateMessageInbox.GetThreadForCharacter(otherCharacter.GetCharacterID());

		for(int i = 0; i < thread.messages.size; i++)
		{
			if((thread.messages[i]) is RelationshipThresholdMessage)
			{
				RelationshipThresholdMessage priorMessage = (thread.messages[i]) as RelationshipThresholdMessage;
				if(priorMessage.actionState != ActionMessageState.Finished && priorMessage.subjectCharacterID == clientCharacter.GetCharacterID())
				{
					priorMessage.actionState = ActionMessageState.Finished;

					CharacterRelationship relationship = otherCharacter.Relationships.GetRelationshipWithCharacter(clientCharacter.GetCharacterID());
					// A new message follows the close unless the attempt was a failed level-down
					// of a partner record. Example: HandlePartnerLevelDownInaction passes false,
					// false, so on a partner record the threshold message is closed silently.
					if(levelUpAttempt || success || relationship.relationshipType != CharacterRelationshipType.Partner)
					{
						RelationshipResolvedMessage resMessage = new RelationshipResolvedMessage();
						resMessage.Create(otherCharacter, clientCharacter, levelUpAttempt, success, dateTime);
						resMessage.causedByInaction = causedByInaction;
						GameWorld.GameState.privateMessageInbox.AddMessageToThread(thread, resMessage);
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// Called in this class only with false, which clears each character's activities on day
	/// indices 1 through 6, starting at 0, before every character's schedule is rebuilt.
	/// </summary>
	private void RelationshipChangedSimulationUpdate(Character character1, Character character2, bool updateTodaysSchedule)
	{
		if(updateTodaysSchedule)
		{
			GameWorld.GameState.gameSimulation.ScheduleUpdater.RemoveActivitiesForCharacter(character1, GameWorld.GameState.gameSimulation.ScheduleUpdater.GeneralActivityRemovalFunction, -1);
			GameWorld.GameState.gameSimulation.ScheduleUpdater.RemoveActivitiesForCharacter(character2, GameWorld.GameState.gameSimulation.ScheduleUpdater.GeneralActivityRemovalFunction, -1);
		}
		else
		{
			for(int i = 1; i < 7; i++)
			{
				GameWorld.GameState.gameSimulation.ScheduleUpdater.RemoveActivitiesForCharacterOnDay(character1, GameWorld.GameState.gameSimulation.ScheduleUpdater.GeneralActivityRemovalFunction, i, 0);
				GameWorld.GameState.gameSimulation.ScheduleUpdater.RemoveActivitiesForCharacterOnDay(character2, GameWorld.GameState.gameSimulation.ScheduleUpdater.GeneralActivityRemovalFunction, i, 0);
			}
		}

		GameWorld.GameState.gameSimulation.ScheduleUpdater.FullUpdateForAllCharacters();
	}

	/// <summary>
	/// Nothing happens unless some couple contains character1. previousLevel is fixed at 2, so the
	/// post reads as a step from 2 to the record's current level, and a level of 3 makes it a
	/// CoupleFullyLevelled post.
	/// </summary>
	public void HandleFullyLevelledCouple(Character character1, Character character2, DateTime dateTime)
	{
		CharacterCouple couple = null;
		for(int i = 0; i < GameWorld.GameState.couples.size; i++)
		{
			if(GameWorld.GameState.couples[i].character1 == character1 || GameWorld.GameState.couples[i].character2 == character1)
			{
				couple = GameWorld.GameState.couples[i];
				break;
			}
		}

		if(couple != null)
		{
			CharacterRelationship relationship = character1.Relationships.GetRelationshipWithCharacter(character2.GetCharacterID());
			PostRelationshipChangeTimelineEvent(character1, character2, 2, relationship, dateTime);

			GameWorld.GameState.RemoveFullyLevelledCoupleFromTown(couple);

			// Counted once for each member who is an online friend, so a couple can add 0, 1 or 2
			// to the stat.
			if(couple.character1.characterType == CharacterType.OnlineFriend)
			{
				GameWorld.GameState.stats.UpdateStat(StatStrings.onlineFriendsAchieveTrueLove, null);
			}
			if(couple.character2.characterType == CharacterType.OnlineFriend)
			{
				GameWorld.GameState.stats.UpdateStat(StatStrings.onlineFriendsAchieveTrueLove, null);
			}

			CheckFullyLevelledCoupleAchievements(GameWorld.GameState, couple);
		}
	}

	/// <summary>
	/// Only the couple containing character1 is looked up; the dateTime parameter is not used.
	/// </summary>
	public void HandleCoupleBreakUp(Character character1, Character character2, DateTime dateTime)
	{
		CharacterCouple couple = null;
		for(int i = 0; i < GameWorld.GameState.couples.size; i++)
		{
			if(GameWorld.GameState.couples[i].character1 == character1 || GameWorld.GameState.couples[i].character2 == character1)
			{
				couple = GameWorld.GameState.couples[i];
				break;
			}
		}

		if(couple != null)
		{
			GameWorld.GameState.RemoveBreakUpCoupleFromTown(couple, false);
		}
	}

	/// <summary>
	/// Does nothing when the two partnerID values are equal. Otherwise it dissolves each
	/// character's current couple and forms a new couple from the pair.
	/// </summary>
	public void HandleCharactersBecomingNewCouple(Character character1, Character character2, DateTime dateTime)
	{
		if(character1.Relationships.partnerID != character2.Relationships.partnerID)
		{
			CharacterCouple couple1 = null;
			CharacterCouple couple2 = null;
			// Because of the else-if, one couple containing both characters fills only couple1.
			// The scan stops once both couples are found.
			for(int i = 0; i < GameWorld.GameState.couples.size; i++)
			{
				if(couple1 != null && couple2 != null)
				{
					break;
				}
				if(couple1 == null && (GameWorld.GameState.couples[i].character1 == character1 || GameWorld.GameState.couples[i].character2 == character1))
				{
					couple1 = GameWorld.GameState.couples[i];
				}
				else if(couple2 == null && (GameWorld.GameState.couples[i].character1 == character2 || GameWorld.GameState.couples[i].character2 == character2))
				{
					couple2 = GameWorld.GameState.couples[i];
				}
			}

			// Read before MakePartners overwrites partnerID, so these are the outgoing partners.
			Character previousPartner1 = GameWorld.GameState.GetCharacterByID(character1.Relationships.partnerID);
			Character previousPartner2 = GameWorld.GameState.GetCharacterByID(character2.Relationships.partnerID);

			GameWorld.GameState.couples.Remove(couple1);
			GameWorld.GameState.couples.Remove(couple2);

			// Must run before MakePartners, because it matches problems and advice against the
			// current partnerID, which is still the old partner at this point.
			RemoveProblemsAndAdviceAboutCharacterPartner(character1);
			RemoveProblemsAndAdviceAboutCharacterPartner(character2);

			CharacterCouple newCouple = new CharacterCouple();
			newCouple.character1 = character1;
			newCouple.character2 = character2;

			Building houseBuilding1 = LocationHelper.GetHouseBuildingForCharacter(character1);
			Building houseBuilding2 = LocationHelper.GetHouseBuildingForCharacter(character2);
			houseBuilding1.couple = null;
			houseBuilding2.couple = null;

			// The new couple moves into the more affluent of the two houses, and a tie goes to
			// character1's house. Example: affluence 2 against 3 picks houseBuilding2.
			int affluence1 = LocationHelper.GetLocationAffluenceLevel(houseBuilding1.townKey);
			int affluence2 = LocationHelper.GetLocationAffluenceLevel(houseBuilding2.townKey);

			CharacterRelationshipUpdater relationshipUpdater = new CharacterRelationshipUpdater();
			// Uses GameWorld.GameTime.CurrentDateTime and the shared ActivityHelper scoring rather
			// than this method's dateTime parameter.
			relationshipUpdater.MakePartners(newCouple.character1, newCouple.character2, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);

			GameWorld.GameState.couples.Add(newCouple);
			GameWorld.GameState.MoveCoupleIntoBuilding(newCouple, affluence1 < affluence2 ? houseBuilding2 : houseBuilding1);

			GameTools.socialMediaPosting.PostEvent(DBObjectType.NewCoupleAfterAffair, character1, character2, string.Empty, dateTime);

			// The outgoing partners stay in the game state as temporary characters after losing
			// their couple.
			GameWorld.GameState.AddTemporaryCharacter(previousPartner1);
			GameWorld.GameState.AddTemporaryCharacter(previousPartner2);
		}
	}

	/// <summary>
	/// Removes current and solved problems and current advice whose target is the character's
	/// partnerID. Each loop runs backwards so RemoveAt does not skip entries.
	/// </summary>
	private void RemoveProblemsAndAdviceAboutCharacterPartner(Character character)
	{
		for(int i = character.Relationships.problems.problemList.Count - 1; i >= 0; i--)
		{
			CharacterProblem problem = character.Relationships.problems.problemList[i];
			if(problem.problemOpinion.targetCharacterID == character.Relationships.partnerID)
			{
				character.Relationships.problems.problemList.RemoveAt(i);
			}
		}

		for(int i = character.Relationships.problems.solvedProblemsList.Count - 1; i >= 0; i--)
		{
			CharacterProblem problem = character.Relationships.problems.solvedProblemsList[i];
			if(problem.problemOpinion.targetCharacterID == character.Relationships.partnerID)
			{
				character.Relationships.problems.solvedProblemsList.RemoveAt(i);
			}
		}

		for(int i = character.State.adviceTracking.currentAdviceList.Count - 1; i >= 0; i--)
		{
			Advice advice = character.State.adviceTracking.currentAdviceList[i];
			if(advice.targetCharacterID == character.Relationships.partnerID)
			{
				character.State.adviceTracking.currentAdviceList.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// Both characters leave the town and become history characters before the dumped-couple event
	/// is posted.
	/// </summary>
	public void HandleDumpedPartners(Character character1, Character character2, DateTime dateTime)
	{
		GameWorld.GameState.RemoveCharacterFromTown(character1);
		GameWorld.GameState.RemoveCharacterFromTown(character2);
		character1.ConvertToHistoryCharacter(dateTime);
		character2.ConvertToHistoryCharacter(dateTime);

		GameTools.socialMediaPosting.PostEvent(DBObjectType.CoupleDumpedAfterAffair, character1, character2, string.Empty, dateTime);
	}

	private void PostNewFriendsTimelineEvent(Character character1, Character character2, DateTime dateTime)
	{
		GameTools.socialMediaPosting.PostEvent(DBObjectType.NewFriendEvent, character1, character2, string.Empty, dateTime);
		GameWorld.GameState.gameSimulation.markSocialTimelineAsChanged = true;
	}

	/// <summary>
	/// The event payload records old and new levels and whether the pair are partners, serialised
	/// with JsonUtility. A new level of exactly 3 changes the post type.
	/// </summary>
	private void PostRelationshipChangeTimelineEvent(Character character1, Character character2, int previousLevel, CharacterRelationship relationship, DateTime dateTime)
	{
		DBRelationshipChangeEventData eventData	= new DBRelationshipChangeEventData();
		eventData.newLevel = relationship.level;
		eventData.oldLevel = previousLevel;
		eventData.arePartners = (relationship.relationshipType == CharacterRelationshipType.Partner);

		DBObjectType type = relationship.level == 3 ? DBObjectType.CoupleFullyLevelled : DBObjectType.RelationshipChangeEvent;

		int eventID = GameTools.socialMediaPosting.PostEvent(type, character1, character2, JsonUtility.ToJson(eventData), dateTime);

		// Online Friends liking partners relationship levelling up event
		if(character1.Relationships.partnerID == character2.GetCharacterID() && previousLevel < relationship.level)
		{
			SocialMediaPostingCriteria socialMediaCriteria = new SocialMediaPostingCriteria();
			socialMediaCriteria.Add("relationship_level_up");

			BetterList<Character> onlineFriendsSelection = new BetterList<Character>();

			// Gathers every character with a positive Friend record from either partner. A friend
			// shared by both is added once because of the Contains check.
			BetterList<CharacterRelationship> relList = new BetterList<CharacterRelationship>();
			relList.AddRange(character1.Relationships.GetListOfRelationships());
			relList.AddRange(character2.Relationships.GetListOfRelationships());
			for(int j = 0; j < relList.size; j++)
			{
				if(relList[j].relationshipType == CharacterRelationshipType.Friend && relList[j].level > 0)
				{
					Character checkCharacter = GameWorld.GameState.GetCharacterByID(relList[j].characterID);
					if(!onlineFriendsSelection.Contains(checkCharacter))
					{
						onlineFriendsSelection.Add(checkCharacter);
					}
				}
			}

			ToolBox.Shuffle(onlineFriendsSelection);
			for(int j = 0; j < onlineFriendsSelection.size; j++)
			{
				// Each selected friend comments once, at a random 3 to 10 minutes after the event
				// time, in shuffled order.
				float randTime = UnityEngine.Random.Range(3f, 10f);
				GameTools.socialMediaPosting.PostEventComment(onlineFriendsSelection[j], eventID, dateTime + TimeSpan.FromMinutes(randTime), socialMediaCriteria, 1);
			}
		}

		// Marks the timeline as changed on every call, whether or not comments were added.
		GameWorld.GameState.gameSimulation.markSocialTimelineAsChanged = true;
	}

	/// <summary>
	/// Counts only Friend records with a positive level, so acquaintances at 0 and enemies at -1
	/// are left out. The count is skipped once the achievement is unlocked.
	/// </summary>
	private void CheckNumberOfFriendsAchievement(GameState gameState, Character character)
	{
		if(!gameState.player.achievements.IsUnlocked("#achievement07") )
		{
			BetterList<CharacterRelationship> list = character.Relationships.GetListOfRelationships();

			int friendsCount = 0;
			for(int i = 0; i < list.Count; i++)
			{
				if(list[i].relationshipType == CharacterRelationshipType.Friend && list[i].level > 0)
				{
					friendsCount += 1;
				}
			}
			int friendsAchTarget = gameState.player.achievements.GetAchievementTarget("#achievement07");
			if(friendsCount >= friendsAchTarget)
			{
				gameState.player.achievements.UnlockAchievement("#achievement07");
			}
		}
	}

	/// <summary>
	/// Each of the first five checks matches one unordered pair of outerTypeNumber values, so a
	/// couple can satisfy at most one of them per call. The last check is separate and needs both
	/// members to be online friends.
	/// </summary>
	private void CheckFullyLevelledCoupleAchievements(GameState gameState, CharacterCouple couple)
	{
		if(!gameState.player.achievements.IsUnlocked("#achievement18"))
		{
			if((couple.character1.outerTypeNumber == 0 && couple.character2.outerTypeNumber == 1) || (couple.character1.outerTypeNumber == 1 && couple.character2.outerTypeNumber == 0) )
			{
				gameState.player.achievements.UnlockAchievement("#achievement18");
			}
		}
		if(!gameState.player.achievements.IsUnlocked("#achievement19"))
		{
			if((couple.character1.outerTypeNumber == 9 && couple.character2.outerTypeNumber == 6) || (couple.character1.outerTypeNumber == 6 && couple.character2.outerTypeNumber == 9) )
			{
				gameState.player.achievements.UnlockAchievement("#achievement19");
			}
		}
		if(!gameState.player.achievements.IsUnlocked("#achievement20"))
		{
			if((couple.character1.outerTypeNumber == 5 && couple.character2.outerTypeNumber == 4) || (couple.character1.outerTypeNumber == 4 && couple.character2.outerTypeNumber == 5) )
			{
				gameState.player.achievements.UnlockAchievement("#achievement20");
			}
		}
		if(!gameState.player.achievements.IsUnlocked("#achievement21"))
		{
			if((couple.character1.outerTypeNumber == 3 && couple.character2.outerTypeNumber == 2) || (couple.character1.outerTypeNumber == 2 && couple.character2.outerTypeNumber == 3) )
			{
				gameState.player.achievements.UnlockAchievement("#achievement21");
			}
		}
		if(!gameState.player.achievements.IsUnlocked("#achievement22"))
		{
			if((couple.character1.outerTypeNumber == 7 && couple.character2.outerTypeNumber == 8) || (couple.character1.outerTypeNumber == 8 && couple.character2.outerTypeNumber == 7) )
			{
				gameState.player.achievements.UnlockAchievement("#achievement22");
			}
		}
		if(!gameState.player.achievements.IsUnlocked("#achievement08"))
		{
			if(couple.character1.characterType == CharacterType.OnlineFriend && couple.character2.characterType == CharacterType.OnlineFriend)
			{
				gameState.player.achievements.UnlockAchievement("#achievement08");
			}
		}
	}
}
