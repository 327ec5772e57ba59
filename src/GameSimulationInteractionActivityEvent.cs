/// <summary>
/// Simulates one hour that two characters spend together. When both live in town, each judges the
/// other, though the second judgement is dropped for non-partners at relationship level 0. Solo
/// activity effects then run for both, and strangers become acquaintances. After that, scores,
/// thresholds, affairs, love scores and timelines update for each character, using love scores
/// taken before the interaction. When only one of them lives in town, the hour becomes a solo
/// activity event for that one; when neither does, nothing happens.
/// </summary>
public class GameSimulationInteractionActivityEvent : GameSimulationSoloActivityEvent
{
    public int otherCharacterID;

    /// <summary>
    /// ProcessEvent may clear this to skip the second character's judgement.
    /// </summary>
    public bool bothCharactersShouldJudge;

    /// <summary>
    /// This object is reused on every call; ProcessEvent overwrites its character slots at the
    /// start.
    /// </summary>
    private GameSimulationActivityBaseEvent.ActivityResults activityResults = new GameSimulationActivityBaseEvent.ActivityResults();

    public override void ProcessEvent(GameState gameState)
    {
        this.activityResults.character1.character = gameState.GetCharacterByID(this.characterID);
        this.activityResults.character2.character = gameState.GetCharacterByID(this.otherCharacterID);
        if (this.activityResults.character1.character != null && this.activityResults.character2.character != null)
        {
            bool character1LivesInTown = gameState.DoesCharacterLiveInTown(this.characterID);
            bool character2LivesInTown = gameState.DoesCharacterLiveInTown(this.otherCharacterID);
            if (character1LivesInTown && character2LivesInTown)
            {
                // Partnership is read from the first character's side only, before any interaction
                // can change relationships.
                bool arePartners = this.activityResults.character1.character.Relationships.partnerID == this.activityResults.character2.character.GetCharacterID();
                this.activityResults.character1.activity = this.activityResults.character1.character.schedule.Today.GetScheduleActivityForHour(this.dateTime.Hour);
                this.activityResults.character2.activity = this.activityResults.character2.character.schedule.Today.GetScheduleActivityForHour(this.dateTime.Hour);
                // These pre-interaction love scores become the baselines later passed to
                // HandleLoveScoreUpdate.
                int character1LoveScore = this.activityResults.character1.character.Relationships.loveScore;
                int character2LoveScore = this.activityResults.character2.character.Relationships.loveScore;
                this.DoInteraction(gameState, this.activityResults.character1, this.activityResults.character2);
                // For non-partners at relationship level 0 the interaction is one-sided, and only
                // the first character judges.
                if (!arePartners && this.activityResults.character1.character.Relationships.GetRelationshipWithCharacter(this.activityResults.character2.character.GetCharacterID()).level == 0)
                {
                    this.bothCharactersShouldJudge = false;
                }
                if (this.bothCharactersShouldJudge)
                {
                    this.DoInteraction(gameState, this.activityResults.character2, this.activityResults.character1);
                }
                this.HandleSoloActivity(this.activityResults.character1);
                this.HandleSoloActivity(this.activityResults.character2);
                if (!arePartners)
                {
                    this.LookToMakeFriends(gameState, this.activityResults.character1.character, this.activityResults.character2.character);
                }
                // The partner love scores stay 0 unless the pair are still partners after the
                // interactions, so partnership is checked again here.
                int character1PartnerLoveScore = 0;
                int character2PartnerLoveScore = 0;
                if (this.activityResults.character1.character.Relationships.partnerID == this.activityResults.character2.character.GetCharacterID())
                {
                    character1PartnerLoveScore = this.activityResults.character1.character.Relationships.loveScore;
                    character2PartnerLoveScore = this.activityResults.character2.character.Relationships.loveScore;
                }
                this.HandlePostInteraction(this.activityResults.character1, this.activityResults.character2, true);
                this.HandlePostInteraction(this.activityResults.character2, this.activityResults.character1, true);
                // A character's solo activity is scored only in the last hour of their current
                // activity, so an activity lasting several hours is scored once.
                if (this.activityResults.character1.character.schedule.Today.IsLastHourOfCurrentActivity(this.dateTime.Hour))
                {
                    GameSimulationScoring.SoloActivityUpdate(this.activityResults.character1.character, this.activityResults.character1.activity, this.dateTime);
                }
                if (this.activityResults.character2.character.schedule.Today.IsLastHourOfCurrentActivity(this.dateTime.Hour))
                {
                    GameSimulationScoring.SoloActivityUpdate(this.activityResults.character2.character, this.activityResults.character2.activity, this.dateTime);
                }
                base.CheckRelationshipThresholds(gameState, this.activityResults.character1.character, character1PartnerLoveScore);
                base.CheckRelationshipThresholds(gameState, this.activityResults.character2.character, character2PartnerLoveScore);
                // The relationship level is read again after the threshold checks, and
                // non-partners who are now at level 1 get an affair check.
                if (!arePartners && this.activityResults.character1.character.Relationships.GetRelationshipWithCharacter(this.activityResults.character2.character.GetCharacterID()).level == 1)
                {
                    this.CheckForNewAffair(this.activityResults.character1.character, this.activityResults.character2.character, gameState);
                }
                this.HandleLoveScoreUpdate(gameState, this.activityResults.character1, character1LoveScore);
                this.HandleLoveScoreUpdate(gameState, this.activityResults.character2, character2LoveScore);
                this.DoRegularSocialTimelineUpdate(gameState, this.activityResults.character1, null, false);
                this.DoRegularSocialTimelineUpdate(gameState, this.activityResults.character2, null, false);
                // A partner's appearance change marker is cleared once the first character has
                // made a character judgement in this hour.
                if (this.activityResults.character1.character.Relationships.partnerID == this.activityResults.character2.character.GetCharacterID() && this.activityResults.character2.character.Appearance.lastChangedAppearanceStyle != AppearanceStyle.None && this.activityResults.character1.interaction.characterJudgement.infoCategory != CharacterInfoCategory.None)
                {
                    this.activityResults.character2.character.Appearance.lastChangedAppearanceStyle = AppearanceStyle.None;
                }
                SimulationDebug.WriteInteractionResultsForHour(this.activityResults, this.dateTime.Hour);
            }
            else if (character1LivesInTown || character2LivesInTown)
            {
                GameSimulationEventBase soloEvent = new GameSimulationSoloActivityEvent();
                (soloEvent as GameSimulationSoloActivityEvent).characterID = (!character1LivesInTown ? this.activityResults.character2.character.GetCharacterID() : this.activityResults.character1.character.GetCharacterID());
                soloEvent.dateTime = this.dateTime;
                soloEvent.ProcessEvent(gameState);
            }
        }
    }

    /// <summary>
    /// The judge always forms a judgement of the subject, but activity scoring applies only between
    /// partners. Every call appends the subject's ID to the judge's interacted list.
    /// </summary>
    private void DoInteraction(GameState gameState, GameSimulationActivityBaseEvent.ActivityCharacterInfo judgeCharacter, GameSimulationActivityBaseEvent.ActivityCharacterInfo subjectCharacter)
    {
        this.MakeJudgement(gameState, judgeCharacter, subjectCharacter);
        if (judgeCharacter.character.Relationships.partnerID == subjectCharacter.character.GetCharacterID())
        {
            this.ScoreInteractionActivity(judgeCharacter, subjectCharacter);
        }
        judgeCharacter.character.State.currentActivityTracking.interactedCharacterIDList.Add(subjectCharacter.character.GetCharacterID());
    }

    /// <summary>
    /// Acts only when the first character has no established relationship with the second, and
    /// makes a new updater on each call.
    /// </summary>
    private void LookToMakeFriends(GameState gameState, Character character1, Character character2)
    {
        CharacterRelationship relationshipWithCharacter = character1.Relationships.GetRelationshipWithCharacter(character2.GetCharacterID());
        if (relationshipWithCharacter.relationshipType == CharacterRelationshipType.NotEstablished)
        {
            CharacterRelationshipUpdater characterRelationshipUpdater = new CharacterRelationshipUpdater();
            characterRelationshipUpdater.MakeAcquaintances(gameState, character1, character2, this.dateTime, ActivityHelper.characterScoring);
        }
    }
}
