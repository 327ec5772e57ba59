/*
 * Handles one character's solo scheduled activity at a given hour. When the character exists,
 * lives in town and this is the last hour of the current activity, it scores the location and the
 * activity into the character's currentActivityTracking, passes them to GameSimulationScoring,
 * updates the love score and then posts a timeline status. The characterInfo field is shared
 * state: ProcessEvent fills it, then HandleSoloActivity, DoTimelineUpdate and MakeChoresPost read
 * it. The order of calls matters because the chores post reads the activityScore that
 * HandleSoloActivity sets.
 */
using System;

public class GameSimulationSoloActivityEvent : GameSimulationActivityBaseEvent
{
    /// <summary>
    /// A single instance is reused by this event: each ProcessEvent call overwrites its character
    /// and activity.
    /// </summary>
    private GameSimulationActivityBaseEvent.ActivityCharacterInfo characterInfo = new GameSimulationActivityBaseEvent.ActivityCharacterInfo();

    public GameSimulationSoloActivityEvent()
    {
    }

    public override void ProcessEvent(GameState gameState)
    {
        this.characterInfo.character = gameState.GetCharacterByID(this.characterID);
        // A missing character or one living outside town leaves the event with no effect.
        if (this.characterInfo.character != null && gameState.DoesCharacterLiveInTown(this.characterID))
        {
            this.characterInfo.activity = this.characterInfo.character.schedule.Today.GetScheduleActivityForHour(this.dateTime.Hour);
            // Acting only on the final hour means an activity spanning several hours is scored and
            // posted once, not once per hour.
            if (this.characterInfo.character.schedule.Today.IsLastHourOfCurrentActivity(this.dateTime.Hour))
            {
                // Captured before any scoring so HandleLoveScoreUpdate receives the value as it
                // was before this activity changed it.
                int loveScore = this.characterInfo.character.Relationships.loveScore;
                this.HandleSoloActivity(this.characterInfo);
                GameSimulationScoring.SoloActivityUpdate(this.characterInfo.character, this.characterInfo.activity, this.dateTime);
                base.HandleLoveScoreUpdate(gameState, this.characterInfo, loveScore);
                this.DoTimelineUpdate(gameState);
            }
        }
    }

    /// <summary>
    /// Fills currentActivityTracking with a location score and an activity score. scoreLocation decides
    /// whether the location is scored at all.
    /// </summary>
    protected void HandleSoloActivity(GameSimulationActivityBaseEvent.ActivityCharacterInfo eventCharacter)
    {
        // Does nothing unless the hour is the activity's last hour, the same test ProcessEvent
        // makes before calling.
        if (eventCharacter.character.schedule.Today.IsLastHourOfCurrentActivity(this.dateTime.Hour))
        {
            bool scoreLocation = true;
            ScheduleActivityType scheduleType = eventCharacter.activity.scheduleType;
            if (scheduleType == ScheduleActivityType.Eating)
            {
                // A solo meal in a house gets an empty key unless the interesting-meal roll
                // succeeds; a meal anywhere else always gets a random meal that respects the
                // vegetarian flag.
                if (!Probabilities.HaveInterestingMealSolo() && LocationHelper.IsLocationAHouse(eventCharacter.activity.location))
                {
                    eventCharacter.activity.associatedKey = string.Empty;
                }
                else
                {
                    string randomMealForCharacter = FoodHelper.GetRandomMealForCharacter(eventCharacter.character, eventCharacter.character.Personality.isVegetarian);
                    eventCharacter.activity.associatedKey = randomMealForCharacter;
                }
            }
            // Home locations are unscored by default, since scoreLocation starts true and is
            // cleared here.
            bool isAtHome = eventCharacter.activity.IsLocationAtHome();
            if (isAtHome)
            {
                scoreLocation = false;
                if (eventCharacter.activity.scheduleType == ScheduleActivityType.FreeTime)
                {
                    // Free time at home scores the house again only when no activity was cancelled
                    // at this activity's start hour and the character's "town" House opinion is
                    // missing or more than 48 hours old, for example one last updated 50 hours
                    // ago.
                    int activityStartTime = eventCharacter.character.schedule.Today.GetActivityStartTime(eventCharacter.activity);
                    ScheduleActivity cancelledScheduleActivityForHour = eventCharacter.character.schedule.Today.GetCancelledScheduleActivityForHour(activityStartTime, false);
                    if (cancelledScheduleActivityForHour == null)
                    {
                        CharacterOpinion characterOpinion = eventCharacter.character.Relationships.personalOpinions.Find("town", OpinionType.House);
                        if (characterOpinion == null || (GameWorld.GameTime.CurrentDateTime - characterOpinion.lastUpdated).TotalHours > 48.0)
                        {
                            scoreLocation = true;
                        }
                    }
                }
            }
            else if (eventCharacter.character.State.locationsScoredToday.Contains(eventCharacter.activity.location) == true)
            {
                scoreLocation = false;
            }
            if (scoreLocation)
            {
                eventCharacter.character.State.currentActivityTracking.locationScore = LocationHelper.ScoreLocationForCharacter(eventCharacter.character, eventCharacter.activity.location);
            }
            else
            {
                // An unscored location contributes 0 rather than keeping a previous value.
                eventCharacter.character.State.currentActivityTracking.locationScore = 0;
            }
            eventCharacter.character.State.currentActivityTracking.activityScore = ActivityHelper.ScoreActivity(eventCharacter.character, eventCharacter.activity);
            // Counts solo free time at home with no judging interaction; the counter goes 1, 2, 3,
            // so the third and every later one that day overrides activityScore with -1.
            if (eventCharacter.activity.scheduleType == ScheduleActivityType.FreeTime && isAtHome && (eventCharacter.interaction == null || !eventCharacter.interaction.HasAnyJudgement()))
            {
                eventCharacter.character.State.numberOfSoloFreeTimeActivitiesToday++;
                if (eventCharacter.character.State.numberOfSoloFreeTimeActivitiesToday > 2)
                {
                    eventCharacter.character.State.currentActivityTracking.activityScore = -1;
                }
            }
            this.HandleCancelledActivity(eventCharacter);
        }
    }

    /// <summary>
    /// Returns true only when a post index above -1 came back, since -1 marks no post.
    /// </summary>
    private bool DoTimelineUpdate(GameState gameState)
    {
        int postIndex = -1;
        if (this.characterInfo.character != null)
        {
            if (this.characterInfo.activity.scheduleType == ScheduleActivityType.Chores)
            {
                postIndex = this.MakeChoresPost(this.characterInfo);
            }
            else if (this.characterInfo.activity.scheduleType == ScheduleActivityType.Worrying)
            {
                SocialMediaPostingCriteria socialMediaPostingCriteria = new SocialMediaPostingCriteria();
                int combinedProblemSeverityRating = this.characterInfo.character.Relationships.problems.GetCombinedProblemSeverityRating();
                string criteriaName = "level 1";
                // Below the level 1 threshold nothing is posted and numberOfTimesWorriedToday is
                // not incremented.
                if (combinedProblemSeverityRating < Thresholds.ProblemSeverityFor1Worry())
                {
                    UnityEngine.Debug.Log("problems not worth worrying about anymore");
                }
                else
                {
                    // Checks from level 5 downward and takes the first threshold the rating
                    // reaches; a rating at the level 3 threshold but below level 4 gives "level
                    // 3".
                    if (combinedProblemSeverityRating >= Thresholds.ProblemSeverityFor5Worry())
                    {
                        criteriaName = "level 5";
                    }
                    else if (combinedProblemSeverityRating >= Thresholds.ProblemSeverityFor4Worry())
                    {
                        criteriaName = "level 4";
                    }
                    else if (combinedProblemSeverityRating >= Thresholds.ProblemSeverityFor3Worry())
                    {
                        criteriaName = "level 3";
                    }
                    else if (combinedProblemSeverityRating >= Thresholds.ProblemSeverityFor2Worry())
                    {
                        criteriaName = "level 2";
                    }
                    else if (combinedProblemSeverityRating >= Thresholds.ProblemSeverityFor1Worry())
                    {
                        criteriaName = "level 1";
                    }
                    socialMediaPostingCriteria.Add(criteriaName);
                    string associatedKey = string.Empty;
                    string statusKey = string.Empty;
                    // The activity cancelled at this activity's start hour supplies the status and
                    // associated keys, and a cancelled activity that scores 0 adds the
                    // "no_activity" criterion.
                    ScheduleActivity cancelledScheduleActivityForHour = this.characterInfo.character.schedule.Today.GetCancelledScheduleActivityForHour(this.characterInfo.activity.startTime, false);
                    if (this.characterInfo.activity != null && cancelledScheduleActivityForHour != null)
                    {
                        statusKey = cancelledScheduleActivityForHour.activityKey;
                        associatedKey = cancelledScheduleActivityForHour.associatedKey;
                        int cancelledActivityScore = ActivityHelper.ScoreActivity(this.characterInfo.character, cancelledScheduleActivityForHour);
                        if (cancelledActivityScore == 0)
                        {
                            socialMediaPostingCriteria.Add("no_activity");
                        }
                    }
                    // Worrying posts always pass a fixed score of -2.
                    postIndex = GameTools.socialMediaPosting.PostWorryingStatus(this.characterInfo.character, this.dateTime, socialMediaPostingCriteria, -2, statusKey, associatedKey);
                    this.characterInfo.character.Relationships.problems.numberOfTimesWorriedToday++;
                }
            }
            else
            {
                // Every activity type other than chores and worrying uses the base class's regular
                // timeline update.
                base.DoRegularSocialTimelineUpdate(gameState, this.characterInfo, null, false);
            }
        }
        return postIndex > -1;
    }
    
    private int MakeChoresPost(GameSimulationActivityBaseEvent.ActivityCharacterInfo eventCharacter)
    {
        SocialMediaPostingCriteria socialMediaPostingCriteria = new SocialMediaPostingCriteria();
        // The single criterion depends only on the pControl trait: "controlling" when set,
        // "carefree" otherwise.
        socialMediaPostingCriteria.Add((!eventCharacter.character.Personality.pControl) ? "carefree" : "controlling");
        // Uses the activityScore written by HandleSoloActivity earlier in the same ProcessEvent.
        int postIndex = GameTools.socialMediaPosting.PostChoresStatus(eventCharacter.character, this.dateTime, socialMediaPostingCriteria, eventCharacter.character.State.currentActivityTracking.activityScore, eventCharacter.activity.associatedKey);
        Character partner = GameWorld.GameState.GetCharacterByID(eventCharacter.character.Relationships.partnerID);
        PartnerRelationship partnerRelationship = partner.Relationships.PartnerRelationship;
        CharacterOpinion characterOpinion = partnerRelationship.opinions.Find("domestic", OpinionType.Chores);
        CharacterProblem problemForOpinionType = partner.Relationships.problems.GetProblemForOpinionType(OpinionType.Chores, false);
        // The partner reacts when their "domestic" chores opinion is at or below its threshold, or
        // when they already have a chores problem.
        if ((characterOpinion != null && characterOpinion.value <= characterOpinion.threshold) || problemForOpinionType != null)
        {
            // The float overload of Random.Range gives a delay between 10 and 12 minutes, so the
            // comment appears shortly after the post.
            float commentDelayMinutes = UnityEngine.Random.Range(10f, 12f);
            SocialMediaPostingCriteria commentCriteria = new SocialMediaPostingCriteria();
            commentCriteria.Add("comment");
            GameTools.socialMediaPosting.PostChoresComment(partner, postIndex, this.dateTime + TimeSpan.FromMinutes(commentDelayMinutes), commentCriteria, 1);
            GameSimulationScoring.ChoresProblemUpdate(partner, eventCharacter.character, 1, this.dateTime);
        }
        return postIndex;
    }
}
