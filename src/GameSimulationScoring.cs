/*
 * Static routines that turn an hour's simulation results into opinion updates through
 * OpinionHelper and into love score changes. These results include judgements made in an
 * interaction, activity, location and house scores, cancelled plans, and problem events. Most
 * routines follow one pattern: scale the raw score with ScaleOpinionScore, record an opinion, and
 * set a negative score to zero when the problem tied to that opinion is already solved. The
 * possibly zeroed score then goes to UpdateLoveScore. Callers must fill
 * character.State.currentActivityTracking before calling, and several routines write back into it,
 * so later readers see the adjusted value. Response routines give the other character a score one
 * step closer to zero.
 */
using System;
using UnityEngine;

public static class GameSimulationScoring
{
    /// <summary>
    /// Applies the character judgement and the activity judgement that a character made of another
    /// during an interaction. The opinion is recorded with the unadjusted scaled score before any
    /// zeroing. The opinion therefore still reflects a negative judgement even when the love score
    /// ignores it.
    /// </summary>
    public static void CharacterInteractionUpdate(Character character, Character otherCharacter, GameSimulationCharacterInteraction interaction, DateTime dateTime)
    {
        CharacterRelationship relationshipWithCharacter = character.Relationships.GetRelationshipWithCharacter(otherCharacter.GetCharacterID());

        if (interaction.HasCharacterJudgement())
        {
            float newScore = ScaleOpinionScore(interaction.characterJudgement.score);
            CharacterOpinion newOpinion = OpinionHelper.UpdateJudgementOpinion(character, otherCharacter, relationshipWithCharacter, interaction.characterJudgement.infoCategory, newScore, dateTime);
            // The zero is written back into the interaction object itself.
            // CharacterInteractionResponseUpdate, when it later receives the same interaction,
            // converts 0 and adds nothing.
            if (interaction.characterJudgement.score < 0 && character.Relationships.problems.HasProblemAlreadyBeenSolved(newOpinion))
            {
                interaction.characterJudgement.score = 0;
            }
            UpdateLoveScore(character, interaction.characterJudgement.score, dateTime, "interaction");
        }

        if (interaction.HasActivityJudgement())
        {
            // The judged activity is whatever the other character has scheduled at this hour. Only
            // Interest and Work activities produce an opinion or can be zeroed; any other type
            // still reaches the love score update below with its raw score.
            ScheduleActivity activity = otherCharacter.schedule.Today.GetScheduleActivityForHour(dateTime.Hour);
            if (activity.scheduleType == ScheduleActivityType.Interest || activity.scheduleType == ScheduleActivityType.Work)
            {
                float newScore = ScaleOpinionScore(interaction.activityJudgement.score);
                // The opinion category comes from the activity's associatedKey, resolved against
                // the other character.
                CharacterInfoCategory category = CharacterInfoCategoryHelper.GetCategoryForKey(otherCharacter, activity.associatedKey);
                CharacterOpinion newOpinion = OpinionHelper.UpdateJudgementOpinion(character, otherCharacter, relationshipWithCharacter, category, newScore, dateTime);
                if (interaction.activityJudgement.score < 0 && character.Relationships.problems.HasProblemAlreadyBeenSolved(newOpinion))
                {
                    interaction.activityJudgement.score = 0;
                }
            }

            UpdateLoveScore(character, interaction.activityJudgement.score, dateTime, "otherActivity");
		}
    }

    public static void CharacterInteractionResponseUpdate(Character respondingCharacter, Character opinionCharacter, GameSimulationCharacterInteraction interaction, DateTime dateTime)
    {
        CharacterRelationship relationshipWithCharacter = respondingCharacter.Relationships.GetRelationshipWithCharacter(opinionCharacter.GetCharacterID());
        // Characters with no established relationship give no response score.
        if (relationshipWithCharacter.relationshipType != CharacterRelationshipType.NotEstablished)
        {
            if (interaction.HasCharacterJudgement())
            {
                // The response is one step weaker than the judgement: a score of 2 gives 1, and -1
                // gives 0, which UpdateLoveScore skips.
                int responseScore = ConvertScoreToResponseScore(interaction.characterJudgement.score);
                UpdateLoveScore(respondingCharacter, responseScore, dateTime, "interactionResponse");
			}

            if (interaction.HasActivityJudgement())
            {
                int responseScore = ConvertScoreToResponseScore(interaction.activityJudgement.score);
                UpdateLoveScore(respondingCharacter, responseScore, dateTime, "otherActivityResponse");
			}
        }
    }

    /// <summary>
    /// Records an opinion of a location and applies the tracked location score to the love score.
    /// Non-house locations count toward the love score at most once a day.
    /// </summary>
    public static void LocationUpdate(Character character, string locationKey, DateTime dateTime)
    {
		// For neutral characters, they may not mind or notice if they are in a bad location that we don't mind. Only update opinion / score if currentActivityTracking has score other than 0.
		if (character.State.currentActivityTracking.locationScore != 0)
		{
			// The opinion is written before the already-scored-today check, so a repeat visit
			// still updates the opinion.
			float newScore = ScaleOpinionScore(character.State.currentActivityTracking.locationScore);
			CharacterOpinion locationOpinion = OpinionHelper.UpdateLocationOpinion(character, locationKey, newScore, dateTime);
			// The score is zeroed for a negative score whose problem is solved, or for any
			// location already scored today. The opinion is still recorded, but the love score
			// gains nothing.
			if ((character.State.currentActivityTracking.locationScore < 0 && character.Relationships.problems.HasProblemAlreadyBeenSolved(locationOpinion)) || character.State.locationsScoredToday.Contains(locationKey))
			{
				character.State.currentActivityTracking.locationScore = 0;
			}

			// Houses are never added to the daily list, so visits to them can keep counting.
			if (!LocationHelper.IsLocationAHouse(locationKey))
			{
				character.State.locationsScoredToday.Add(locationKey);
			}

			UpdateLoveScore(character, character.State.currentActivityTracking.locationScore, dateTime, "location");
		}
	}
    /// <summary>
    /// Records an opinion of the character's house and applies the tracked location score to the
    /// love score.
    /// </summary>
    public static void HouseUpdate(Character character, string houseIdentifier, DateTime dateTime)
    {
		if (character.State.currentActivityTracking.locationScore != 0)
		{
			// With House advice, a negative score is zeroed before the opinion is written, so the
			// opinion receives 0. The solved-problem check below then cannot match.
			if (character.State.currentActivityTracking.locationScore < 0 && character.State.adviceTracking.HasAdviceType(AdviceCategory.House))
			{
				character.State.currentActivityTracking.locationScore = 0;
			}

			float newScore = ScaleOpinionScore(character.State.currentActivityTracking.locationScore);
			CharacterOpinion homeOpinion = OpinionHelper.UpdateHouseOpinion(character, houseIdentifier, newScore, dateTime);
			if (character.State.currentActivityTracking.locationScore < 0 && character.Relationships.problems.HasProblemAlreadyBeenSolved(homeOpinion))
			{
				character.State.currentActivityTracking.locationScore = 0;
			}

			UpdateLoveScore(character, character.State.currentActivityTracking.locationScore, dateTime, "house");
		}
    }

    /// <summary>
    /// Scores a shared activity for one participant, then scores its location if it is not a house,
    /// then handles any activity it cancelled.
    /// </summary>
    public static void SharedActivityRelationshipUpdate(Character character, Character otherCharacter, ScheduleActivity sharedActivity, DateTime dateTime)
    {
		// For neutral characters, they may not mind or notice if the activity isn't something they've said they don't like. Only update opinion / score if currentActivityTracking has score other than 0.
		if (character.State.currentActivityTracking.activityScore != 0)
		{
			// Intimate and Spicy activities go through the intimacy routine, which writes both the
			// opinion and the love score.
			if (sharedActivity.scheduleType == ScheduleActivityType.Intimate || sharedActivity.scheduleType == ScheduleActivityType.Spicy)
			{
				IntimacySharedActivityUpdate(character, otherCharacter, character.State.currentActivityTracking.activityScore, dateTime, false);
			}
			else
			{
				CharacterRelationship relationshipWithCharacter = character.Relationships.GetRelationshipWithCharacter(otherCharacter.GetCharacterID());
				
				int loveScore = character.State.currentActivityTracking.activityScore;
				float newScoreF = ScaleOpinionScore(loveScore);
				if (newScoreF != 0f)
				{
					CharacterOpinion resultOpinion = null;
					// Only Interest and Eating activities produce an opinion here; other types
					// leave resultOpinion null.
					if (sharedActivity.scheduleType == ScheduleActivityType.Interest)
					{
						CharacterInfoCategory category = CharacterInfoCategoryHelper.GetCategoryForKey(otherCharacter, sharedActivity.associatedKey);
						resultOpinion = OpinionHelper.UpdateJudgementOpinion(character, otherCharacter, relationshipWithCharacter, category, newScoreF, dateTime);
					}
					else if (sharedActivity.scheduleType == ScheduleActivityType.Eating)
					{
						resultOpinion = OpinionHelper.UpdateSharedMealsOpinion(character, otherCharacter, relationshipWithCharacter, newScoreF, dateTime);
					}

					if (character.State.currentActivityTracking.activityScore < 0 && character.Relationships.problems.HasProblemAlreadyBeenSolved(resultOpinion))
					{
						character.State.currentActivityTracking.activityScore = 0;
					}
				}

				UpdateLoveScore(character, character.State.currentActivityTracking.activityScore, dateTime, "activity");
			}
		}

		// The location and cancellation steps run even when the activity score was 0.
		if (!LocationHelper.IsLocationAHouse(sharedActivity.location))
        {
            LocationUpdate(character, sharedActivity.location, dateTime);
        }
        
        CancelledActivityUpdate(character, sharedActivity, dateTime);
    }

    /// <summary>
    /// Uses the opinion character's activity score after any zeroing by the routines above,
    /// weakened one step toward zero.
    /// </summary>
    public static void SharedActivityResponseUpdate(Character respondingCharacter, Character opinionCharacter, DateTime dateTime)
    {
        if (opinionCharacter.State.currentActivityTracking.activityScore != 0)
        {
            int responseScore = ConvertScoreToResponseScore(opinionCharacter.State.currentActivityTracking.activityScore);
            UpdateLoveScore(respondingCharacter, responseScore, dateTime, "sharedActivityResponse");
        }
    }

    /// <summary>
    /// Records an intimacy opinion from the given score. The love score also changes unless
    /// onlyUpdateOpinion is set, for callers that only want the opinion.
    /// </summary>
    public static void IntimacySharedActivityUpdate(Character character, Character otherCharacter, int score, DateTime dateTime, bool onlyUpdateOpinion)
    {
        CharacterRelationship relationshipWithCharacter = character.Relationships.GetRelationshipWithCharacter(otherCharacter.GetCharacterID());
        float newScore = ScaleOpinionScore(score);
        CharacterOpinion resultOpinion = OpinionHelper.UpdateIntimacyOpinion(character, otherCharacter, relationshipWithCharacter, newScore, dateTime);
        // The solved-problem check reads the tracked activity score, not the score parameter.
        if (character.State.currentActivityTracking.activityScore < 0 && character.Relationships.problems.HasProblemAlreadyBeenSolved(resultOpinion))
        {
            character.State.currentActivityTracking.activityScore = 0;
        }

        if (!onlyUpdateOpinion)
        {
            UpdateLoveScore(character, score, dateTime, "activity");
        }
	}

    /// <summary>
    /// A skipped intimacy records a fixed -1 opinion, scaled to -1.5, and leaves the love score
    /// alone.
    /// </summary>
    public static void IntimacySkippedUpdate(Character character, Character otherCharacter, DateTime dateTime)
    {
        CharacterRelationship relationshipWithCharacter = character.Relationships.GetRelationshipWithCharacter(otherCharacter.GetCharacterID());
        float newScore = ScaleOpinionScore(-1);
        OpinionHelper.UpdateIntimacyOpinion(character, otherCharacter, relationshipWithCharacter, newScore, dateTime);
    }

    public static void IntimacyProblemUpdate(Character characterWithProblem, Character problemTarget, DateTime dateTime)
    {
        UpdateLoveScore(characterWithProblem, -1, dateTime, "intimacyProblem");
    }

    /// <summary>
    /// Scores an activity done alone: the activity score, then the location or the house, then any
    /// activity it cancelled.
    /// </summary>
    public static void SoloActivityUpdate(Character character, ScheduleActivity activity, DateTime dateTime)
    {
        if (character.State.currentActivityTracking.activityScore != 0)
        {
            UpdateLoveScore(character, character.State.currentActivityTracking.activityScore, dateTime, "activity");
        }

        // A location elsewhere is scored only when its tracked score is nonzero. The own house
        // always reaches HouseUpdate, which itself ignores a zero score.
        if (character.State.currentActivityTracking.locationScore != 0 && !LocationHelper.IsLocationOwnHouse(character, activity.location))
        {
			LocationUpdate(character, activity.location, dateTime);
        }
        else if (LocationHelper.IsLocationOwnHouse(character, activity.location))
        {
            // The house opinion is keyed by homeString rather than by the activity's location.
            HouseUpdate(character, LocationHelper.homeString, dateTime);
        }

        CancelledActivityUpdate(character, activity, dateTime);
    }

    /// <summary>
    /// Finds the activity cancelled at the hour the replacement starts and, if one exists, applies
    /// the tracked cancellation score to the love score.
    /// </summary>
    public static void CancelledActivityUpdate(Character character, ScheduleActivity replacementActivity, DateTime dateTime)
    {
        int replacedHour = character.schedule.Today.GetActivityStartTime(replacementActivity);
        ScheduleActivity cancelledActivity = character.schedule.Today.GetCancelledScheduleActivityForHour(replacedHour, false);
        if (cancelledActivity != null)
        {
            UpdateLoveScore(character, character.State.currentActivityTracking.cancelledActivityScore, dateTime, "cancelledActivity");

            // Skipping chores also gives the partner, if any, a negative chores opinion of this
            // character: -1 scaled to -1.5.
            if (cancelledActivity.scheduleType == ScheduleActivityType.Chores)
            {
                Character partner = GameWorld.GameState.GetCharacterByID(character.Relationships.partnerID);
                if (partner != null)
                {
                    CharacterRelationship relationship = partner.Relationships.GetRelationshipWithCharacter(character.GetCharacterID());
                    OpinionHelper.UpdateChoresOpinion(partner, character, relationship, ScaleOpinionScore(-1), dateTime);
                }
            }
        }
    }

    public static void ChoresProblemUpdate(Character characterWithProblem, Character problemTarget, int score, DateTime dateTime)
    {
        UpdateLoveScore(characterWithProblem, score, dateTime, "choresResponse");
    }

    public static void WorkUpdate(Character character, DateTime dateTime)
    {
		// For neutral characters, they may not mind or notice if the work is something they've said they don't like. Only update opinion / score if currentActivityTracking has score other than 0.
		if (character.State.currentActivityTracking.activityScore != 0)
		{
			// With Work advice, a negative score is zeroed before the opinion is written.
			if (character.State.currentActivityTracking.activityScore < 0 && character.State.adviceTracking.HasAdviceType(AdviceCategory.Work))
			{
				character.State.currentActivityTracking.activityScore = 0;
			}

			CharacterOpinion resultOpinion = OpinionHelper.UpdateWorkOpinion(character, ScaleOpinionScore(character.State.currentActivityTracking.activityScore), dateTime);
			if (character.State.currentActivityTracking.activityScore < 0 && character.Relationships.problems.HasProblemAlreadyBeenSolved(resultOpinion))
			{
				character.State.currentActivityTracking.activityScore = 0;
			}

			UpdateLoveScore(character, character.State.currentActivityTracking.activityScore, dateTime, "activity");
		}
    }

    public static void FailedCompromiseUpdate(Character character, int score, DateTime dateTime)
    {
        if (score != 0)
        {
            UpdateLoveScore(character, score, dateTime, "failedCompromise");
        }
    }

    public static void IdentifiedProblemUpdate(Character character, int score, DateTime dateTime)
    {
        if (score != 0)
        {
            UpdateLoveScore(character, score, dateTime, "identifyProblem");
        }
    }

    public static void LackOfInterestsWithFriendsUpdate(Character character, int score, DateTime dateTime)
    {
        if (score != 0)
        {
            // The opinion uses the scaled score, while the love score uses the raw score.
            OpinionHelper.UpdateLackOfInterestsWithFriendsOpinion(character, ScaleOpinionScore(score), dateTime);
            UpdateLoveScore(character, score, dateTime, "lackOfFriendInterests");
        }
    }

    public static void InnerTypeNotRevealedUpdate(Character character, int score, DateTime dateTime)
    {
        if (score != 0)
        {
            // Unlike the lack-of-interests routine, the opinion here receives the unscaled score.
            OpinionHelper.UpdateInnerTypeNotRevealedOpinion(character, score, dateTime);
            UpdateLoveScore(character, score, dateTime, "innerTypeNotRevealed");
        }
    }

    public static void AffairGuiltUpdate(Character character, Character affairCharacter, int score, DateTime dateTime)
    {
        if (score != 0)
        {
            // The affair character's ID, as a string, is passed along with the guilt opinion.
            OpinionHelper.UpdateAffairGuiltOpinion(character, score, affairCharacter.GetCharacterID().ToString(), dateTime);
            UpdateLoveScore(character, score, dateTime, "affairGuilt");
        }
    }

    /// <summary>
    /// Moves a score one step toward zero: 3 gives 2, -2 gives -1, 1 or -1 gives 0, and 0 stays 0.
    /// </summary>
    public static int ConvertScoreToResponseScore(int score)
    {
        if (score > 0)
        {
            return score - 1;
        }
        if (score < 0)
        {
            return score + 1;
        }
        return 0;
    }

    /// <summary>
    /// Applies a nonzero score to the love score and logs the old and new values under
    /// debugCategory; a zero score changes and logs nothing.
    /// </summary>
    private static void UpdateLoveScore(Character character, int score, DateTime dateTime, string debugCategory, CharacterRelationship relationship = null)
    {
		int oldLoveScore = character.Relationships.loveScore;
		int adjustedScore = score;
		if (adjustedScore != 0)
        {
			character.Relationships.UpdateLoveScore(adjustedScore);
            SimulationDebug.WriteScoreChangeInformation(character, character, dateTime.Hour, debugCategory, SimulationDebugScoreChangeType.LoveScore, adjustedScore, oldLoveScore, character.Relationships.loveScore);

            RelationshipDebug.AddRelationshipChange(character, character, dateTime);
        }
    }

    /// <summary>
    /// Only a magnitude of exactly 1 is boosted: 1 becomes 1.5 and -1 becomes -1.5. Values such as
    /// 2 or 0 pass through unchanged, and int arguments convert implicitly.
    /// </summary>
    private static float ScaleOpinionScore(float score)
    {
        if (Mathf.Abs(score) == 1f)
        {
            score = score * 1.5f;
        }
        return score;
    }
}
