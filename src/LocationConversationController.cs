/*
 * Base behaviour for a conversation played at a location scene. Init assigns the client and
 * optional companion to their visuals, loads the story named by storyName, registers node handlers
 * and hooks the story's end. StartStory must follow Init, since it sets story variables on the
 * context Init created and starts it. When the story reaches a "revealScene" node, the node is
 * held and readyToRevealScene is raised; RevealScene later resumes from that node. When the story
 * ends, both characters' last shared time is stamped, relationship thresholds are checked
 * (possibly breaking a couple up and cancelling a planned proposal), and onStoryEnded is raised.
 */
using UnityEngine;
using FullSerializer;
using System;

public abstract class LocationConversationController : MonoBehaviour
{
    /// <summary>
    /// Receives GameState.client in Init only when no character is already assigned.
    /// </summary>
    public CharacterVisuals clientVisuals;
    /// <summary>
    /// Receives GameState.otherCharacter in Init only when one exists and none is already assigned;
    /// otherwise its object is deactivated.
    /// </summary>
    public CharacterVisuals friendVisuals;
    public SceneConversationHandler conversationHandler;

    /// <summary>
    /// Reset to false by Init and set to true only by RevealSceneHandler.
    /// </summary>
    [NonSerialized]
    public bool readyToRevealScene = false;
    
    /// <summary>
    /// If left empty, Init logs an error and loads no story, so currentStoryContext stays unset and
    /// StartStory cannot run.
    /// </summary>
    public string storyName = string.Empty;
    protected StoryContext currentStoryContext;


    /// <summary>
    /// Found among the parents in Init; both LoadDynamicSceneObject helpers use its mainCamera, so
    /// they need Init to have run.
    /// </summary>
    protected LocationSceneRoot sceneRoot;

    /// <summary>
    /// The "revealScene" node held between RevealSceneHandler and RevealScene.
    /// </summary>
    protected fsData currentNodeData;

    /// <summary>
    /// Raised with currentStoryContext only after the end-of-story bookkeeping in OnStoryEnded.
    /// </summary>
    public Action<StoryContext> onStoryEnded;

    /// <summary>
    /// Overriding this to false makes BindNodeHandlers register on the loaded story context instead
    /// of the shared StoryManager.
    /// </summary>
    protected virtual bool BindNodeHandlersToStoryManager {
        get { 
            return true;
        }
    }
    
    public virtual void Init()
    {
        readyToRevealScene = false;
        sceneRoot = GetComponentInParent<LocationSceneRoot>();


        // Test Data Setup
        if (GameWorld.GameState.client == null)
        {
            // The base version only logs a warning, so a subclass must override CreateTestData to
            // supply a client when none is set.
            CreateTestData();
        }


        // Setup Client
        Character client = GameWorld.GameState.client;
        if (clientVisuals.character == null) {
            clientVisuals.character = client;
            clientVisuals.GenerateCharacter();
        }

        // Setup Other Character
        Character other = GameWorld.GameState.otherCharacter;
        if (other != null)
        {
            if (friendVisuals.character == null) {
                friendVisuals.character = other;
                friendVisuals.GenerateCharacter();
            }
        }
        else
        {
            SceneToolbox.SetActive(friendVisuals.gameObject, false);
        }

        // Activate Idle Anims for Visuals
        ConversationCharacter clientConversationCharacter = clientVisuals.GetComponent<ConversationCharacter>();
        clientConversationCharacter.Animator.IdleAtPlayer( lookAtPlayerDuringIdle: false );

        if (other != null) {
            ConversationCharacter otherConversationCharacter = friendVisuals.GetComponent<ConversationCharacter>();
            otherConversationCharacter.Animator.IdleAtPlayer( lookAtPlayerDuringIdle: false );
        }

        // Load Story Context
        if (storyName != string.Empty)
        {
            // The context is stored before BindNodeHandlers because the context-bound branch
            // registers handlers on currentStoryContext.
            conversationHandler.Setup(Top.Instance.StoryManager);
            
            StoryContext context = new StoryContext();
            context.LoadStory(storyName, Top.Instance.StoryManager);

            currentStoryContext = context;

            BindNodeHandlers();

            // Story end is routed through OnStoryEnded so the relationship bookkeeping runs before
            // any listener.
            context.StoryEnded = new StoryContext.StoryEndedHandler(OnStoryEnded);
        }
        else
        {
            UnityEngine.Debug.LogError("No story name assigned for scenario");
        }


        // Load VO
        KittyVOLoader kittyVOLoader = GetComponent<KittyVOLoader>();
        // The VO loader is optional; scenes without one skip voice loading.
        if (kittyVOLoader != null)
        {
            kittyVOLoader.LoadVO();
        }
    }

    /// <summary>
    /// Binds the "prototype" and "revealScene" node types to this controller's handlers, on the
    /// StoryManager or on the current context depending on BindNodeHandlersToStoryManager.
    /// </summary>
    public virtual void BindNodeHandlers() {
        if (BindNodeHandlersToStoryManager) {
            Top.Instance.StoryManager.SetNodeHandler("prototype",   this.PrototypeNodeHandler);
            Top.Instance.StoryManager.SetNodeHandler("revealScene", RevealSceneHandler);
        } else {
            currentStoryContext.SetProcessNodeHandler("prototype",   this.PrototypeNodeHandler);
            currentStoryContext.SetProcessNodeHandler("revealScene", RevealSceneHandler);
        }
    }

    public virtual void StartStory()
    {
        // Variables are set before Start so the first nodes already see them.
        SetupScriptingVariables(currentStoryContext, GameWorld.GameState.client, GameWorld.GameState.otherCharacter);
        currentStoryContext.Start();
    }

    /// <summary>
    /// Empty hook for subclasses to override.
    /// </summary>
    public virtual void Populate() { }

    protected virtual void SetupScriptingVariables(StoryContext storyContext, Character client, Character otherCharacter)
    {
        // "player" is set only when the story declares it and its "type" is "character"; the base
        // version uses neither client nor otherCharacter, which are there for overrides.
        var playerData = storyContext.GetVariable("player");
        if (
            playerData != fsData.Null
            && ToolBox.StringCompare(playerData.GetDictionaryString("type"), "character")
        ) {
            StoryVariableHelper.SetCharacterVariableValue(storyContext, "player", GameWorld.GameState.player.avatar);
        }
    }

    /// <summary>
    /// Does not advance the story; it parks the node so the scene can be shown first, and
    /// RevealScene continues later.
    /// </summary>
    protected virtual void RevealSceneHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        currentStoryContext = context;
        currentNodeData = nodeData;
        readyToRevealScene = true;
        currentStoryContext = context;
        currentNodeData = nodeData;
    }

    /// <summary>
    /// Continues the story from the parked node's default output, so it belongs after
    /// readyToRevealScene has turned true.
    /// </summary>
    public virtual void RevealScene()
    {
        currentStoryContext.GoToDefaultOutput(currentNodeData);
    }
    
    /// <summary>
    /// Fallback for unhandled prototype nodes: reads "node name" from the node's "data" dictionary
    /// and opens the choose-output panel titled "Prototype" so the branch can be picked by hand.
    /// </summary>
    protected virtual void PrototypeNodeHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        string nodeName = nodeData.AsDictionary["data"].GetDictionaryString("node name");
        conversationHandler.chooseStoryOutput.Setup("Prototype", nodeName, context, nodeData);
        UnityEngine.Debug.LogWarning(string.Format("No code is set up to handle prototype node named {0}. Using default handler.", nodeName));
    }

    protected virtual void OnStoryEnded(StoryContext context)
    {
        // Timestamps are written before thresholds are checked, then listeners are told.
        UpdateLastSignificantTimeBetweenCharacters();
        CheckRelationshipThresholds();
        if (onStoryEnded != null) { onStoryEnded(currentStoryContext); }
    }

    /// <summary>
    /// Not registered by BindNodeHandlers; it simply passes choice nodes to the conversation
    /// handler for subclasses that bind it.
    /// </summary>
    protected virtual void ChoiceNodeHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        conversationHandler.ChoiceHandler(context, nodeData, inputData);
    }

    /// <summary>
    /// Called by Init only when GameState.client is null.
    /// </summary>
    protected virtual void CreateTestData()
    {
        UnityEngine.Debug.LogWarning("No test data for this scenario");
    }

    protected GameObject LoadDynamicSceneObject(string name)
    {
        // Both overloads parent the loaded object under this controller and pass the scene's main
        // camera.
        return SceneToolbox.LoadDynamicSceneObject(name, this.gameObject, sceneRoot.mainCamera);
    }
    
    protected T LoadDynamicSceneObject<T>(string name) where T: MonoBehaviour
    {
        return SceneToolbox.LoadDynamicSceneObject<T>(name, this.gameObject, sceneRoot.mainCamera);
    }

    // Content code to CHECK RELATIONSHIP THRESHOLDS ========

    protected void CheckRelationshipThresholds() {
        // The companion is checked only if one is present; the client is always checked.
        CheckRelationshipThresholdsForCharacter(GameWorld.GameState.client);
        if (GameWorld.GameState.otherCharacter != null) {
            CheckRelationshipThresholdsForCharacter(GameWorld.GameState.otherCharacter);
        }
    }

    /// <summary>
    /// Acts only on a partnered character whose relationship is not awaiting resolution; the
    /// very-bad love score branch is tested first, so it wins over the get-together branch.
    /// </summary>
    protected void CheckRelationshipThresholdsForCharacter(Character character) {

        // A character with no partner (a place's own character in an NPC chat) has no thresholds to cross.
        if (character.Relationships != null && character.Relationships.PartnerRelationship != null) {
            PartnerRelationship partnerRelationship = character.Relationships.PartnerRelationship;
            Character partner = GameWorld.GameState.GetCharacterByID(character.Relationships.partnerID);

            if (!partnerRelationship.needsResolving) {

                // Break-up: the partner's proposal to this character is cancelled, and the message
                // is sent with the partner as first argument.
                if (character.Relationships.loveScore <= Thresholds.VeryBadLoveScore()) {
                    // remove proposal
                    RemovePlannedProposalEvent(partner, character);
                    // re-title the relationship from lovers to ex-lovers and reset model
                    CharacterRelationshipUpdater characterRelationshipUpdater = new CharacterRelationshipUpdater();
                    characterRelationshipUpdater.SendRelationshipThresholdPM(
                        partner, 
                        character,
                        isPositiveMessage: false, //break-up
                        dateTime: GameWorld.GameTime.CurrentDateTime
                    );

                    // remove any planned activities other than inviting the player to an event this hour
                    ScheduleUpdater scheduleUpdater = GameWorld.GameState.gameSimulation.ScheduleUpdater;
                    // The retain-invited removal function keeps activities that invite the player;
                    // the current hour plus one is passed as the limit.
                    scheduleUpdater.RemoveActivitiesForCharacter(character, scheduleUpdater.RetainInvitedActivitiesRemovalFunction, GameWorld.GameTime.CurrentDateTime.Hour + 1);

                    // re-populate the world - it may now be relevant to other characters.
                    scheduleUpdater.FullUpdateForAllCharacters();
                } else if (partnerRelationship.level < 3 && character.Relationships.loveScore >= Thresholds.PerfectLoveScore() && !character.Relationships.reportedBadLoveScore) {
                    // Get-together: only below relationship level 3, at or above the perfect love
                    // score, and when no bad love score has been reported; here the character is
                    // first argument, unlike the break-up message.
                    CharacterRelationshipUpdater characterRelationshipUpdater = new CharacterRelationshipUpdater();
                    characterRelationshipUpdater.SendRelationshipThresholdPM(
                        character, 
                        partner, 
                        isPositiveMessage: true, //get-together
                        dateTime: GameWorld.GameTime.CurrentDateTime
                    );
                }
            }
        }
    }

    /// <summary>
    /// Removes the first RelationshipUp event whose client is character1 and whose other character
    /// is character2, so argument order matters.
    /// </summary>
    protected void RemovePlannedProposalEvent(Character character1, Character character2) {

        PlannedEvent plannedProposalEvent = ToolBox.Find<PlannedEvent>(GameWorld.GameState.plannedEvents, pe => { if (pe.eventType == PlannedEventType.RelationshipUp && pe.clientCharacterID == character1.GetCharacterID() && pe.otherCharacterID == character2.GetCharacterID()) { return true; } return false;});
        if (plannedProposalEvent != null) {

            GameWorld.GameState.plannedEvents.Remove(plannedProposalEvent);

            // remove activity
            ScheduleDay invitorScheduleDay = character1.schedule.GetDayByDate(plannedProposalEvent.specificDate.Date);
            // The event is already out of plannedEvents here; if the invitor's activity at that
            // hour is missing or not a PlannedEvent, only an error is logged and nothing else is
            // undone.
            ScheduleActivity invitorProposalActivity = invitorScheduleDay.GetScheduleActivityForHour(plannedProposalEvent.specificDate.Hour);
            if (invitorProposalActivity == null || invitorProposalActivity.scheduleType != ScheduleActivityType.PlannedEvent) {
                UnityEngine.Debug.LogError("Trying to remove a planned proposal but the activity at the event time is not correct.");
            } else {
                invitorScheduleDay.RemoveActivity(invitorProposalActivity); // should remove it because each day has new instances of character

                ScheduleDay inviteeScheduleDay = character2.schedule.GetDayByDate(plannedProposalEvent.specificDate.Date);
                inviteeScheduleDay.RemoveActivity(invitorProposalActivity);


                // try to find a salon event which was there to allow the event to allow the proposal to happen.
                // (for a proposal at midnight, hour 23 of the day before, while that day is in the schedule)
                DateTime salonTime = plannedProposalEvent.specificDate.AddHours(-1);
                // Example: a proposal at 20:00 looks for a salon at 19:00 the same day; one at
                // 00:00 looks at 23:00 on the previous day, which may not be in the schedule,
                // giving no salon.
                ScheduleDay salonScheduleDay = character1.schedule.GetDayByDate(salonTime.Date);
                ScheduleActivity salonActivity = salonScheduleDay != null ? salonScheduleDay.GetScheduleActivityForHour(salonTime.Hour) : null;
                if (salonActivity != null && salonActivity.scheduleType == ScheduleActivityType.PlannedEvent) {

                    // A salon matches when it is an EventSalon with character1 as client at
                    // exactly the salon date and hour.
                    PlannedEvent salonEvent = ToolBox.Find<PlannedEvent>(GameWorld.GameState.plannedEvents, pe => {
                        if (pe.eventType == PlannedEventType.EventSalon
                            && pe.clientCharacterID == character1.GetCharacterID()
                            && pe.specificDate.Date == salonTime.Date
                            && pe.specificDate.Hour == salonTime.Hour
                        ) {
                            return true;
                        }
                        return false;
                    });

                    if ( salonEvent != null ) {
                        GameWorld.GameState.plannedEvents.Remove(salonEvent);
                        salonScheduleDay.RemoveActivity(salonActivity);
                    }
                }
                

                // re-read the world so the schedules that other candidates that the invitor had this hour and the invitee will have now a new followup activity instead of the planned event
                ScheduleUpdater scheduleUpdater = GameWorld.GameState.gameSimulation.ScheduleUpdater;
                // Both characters are fully rescheduled so the freed hour gets a new activity.
                scheduleUpdater.FullUpdateForCharacter(character1);
                scheduleUpdater.FullUpdateForCharacter(character2);

                // Each character's "levelUpGift" story variable, when non-empty, is handed to the
                // player; both are checked independently.
                StoryDataStoreContainer container = GameWorld.GameState.storyManager.dataStore.GetCharacterContainer(character1.GetCharacterID().ToString());
                string gift = container.GetStringVariableValue("levelUpGift", StoryVariableHelper.stringString);
                if (!string.IsNullOrEmpty(gift)) {
                    GameWorld.GameState.player.gifts.AddGift(gift);
                }

                container = GameWorld.GameState.storyManager.dataStore.GetCharacterContainer(character2.GetCharacterID().ToString());
                gift = container.GetStringVariableValue("levelUpGift", StoryVariableHelper.stringString);
                if (!string.IsNullOrEmpty(gift)) {
                    GameWorld.GameState.player.gifts.AddGift(gift);
                }
            }
        }
    }

    protected void UpdateLastSignificantTimeBetweenCharacters() {
        Character client = GameWorld.GameState.client;
        Character other = GameWorld.GameState.otherCharacter;
        // Both directions of the relationship get the same timestamp; nothing is stamped without a
        // companion or when either has no relationships.
        if (client != null && other != null && client.Relationships != null && other.Relationships != null){
            CharacterRelationship clientRelationship = client.Relationships.GetRelationshipWithCharacter(other.GetCharacterID());
            CharacterRelationship otherRelationship = other.Relationships.GetRelationshipWithCharacter(client.GetCharacterID());
            clientRelationship.lastSignificantTimeTogether = GameWorld.GameTime.CurrentDateTime;
            otherRelationship.lastSignificantTimeTogether = GameWorld.GameTime.CurrentDateTime;
        }
    }
}
