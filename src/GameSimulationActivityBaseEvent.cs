/*
 * Provides the shared steps that activity events run when two characters meet. These steps cover
 * choosing and scoring what one character judges about the other, and applying the relationship
 * scoring that follows. They also check love-score thresholds, planned proposals, follow-up
 * messages and new affairs, and turn the outcome into timeline posts and comments. MakeJudgement
 * and ScoreInteractionActivity write into each character's
 * State.currentActivityTracking.characterInteraction, and the posting methods read that same
 * object later, so a judgement has to be made before the timeline update that reports it.
 * HandlePostInteraction returns the love score from before its updates so the caller can hand it
 * to CheckRelationshipThresholds. Partner judgements draw their category from static weighting
 * tables that every instance shares and that SetupWeightingsForJudgement refills on each call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class GameSimulationActivityBaseEvent : GameSimulationEventBase
{
    /// <summary>
    /// Built lazily on first use in SetupWeightingsForJudgement and shared by every event instance.
    /// It holds every CharacterInfoCategory except None and Contact. Its weights are replaced from
    /// categoryJudgementWeighting at the end of each setup, so DoValidJudgement must draw from it
    /// before another setup runs.
    /// </summary>
    private static WeightedGroup<CharacterInfoCategory> categoryJudgementList = null;
    /// <summary>
    /// Per-category weight scratch table, reset to 1 or 0 for each category on every setup and then
    /// adjusted. Its keys are the same categories as categoryJudgementList, so indexing it with
    /// None or Contact would throw KeyNotFoundException.
    /// </summary>
    private static Dictionary<CharacterInfoCategory, float> categoryJudgementWeighting = new Dictionary<CharacterInfoCategory, float>();
    /// <summary>
    /// Snapshot of the weighting table's keys, taken once so the setup loops can walk the
    /// categories by index while writing into the dictionary.
    /// </summary>
    private static List<CharacterInfoCategory> categoryJudgementKeys = null;

    public int characterID;

    /// <summary>
    /// Groups the per-character info for the two characters taking part in one activity event.
    /// </summary>
    public class ActivityResults
    {
        public ActivityCharacterInfo character1 = new ActivityCharacterInfo();
        public ActivityCharacterInfo character2 = new ActivityCharacterInfo();
    }

    /// <summary>
    /// Per-character state for one event. interaction stays null until MakeJudgement assigns it,
    /// and HandlePostInteraction skips the interaction scoring while it is null.
    /// </summary>
    public class ActivityCharacterInfo
    {
        public Character character = null;
        public ScheduleActivity activity = null;
        public GameSimulationCharacterInteraction interaction = null;
        public bool postedToTimeline = false;
    }

    /// <summary>
    /// Points the judge's info at the interaction object held in the judge's current activity
    /// tracking, records the subject's ID on it and then picks a judgement. The ID has to be set
    /// first because the non-partner path of NewRandomJudgement compares interaction.characterID
    /// with the judge's affairID. Nothing happens when either info is null. A null character inside
    /// an info is not checked.
    /// </summary>
    protected void MakeJudgement(GameState gameState, ActivityCharacterInfo judgeCharacter, ActivityCharacterInfo subjectCharacter)
    {
        if (judgeCharacter != null && subjectCharacter != null)
        {
            judgeCharacter.interaction = judgeCharacter.character.State.currentActivityTracking.characterInteraction;
            judgeCharacter.interaction.characterID = subjectCharacter.character.GetCharacterID();
            NewRandomJudgement(gameState, judgeCharacter, subjectCharacter);
        }
    }

    /// <summary>
    /// Fills the activity half of the judge's tracked interaction with the subject's activity keys
    /// and a score from ActivityHelper.ScoreOtherCharacterActivity, which compares the judge's own
    /// activity with the subject's. For an Interest activity it also maps the subject's associated
    /// key to an info category and reveals that category to the judge when the relationship tracks
    /// it.
    /// </summary>
    protected void ScoreInteractionActivity(ActivityCharacterInfo judgeInfo, ActivityCharacterInfo subjectInfo)
    {
        GameSimulationCharacterInteraction interaction = judgeInfo.character.State.currentActivityTracking.characterInteraction;

        interaction.activityJudgement.activityKey = subjectInfo.activity.activityKey;
        interaction.activityJudgement.associatedKey = subjectInfo.activity.associatedKey;

        interaction.activityJudgement.score = ActivityHelper.ScoreOtherCharacterActivity(judgeInfo.character, judgeInfo.activity, subjectInfo.activity);

        if (subjectInfo.activity.scheduleType == ScheduleActivityType.Interest)
        {
            CharacterRelationship otherRelationship = judgeInfo.character.Relationships.GetRelationshipWithCharacter(subjectInfo.character.GetCharacterID());
            CharacterInfoCategory category = CharacterInfoCategoryHelper.GetCategoryForKey(subjectInfo.character, subjectInfo.activity.associatedKey);
            // GetInfoTracking may return null for a category the relationship does not track, and
            // then nothing is revealed.
            CharacterInfoCategoryTracking infoTracking = otherRelationship.GetInfoTracking(category);

            if (infoTracking != null)
            {
                CharacterInformationRevealHelper.RevealInformation(judgeInfo.character, subjectInfo.character, infoTracking, dateTime);
            }
        }
        
    }

    /// <summary>
    /// Applies relationship scoring after an interaction and returns the event character's love
    /// score as read before any update, for use as previousScore in CheckRelationshipThresholds.
    /// Interaction scoring runs only when MakeJudgement has set eventCharacter.interaction.
    /// Shared-activity scoring runs only when both infos hold the same activity by ==. With
    /// handleResponse true, the other character's response updates run as well.
    /// </summary>
    protected int HandlePostInteraction(ActivityCharacterInfo eventCharacter, ActivityCharacterInfo otherCharacter, bool handleResponse)
    {
        // Read before the updates below so the caller can tell whether the score rose, fell or
        // stayed the same.
        int previousScore = eventCharacter.character.Relationships.loveScore;
        if (eventCharacter.interaction != null)
        {
            GameSimulationScoring.CharacterInteractionUpdate(eventCharacter.character, otherCharacter.character, eventCharacter.interaction, dateTime);

            if (handleResponse)
            {
                GameSimulationScoring.CharacterInteractionResponseUpdate(otherCharacter.character, eventCharacter.character, eventCharacter.interaction, dateTime);
            }
        }

        if (eventCharacter.activity == otherCharacter.activity)
        {
            GameSimulationScoring.SharedActivityRelationshipUpdate(eventCharacter.character, otherCharacter.character, eventCharacter.activity, dateTime);

            if (handleResponse)
            {
                GameSimulationScoring.SharedActivityResponseUpdate(otherCharacter.character, eventCharacter.character, dateTime);
            }
        }

        return previousScore;
    }

    /// <summary>
    /// Sends a relationship threshold private message when the character's love score crosses a
    /// threshold in the right direction. It does nothing while the partner relationship
    /// needsResolving. The low branch fires at or below VeryBadLoveScore when the score either fell
    /// this step or sat exactly on the threshold both before and after. The high branch needs
    /// relationship level below 3, a score at or above PerfectLoveScore and no reported bad score,
    /// plus a rise or an exact stay on the threshold.
    /// </summary>
    protected void CheckRelationshipThresholds(GameState gameState, Character character, int previousScore)
    {
        PartnerRelationship partnerRelationship = character.Relationships.PartnerRelationship;
        Character otherCharacter = gameState.GetCharacterByID(character.Relationships.partnerID);

        bool sendPM = false;
        bool levelUp = false;
        Character firstSubject = null;
        Character secondSubject = null;

        if (!partnerRelationship.needsResolving)
        {
            if (character.Relationships.loveScore <= Thresholds.VeryBadLoveScore())
            {
                // Example: a score that moves from threshold + 2 to the threshold has fallen, so
                // the message goes out. A score that reads threshold − 3 both times neither fell
                // nor sits on the threshold, so nothing is sent again.
                if (character.Relationships.loveScore < previousScore ||
                    (previousScore == Thresholds.VeryBadLoveScore() && character.Relationships.loveScore == Thresholds.VeryBadLoveScore()))
                {
                    sendPM = true;
                    levelUp = false;
                    firstSubject = otherCharacter;
                    // For a level-down the partner is the first subject and this character the
                    // second. The same order is used to find the partner's planned proposal to
                    // this character, which is cancelled.
                    secondSubject = character;

                    RemovePlannedProposalEvent(gameState, otherCharacter, character);
                }
            }
            else if (partnerRelationship.level < 3 && character.Relationships.loveScore >= Thresholds.PerfectLoveScore() && character.Relationships.reportedBadLoveScore == false)
            {
                if (character.Relationships.loveScore > previousScore ||
                    (previousScore == Thresholds.PerfectLoveScore() && character.Relationships.loveScore == Thresholds.PerfectLoveScore()))
                {
                    sendPM = true;
                    levelUp = true;
                    // For a level-up the order flips, and this character is the first subject.
                    firstSubject = character;
                    secondSubject = otherCharacter;
                }
            }
        }

        if (sendPM)
        {
            CharacterRelationshipUpdater updater = new CharacterRelationshipUpdater();
            updater.SendRelationshipThresholdPM(firstSubject, secondSubject, levelUp, dateTime);

            // After a level-down, the second subject's activities from the next hour on are
            // cleared, keeping invited ones through RetainInvitedActivitiesRemovalFunction. Every
            // character's schedule then gets a full update.
            if (!levelUp)
            {
                ScheduleUpdater scheduleUpdater = gameState.gameSimulation.ScheduleUpdater;

                scheduleUpdater.RemoveActivitiesForCharacter(secondSubject, new ShouldRemoveActivityDelegate(scheduleUpdater.RetainInvitedActivitiesRemovalFunction), dateTime.Hour + 1);
                scheduleUpdater.FullUpdateForAllCharacters();
            }
        }
    }

    /// <summary>
    /// Cancels the first RelationshipUp planned event whose client is character1 and whose other
    /// character is character2. It also removes that event's schedule entries on both characters
    /// and an EventSalon planned event for character1 exactly one hour earlier, then gives the
    /// player any levelUpGift story values. When no such event exists, nothing changes.
    /// </summary>
    protected void RemovePlannedProposalEvent(GameState gameState, Character character1, Character character2)
    {
        PlannedEvent plannedProposalEvent = ToolBox.Find<PlannedEvent>(gameState.plannedEvents, (pe) =>
        {
            if (pe.eventType == PlannedEventType.RelationshipUp && pe.clientCharacterID == character1.GetCharacterID() && pe.otherCharacterID == character2.GetCharacterID())
            {
                return true;
            }

            return false;
        });

        if (plannedProposalEvent != null)
        {
            // The planned event leaves the list before the schedule check below. It therefore
            // stays removed even when the slot at its hour is not a PlannedEvent, in which case
            // the error branch leaves both schedules untouched and no gifts are given.
            gameState.plannedEvents.Remove(plannedProposalEvent);

            // The day and activity are read from character1's schedule at the event's exact date
            // and hour.
            ScheduleDay firstSchedule = character1.schedule.GetDayByDate(plannedProposalEvent.specificDate.Date);
            ScheduleActivity proposalActivity = firstSchedule.GetScheduleActivityForHour(plannedProposalEvent.specificDate.Hour);

            if (proposalActivity.scheduleType != ScheduleActivityType.PlannedEvent)
            {
                Debug.LogError("Trying to remove a planned proposal but the activity at the event time is not correct.");
            }
            else
            {
                // The same activity object found on character1's day is removed from character2's
                // day for that date.
                firstSchedule.RemoveActivity(proposalActivity);

                ScheduleDay secondSchedule = character2.schedule.GetDayByDate(plannedProposalEvent.specificDate.Date);
                secondSchedule.RemoveActivity(proposalActivity);
                

                // The proposal is always the first planned event of the day, so when removing the proposal we should remove the
                // planned event confirming the meet the parents night
                // (for a proposal at midnight, hour 23 of the day before, while that day is in the schedule)
                DateTime makeoverTime = plannedProposalEvent.specificDate.AddHours(-1);
                // A missing earlier day leaves earlierActivity null, which skips the salon search
                // entirely.
                ScheduleDay makeoverSchedule = character1.schedule.GetDayByDate(makeoverTime.Date);
                ScheduleActivity earlierActivity = makeoverSchedule != null ? makeoverSchedule.GetScheduleActivityForHour(makeoverTime.Hour) : null;

                if (earlierActivity != null && earlierActivity.scheduleType == ScheduleActivityType.PlannedEvent)
                {
                    // The salon event must belong to character1 and sit exactly one hour before
                    // the proposal. Only then is it removed with its activity.
                    PlannedEvent parentsNightEvent = ToolBox.Find(GameWorld.GameState.plannedEvents, delegate (PlannedEvent pe)
                    {
                        // Matching is by type, client and the exact date and hour; the other
                        // character is not checked.
                        if (pe.eventType == PlannedEventType.EventSalon && pe.clientCharacterID == character1.GetCharacterID() && pe.specificDate.Date == makeoverTime.Date && pe.specificDate.Hour == makeoverTime.Hour)
                        {
                            return true;
                        }

                        return false;
                    });

                    if (parentsNightEvent != null)
                    {
                        GameWorld.GameState.plannedEvents.Remove(parentsNightEvent);
                        makeoverSchedule.RemoveActivity(earlierActivity);
                    }
                }

                // Both characters get a full schedule update after their days lost the proposal
                // slot.
                ScheduleUpdater scheduleUpdater = gameState.gameSimulation.ScheduleUpdater;
                scheduleUpdater.FullUpdateForCharacter(character1);
                scheduleUpdater.FullUpdateForCharacter(character2);


                // Each character's story data container may hold a levelUpGift string. When it is
                // set, it goes to the player as a gift, once per character, so two set values
                // yield two gifts.
                StoryDataStore datastore = gameState.storyManager.dataStore;
                StoryDataStoreContainer firstContainer = datastore.GetCharacterContainer(character1.GetCharacterID().ToString());
                string firstStringValue = firstContainer.GetStringVariableValue("levelUpGift", StoryVariableHelper.stringString);

                if (!string.IsNullOrEmpty(firstStringValue))
                {
                    gameState.player.gifts.AddGift(firstStringValue);
                }

                StoryDataStore datastore2 = gameState.storyManager.dataStore;
                StoryDataStoreContainer secondContainer = datastore2.GetCharacterContainer(character2.GetCharacterID().ToString());
                string secondStringValue = secondContainer.GetStringVariableValue("levelUpGift", StoryVariableHelper.stringString);

                if (!string.IsNullOrEmpty(secondStringValue))
                {
                    gameState.player.gifts.AddGift(secondStringValue);
                }
            }
        }
    }

    /// <summary>
    /// Follows up on an unanswered low-score threshold message. It finds, in character1's thread, a
    /// NotStarted RelationshipThresholdMessage about character2 whose score is below MidLoveScore,
    /// and waits until enough whole days have passed for character1's occupation success level.
    /// Then, unless a matching planned event or an open inaction message already exists, it sends
    /// an inaction message and marks the threshold message Finished. While either blocker exists
    /// the threshold message stays NotStarted, so the check repeats on later calls.
    /// </summary>
    protected void CheckRelationshipMessages(GameState gameState, Character character1, Character character2)
    {
        PrivateMessageThread thread = gameState.privateMessageInbox.GetThreadForCharacter(character1.GetCharacterID());
        RelationshipThresholdMessage pm = thread.Find<RelationshipThresholdMessage>(delegate(RelationshipThresholdMessage rtm)
        {
            if (rtm.actionState == ActionMessageState.NotStarted && rtm.subjectCharacterID == character2.GetCharacterID() && rtm.relationshipScore < Thresholds.MidLoveScore())
            {
                return true;
            }

            return false;
        });

        if (pm != null)
        {
            // TimeSpan.Days counts whole days and drops the remainder, so a message sent 2 days 23
            // hours ago counts as 2.
            TimeSpan days = dateTime - pm.messageSendDateTime;

            if(days.Days >= (Thresholds.DaysUntilFollowingUpRelationshipMessage(character1.Occupation.successLevel)))
            {
                PlannedEvent otherEvent = null;

                // The message found above always has a score below MidLoveScore, so only the
                // RelationshipDown half of this test can match here. The event must also have
                // character1's partner as client and character1 as the other character.
                for (int i = 0; i < gameState.plannedEvents.Count; ++i)
                {
                    PlannedEvent pe = gameState.plannedEvents[i];

                    if ((pe.eventType == PlannedEventType.RelationshipUp && pm.relationshipScore >= Thresholds.MidLoveScore())
                        || (pe.eventType == PlannedEventType.RelationshipDown && pm.relationshipScore < Thresholds.MidLoveScore()))
                    {
                        if (pe.clientCharacterID == character1.Relationships.PartnerRelationship.characterID && pe.otherCharacterID == character1.GetCharacterID())
                        {
                            otherEvent = pe;
                            break;
                        }
                    }
                }

                if (otherEvent == null)
                {
                    CharacterRelationshipUpdater updater = new CharacterRelationshipUpdater();
                    bool sentInactionMessage = false;

                    // Scans character2's thread for a RelationshipInactionMessage about character1
                    // that is not Finished. One such message is enough to hold back another.
                    PrivateMessageThread messageThread = gameState.privateMessageInbox.GetThreadForCharacter(character2.GetCharacterID());

                    for (int i = 0; i < messageThread.messages.size; ++i)
                    {
                        if (messageThread.messages[i] is RelationshipInactionMessage)
                        {
                            RelationshipInactionMessage inaction = messageThread.messages[i] as RelationshipInactionMessage;

                            if (inaction.actionState != ActionMessageState.Finished && inaction.subjectCharacterID == character1.GetCharacterID())
                            {
                                sentInactionMessage = true;
                                break;
                            }
                        }
                    }

                    if (!sentInactionMessage)
                    {
                        updater.SendRelationshipInactionPM(character1, character2, false, dateTime);
                        pm.actionState = ActionMessageState.Finished;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rolls for an affair between two characters. It requires the player to be level 4 or higher,
    /// neither character to have or ever have had an affair, neither to belong to the first couple,
    /// and neither character's partner to currently have an affair. Each character must also be
    /// attracted to the other's gender, with LikesGender.Both accepting either. The roll uses the
    /// sum of both characters' GetAffairPointsForCharacters results against 20.
    /// </summary>
    protected void CheckForNewAffair(Character character1, Character character2, GameState gameState)
    {
        bool playerIsLevelEnough = gameState.player.GetLevel() >= 4;
        bool firstCharacterAvailableForAffair = character1.Relationships.affairID == 0 && !character1.Relationships.hadAffair;
        bool secondCharacterAvailableForAffair = character2.Relationships.affairID == 0 && !character2.Relationships.hadAffair;
        bool firstCharacterIsInCouple = gameState.IsCharacterInFirstCouple(character1);
        bool secondCharacterIsInCouple = gameState.IsCharacterInFirstCouple(character2);

        bool charactersAreValidForAffair = playerIsLevelEnough && firstCharacterAvailableForAffair && secondCharacterAvailableForAffair && !firstCharacterIsInCouple && !secondCharacterIsInCouple;

        if (charactersAreValidForAffair)
        {
            // Partners are looked up without a null check, so both characters must have a partner
            // when this point is reached.
            Character firstCharacterPartner = gameState.GetCharacterByID(character1.Relationships.partnerID);
            Character secondCharacterPartner = gameState.GetCharacterByID(character2.Relationships.partnerID);
            bool partnersAreNotAlreadyCheating = firstCharacterPartner.Relationships.affairID == 0 && secondCharacterPartner.Relationships.affairID == 0;

            if (partnersAreNotAlreadyCheating)
            {
                // Each flag is true when that character likes the other's gender number or likes
                // both, and both flags are needed.
                bool firstCharacterButch = (character1.GetLikesGender() == LikesGender.Women && character2.genderNumber == (int)Gender.Female) || (character1.GetLikesGender() == LikesGender.Men && character2.genderNumber == (int)Gender.Male) || character1.GetLikesGender() == LikesGender.Both;
                bool secondCharacterButch = (character2.GetLikesGender() == LikesGender.Women && character1.genderNumber == (int)Gender.Female) || (character2.GetLikesGender() == LikesGender.Men && character1.genderNumber == (int)Gender.Male) || character2.GetLikesGender() == LikesGender.Both;
                bool charactersAreGenderCompatibleForAffair = firstCharacterButch && secondCharacterButch;

                if (charactersAreGenderCompatibleForAffair)
                {
                    int characterOnePoints = GetAffairPointsForCharacters(character1, character2);
                    int characterTwoPoints = GetAffairPointsForCharacters(character2, character1);
                    // Each side scores 0 to 5, so totalPoints runs from 0 to 10. For example, 3 +
                    // 2 gives 5, which is passed with 20 to ToolBox.ProbabilityCheck.
                    int totalPoints = characterOnePoints + characterTwoPoints;

                    if (ToolBox.ProbabilityCheck(totalPoints, 20))
                    {
                        character1.Relationships.affairID = character2.GetCharacterID();
                        character2.Relationships.affairID = character1.GetCharacterID();

                        character1.Relationships.hadAffair = true;
                        character2.Relationships.hadAffair = true;

                        // Guilt goes to character1 only when character1's own love score is
                        // higher. On a tie, or when character2's is higher, character2 carries it,
                        // because the second flag is always the negation of the first.
                        character1.Relationships.hasAffairGuilt = character1.Relationships.loveScore > character2.Relationships.loveScore;
                        character2.Relationships.hasAffairGuilt = !character1.Relationships.hasAffairGuilt;

                        // Both schedules are cleared with the invited-activity retention function,
                        // passing 24 where CheckRelationshipThresholds passes the next hour, and
                        // then both get a full update.
                        gameState.gameSimulation.ScheduleUpdater.RemoveActivitiesForCharacter(character1, new ShouldRemoveActivityDelegate(gameState.gameSimulation.ScheduleUpdater.RetainInvitedActivitiesRemovalFunction), 24);
                        gameState.gameSimulation.ScheduleUpdater.RemoveActivitiesForCharacter(character2, new ShouldRemoveActivityDelegate(gameState.gameSimulation.ScheduleUpdater.RetainInvitedActivitiesRemovalFunction), 24);

                        gameState.gameSimulation.ScheduleUpdater.FullUpdateForCharacter(character1);
                        gameState.gameSimulation.ScheduleUpdater.FullUpdateForCharacter(character2);

                        gameState.player.progression.hadFirstAffair = true;

                        Debug.Log("Affair between = " + character1.GetDisplayName() + " and " + character2.GetDisplayName());
                    }
                }
            }
        }
    }

    /// <summary>
    /// Scores the judge's openness to the subject from 0 to 5. There is one point each when the
    /// subject's hair and eye colour match the judge's preferences, plus up to three from the
    /// judge's intimacy opinion. That opinion comes from an existing intimacy problem when there is
    /// one, otherwise from the judge's personal intimacy opinion, otherwise it stays 0.
    /// </summary>
    protected int GetAffairPointsForCharacters(Character judge, Character subject)
    {
        int points = 0;

        if (judge.Personality.hairColourPreference == subject.Appearance.colour_hair)
        {
            points++;
        }

        if (judge.Personality.eyeColourPreference == subject.Appearance.colour_eyes)
        {
            points++;
        }

        CharacterProblem intimacyProblem = judge.Relationships.problems.GetProblemForOpinionType(OpinionType.Intimacy, false);

        float intimacyOpinion = 0f;

        if (intimacyProblem != null)
        {
            intimacyOpinion = intimacyProblem.problemOpinion.value;
        }
        else
        {
            CharacterOpinion baseIntimacyOpinion = judge.Relationships.personalOpinions.Find("personal", OpinionType.Intimacy);
            if (baseIntimacyOpinion != null)
            {
                intimacyOpinion = baseIntimacyOpinion.value;
            }
        }

        // Only negative opinions add points. Below -10 gives 3, from -10 up to but not including
        // -6 gives 2, and from -6 up to 0 gives 1. So -12 gives 3, -10 gives 2, -8 gives 2, -6
        // gives 1, -0.5 gives 1 and 0 gives 0.
        if (intimacyOpinion < 0f)
        {
            if (intimacyOpinion < -10f)
            {
                points += 3;
            }
            else if (intimacyOpinion >= -10f && intimacyOpinion < -6f)
            {
                points += 2;
            }
            else
            {
                points += 1;
            }
        }

        return points;
    }

    protected void HandleLoveScoreUpdate(GameState gameState, ActivityCharacterInfo eventCharacter, int previousLoveScore)
    {
    }

    /// <summary>
    /// On the last hour of the current activity, looks up any activity cancelled at that activity's
    /// start hour and stores its score in the character's activity tracking, where
    /// GetReplacedActivityPrefix reads it later. When there is nothing to score, the stored value
    /// is left as it was.
    /// </summary>
    protected void HandleCancelledActivity(ActivityCharacterInfo eventCharacter)
    {
        if (eventCharacter.character.schedule.Today.IsLastHourOfCurrentActivity(dateTime.Hour))
        {
            int activityStartTime = eventCharacter.character.schedule.Today.GetActivityStartTime(eventCharacter.activity);
            ScheduleActivity cancelledActivity = eventCharacter.character.schedule.Today.GetCancelledScheduleActivityForHour(activityStartTime, false);

            if (cancelledActivity != null)
            {
                eventCharacter.character.State.currentActivityTracking.cancelledActivityScore = ActivityHelper.ScoreCancelledActivity(eventCharacter.character, cancelledActivity);
            }
        }
    }

    /// <summary>
    /// Builds and posts the event character's status through the shared StatusUpdateBuilder and
    /// tags another character when there is one. It then triggers the tagged character's comment
    /// and any chores comment. Each category put into the status adds a spreadsheet-defined amount
    /// to a score that is credited to the game simulation at the end. Returns true only when a
    /// status post was made. When no status text results, it may make a nonsense post instead and
    /// return that result directly.
    /// </summary>
    protected bool DoRegularSocialTimelineUpdate(GameState gameState, ActivityCharacterInfo eventCharacter, ActivityCharacterInfo otherCharacter, bool isSharedActivity)
    {
        int postID = -1;
        int score = 0;

        // Handle the posting character first as they effect the status update flow.
        Character taggedCharacter = null;

        if (eventCharacter.character != null)
        {
            StatusUpdateBuilder builder = GameTools.statusUpdateBuilder;
            // The builder is a single shared instance, so it is reset before each status to clear
            // the previous character's categories.
            builder.ResetAll();

            builder.isActivityShared = isSharedActivity;

            if (isSharedActivity)
            {
                // In a shared activity the other participant is always the tag. The judgement
                // branches below only tag when nothing is tagged yet.
                taggedCharacter = otherCharacter.character;

                score += GameSimulation.GetUpdateScore("#sa_TimelineSharedActivity");
            }

            GameSimulationCharacterInteraction characterInteraction = eventCharacter.character.State.currentActivityTracking.characterInteraction;

            // Contact with the firstTime key is what NewRandomJudgement sets for a non-partner at
            // relationship level 0. Outside a house it forces a location mention even when the
            // location score is zero.
            bool hadFirstTimeAffair = characterInteraction.characterJudgement.infoCategory == CharacterInfoCategory.Contact && ToolBox.StringCompare(characterInteraction.characterJudgement.associatedKey, "firstTime") && (!LocationHelper.IsLocationAHouse(eventCharacter.activity.location));

            builder.locationScoring.subject = eventCharacter.activity.location;

            if (eventCharacter.character.State.currentActivityTracking.locationScore != 0 || hadFirstTimeAffair)
            {
                builder.UpdateCategory(StatusUpdateScoringSubject.Location, eventCharacter.character.State.currentActivityTracking.locationScore, eventCharacter.activity.location, string.Empty);

                score += GameSimulation.GetUpdateScore("#sa_TimelineLocation");
            }

            // The activity is mentioned when it was scored, when it is shared, or when an eating
            // activity had a location score. The update score is added only for a nonzero activity
            // score.
            if (eventCharacter.character.State.currentActivityTracking.activityScore != 0 || isSharedActivity || (eventCharacter.activity.scheduleType == ScheduleActivityType.Eating && eventCharacter.character.State.currentActivityTracking.locationScore != 0))
            {
                builder.UpdateCategory(StatusUpdateScoringSubject.Activity, eventCharacter.character.State.currentActivityTracking.activityScore, eventCharacter.activity.activityKey, eventCharacter.activity.associatedKey);

                if (eventCharacter.character.State.currentActivityTracking.activityScore != 0)
                {
                    score += GameSimulation.GetUpdateScore("#sa_TimelineActivityMention");
                }
            }
            else
            {
                // Reset the activity anyway because we need it for other status types.
                builder.activityScoring.subject = eventCharacter.activity.activityKey;
                builder.activityScoring.associatedKey = eventCharacter.activity.associatedKey;
            }

            // A judgement is mentioned when its score is nonzero, or always for BadHabit even at
            // 0. The tag falls back to the character the interaction was with.
            if (eventCharacter.character.State.currentActivityTracking.characterInteraction.characterJudgement.infoCategory != CharacterInfoCategory.None)
            {
                int judgementScore = eventCharacter.character.State.currentActivityTracking.characterInteraction.characterJudgement.score;

                if (judgementScore != 0 || eventCharacter.character.State.currentActivityTracking.characterInteraction.characterJudgement.infoCategory == CharacterInfoCategory.BadHabit)
                {
                    builder.UpdateCategory(StatusUpdateScoringSubject.Judgement, judgementScore, characterInteraction.characterJudgement.infoCategory.ToString(), characterInteraction.characterJudgement.associatedKey);

                    if (taggedCharacter == null)
                    {
                        Character character = gameState.GetCharacterByID(characterInteraction.characterID);
                        taggedCharacter = character;
                    }

                    score += GameSimulation.GetUpdateScore("#sa_TimelineCharacterJudgement");
                }
            }

            // An activity judgement exists once ScoreInteractionActivity has written an activity
            // key, and only a nonzero score is mentioned.
            if (!string.IsNullOrEmpty(eventCharacter.character.State.currentActivityTracking.characterInteraction.activityJudgement.activityKey))
            {
                int activityJudgementScore = eventCharacter.character.State.currentActivityTracking.characterInteraction.activityJudgement.score;

                if (activityJudgementScore != 0)
                {
                    builder.UpdateCategory(StatusUpdateScoringSubject.OtherActivity, activityJudgementScore, characterInteraction.activityJudgement.activityKey, characterInteraction.activityJudgement.associatedKey);

                    if (taggedCharacter == null)
                    {
                        Character character = gameState.GetCharacterByID(characterInteraction.characterID);
                        taggedCharacter = character;
                    }

                    score += GameSimulation.GetUpdateScore("#sa_TimelineActivityJudgement");
                }
            }

            builder.SetCharacters(eventCharacter.character, taggedCharacter);

            // A tag that is the partner sets only the partners flag; the affair flag is checked
            // only otherwise.
            if (taggedCharacter != null)
            {
                if (eventCharacter.character.Relationships.partnerID == taggedCharacter.GetCharacterID())
                {
                    builder.areCharactersPartners = true;
                }
                else if (eventCharacter.character.Relationships.affairID == taggedCharacter.GetCharacterID())
                {
                    builder.areCharactersHavingAffair = true;
                }
            }

            string replannedActivityPrefix = string.Empty;
            // Mirrors HandleCancelledActivity: on the activity's last hour, a cancelled activity
            // at its start becomes a prefix placed before the status text.
            if (eventCharacter.character.schedule.Today.IsLastHourOfCurrentActivity(dateTime.Hour))
            {
                ScheduleActivity cancelledActivity = eventCharacter.character.schedule.Today.GetCancelledScheduleActivityForHour(eventCharacter.activity.startTime, false);

                if (cancelledActivity != null)
                {
                    replannedActivityPrefix += GetReplacedActivityPrefix(eventCharacter, cancelledActivity);
                    builder.isReplannedActivity = true;
                }
            }

            // The prefix ends with an emoticon or a space, so appending the built status keeps the
            // two parts apart. Either part alone is enough to post.
            replannedActivityPrefix += builder.MakeStatus();

            if (!string.IsNullOrEmpty(replannedActivityPrefix))
            {
                SocialMediaPosting posting = GameTools.socialMediaPosting;

                int attachedImageStringVarHashKey = 0;

                // Eating activities with a meal key attach a generated food picture whose wall
                // colour is the poster's favourite colour. A key of 0 means no image.
                if (eventCharacter.activity.scheduleType == ScheduleActivityType.Eating && !string.IsNullOrEmpty(eventCharacter.activity.associatedKey))
                {
                    TimelineFoodPicture foodPicture = new TimelineFoodPicture();
                    foodPicture.foodKey = eventCharacter.activity.associatedKey;
                    foodPicture.foodSpreadsheetNumber = FoodHelper.GetFoodCountrySpreadsheetNumberFromMealKey(foodPicture.foodKey);
                    foodPicture.wallColor = CharacterPersonalityHelper.GetFavouriteColor(eventCharacter.character);

                    attachedImageStringVarHashKey = gameState.AddDatabasePictureContent(foodPicture);
                }

                postID = posting.Post(eventCharacter.character, dateTime, replannedActivityPrefix, isSharedActivity, attachedImageStringVarHashKey);

                if (taggedCharacter != null)
                {
                    posting.TagCharacterInPost(taggedCharacter, dateTime, postID);
                    PostStatusComment(taggedCharacter, eventCharacter, postID, isSharedActivity);
                }

                // Runs for every status post, tagged or not, and does nothing unless a skipped
                // chore was cancelled for this activity.
                PostCancelledActivityComment(gameState, eventCharacter, postID);
            }
            else
            {
                // With no status text, a nonsense post may be made instead. Returning here skips
                // both the score credit and the debug record below.
                if (Probabilities.DoNonsensePost())
                {
                    return MakeNonsensePost(gameState, eventCharacter);
                }
            }
        }

        if (score > 0)
        {
            gameState.gameSimulation.IncrementUpdateScore(score);
        }

        if (postID > -1)
        {
            SimulationDebug.WriteSocialPostForHour(eventCharacter.character, dateTime.Hour, postID);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Makes a mood-based filler post, at most once per four hours per character. It maps the
    /// character's love-score level to a column of the nonsense_post_weighting table, draws one of
    /// the neutral, bad, good or joke types with those weights, and posts it. After a successful
    /// post, a parent may comment when ToolBox.ProbabilityCheck(25, 100) passes. Returns true only
    /// when the post was made, and only then updates lastNonsensePostTime.
    /// </summary>
    protected bool MakeNonsensePost(GameState gameState, ActivityCharacterInfo eventCharacter)
    {
        // TotalHours must exceed 4, so a post exactly four hours after the last one is still
        // refused.
        if ((dateTime - eventCharacter.character.State.timelineTracking.lastNonsensePostTime).TotalHours > 4.0)
        {
            CharacterLoveLevel loveLevel = eventCharacter.character.Relationships.GetLoveScoreLevel();
            SpreadsheetTable nonsenseWeightTable = SpreadsheetDatabase.Instance.GetTable("nonsense_post_weighting");
            // Any love level outside the listed cases keeps the normal mood column.
            string weightColumnKey = "#normalMood";
            switch (loveLevel)
            {
                case CharacterLoveLevel.VeryBad:
                    {
                        weightColumnKey = "#veryBadMood";
                    }
                    break;

                case CharacterLoveLevel.Bad:
                    {
                        weightColumnKey = "#badMood";
                    }
                    break;

                case CharacterLoveLevel.Normal:
                    {
                        weightColumnKey = "#normalMood";
                    }
                    break;

                case CharacterLoveLevel.Good:
                    {
                        weightColumnKey = "#goodMood";
                    }
                    break;

                case CharacterLoveLevel.VeryGood:
                    {
                        weightColumnKey = "#veryGoodMood";
                    }
                    break;
            }

            BetterList<float> weights = new BetterList<float>();
            BetterList<string> postTypeKeys = new BetterList<string>();

            // Keys and weights are added in matching order, so index i of each list describes the
            // same post type.
            postTypeKeys.Add("neutral");
            weights.Add(Convert.ToSingle(nonsenseWeightTable.GetValue(weightColumnKey, "Neutral Post")));

            postTypeKeys.Add("bad");
            weights.Add(Convert.ToSingle(nonsenseWeightTable.GetValue(weightColumnKey, "Bad Post")));

            postTypeKeys.Add("good");
            weights.Add(Convert.ToSingle(nonsenseWeightTable.GetValue(weightColumnKey, "Good Post")));

            postTypeKeys.Add("joke");
            weights.Add(Convert.ToSingle(nonsenseWeightTable.GetValue(weightColumnKey, "Joke Post")));

            WeightedGroup<string> typeGroup = new WeightedGroup<string>(postTypeKeys.ToArray(), weights.ToArray());
            string randomPostType = typeGroup.GetRandomElement();

            SocialMediaPostingCriteria postCriteria = new SocialMediaPostingCriteria();
            postCriteria.Add(randomPostType);

            // Only an ID above -1 counts as a post; otherwise neither the comment chance nor the
            // time stamp applies.
            int nonsensePostID = GameTools.socialMediaPosting.PostNonsenseStatus(eventCharacter.character, dateTime, postCriteria);

            if(nonsensePostID > -1)
            {
                if(ToolBox.ProbabilityCheck(25, 100))
                {
                    // A coin flip picks dad or mum. The loop then takes the first
                    // related-character entry linked to this poster with that relation type, and
                    // when none exists no comment is posted.
                    bool isForDad = ToolBox.RandomBool();
                    string slangComment = string.Empty;
                    int relatedCharacterID = 0;

                    for (int i = 0; i < gameState.relatedCharacters.size; ++i)
                    {
                        if(gameState.relatedCharacters[i].relatedCharacterID == eventCharacter.character.GetCharacterID())
                        {
                            // Skips entries whose relation type is not the chosen parent: with
                            // isForDad only Dad passes, otherwise only Mum.
                            if((!isForDad || gameState.relatedCharacters[i].relationType != CharacterRelationType.Dad) && (isForDad || gameState.relatedCharacters[i].relationType != CharacterRelationType.Mum))
                            { continue; }

                            relatedCharacterID = gameState.relatedCharacters[i].GetDatabaseID();
                            break;
                        }
                    }

                    if(relatedCharacterID != 0)
                    {
                        if (isForDad)
                        {
                            SpreadsheetTable dadComments = SpreadsheetDatabase.Instance.GetTable("dad_comments");
                            // Random.Range with int arguments excludes the upper bound, so rows 1
                            // to Length-1 can be picked and row 0 never is. The first column holds
                            // a text key that is resolved through GameText.
                            string slang = dadComments.arrayData[UnityEngine.Random.Range(1, dadComments.arrayData.Length)][0];
                            slangComment = GameText.GetString(slang);
                        }
                        else
                        {
                            SpreadsheetTable mumComments = SpreadsheetDatabase.Instance.GetTable("mum_comments");
                            string slang = mumComments.arrayData[UnityEngine.Random.Range(1, mumComments.arrayData.Length)][0];
                            slangComment = GameText.GetString(slang);
                        }

                        SocialMediaPosting posting = GameTools.socialMediaPosting;
                        // The float overload includes both ends, so the comment is timed 3 to 10
                        // minutes after the event time.
                        float commentOffsetTime = UnityEngine.Random.Range(3f, 10f);
                        posting.PostComment(relatedCharacterID, nonsensePostID, dateTime + TimeSpan.FromMinutes(commentOffsetTime), slangComment, 0);
                    }
                }

                eventCharacter.character.State.timelineTracking.lastNonsensePostTime = dateTime;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Builds a comment from the tagged character on the poster's status, using the poster's
    /// tracked interaction. For a shared activity it reacts to the poster's own activity score, and
    /// otherwise to the poster's activity judgement; in both cases it also reacts to the character
    /// judgement. Every score passes through ConvertScoreToResponseScore, and a converted 0 is
    /// ignored, except that Intimate and Spicy shared activities are passed on even then.
    /// </summary>
    protected void PostStatusComment(Character commentingCharacter, ActivityCharacterInfo originalPostCharacter, int postID, bool isSharedActivity)
    {
        CommentBuilder commentBuilder = GameTools.commentBuilder;
        commentBuilder.Reset();
        commentBuilder.SetCharacters(commentingCharacter, originalPostCharacter.character);

        GameSimulationCharacterInteraction interaction = originalPostCharacter.character.State.currentActivityTracking.characterInteraction;

        if (isSharedActivity)
        {
            if (originalPostCharacter.character.State.currentActivityTracking.activityScore != 0)
            {
                int convertedActivityScore = GameSimulationScoring.ConvertScoreToResponseScore(originalPostCharacter.character.State.currentActivityTracking.activityScore);
                
                if (convertedActivityScore != 0 || originalPostCharacter.activity.scheduleType == ScheduleActivityType.Intimate || originalPostCharacter.activity.scheduleType == ScheduleActivityType.Spicy)
                {
                    if (commentingCharacter.GetCharacterID() == originalPostCharacter.character.Relationships.affairID)
                    {
                        commentBuilder.SetCharactersHavingAffair(true);
                    }

                    commentBuilder.UpdateActivity(originalPostCharacter.activity.activityKey, originalPostCharacter.activity.associatedKey, convertedActivityScore, true);
                }
            }
        }
        else
        {
            if (interaction.activityJudgement.score != 0)
            {
                int convertedActivityScore = GameSimulationScoring.ConvertScoreToResponseScore(interaction.activityJudgement.score);

                if (convertedActivityScore != 0)
                {
                    commentBuilder.UpdateActivity(interaction.activityJudgement.activityKey, interaction.activityJudgement.associatedKey, convertedActivityScore, false);

                    // At the extremes of +3 or -3, the commenter's own current activity is scored,
                    // and the comment notes agreement when the signs match. Unity's Mathf.Sign
                    // returns 1 for 0, so a response score of 0 agrees with +3 and disagrees with
                    // -3.
                    if (interaction.activityJudgement.score == 3 || interaction.activityJudgement.score == -3)
                    {
                        ScheduleActivity judgedActivity = commentingCharacter.schedule.Today.GetScheduleActivityForHour(dateTime.Hour);

                        if (judgedActivity != null)
                        {
                            int activityResponseScore = ActivityHelper.ScoreActivity(commentingCharacter, judgedActivity);

                            commentBuilder.SetCommenterDoesAgreeWithActivityScore(Mathf.Sign(activityResponseScore) == Mathf.Sign(interaction.activityJudgement.score));
                        }
                    }
                }
            }
        }

        if (interaction.characterJudgement.infoCategory != CharacterInfoCategory.None)
        {
            if (interaction.characterJudgement.score != 0)
            {
                int convertedJudgementScore = GameSimulationScoring.ConvertScoreToResponseScore(interaction.characterJudgement.score);

                if (convertedJudgementScore != 0)
                {
                    commentBuilder.UpdateJudgement(interaction.characterJudgement.infoCategory, convertedJudgementScore);
                }
            }
        }

        string comment = commentBuilder.MakeComment();

        if (!string.IsNullOrEmpty(comment))
        {
            SocialMediaPosting posting = GameTools.socialMediaPosting;
            // Posted 3 to 10 minutes after the event time; an empty comment is not posted.
            float commentOffsetTime = UnityEngine.Random.Range(3f, 10f);
            posting.PostComment(commentingCharacter, postID, dateTime + TimeSpan.FromMinutes(commentOffsetTime), comment, 0);
        }
    }

    /// <summary>
    /// For a valid post whose activity replaced a chore the character skipped, the partner in the
    /// house posts a negative chores comment 10 to 12 minutes later. This happens only when the
    /// partner's domestic chores opinion is at or below its threshold, or the partner already has a
    /// chores problem. The same score of -1 then feeds ChoresProblemUpdate, so the comment and the
    /// problem update agree.
    /// </summary>
    protected void PostCancelledActivityComment(GameState gameState, ActivityCharacterInfo eventCharacter, int postID)
    {
        if (postID > -1)
        {
            int activityStartTime = eventCharacter.character.schedule.Today.GetActivityStartTime(eventCharacter.activity);
            ScheduleActivity cancelledActivity = eventCharacter.character.schedule.Today.GetCancelledScheduleActivityForHour(activityStartTime, false);

            if (cancelledActivity != null)
            {
                if (cancelledActivity.scheduleType == ScheduleActivityType.Chores && eventCharacter.character.State.choresTracking.skippedLastChore)
                {
                    // The partner is looked up without a null check, so this path needs the
                    // character to have a partner.
                    Character otherCharacterInHouse = gameState.GetCharacterByID(eventCharacter.character.Relationships.partnerID);
                    PartnerRelationship relationshipWithCancellingCharacter = otherCharacterInHouse.Relationships.PartnerRelationship;

                    CharacterOpinion opinion = relationshipWithCancellingCharacter.opinions.Find("domestic", OpinionType.Chores);
                    CharacterProblem choresProblem = otherCharacterInHouse.Relationships.problems.GetProblemForOpinionType(OpinionType.Chores, false);

                    if ((opinion != null && opinion.value <= opinion.threshold) || choresProblem != null)
                    {
                        float commentOffsetTime = UnityEngine.Random.Range(10f, 12f);
                        SocialMediaPostingCriteria criteria = new SocialMediaPostingCriteria();
                        criteria.Add("comment");

                        int score = -1;
                        GameTools.socialMediaPosting.PostChoresComment(otherCharacterInHouse, postID, dateTime + TimeSpan.FromMinutes(commentOffsetTime), criteria, score);
                        GameSimulationScoring.ChoresProblemUpdate(otherCharacterInHouse, eventCharacter.character, score, dateTime);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds the text placed before a status when the activity replaced a cancelled one. The text
    /// comes from the replanned_activity_prefix spreadsheet and uses the cancelled-activity score
    /// stored by HandleCancelledActivity. Returns an empty string for a null activity or when the
    /// spreadsheet yields no text.
    /// </summary>
    protected string GetReplacedActivityPrefix(ActivityCharacterInfo postingCharacter, ScheduleActivity replacedActivity)
    {
        if (replacedActivity != null)
        {
            SocialMediaPostingCriteria criteria = new SocialMediaPostingCriteria();
            int score = postingCharacter.character.State.currentActivityTracking.cancelledActivityScore;
            bool activityTextIsRelatedToPosters = true;

            // Chores text is not about the posters' own activity, and the criteria pick a
            // controlling or carefree line from the poster's personality.
            if (replacedActivity.scheduleType == ScheduleActivityType.Chores)
            {
                activityTextIsRelatedToPosters = false;
                criteria.Add("chores");

                if (postingCharacter.character.Personality.pControl)
                {
                    criteria.Add("controlling");
                }
                else
                {
                    criteria.Add("carefree");
                }
            }
            else
            {
                // When far locations were avoided, whichever of the activity or the location
                // scored higher names the reason, and a tie counts as the activity being too far.
                // Without that flag, no extra criterion is added.
                if (postingCharacter.character.State.currentActivityTracking.avoidFarAwayLocations)
                {
                    int activityScore = ActivityHelper.ScoreActivity(postingCharacter.character, replacedActivity);
                    int locationScore = LocationHelper.ScoreLocationForCharacter(postingCharacter.character, replacedActivity.location);

                    if (activityScore >= locationScore)
                    {
                        criteria.Add("activity_too_far");
                    }
                    else
                    {
                        criteria.Add("location_too_far");
                    }
                }
            }

            string postPrefix = GameTools.socialMediaPosting.GetStatusUpdateFromSpreadsheet(postingCharacter.character, "replanned_activity_prefix", score, criteria);

            if (!string.IsNullOrEmpty(postPrefix))
            {
                postPrefix = ActivityHelper.ReplaceActivityStringsInText(postPrefix, replacedActivity.activityKey, replacedActivity.associatedKey, activityTextIsRelatedToPosters);

                if (!LocationHelper.IsLocationAHouse(replacedActivity.location))
                {
                    // The replacement happens in two steps: first the location name goes into the
                    // public-location text, then that text replaces @location in the prefix.
                    postPrefix = postPrefix.Replace("@location", GameText.GetString("#publicLocation").Replace("@location", GameText.GetString(replacedActivity.location)));
                }

                if (score != 0)
                {
                    // The emoticon is chosen from half the score, so a score of 4 looks up 2.0 and
                    // -3 looks up -1.5.
                    string emoticon = EmoticonHelper.GetEmoticonForWeightedPostScore(score * 0.5f);
                    postPrefix += emoticon;
                }
                else
                {
                    // With no emoticon, a trailing space is ensured so the status text appended
                    // later does not run on.
                    if(!postPrefix.EndsWith(" "))
                    {
                        postPrefix += " ";
                    }
                }
                
                return postPrefix;
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Fills the character judgement of the judge's interaction. For partners, DoValidJudgement
    /// picks a category by weight, the subject's matching key is written as associatedKey, and the
    /// category is revealed to the judge. For anyone else the judgement is always Contact, scored
    /// from the relationship level.
    /// </summary>
    private void NewRandomJudgement(GameState gameState, ActivityCharacterInfo judgeInfo, ActivityCharacterInfo subjectInfo)
    {
        Character judge = judgeInfo.character;
        Character subject = subjectInfo.character;
        bool areCharactersPartners = judgeInfo.character.Relationships.partnerID == subjectInfo.character.GetCharacterID();

        GameSimulationCharacterInteraction interaction = judge.State.currentActivityTracking.characterInteraction;
        CharacterRelationship relationship = judge.Relationships.GetRelationshipWithCharacter(subject.GetCharacterID());

        if (areCharactersPartners)
        {
            DoValidJudgement(gameState, judgeInfo, subjectInfo, interaction, relationship);

            if (interaction.characterJudgement.infoCategory != CharacterInfoCategory.None)
            {
                // Fetched before the switch. A null result skips the reveal and logs a warning.
                CharacterInfoCategoryTracking infoTracking = relationship.GetInfoTracking(interaction.characterJudgement.infoCategory);

                switch (interaction.characterJudgement.infoCategory)
                {
                    // Interest and guilty-pleasure categories index the subject's lists at 0 to 2,
                    // so those lists need at least three entries whenever these categories can be
                    // chosen. Categories not listed in this switch keep the previous
                    // associatedKey.
                    case CharacterInfoCategory.Interest1:
                        {
                            interaction.characterJudgement.associatedKey = subject.Personality.hobbies[0];
                        }
                        break;

                    case CharacterInfoCategory.Interest2:
                        {
                            interaction.characterJudgement.associatedKey = subject.Personality.hobbies[1];
                        }
                        break;

                    case CharacterInfoCategory.Interest3:
                        {
                            interaction.characterJudgement.associatedKey = subject.Personality.hobbies[2];
                        }
                        break;

                    case CharacterInfoCategory.GuiltyPleasure1:
                        {
                            interaction.characterJudgement.associatedKey = subject.Personality.guiltyPleasures[0];
                        }
                        break;

                    case CharacterInfoCategory.GuiltyPleasure2:
                        {
                            interaction.characterJudgement.associatedKey = subject.Personality.guiltyPleasures[1];
                        }
                        break;

                    case CharacterInfoCategory.GuiltyPleasure3:
                        {
                            interaction.characterJudgement.associatedKey = subject.Personality.guiltyPleasures[2];
                        }
                        break;

                    case CharacterInfoCategory.BadHabit:
                        {
                            interaction.characterJudgement.associatedKey = subject.Personality.badHabit;

                            // Discussing the bad habit clears the judge's bad-habit problem
                            // opinion through RemoveSolvedProblemOpinion when
                            // GetProblemForOpinionType finds one.
                            CharacterProblem badHabitProblem = judge.Relationships.problems.GetProblemForOpinionType(OpinionType.BadHabit, true);

                            if (badHabitProblem != null)
                            {
                                judge.Relationships.problems.RemoveSolvedProblemOpinion(badHabitProblem.problemOpinion);
                            }
                        }
                        break;

                    case CharacterInfoCategory.GoodHabit:
                        {
                            interaction.characterJudgement.associatedKey = subject.Personality.goodHabit;
                        }
                        break;

                    case CharacterInfoCategory.Horoscope:
                        {
                            // For example, horoscopeNumber 4 gives the key #horoscope4.
                            interaction.characterJudgement.associatedKey = "#horoscope" + subject.horoscopeNumber;
                        }
                        break;

                    case CharacterInfoCategory.Occupation:
                        {
                            interaction.characterJudgement.associatedKey = subject.Occupation.occupationKey;
                        }
                        break;
                }

                if (infoTracking != null)
                {
                    CharacterInformationRevealHelper.RevealInformation(judge, subject, infoTracking, dateTime);
                }
                else
                {
                    Debug.LogWarning("No category tracking found for subject " + interaction.characterJudgement.infoCategory + ". This may not be expected.");
                }
            }
        }
        else
        {
            interaction.characterJudgement.infoCategory = CharacterInfoCategory.Contact;

            // Level 0 gives score 1 with key firstTime, which DoRegularSocialTimelineUpdate checks
            // to force a location mention. A higher level gives 1, or 2 with key affair when the
            // subject is the judge's affair. A negative level gives -1. interaction.characterID
            // must already hold the subject, as MakeJudgement sets it.
            if (relationship.level >= 0)
            {
                interaction.characterJudgement.score = 1;

                if (relationship.level == 0)
                {
                    interaction.characterJudgement.associatedKey = "firstTime";
                }
                else
                {
                    if (interaction.characterID == judge.Relationships.affairID)
                    {
                        interaction.characterJudgement.score = 2;
                        interaction.characterJudgement.associatedKey = "affair";
                    }
                }
            }
            else
            {
                if (relationship.level < 0)
                {
                    interaction.characterJudgement.score = -1;
                }
            }
        }
    }

    /// <summary>
    /// Sets the weights of the shared category group for one partner judgement. It builds the
    /// static tables on first use and refreshes the relationship's cached positive and negative
    /// topic lists when asked. Every revealed category starts at weight 1, then it applies
    /// bad-habit forcing, tripling for negative opinions, the positive or negative topic filter and
    /// a series of exclusions, and finally an appearance-change or bad-habit override. The
    /// relationship must be a PartnerRelationship, since the as-cast result is used without a null
    /// check.
    /// </summary>
    private void SetupWeightingsForJudgement(GameState gameState, Character judge, Character subject, ActivityCharacterInfo judgeInfo, ActivityCharacterInfo subjectInfo, CharacterRelationship relationship, bool choosePositiveCategory)
    {
        // Runs once per process; every later call reuses these static tables.
        if (categoryJudgementList == null)
        {
            BetterList<CharacterInfoCategory> allCategories = new BetterList<CharacterInfoCategory>();
            allCategories.AddRange((CharacterInfoCategory[])System.Enum.GetValues(typeof(CharacterInfoCategory)));
            allCategories.Remove(CharacterInfoCategory.None);
            allCategories.Remove(CharacterInfoCategory.Contact);

            // Weights start as null here and are filled by SetWeights at the end of each setup.
            categoryJudgementList = new WeightedGroup<CharacterInfoCategory>(allCategories.ToArray(), null);

            for (int i = 0; i < allCategories.size; i++)
            {
                categoryJudgementWeighting.Add(allCategories[i], 1f);
            }

            categoryJudgementKeys = new List<CharacterInfoCategory>(categoryJudgementWeighting.Keys);
        }

        PartnerRelationship partnerRelationship = relationship as PartnerRelationship;

        // Topic lists are rebuilt when flagged or missing. Otherwise the cached split from an
        // earlier call is reused, even if the scores have changed since.
        if (partnerRelationship.rebuildDiscussionTopics || partnerRelationship.positiveDiscussionTopics == null || partnerRelationship.negativeDiscussionTopics == null)
        {
            if (partnerRelationship.positiveDiscussionTopics == null)
            {
                partnerRelationship.positiveDiscussionTopics = new BetterList<CharacterInfoCategory>();
            }

            if (partnerRelationship.negativeDiscussionTopics == null)
            {
                partnerRelationship.negativeDiscussionTopics = new BetterList<CharacterInfoCategory>();
            }

            partnerRelationship.positiveDiscussionTopics.Clear();
            partnerRelationship.negativeDiscussionTopics.Clear();

            for (int i = 0; i < categoryJudgementKeys.Count; i++)
            {
                CharacterInfoCategory infoCategory = categoryJudgementKeys[i];
                int judgementScore = ActivityHelper.characterScoring.ScoreInfoCategory(judge, subject, infoCategory);

                // A score of 0 counts as positive, so only strictly negative scores land in the
                // negative list.
                if (judgementScore >= 0)
                {
                    partnerRelationship.positiveDiscussionTopics.Add(infoCategory);
                }
                else
                {
                    partnerRelationship.negativeDiscussionTopics.Add(infoCategory);
                }
            }

            partnerRelationship.rebuildDiscussionTopics = false;
        }

        // Baseline: revealed categories start at 1 and unrevealed or untracked ones at 0, which
        // undoes every change from the previous call.
        for (int i = 0; i < categoryJudgementKeys.Count; i++)
        {
            categoryJudgementWeighting[categoryJudgementKeys[i]] = 1f;

            CharacterInfoCategoryTracking categoryTracking = relationship.GetInfoTracking(categoryJudgementKeys[i]);

            if (categoryTracking == null || categoryTracking.revealed == false)
            {
                categoryJudgementWeighting[categoryJudgementKeys[i]] = 0f;
            }
        }

        bool forceDiscussBadHabitCategory = false;

        // At relationship level 1 or more, a bad habit the judge dislikes or that is still hidden
        // weighs 3 and blocks good-habit talk. This runs after the reveal baseline, so an
        // unrevealed bad habit can still be picked.
        if (relationship.level >= 1 && subject.Personality.useBadHabit)
        {
            int currentBadHabitValue = ActivityHelper.characterScoring.ScoreBadHabit(judge, subject);

            if ((currentBadHabitValue < 0) || (!subject.Personality.badHabitRevealed))
            {
                forceDiscussBadHabitCategory = true;
                categoryJudgementWeighting[CharacterInfoCategory.BadHabit] = 3f;
                categoryJudgementWeighting[CharacterInfoCategory.GoodHabit] = 0f;
            }
        }


        // When that condition does not hold, bad habits are never discussed, whether revealed or
        // not.
        if(!forceDiscussBadHabitCategory)
        {
            categoryJudgementWeighting[CharacterInfoCategory.BadHabit] = 0f;
        }

        for (int opinionIndex = 0; opinionIndex < partnerRelationship.opinions.opinionList.size; opinionIndex++)
        {
            CharacterOpinion characterOpinion = partnerRelationship.opinions.opinionList[opinionIndex];

            // Each negative opinion triples its category, so the weights compound. A revealed
            // category with two negative opinions goes 1 to 3 to 9, and a forced bad habit with
            // one goes 3 to 9. A category at 0 stays 0.
            if (characterOpinion.value < 0f)
            {
                CharacterInfoCategory opinionInfoCategory = OpinionHelper.ConvertToCharacterInfo(characterOpinion, subject);

                if (opinionInfoCategory != CharacterInfoCategory.None && opinionInfoCategory != CharacterInfoCategory.Contact)
                {
                    categoryJudgementWeighting[opinionInfoCategory] = categoryJudgementWeighting[opinionInfoCategory] * 3f;
                }
            }
        }

        // When the interaction should be positive, the negative topics are zeroed so only positive
        // ones remain, and the reverse happens when it should be negative. BadHabit is exempt from
        // this filter.
        BetterList<CharacterInfoCategory> topicsList = partnerRelationship.negativeDiscussionTopics;

        if (!choosePositiveCategory)
        {
            topicsList = partnerRelationship.positiveDiscussionTopics;
        }

        for (int topicIndex = 0; topicIndex < topicsList.size; topicIndex++)
        {
            if (topicsList[topicIndex] != CharacterInfoCategory.BadHabit)
            {
                categoryJudgementWeighting[topicsList[topicIndex]] = 0f;
            }
        }

        // Horoscope needs the subject to believe in horoscopes and both characters' beliefs to be
        // revealed.
        if (!subject.Personality.horoscopeBelief || !judge.Personality.horoscopeBeliefRevealed || !subject.Personality.horoscopeBeliefRevealed)
        {
            categoryJudgementWeighting[CharacterInfoCategory.Horoscope] = 0f;
        }

        if (subjectInfo.activity.scheduleType == ScheduleActivityType.Interest)
        {
            // Shared preference - no discussion on interests
            categoryJudgementWeighting[CharacterInfoCategory.Interest1] = 0f;
            categoryJudgementWeighting[CharacterInfoCategory.Interest2] = 0f;
            categoryJudgementWeighting[CharacterInfoCategory.Interest3] = 0f;
            categoryJudgementWeighting[CharacterInfoCategory.GuiltyPleasure1] = 0f;
            categoryJudgementWeighting[CharacterInfoCategory.GuiltyPleasure2] = 0f;
            categoryJudgementWeighting[CharacterInfoCategory.GuiltyPleasure3] = 0f;
        }
        if (subjectInfo.activity.scheduleType == ScheduleActivityType.Intimate || subjectInfo.activity.scheduleType == ScheduleActivityType.Spicy)
        {
            // Shared preference - no discussion on romantic / spicy
            categoryJudgementWeighting[CharacterInfoCategory.PersonalityRomanticSpicy] = 0f;
        }
        if (judgeInfo.character.Relationships.partnerID != subjectInfo.character.GetCharacterID())
        {
            // Shared preference - no discussion on romantic / spicy if not with the partner
            categoryJudgementWeighting[CharacterInfoCategory.PersonalityRomanticSpicy] = 0f;
        }
        if (subjectInfo.activity.scheduleType == ScheduleActivityType.Active || subjectInfo.activity.scheduleType == ScheduleActivityType.Relaxing)
        {
            // Shared preference - no discussion on active / relaxed
            categoryJudgementWeighting[CharacterInfoCategory.PersonalityActiveRelaxed] = 0f;
        }
        //don't comment on Occupation when doing WORK
        if (subjectInfo.activity.scheduleType == ScheduleActivityType.Work)
        {
            // Shared preference - no discussion on work
            categoryJudgementWeighting[CharacterInfoCategory.Occupation] = 0f;
        }

        // Eye and hair colour are discussed only when they score at least 1, so neutral or
        // disliked colours never come up.
        if (ActivityHelper.characterScoring.ScoreInfoCategory(judge, subject, CharacterInfoCategory.EyeColour) < 1)
        {
            categoryJudgementWeighting[CharacterInfoCategory.EyeColour] = 0f;
        }

        if (ActivityHelper.characterScoring.ScoreInfoCategory(judge, subject, CharacterInfoCategory.HairColour) < 1)
        {
            categoryJudgementWeighting[CharacterInfoCategory.HairColour] = 0f;
        }

        //if handled via advice, don't touch that topic again yet
        int advice_id = 0;
        InteractionTopicAdvice conversationAdvice = null;

        // advice_id++ passes the current index and then advances it, so the loop visits advice
        // entries 0, 1, 2 and so on until TryGetAdviceForCategoryAndCharacter returns false.
        while (subjectInfo.character.State.adviceTracking.TryGetAdviceForCategoryAndCharacter(AdviceCategory.InteractionConversation, judge.GetCharacterID(), advice_id++, out conversationAdvice))
        {
            categoryJudgementWeighting[conversationAdvice.infoCategory] = 0f;

            Debug.Log("Prevented conversation of " + conversationAdvice.infoCategory + " because of advice");
        }

        advice_id = 0;

        //if the two characters have recently had interests advice about each other, then these topics can only be discussed via this advice
        //otherwise it would be repetetive
        SubjectAdvice subjectAdvice = null;

        while (subjectInfo.character.State.adviceTracking.TryGetAdviceForCategoryAndCharacter(AdviceCategory.Subject, judge.GetCharacterID(), advice_id++, out subjectAdvice))
        {
            // Subject advice keys are mapped to categories, and keys with no category are ignored.
            CharacterInfoCategory adviceCategory = CharacterInfoCategoryHelper.GetCategoryForKey(subject, subjectAdvice.activityKey);

            if (adviceCategory  != CharacterInfoCategory.None)
            {
                categoryJudgementWeighting[adviceCategory] = 0f;

                Debug.Log("Prevented conversation of " + adviceCategory + " because of advice");
            }
        }

        //if we have solved this opinion problem recently, then avoid discussing it again
        for (int i = 0; i < judge.Relationships.problems.solvedProblemsList.Count; i++)
        {
            CharacterProblem solvedProblem = judge.Relationships.problems.solvedProblemsList[i];

            // Only problems the judge solved about this subject block their category.
            if (solvedProblem.problemOpinion.targetCharacterID == subject.GetCharacterID())
            {
                CharacterInfoCategory convertedInfoCategory = OpinionHelper.ConvertToCharacterInfo(solvedProblem.problemOpinion, subject);

                if (convertedInfoCategory != CharacterInfoCategory.None)
                {
                    categoryJudgementWeighting[convertedInfoCategory] = 0f;
                }
            }
        }

        //forcably restrict all learning categories except appearance if a character has recently changed their appearance.
        if (judge.Relationships.partnerID == subject.GetCharacterID())
        {
            // A recent appearance change overrides the weights set above: all go to 0, and only
            // the changed category gets 1, whether or not it was revealed.
            if (subject.Appearance.lastChangedAppearanceStyle != AppearanceStyle.None)
            {
                for (int i = 0; i < categoryJudgementKeys.Count; i++)
                {
                    categoryJudgementWeighting[categoryJudgementKeys[i]] = 0f;
                }

                switch (subject.Appearance.lastChangedAppearanceStyle)
                {
                    case AppearanceStyle.Facial:
                        {
                            categoryJudgementWeighting[CharacterInfoCategory.Facial] = 1f;
                        }
                        break;

                    case AppearanceStyle.Haircolour:
                        {
                            categoryJudgementWeighting[CharacterInfoCategory.HairColour] = 1f;
                        }
                        break;

                    case AppearanceStyle.Hairstyle:
                        {
                            categoryJudgementWeighting[CharacterInfoCategory.Hairstyle] = 1f;
                        }
                        break;

                    case AppearanceStyle.Outfit:
                        {
                            categoryJudgementWeighting[CharacterInfoCategory.Clothes] = 1f;
                        }
                        break;
                }
            }
            else
            {
                // A revealed bad habit is never forced here. When it is hidden, the earlier
                // forcing decision stands. Otherwise, if the bad habit still has weight, the
                // first-couple helper can force it too. Forcing zeroes everything except BadHabit,
                // which is set to 1.
                bool forceDiscussBadHabit = subject.Personality.badHabitRevealed ? false : forceDiscussBadHabitCategory;

                if (!forceDiscussBadHabit && categoryJudgementWeighting[CharacterInfoCategory.BadHabit] != 0f)
                {
                    if(InterestOccupationHelper.IsCharacterInFirstCoupleAndNeedsToDiscussBadHabit(gameState, judge))
                    {
                        forceDiscussBadHabit = true;
                    }
                }

                if (forceDiscussBadHabit)
                {
                    for (int i = 0; i < categoryJudgementKeys.Count; i++)
                    {
                        categoryJudgementWeighting[categoryJudgementKeys[i]] = 0f;
                    }

                    categoryJudgementWeighting[CharacterInfoCategory.BadHabit] = 1f;
                }
            }
        }

        // Copies the final weights into the shared group that DoValidJudgement draws from.
        categoryJudgementList.SetWeights(categoryJudgementWeighting);
    }

    /// <summary>
    /// Chooses and scores the character judgement for partners. It counts advice about this pair
    /// and the judge's solved judgement-opinion problems with the partner, and uses them to decide
    /// whether the talk should be positive. It then sets up the weights accordingly and draws one
    /// category, whose score comes from ScoreInfoCategory. A relationship without category
    /// tracking, or weights that sum to 0, leave the judgement as None with score 0.
    /// </summary>
    private void DoValidJudgement(GameState gameState, ActivityCharacterInfo judgeInfo, ActivityCharacterInfo subjectInfo, GameSimulationCharacterInteraction interaction, CharacterRelationship relationship)
    {
        Character judge = judgeInfo.character;
        Character subject = subjectInfo.character;

        if (relationship.categoryTracking.size == 0)
        {
            Debug.LogError("Relationship between " + judgeInfo.character.GetDisplayName() + " and " + subjectInfo.character.GetDisplayName() + " has been set up incorrectly in code");
            interaction.characterJudgement.infoCategory = CharacterInfoCategory.None;
            interaction.characterJudgement.score = 0;
            return;
        }

        //count any topic homework about the subject and this judge
        //this would be interest / occupation / intimacy -topic advice about this subject
        int number_of_problems_solved_this_conversation = 0;

        // Every conversation advice entry counts, but subject advice counts only when marked as an
        // interest.
        int advice_id = 0;
        InteractionTopicAdvice conversationAdvice = null;
        while (subject.State.adviceTracking.TryGetAdviceForCategoryAndCharacter(AdviceCategory.InteractionConversation, judge.GetCharacterID(), advice_id++, out conversationAdvice))
        {
            number_of_problems_solved_this_conversation++;
        }

        advice_id = 0;
        SubjectAdvice subjectAdvice = null;
        while (subject.State.adviceTracking.TryGetAdviceForCategoryAndCharacter(AdviceCategory.Subject, judge.GetCharacterID(), advice_id++, out subjectAdvice))
        {
            if (subjectAdvice.isInterest)
            {
                number_of_problems_solved_this_conversation++;
            }
        }

        //count the number of problems solved
        int number_of_interaction_problems_solved_this_conversation = 0;
        // Solved problems are counted only for the partner relationship, and each judgement-type
        // opinion already solved adds one.
        if (subject.GetCharacterID() == judge.Relationships.partnerID)
        {
            for (int i = 0; i < judge.Relationships.PartnerRelationship.opinions.opinionList.size; i++)
            {
                if (judge.Relationships.PartnerRelationship.opinions.opinionList[i].IsJudgementOpinion())
                {
                    if (judge.Relationships.problems.HasProblemAlreadyBeenSolved(judge.Relationships.PartnerRelationship.opinions.opinionList[i]))
                    {
                        number_of_interaction_problems_solved_this_conversation++;
                    }
                }
            }
        }

        bool interaction_should_be_positive = ShouldInteractionBePositive(relationship.currentCompatibilityLevel, number_of_problems_solved_this_conversation, number_of_interaction_problems_solved_this_conversation);

        SetupWeightingsForJudgement(gameState, judge, subject, judgeInfo, subjectInfo, relationship, interaction_should_be_positive);

        if (categoryJudgementList.GetTotalWeight() > 0f)
        {
            // The drawn category's score is computed fresh, so its sign can differ from the topic
            // list it passed through, for example for a forced bad habit or a changed appearance.
            CharacterInfoCategory randomCategory = categoryJudgementList.GetRandomElement();
            interaction.characterJudgement.infoCategory = randomCategory;
            interaction.characterJudgement.score = ActivityHelper.characterScoring.ScoreInfoCategory(judge, subject, interaction.characterJudgement.infoCategory);
        }
        else
        {
            Debug.Log("Unable to select judgement for " + judgeInfo.character.GetDisplayName() + " of " + subjectInfo.character.GetDisplayName() + " due to category selection weighting");
            interaction.characterJudgement.infoCategory = CharacterInfoCategory.None;
            interaction.characterJudgement.score = 0;
        }
    }

    /// <summary>
    /// Maps compatibility -5 to 5 to a base of 20 to 80: steps of 5 from 20 at -5 up to 60 at 3,
    /// then 70 and 80 for 4 and 5. Any level outside that range starts at 0. Each advice entry adds
    /// 3 and each solved problem adds 5, and the sum goes with 100 to ToolBox.ProbabilityCheck.
    /// Example: level 2 with two advice entries and one solved problem gives 55 + 6 + 5 = 66.
    /// </summary>
    private bool ShouldInteractionBePositive(int compatibilityLevel, int amountOfRelevantInteractionAdvice, int amounfOfInteractionProblemsSolved)
    {
        int positiveScore = 0;
        switch (compatibilityLevel)
        {
            case 5:
                {
                    positiveScore = 80;
                }
                break;
            case 4:
                {
                    positiveScore = 70;
                }
                break;
            case 3:
                {
                    positiveScore = 60;
                }
                break;
            case 2:
                {
                    positiveScore = 55;
                }
                break;
            case 1:
                {
                    positiveScore = 50;
                }
                break;
            case 0:
            {
                positiveScore = 45;
            } break;
            case -1:
            {
                positiveScore = 40;
            } break;
            case -2:
            {
                positiveScore = 35;
            } break;
            case -3:
            {
                positiveScore = 30;
            } break;
            case -4:
            {
                positiveScore = 25;
            } break;
            case -5:
            {
                positiveScore = 20;
            } break;
        }
        //extra bonus for advice
        positiveScore += (amountOfRelevantInteractionAdvice * 3);

        //extra bonus for interaction problems bonus
        positiveScore += (amounfOfInteractionProblemsSolved * 5);
        // Clamping keeps large bonuses in range: level 5 with five advice entries and two solved
        // problems gives 80 + 15 + 10 = 105, which becomes 100.
        positiveScore = Mathf.Clamp(positiveScore, 0, 100);

        return ToolBox.ProbabilityCheck(positiveScore, 100);
    }
}
