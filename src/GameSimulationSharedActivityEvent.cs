/*
 * Processes one hour of an activity shared by an organiser (characterID) and an invited character.
 * Both must exist, live in town, and have the same scheduled activity this hour. If only one lives
 * in town, a solo activity event runs for that one instead. Partners starting an intimate activity
 * first pass a chance check that can end the event. On the organiser's last hour, the event runs
 * judgements, friendship, scoring, affair guilt, threshold checks, love score handling and
 * timeline updates in a fixed order. activityResults carries each character's activity and
 * interaction between these helpers.
 */
using System;

public class GameSimulationSharedActivityEvent : GameSimulationActivityBaseEvent
{
    public int invitedCharacterID;
    /// <summary>
    /// character1 is always the organiser and character2 the invited character. The helpers below
    /// take the invited character first.
    /// </summary>
    ActivityResults activityResults = new ActivityResults();

    public GameSimulationSharedActivityEvent() : base()
    {
    }

    public override void ProcessEvent(GameState gameState)
    {
        activityResults.character1.character = gameState.GetCharacterByID(characterID);
        activityResults.character2.character = gameState.GetCharacterByID(invitedCharacterID);

        if (activityResults.character1.character != null && activityResults.character2.character != null)
        {
            bool character1IsInTown = gameState.DoesCharacterLiveInTown(characterID);
            bool character2IsInTown = gameState.DoesCharacterLiveInTown(invitedCharacterID);

            if (character1IsInTown && character2IsInTown)
            {
                activityResults.character1.activity = activityResults.character1.character.schedule.Today.GetScheduleActivityForHour(dateTime.Hour);
                activityResults.character2.activity = activityResults.character2.character.schedule.Today.GetScheduleActivityForHour(dateTime.Hour);

                // Nothing else happens, including the debug write, unless both schedules yield the
                // same activity this hour.
                if (activityResults.character1.activity == activityResults.character2.activity)
                {
                    // Love scores taken before any change this hour, later compared in
                    // HandleLoveScoreUpdate.
                    int character1Score = activityResults.character1.character.Relationships.loveScore;
                    int character2Score = activityResults.character2.character.Relationships.loveScore;

                    bool arePartners = activityResults.character1.character.Relationships.partnerID == activityResults.character2.character.GetCharacterID();
                    if (arePartners && activityResults.character1.activity.scheduleType == ScheduleActivityType.Intimate)
                    {
                        // A refusal returns at once. DoPartnersWantToBeIntimate has then already
                        // applied the failure score, posted the failure, and written the debug
                        // results.
                        if (!DoPartnersWantToBeIntimate(activityResults.character2, activityResults.character1))
                        {
                            return;
                        }
                    }

                    // Called every hour, but it acts only on the invited character's last hour of
                    // the activity.
                    HandleSharedActivity(gameState, activityResults.character2, activityResults.character1);

                    if (activityResults.character1.character.schedule.Today.IsLastHourOfCurrentActivity(dateTime.Hour))
                    {
                        if (arePartners)
                        {
                            //Handle judgements for shared activity
                            if (activityResults.character1.activity.scheduleType == ScheduleActivityType.FreeTime
                                || activityResults.character1.activity.scheduleType == ScheduleActivityType.Interest
                                || activityResults.character1.activity.scheduleType == ScheduleActivityType.Active
                                || activityResults.character1.activity.scheduleType == ScheduleActivityType.Relaxing)
                            {
                                // For these leisure types, the invited partner judges the
                                // organiser. Otherwise a judgement happens only when one of the
                                // first couple has a bad habit to discuss.
                                MakeJudgement(gameState, activityResults.character2, activityResults.character1);
                            }
                            else if (InterestOccupationHelper.IsCharacterInFirstCoupleAndNeedsToDiscussBadHabit(gameState, activityResults.character1.character))
                            {
                                // bad habit discussion must be hardcoded to activity character one even if under different conditions to write correct dialogue and update appropriate score
                                MakeJudgement(gameState, activityResults.character1, activityResults.character2);
                            }
                            else if (InterestOccupationHelper.IsCharacterInFirstCoupleAndNeedsToDiscussBadHabit(gameState, activityResults.character2.character))
                            {
                                // bad habit discussion must be hardcoded to activity character two even if under different conditions to write correct dialogue and update appropriate score
                                MakeJudgement(gameState, activityResults.character2, activityResults.character1);
                            }
                        }

                        CharacterRelationship character1Relationship = activityResults.character1.character.Relationships.GetRelationshipWithCharacter(activityResults.character2.character.GetCharacterID());
                        CharacterRelationship character2Relationship = activityResults.character2.character.Relationships.GetRelationshipWithCharacter(activityResults.character1.character.GetCharacterID());
                        // Non-partners may become acquaintances after the shared activity.
                        if (!arePartners)
                        {
                            LookToMakeFriends(gameState, activityResults.character2.character, activityResults.character1.character);

                            //reset strikes when spending a good sprint together
                            //Only do it when they're neutral or more
                            if (activityResults.character2.character.State.currentActivityTracking.activityScore >= 0)
                            {
                                character1Relationship.ResetStrikes();
                                character2Relationship.ResetStrikes();
                            }

                            // Characters whose relationship is still at level 0 make a judgement
                            // only when the activity's condition is "neighbor".
                            if (character1Relationship.level == 0)
                            {
                                if (ToolBox.StringCompare(ActivityHelper.GetActivityCondition(activityResults.character1.activity.activityKey), "neighbor"))
                                {
                                    MakeJudgement(gameState, activityResults.character2, activityResults.character1);
                                }
                            }
                        }

                        // These stay 0 unless the two are partners; they are passed to
                        // CheckRelationshipThresholds below.
                        int character1StateScore = 0;
                        int character2StateScore = 0;

                        if (activityResults.character1.character.Relationships.partnerID == activityResults.character2.character.GetCharacterID())
                        {
                            character1StateScore = activityResults.character1.character.Relationships.loveScore;
                            character2StateScore = activityResults.character2.character.Relationships.loveScore;
                        }

                        HandlePostInteraction(activityResults.character2, activityResults.character1, true);
                        // Both updates read the same interaction object. The first may zero a
                        // negative judgement, so the order decides what the response receives.
                        if (activityResults.character1.interaction != null && activityResults.character1.interaction.HasCharacterJudgement())
                        {
                            GameSimulationScoring.CharacterInteractionUpdate(activityResults.character1.character, activityResults.character2.character, activityResults.character1.interaction, dateTime);

                            GameSimulationScoring.CharacterInteractionResponseUpdate(activityResults.character2.character, activityResults.character1.character, activityResults.character1.interaction, dateTime);
                        }

                        // Applies the organiser's location score and, for intimate activities,
                        // their intimacy opinion.
                        HandleSharedActivityPostInteraction(activityResults.character2, activityResults.character1);
                        
                        UpdateAffair(activityResults.character1.character, activityResults.character2.character, gameState);

                        CheckRelationshipThresholds(gameState, activityResults.character1.character, character1StateScore);
                        CheckRelationshipThresholds(gameState, activityResults.character2.character, character2StateScore);

                        // acquaintances who like each other may now start an affair
                        if (!arePartners && activityResults.character1.character.Relationships.GetRelationshipWithCharacter(activityResults.character2.character.GetCharacterID()).level == 1)
                        {
                            CheckForNewAffair(activityResults.character1.character, activityResults.character2.character, gameState);
                        }

                        HandleLoveScoreUpdate(gameState, activityResults.character1, character1Score);
                        HandleLoveScoreUpdate(gameState, activityResults.character2, character2Score);

                        // Both sides record the current game time as their last significant time
                        // together.
                        character1Relationship.lastSignificantTimeTogether = GameWorld.GameTime.CurrentDateTime;
                        character2Relationship.lastSignificantTimeTogether = GameWorld.GameTime.CurrentDateTime;
                        DoRegularSocialTimelineUpdate(gameState, activityResults.character2, activityResults.character1, true);

                        if (activityResults.character1.interaction != null && activityResults.character1.interaction.HasCharacterJudgement())
                        {
                            // The organiser's timeline update runs only when their interaction
                            // held a judgement.
                            DoRegularSocialTimelineUpdate(gameState, activityResults.character1, activityResults.character2, false);
                        }
                    }

                    // Written every hour the activities match, not only on the last hour.
                    SimulationDebug.WriteInteractionResultsForHour(activityResults, dateTime.Hour);
                }
            }
            else if (character1IsInTown || character2IsInTown)
            {
                // The solo event is processed immediately with this event's time, not queued.
                GameSimulationSoloActivityEvent newSoloEvent = new GameSimulationSoloActivityEvent();
                newSoloEvent.characterID = character1IsInTown ? activityResults.character1.character.GetCharacterID() : activityResults.character2.character.GetCharacterID();
                newSoloEvent.dateTime = dateTime;
                newSoloEvent.ProcessEvent(gameState);
            }
        }
    }
    /// <summary>
    /// On the invited character's last hour, reveals information and chooses a meal when relevant.
    /// It then fills the invited character's tracked activity and location scores, which later
    /// scoring reads.
    /// </summary>
    void HandleSharedActivity(GameState gameState, ActivityCharacterInfo invitedCharacter, ActivityCharacterInfo organisingCharacter)
    {
        if (invitedCharacter.character.schedule.Today.IsLastHourOfCurrentActivity(dateTime.Hour))
        {
            // reveal additional information through shared interest activities
            CharacterRelationship relationship = invitedCharacter.character.Relationships.GetRelationshipWithCharacter(organisingCharacter.character.GetCharacterID());
            if (invitedCharacter.activity.scheduleType == ScheduleActivityType.Interest)
            {
                // Information is revealed in the category of the organiser's activity key, if the
                // relationship tracks that category.
                CharacterInfoCategory category = CharacterInfoCategoryHelper.GetCategoryForKey(organisingCharacter.character, organisingCharacter.activity.associatedKey);
                CharacterInfoCategoryTracking tracking = relationship.GetInfoTracking(category);
                if (tracking != null)
                {
                    CharacterInformationRevealHelper.RevealInformation(invitedCharacter.character, organisingCharacter.character, tracking, dateTime);
                }
            }

            if (invitedCharacter.activity.scheduleType == ScheduleActivityType.Eating)
            {
                bool eitherCharacterIsVegetarian = organisingCharacter.character.Personality.isVegetarian || invitedCharacter.character.Personality.isVegetarian;

                Character mealMaker = organisingCharacter.character;
                // The organiser cooks unless they hold Food advice about the invited character, in
                // which case the invited character cooks.
                if (organisingCharacter.character.State.adviceTracking.HasAdviceTypeForCharacter(AdviceCategory.Food, invitedCharacter.character.GetCharacterID()))
                {
                    mealMaker = invitedCharacter.character;
                }

                bool isIntimacyExpected = gameState.IsCharacterInFirstCouple(invitedCharacter.character) && invitedCharacter.character.Relationships.partnerID == organisingCharacter.character.GetCharacterID();

                string mealKey = FoodHelper.GetRandomMealForCharacter(mealMaker, eitherCharacterIsVegetarian);

                int charecterMealScore = FoodHelper.ScoreMealForCharacter(invitedCharacter.character, mealKey);
                // While intimacy is expected, a meal the invited character dislikes is redrawn up
                // to 50 times. After 50 draws the last meal is kept even if still negative.
                for (int i = 0; isIntimacyExpected && (charecterMealScore < 0 && i < 50); i++)
                {
                    // only bother checking for favourites during first couple intimacy as they may not break up
                    mealKey = FoodHelper.GetRandomMealForCharacter(mealMaker, eitherCharacterIsVegetarian);
                    charecterMealScore = FoodHelper.ScoreMealForCharacter(invitedCharacter.character, mealKey);
                }

                // The chosen meal is stored on the organiser's activity as its associated key.
                organisingCharacter.activity.associatedKey = mealKey;
            }

            invitedCharacter.character.State.currentActivityTracking.activityScore = ActivityHelper.ScoreSharedActivity(invitedCharacter.character, invitedCharacter.activity);
            if (invitedCharacter.character.Relationships.affairID == organisingCharacter.character.GetCharacterID())
            {
                // Time with the affair partner always scores 2, overriding the activity score.
                invitedCharacter.character.State.currentActivityTracking.activityScore = 2;
            }

            // A location is scored only away from home and only once a day. Otherwise it is set to
            // 0 so an earlier hour's score does not carry over.
            bool canScoreActivityTogoLocation = !invitedCharacter.activity.IsLocationAtHome() && !invitedCharacter.character.State.locationsScoredToday.Contains(invitedCharacter.activity.location);
			if(canScoreActivityTogoLocation)
			{
				invitedCharacter.character.State.currentActivityTracking.locationScore = LocationHelper.ScoreLocationForCharacter(invitedCharacter.character, invitedCharacter.activity.location);
			}
			else
			{
				invitedCharacter.character.State.currentActivityTracking.locationScore = 0;
			}

			HandleCancelledActivity(invitedCharacter);
		}
    }

    /// <summary>
    /// Scores the organiser's side after the interaction: the location if it is not a house, then,
    /// for intimate activities, an opinion-only intimacy update.
    /// </summary>
    void HandleSharedActivityPostInteraction(ActivityCharacterInfo invitedCharacter, ActivityCharacterInfo organisingCharacter)
    {
        if (!LocationHelper.IsLocationAHouse(organisingCharacter.activity.location))
        {
            GameSimulationScoring.LocationUpdate(organisingCharacter.character, organisingCharacter.activity.location, dateTime);
        }

        if (organisingCharacter.activity.scheduleType == ScheduleActivityType.Intimate)
        {
            int score = ActivityHelper.ScoreActivity(organisingCharacter.character, organisingCharacter.activity);
            GameSimulationScoring.IntimacySharedActivityUpdate(organisingCharacter.character, invitedCharacter.character, score, dateTime, true);
        }
	}

	/// <summary>
	/// Makes the two characters acquaintances only when character1 has no established relationship
	/// with character2.
	/// </summary>
	void LookToMakeFriends(GameState gameState, Character character1, Character character2)
	{
		// Characters can become aquaintances if they have a positive interaction - does not depend on their relationship with each other as a result of sharing the activity.
		CharacterRelationship relationshipWithCharacter = character1.Relationships.GetRelationshipWithCharacter(character2.GetCharacterID());
		if (relationshipWithCharacter.relationshipType == CharacterRelationshipType.NotEstablished)
		{
			CharacterRelationshipUpdater relationshipUpdater = new CharacterRelationshipUpdater();

			relationshipUpdater.MakeAcquaintances(gameState, character1, character2, dateTime, ActivityHelper.characterScoring);
		}
	}

    /// <summary>
    /// Decides by chance whether the invited partner agrees to intimacy. On refusal, it scores and
    /// posts the failure and returns false.
    /// </summary>
    bool DoPartnersWantToBeIntimate(ActivityCharacterInfo invitedCharacter, ActivityCharacterInfo organisingCharacter)
    {
        int probabilityPercentage = 100;

        PartnerRelationship partnerRelationship = invitedCharacter.character.Relationships.PartnerRelationship;

        // Chance falls with compatibility: level 2 gives 84 percent, and -3 gives 45 percent.
        // Levels outside -5 to 5 keep 100.
        int relationshipLevel = partnerRelationship.currentCompatibilityLevel;
        switch (relationshipLevel)
        {
            case 5: probabilityPercentage = 100; break;
            case 4: probabilityPercentage = 95; break;
            case 3: probabilityPercentage = 90; break;
            case 2: probabilityPercentage = 84; break;
            case 1: probabilityPercentage = 77; break;
            case 0: probabilityPercentage = 69; break;
            case -1: probabilityPercentage = 60; break;
            case -2: probabilityPercentage = 52; break;
            case -3: probabilityPercentage = 45; break;
            case -4: probabilityPercentage = 39; break;
            case -5: probabilityPercentage = 33; break;
        }

        ActivityCategoryAdvice advice;
        int adviceIndex = 0;
        // Walks the invited character's ActivityCategory advice by index until none is left.
        // Romantic or Spicy advice makes agreement certain.
        while (invitedCharacter.character.State.adviceTracking.TryGetAdviceForCategory(AdviceCategory.ActivityCategory, adviceIndex, out advice))
        {
            ++adviceIndex;
            if (advice.activityCategory == ActivityCategoryAdvice.ActivityCategory.Romantic || advice.activityCategory == ActivityCategoryAdvice.ActivityCategory.Spicy)
            {
                probabilityPercentage = 100;
                break;
            }
        }

        if (!ToolBox.ProbabilityCheck(probabilityPercentage, 100))
        {
            // The refusal scores -2 for the organiser and is applied to the love score as well as
            // to the intimacy opinion.
            int score = -2;
            organisingCharacter.character.State.currentActivityTracking.activityScore = score;
            GameSimulationScoring.IntimacySharedActivityUpdate(organisingCharacter.character, invitedCharacter.character, score, dateTime, false);
            string detailedRelationshipStr = CharacterRelationshipHelper.GetRelationshipDescriptionForLevel(partnerRelationship.relationshipType, partnerRelationship.level, organisingCharacter.character.speechVoice, (Gender)invitedCharacter.character.genderNumber) ;

            SocialMediaPostingCriteria socialMediaPostingCriteria = new SocialMediaPostingCriteria();
            socialMediaPostingCriteria.Add("failed");
            int postID = GameTools.socialMediaPosting.PostIntimacyStatus(organisingCharacter.character, dateTime, socialMediaPostingCriteria, score, delegate (string text)
            {
                if (!string.IsNullOrEmpty(detailedRelationshipStr))
                {
                    // "@tag1Detailed" becomes the relationship description followed by "@tag1", or
                    // plain "@tag1" when there is no description.
                    text = text.Replace("@tag1Detailed", string.Format("{0} @tag1", detailedRelationshipStr));
                }
                else
                {
                    text = text.Replace("@tag1Detailed", "@tag1");
                }
                text = DialogueHelper.ReplaceStringPronouns(organisingCharacter.character, invitedCharacter.character, text, false);
                text = ActivityHelper.ReplaceActivityStringsInText(text, activityResults.character1.activity.activityKey, activityResults.character1.activity.associatedKey, false);
                return text;
            }
            );
            // The invited character is tagged only when a post was created, that is, when postID
            // is not negative.
            if (postID > -1)
            {
                GameTools.socialMediaPosting.TagCharacterInPost(invitedCharacter.character, dateTime, postID);
            }

            SimulationDebug.WriteInteractionResultsForHour(activityResults, dateTime.Hour);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Queues affair guilt. Between affair partners, one character is chosen by character1's guilt
    /// flag. Between partners, each one who has an affair and feels guilt is chosen.
    /// </summary>
    void UpdateAffair(Character character1, Character character2, GameState gameState)
    {
        if (character1.Relationships.affairID == character2.GetCharacterID())
        {
            Character guiltyCharacter = null;
            if (character1.Relationships.hasAffairGuilt == false)
            {
                // If character1 has no guilt yet, character2 is the one who feels it; otherwise
                // character1 does.
                guiltyCharacter = character2;
            }
            else
            {
                guiltyCharacter = character1;
            }

            CreateAffairGuiltSimulationEvent(guiltyCharacter, gameState, false);
        }
        else if (character1.Relationships.partnerID == character2.GetCharacterID())
        {
            if (character1.Relationships.affairID != 0 && character1.Relationships.hasAffairGuilt)
            {
                CreateAffairGuiltSimulationEvent(character1, gameState, true);
            }
            if (character2.Relationships.affairID != 0 && character2.Relationships.hasAffairGuilt)
            {
                CreateAffairGuiltSimulationEvent(character2, gameState, true);
            }
        }
    }

    void CreateAffairGuiltSimulationEvent(Character guiltyCharacter, GameState gameState, bool guiltyAfterTimeWithPartner)
    {
        // At most three guilt events are queued per character per day.
        if (guiltyCharacter.State.numberOfGuiltyAffairUpdatesToday < 3)
        {
            // don't do another affair guilt if there is an affair resolution to happen after this event
            bool doAffairGuilt = true;

            // Once the affair is revealed, guilt is skipped if an AffairResolution event is
            // planned for this character or their affair partner.
            if (guiltyCharacter.Relationships.revealedAffair)
            {
                for (int i = 0; i < GameWorld.GameState.plannedEvents.Count; ++i)
                {
                    PlannedEvent plannedEvent = GameWorld.GameState.plannedEvents[i];
                    if (plannedEvent.eventType == PlannedEventType.AffairResolution)
                    {
                        if (plannedEvent.clientCharacterID == guiltyCharacter.GetCharacterID() || plannedEvent.clientCharacterID == guiltyCharacter.Relationships.affairID)
                        {
                            doAffairGuilt = false;
                            break;
                        }
                    }
                }
            }

            if (doAffairGuilt)
            {
                // Unity's integer Random.Range excludes its upper bound, so the delay is 10 to 29
                // minutes, converted to seconds.
                float guiltDelaySeconds = (int)(UnityEngine.Random.Range(10, 30) * GameTime.SECONDS_PER_MINUTE);
                DateTime newDateTime = dateTime.AddSeconds(guiltDelaySeconds);
                GameSimulationAffairGuiltEvent newAffairGuiltEvent = new GameSimulationAffairGuiltEvent(newDateTime, guiltyCharacter.GetCharacterID(), guiltyAfterTimeWithPartner);
                // The guilt event is queued for later, and the daily counter rises only when an
                // event is actually queued.
                gameState.gameSimulation.AddSimulationEvent(newAffairGuiltEvent);
                guiltyCharacter.State.numberOfGuiltyAffairUpdatesToday++;
            }
        }
    }
}
