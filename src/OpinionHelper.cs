/*
 * Turns game events into stored character opinions. Each Update method picks a group name from
 * OpinionGroup and an OpinionType, then hands them, with a change amount and a timestamp, to
 * UpdateOpinion on one of two stores. Judgement, domestic and shared-meal opinions go to a partner
 * relationship's opinions. Town, work, friends, personal and solo opinions go to the owner's
 * personalOpinions. ConvertToCharacterInfo maps a stored opinion back to the info category it
 * describes, partly by matching the associated strings written by UpdateJudgementOpinion.
 * GetScoreForNonVariableOpinion recomputes a score for an existing opinion from the current state
 * of its owner and target.
 */
using System;

public class OpinionHelper
{
	/// <summary>
	/// Group names that the update methods pass to UpdateOpinion as the group argument; MakeOpinion
	/// copies its group argument into CharacterOpinion.group.
	/// </summary>
	public class OpinionGroup
	{
		public const string judgementGroup = "judgement";
		public const string domesticGroup = "domestic";
		public const string activitiesGroup = "activities";
		public const string townGroup = "town";
		public const string workGroup = "work";
		public const string failedCompromiseGroup = "failed_compromise";
		public const string soloActivityGroup = "solo_activity";
		public const string friendsGroup = "friends";
		public const string personalGroup = "personal";
	}

	/// <summary>
	/// Returns null when the category has no opinion type, or when there is no partner relationship
	/// to store the opinion in.
	/// </summary>
	public static CharacterOpinion UpdateJudgementOpinion(Character opinionOwner, Character opinionSubject,
		CharacterRelationship relationship, CharacterInfoCategory infoCategory, float opinionChange, DateTime dateTime)
	{
		OpinionType opinionType = CharacterInfoCategoryHelper.ConvertToOpinionType(infoCategory);
		string associatedString = string.Empty;
		// The words set here are the same words ConvertToCharacterInfo compares later, so both
		// lists must change together; for example pActive true stores "active", which maps back to
		// PersonalityActiveRelaxed.
		switch (infoCategory)
		{
			case CharacterInfoCategory.PersonalityActiveRelaxed:
				associatedString = !opinionSubject.Personality.pActive ? "relaxed" : "active";
				break;
			case CharacterInfoCategory.PersonalityExtrovertIntrovert:
				associatedString = !opinionSubject.Personality.pIntro ? "extrovert" : "introvert";
				break;
			case CharacterInfoCategory.PersonalityMethodicalCarefree:
				associatedString = !opinionSubject.Personality.pControl ? "carefree" : "controlling";
				break;
			case CharacterInfoCategory.PersonalityRomanticSpicy:
				associatedString = !opinionSubject.Personality.pRom ? "spicy" : "romantic";
				break;
			case CharacterInfoCategory.PersonalityTraditionalExperimental:
				associatedString = !opinionSubject.Personality.pOld ? "modern" : "traditional";
				break;
			// Only an owner who believes in horoscopes gets a key, for example horoscopeNumber 3
			// gives "#horoscope3"; otherwise the string stays empty.
			case CharacterInfoCategory.Horoscope:
                if (opinionOwner.Personality.horoscopeBelief)
                {
                    associatedString = "#horoscope" + opinionSubject.horoscopeNumber;
				}
                break;
            default:
				associatedString = CharacterInfoCategoryHelper.GetAssociatedKeyForCategory(opinionSubject, infoCategory);
                break;
		}

		// This check comes after the switch, so the associated string is built even for Unknown
		// types, but nothing is stored for them.
		if (opinionType == OpinionType.Unknown)
		{
			return null;
		}
		CharacterOpinion opinion = null;
		// A null relationship is allowed here and yields null, while the domestic and activity
		// methods below read relationshipType without a null check.
		if ((relationship != null) && (relationship.relationshipType == CharacterRelationshipType.Partner))
		{
			// The cast relies on every relationship typed Partner being a PartnerRelationship
			// object; any other object would throw InvalidCastException.
			PartnerRelationship partner = (PartnerRelationship)relationship;
			opinion = partner.opinions.UpdateOpinion(opinionOwner, OpinionGroup.judgementGroup, opinionType,
				associatedString, opinionChange, dateTime);
		}
		return opinion;
	}

	/// <summary>
	/// Builds an opinion without adding it to any store; targetCharacter must be non-null because
	/// its ID is read.
	/// </summary>
	public static CharacterOpinion MakeOpinion(Character targetCharacter, string groupName, OpinionType opinionType, string associatedString)
	{
		CharacterOpinion opinion = new CharacterOpinion(opinionType);
		opinion.associatedString = associatedString;
		opinion.group = groupName;
		opinion.targetCharacterID = targetCharacter.GetCharacterID();
		return opinion;
	}

	#region domestic group

	/// <summary>
	/// Requires a non-null relationship; for a non-partner relationship nothing is recorded and
	/// null is returned.
	/// </summary>
	public static CharacterOpinion UpdateIntimacyOpinion(Character opinionOwner, Character opinionSubject, CharacterRelationship relationship,
		float opinionChange, DateTime dateTime)
	{
		if (relationship.relationshipType == CharacterRelationshipType.Partner)
		{
			PartnerRelationship partner = (PartnerRelationship)relationship;

			CharacterOpinion opinion = partner.opinions.UpdateOpinion(opinionOwner, OpinionGroup.domesticGroup, OpinionType.Intimacy,
				opinionChange, dateTime);
			return opinion;
		}
		return null;
	}

	public static CharacterOpinion UpdateChoresOpinion(Character opinionOwner, Character opinionSubject, CharacterRelationship relationship,
		float opinionChange, DateTime dateTime)
	{
		if (relationship.relationshipType == CharacterRelationshipType.Partner)
		{
			PartnerRelationship partner = (PartnerRelationship)relationship;

			// This overload takes no associated string, unlike the judgement call.
			CharacterOpinion opinion = partner.opinions.UpdateOpinion(opinionOwner, OpinionGroup.domesticGroup, OpinionType.Chores,
				opinionChange, dateTime);
			return opinion;
		}
		return null;
	}
	#endregion

	#region activities group
	/// <summary>
	/// Works like the domestic methods, but records SharedMeals under the activities group.
	/// </summary>
	public static CharacterOpinion UpdateSharedMealsOpinion(Character opinionOwner, Character opinionSubject, CharacterRelationship relationship,
		float opinionChange, DateTime dateTime)
	{
		if (relationship.relationshipType == CharacterRelationshipType.Partner)
		{
			PartnerRelationship partner = (PartnerRelationship)relationship;
			CharacterOpinion opinion = partner.opinions.UpdateOpinion(opinionOwner, OpinionGroup.activitiesGroup, OpinionType.SharedMeals,
				opinionChange, dateTime);
			return opinion;
		}
		return null;
	}
	#endregion

	#region town group
	/// <summary>
	/// The location key becomes the associated string, which GetScoreForNonVariableOpinion later
	/// looks up as a building.
	/// </summary>
	public static CharacterOpinion UpdateLocationOpinion(Character opinionOwner, string locationKey, 
		float opinionChange, DateTime dateTime)
	{
		CharacterOpinion opinion = opinionOwner.Relationships.personalOpinions.UpdateOpinion(opinionOwner, OpinionGroup.townGroup, 
			OpinionType.Location, locationKey, opinionChange, dateTime);
		return opinion;
	}

	/// <summary>
	/// The identifier is stored, but scoring recomputes the house key from the character and does
	/// not read it back.
	/// </summary>
	public static CharacterOpinion UpdateHouseOpinion(Character opinionOwner, string houseIdentifier,
		float opinionChange, DateTime dateTime)
	{
		CharacterOpinion opinion = opinionOwner.Relationships.personalOpinions.UpdateOpinion(opinionOwner, OpinionGroup.townGroup, 
			OpinionType.House, houseIdentifier, opinionChange, dateTime);
		return opinion;
    }
    #endregion

    #region work group
    public static CharacterOpinion UpdateWorkOpinion(Character opinionOwner, float opinionChange, DateTime dateTime)
	{
		CharacterOpinion opinion = opinionOwner.Relationships.personalOpinions.UpdateOpinion(opinionOwner, OpinionGroup.workGroup, 
			OpinionType.Work, opinionChange, dateTime);
		return opinion;
	}
	#endregion

	#region failed compromise group

	/// <summary>
	/// The opinion is stored under friendsGroup, and scoring compares interests done with friends
	/// against the occupation success level.
	/// </summary>
	public static CharacterOpinion UpdateLackOfInterestsWithFriendsOpinion(Character opinionOwner, float opinionChange, DateTime dateTime)
	{
		CharacterOpinion opinion = opinionOwner.Relationships.personalOpinions.UpdateOpinion(opinionOwner, OpinionGroup.friendsGroup, 
			OpinionType.InterestsWithFriends, opinionChange, dateTime);
		return opinion;
	}
	#endregion

	#region personal group
	public static CharacterOpinion UpdateInnerTypeNotRevealedOpinion(Character opinionOwner, float opinionChange, DateTime dateTime)
	{
		CharacterOpinion opinion = opinionOwner.Relationships.personalOpinions.UpdateOpinion(opinionOwner, OpinionGroup.personalGroup, 
			OpinionType.InnerTypeNotRevealed, opinionChange, dateTime);
		return opinion;
	}

    /// <summary>
    /// The affair character ID comes after opinionChange here but goes before it in the
    /// UpdateOpinion call, so keep that order in mind when editing calls.
    /// </summary>
    public static CharacterOpinion UpdateAffairGuiltOpinion(Character opinionOwner, float opinionChange, string affairCharacterIDStr, DateTime dateTime)
    {
        CharacterOpinion opinion = opinionOwner.Relationships.personalOpinions.UpdateOpinion(opinionOwner, OpinionGroup.personalGroup, 
            OpinionType.Affair, affairCharacterIDStr, opinionChange, dateTime);
        return opinion;
    }

    public static CharacterOpinion UpdateLackOfSleepOpinion(Character opinionOwner, float opinionChange, DateTime dateTime)
	{
		CharacterOpinion opinion = opinionOwner.Relationships.personalOpinions.UpdateOpinion(opinionOwner, OpinionGroup.personalGroup, 
			OpinionType.Sleep, opinionChange, dateTime);
		return opinion;
	}

	public static CharacterOpinion UpdateMissedMealsOpinion(Character opinionOwner, float opinionChange, DateTime dateTime)
	{
		CharacterOpinion opinion = opinionOwner.Relationships.personalOpinions.UpdateOpinion(opinionOwner, OpinionGroup.personalGroup, 
			OpinionType.MissedMeals, opinionChange, dateTime);
		return opinion;
	}
	#endregion

	/// <summary>
	/// The subject is needed only for Interest and GuiltyPleasure, whose category depends on that
	/// character's data.
	/// </summary>
	public static CharacterInfoCategory ConvertToCharacterInfo(CharacterOpinion opinion, Character subject)
	{
		switch (opinion.opinionType)
		{
			case OpinionType.BadHabit:
				return CharacterInfoCategory.BadHabit;
			case OpinionType.Clothes:
				return CharacterInfoCategory.Clothes;
			case OpinionType.EyeColour:
				return CharacterInfoCategory.EyeColour;
			case OpinionType.Facial:
				return CharacterInfoCategory.Facial;
			case OpinionType.GoodHabit:
				return CharacterInfoCategory.GoodHabit;
			case OpinionType.HairColour:
				return CharacterInfoCategory.HairColour;
			case OpinionType.Hairstyle:
				return CharacterInfoCategory.Hairstyle;
			case OpinionType.Horoscope:
				return CharacterInfoCategory.Horoscope;
			case OpinionType.Interest:
            case OpinionType.GuiltyPleasure:
				// The associated string is a key from the subject's own data, so the same subject
				// that produced it must be passed.
				return CharacterInfoCategoryHelper.GetCategoryForKey(subject, opinion.associatedString);
			case OpinionType.Occupation:
				return CharacterInfoCategory.Occupation;
			// Either word of a pair maps to the same category, for example "spicy" and "romantic"
			// both give PersonalityRomanticSpicy.
			case OpinionType.Personality:
				if (ToolBox.StringCompare(opinion.associatedString, "active") ||
				    ToolBox.StringCompare(opinion.associatedString, "relaxed"))
				{
					return CharacterInfoCategory.PersonalityActiveRelaxed;
				}
				if (ToolBox.StringCompare(opinion.associatedString, "introvert") ||
				    ToolBox.StringCompare(opinion.associatedString, "extrovert"))
				{
					return CharacterInfoCategory.PersonalityExtrovertIntrovert;
				}
				if (ToolBox.StringCompare(opinion.associatedString, "controlling") ||
				    ToolBox.StringCompare(opinion.associatedString, "carefree"))
				{
					return CharacterInfoCategory.PersonalityMethodicalCarefree;
				}
				if (ToolBox.StringCompare(opinion.associatedString, "romantic") ||
				    ToolBox.StringCompare(opinion.associatedString, "spicy"))
				{
					return CharacterInfoCategory.PersonalityRomanticSpicy;
				}
				if (ToolBox.StringCompare(opinion.associatedString, "traditional") ||
				    ToolBox.StringCompare(opinion.associatedString, "modern"))
				{
					return CharacterInfoCategory.PersonalityTraditionalExperimental;
				}
				// Any Personality string that matches none of the ten words ends in None.
				break;
		}
		// Types with no case, such as Location, Work or SharedMeals, also map to None.
		return CharacterInfoCategory.None;
	}

	/// <summary>
	/// Takes an int change where the other methods take a float.
	/// </summary>
	public static CharacterOpinion UpdateSoloActivityOpinion(Character opinionOwner, int opinionChange, DateTime dateTime)
	{
		CharacterOpinion opinion = opinionOwner.Relationships.personalOpinions.UpdateOpinion(opinionOwner, OpinionGroup.soloActivityGroup, 
			OpinionType.SoloActivity, opinionChange, dateTime);
		return opinion;
	}

	/// <summary>
	/// Score meanings here: 2 is a positive or resolved state, -1 is the fallback and covers unmet
	/// conditions, 1 means the friends-interest goal is met.
	/// </summary>
	public static int GetScoreForNonVariableOpinion(Character character, CharacterOpinion opinion)
	{
		// Target is resolved from the stored ID; the appearance, clothes, occupation and BadHabit
		// cases read it, so it must resolve for those types.
		Character target = GameWorld.GameState.GetCharacterByID(opinion.targetCharacterID);
		CharacterScoring characteScoring = ActivityHelper.characterScoring;

		switch (opinion.opinionType)
		{
			case OpinionType.EyeColour:
				return characteScoring.ScoreEyeColour(character, target);

			case OpinionType.HairColour:
				return characteScoring.ScoreHairColour(character, target);

			case OpinionType.Hairstyle:
				return characteScoring.ScoreHairstyle(character, target);

			case OpinionType.Facial:
				return characteScoring.ScoreFace(character, target);

			case OpinionType.Clothes:
				return characteScoring.ScoreClothes(character, target);

            // Good habits always score a fixed 2.
            case OpinionType.GoodHabit:
                return 2;

            case OpinionType.BadHabit:
                // Scores 2 only when a negative opinion exists and the target no longer uses the
                // bad habit; otherwise execution breaks out to the fallback -1.
                if (opinion.value < 0f && !target.Personality.useBadHabit)
                {
                    return 2;
                }
                break;

            case OpinionType.Occupation:
				return characteScoring.ScoreOccupation(character, target);

			case OpinionType.Location:
				// A location key that no longer names a building scores 2 instead of being scored.
				if (GameWorld.GameState.GetBuilding(opinion.associatedString) == null)
				{
					return 2;
				}
				return LocationHelper.ScoreLocationForCharacter(character, opinion.associatedString);

			case OpinionType.House:
				// Uses the owner's current house key rather than the identifier stored on the
				// opinion.
				string houseIdentifier = LocationHelper.GetHouseKeyForCharacter(character);
				return LocationHelper.ScoreLocationForCharacter(character, houseIdentifier);

            case OpinionType.InnerTypeNotRevealed:
                // Scores 2 once the first guilty pleasure is revealed; otherwise it breaks out to
                // -1.
                if (character.Personality.guiltyPleasureRevealed[0])
                {
                    return 2;
                }
                break;

            case OpinionType.InterestsWithFriends:
				int successLevel = character.Occupation.successLevel;
				int numInterestsInCommon = character.Relationships.GetNumberOfInterestsDoneWithFriends(character, GameWorld.GameState, successLevel);
				// With success level 3, two shared interests give -1 and three give 1.
				if (numInterestsInCommon < successLevel)
				{
					return -1;
				}
				return 1;
		}

		// Reached by unlisted types and by the BadHabit and InnerTypeNotRevealed cases when their
		// conditions fail.
		return -1;
	}
}
