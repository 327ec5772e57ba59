/*
 * Runs a conversation between the client and their partner, dispatching each story-graph prototype
 * node by its "node name" to one step: picking one of the client's problems, choosing advice in
 * the compromise bubble, playing the compromise minigame, or animating the accepted advice into
 * the partner's case file. Init hands callbacks to the bubble controller, minigame and dialogue
 * tools, and those callbacks resume the story through the node stored in currentStoryContext and
 * currentNodeData. Fields carry state between nodes: the chosen problem, its dialogue text, the
 * current advice and the last minigame result. When the story ends, the matching planned
 * intervention is removed, problems still waiting on a conversation are marked as inaction, and
 * the scene changes.
 */
using System;
using System.Text;
using FullSerializer;
using UnityEngine;

public class InterventionConversationController : LocationConversationController
{
    public CompromiseGame compromiseGame;
    public CompromiseBubbleController compromiseBubbleController;
    public AnimationPlayer caseFileAnimation;
    public UICaseFileAdvice caseFileAdvice;
    public UICaseFile caseFile;
    
    /// <summary>
    /// Configured on the "Choose Compromise" node with the client, the partner and the bubble
    /// controller.
    /// </summary>
    CompromiseFlowClientCandidate compromiseFlow = new CompromiseFlowClientCandidate();

	/// <summary>
	/// Set only in OnProblemChoiceAnswered; read when the compromise bubble is populated and in
	/// CompromiseGameEnded. If the player picks the exit button it keeps its previous value.
	/// </summary>
	CharacterProblem problem;
    /// <summary>
    /// Holds at most five problems; an item's index equals the number of the choice button that
    /// shows it.
    /// </summary>
    BetterList<CharacterProblem> problemList = new BetterList<CharacterProblem>();
    string problemStr = string.Empty;

    /// <summary>
    /// Set when advice is chosen, then used by the minigame, CompromiseGameEnded and the case-file
    /// step, which sets it back to null.
    /// </summary>
    Advice currentAdvice;
    /// <summary>
    /// Held from the "Update Friend Case File" node until the case file has animated out, so the
    /// animation callbacks can reach it.
    /// </summary>
    UICurrentAdviceItem caseFileItem;

    /// <summary>
    /// Result of the most recent minigame, read by the "Last Compromise Success" node.
    /// </summary>
    bool lastCompromiseSuccess;

    public override void Init()
    {
        // Base setup runs first, and HideAll runs last, so the minigame and case file start hidden
        // after the callbacks are wired.
        base.Init();
        
        SceneToolbox.SetActive(clientVisuals.gameObject, true);
        SceneToolbox.SetActive(friendVisuals.gameObject, true);

        compromiseBubbleController.AdviceChosen = AdviceChosen;
		compromiseGame.GameEnded = CompromiseGameEnded;

        // Every dialogue line passes through ProcessDialogString, so the @ tokens below are
        // replaced before display.
        conversationHandler.conversationTools.ProcessDialogString = ProcessDialogString;
        
        HideAll();
    }

    public override void Populate()
    {
        // Only disables the case-file tabs; the base Populate is not called.
        caseFile.SetTabsEnabled(false);
    }

    protected override void SetupScriptingVariables(StoryContext storyContext, Character client, Character partner)
    {
        base.SetupScriptingVariables(storyContext, client, partner);

		StoryVariableHelper.SetCharacterVariableValue(storyContext, "client", client);
		StoryVariableHelper.SetCharacterVariableValue(storyContext, "partner", partner);

        // Both activities are looked up for the current hour of today's schedule, so the flag
        // below reflects the moment the conversation starts.
        ScheduleActivity clientActivity = client.schedule.Today.GetScheduleActivityForHour(GameWorld.GameTime.CurrentHour);
        ScheduleActivity friendActivity = partner.schedule.Today.GetScheduleActivityForHour(GameWorld.GameTime.CurrentHour);

        // True when the two lookups give equal activities, as when both characters are booked into
        // the same activity.
        storyContext.SetVariable("doingSharedActivity", clientActivity == friendActivity);

        // The client's activity key doubles as a building key; a missing building is treated like
        // a house.
        Building activityBuilding = GameWorld.GameState.GetBuilding(clientActivity.activityKey);

        bool isPartnersHouse = false;
        // Inside a house, or with no building, the flag depends only on whether the partner is the
        // client's recorded partner; in any other building it stays false.
        if (activityBuilding == null || activityBuilding.buildingType == BuildingType.House)
        {
            isPartnersHouse = client.Relationships.partnerID == partner.GetCharacterID();
        }

        storyContext.SetVariable("isPartnersHouse", isPartnersHouse);
        // True when the partner has at least one free compromise slot.
        storyContext.SetVariable("partnerCanCompromise", partner.GetAvailableCompromiseSlots() > 0);
    }

    /// <summary>
    /// Callback from the bubble controller. It routes the current node to "duplicateAdvice",
    /// "chosen" or "cancelled", and only the first two store the advice.
    /// </summary>
    void AdviceChosen(bool adviceChosen)
    {
        if (adviceChosen)
        {
            currentAdvice = compromiseBubbleController.GetAdvice();

            // The check is against the partner, who is the character that would receive the
            // advice.
            if (AdviceHelper.DoesCharacterAlreadyHaveAdvice(GameWorld.GameState.otherCharacter, currentAdvice))
            {
                currentStoryContext.GoToNamedOutput(currentNodeData, "duplicateAdvice");
            }
            else
            {
                currentStoryContext.GoToNamedOutput(currentNodeData, "chosen");
            }
        }
        else
        {
            currentStoryContext.GoToNamedOutput(currentNodeData, "cancelled");
        }
    }

    /// <summary>
    /// Rebuilds problemList from the client's problems, keeping, in list order, those aimed at this
    /// friend whose last action was speaking with the other character. With seven such problems,
    /// only the first five are kept.
    /// </summary>
    void SetupListOfProblems(Character client, Character friend)
    {
        problemList.Clear();

        int maxItems = 5;

        for (int i = 0; i < client.Relationships.problems.problemList.size; ++i)
        {
            CharacterProblem problem = client.Relationships.problems.problemList[i];
            if (problem.problemOpinion.targetCharacterID == friend.GetCharacterID() &&
                problem.GetLastActionTaken().actionType == CharacterProblem.ProblemActionType.SpeakWithOtherCharacter)
            {
                problemList.Add(problem);

                if (problemList.size >= maxItems)
                {
                    break;
                }
            }
        }
    }

    string ProcessDialogString(string text)
    {
        Character client = GameWorld.GameState.client;
        Character friend = GameWorld.GameState.otherCharacter;

		text = text.Replace("@clientFirstName", client.firstName);
        text = text.Replace("@friendFirstName", friend.firstName);
        text = text.Replace("@problem", problemStr);

        // Only one activity token is handled per call: when a line holds @clientActivity_pp,
        // @otherActivity_pp is left as it is.
        if (text.Contains("@clientActivity_pp"))
        {
            ScheduleActivity clientActivity = client.schedule.Today.GetScheduleActivityForHour(GameWorld.GameTime.CurrentHour);
            text = text.Replace("@clientActivity_pp", GetActivityString(clientActivity, true));
        }
        else if (text.Contains("@otherActivity_pp"))
        {
            ScheduleActivity otherActivity = friend.schedule.Today.GetScheduleActivityForHour(GameWorld.GameTime.CurrentHour);
            text = text.Replace("@otherActivity_pp", GetActivityString(otherActivity, true));
        }

        // The advice token is replaced only while advice is held, so after the case-file step it
        // stays in the text.
        if(currentAdvice != null && text.Contains("@adviceDescription"))
        {
            // With no speaking character the defaults are voice 0 with the special-character check
            // on; a speaker other than the client keeps their own voice but turns the check off.
            bool checkingSpecialCharacter = true;
            int voice = 0;

            if(conversationHandler.conversationTools.SpeakingCharacter != null)
            {
                voice = conversationHandler.conversationTools.SpeakingCharacter.speechVoice;
                if(conversationHandler.conversationTools.SpeakingCharacter != client)
                {
                    checkingSpecialCharacter = false;
                }
            }

            text = text.Replace("@adviceDescription", AdviceHelper.GetAdviceDialogueText(currentAdvice, GameWorld.GameState.otherCharacter, voice, checkingSpecialCharacter));
        }

        return text;
    }

    /// <summary>
    /// Context and node are stored first, because the answer, minigame and animation callbacks all
    /// resume the story through them.
    /// </summary>
    protected override void PrototypeNodeHandler(StoryContext context, FullSerializer.fsData nodeData, FullSerializer.fsData inputData)
    {       
        Character client = GameWorld.GameState.client;
        Character friend = GameWorld.GameState.otherCharacter;

        currentStoryContext = context;
        currentNodeData = nodeData;

        // The node's "node name" string decides which step below runs.
        string data = nodeData.AsDictionary["data"].GetDictionaryString("node name");

        if (ToolBox.StringCompare(data, "Choose Problem"))
        {
            // The list is rebuilt and the compromise buttons reset each time this node is entered,
            // so stale choices from an earlier pass are not shown.
            SetupListOfProblems(client, friend);
            compromiseBubbleController.ResetCompromiseButtonItems();

            conversationHandler.CustomChoiceHandler(context, nodeData, GameText.Hardcoded("Which problem should I mention?"));

            // With three problems, buttons 0 to 2 are tagged "default" and the exit button becomes
            // button 3, keeping button numbers aligned with problemList indexes.
            for (int i = 0; i < problemList.size; ++i)
            {
                // The flag passed is whether the friend's genderNumber is 0, which picks the
                // wording of the problem text.
                UIChoiceButton choiceButton = conversationHandler.choiceBubble.ShowButton(i, ProblemHelper.GetProblemDisplayText(problemList[i], friend.genderNumber == 0));
                choiceButton.tag = "default";
            }

            UIChoiceButton exitChoiceButton = conversationHandler.choiceBubble.ShowButton(problemList.size, "leave it for now");
            exitChoiceButton.tag = "exit";

            // The handler removes itself when called, so it runs for this choice only.
            conversationHandler.onChoiceAnswered += OnProblemChoiceAnswered;
        }

        else if (ToolBox.StringCompare(data, "Choose Compromise"))
        {
            // The choice bubble is hidden because the compromise bubble replaces it. The bubble is
            // populated with the problem picked on the earlier node.
            SceneToolbox.SetActive(conversationHandler.choiceBubble.gameObject, false);
            compromiseFlow.Setup(client, friend, compromiseBubbleController);
            compromiseBubbleController.Populate(problem, client, friend);
        }
		
		else if (ToolBox.StringCompare(data, "Start Compromise Game"))
		{
			// The story does not advance here; PlayCompromiseGame moves it on once the mood bar
			// animation finishes.
			compromiseGame.Populate(currentAdvice);
            DoMoodCompromiseGameUpdate();
		}

		else if (ToolBox.StringCompare(data, "Last Compromise Success"))
		{
			// Branches on the result stored by CompromiseGameEnded.
			if (lastCompromiseSuccess)
			{
                context.GoToNamedOutput(nodeData, "yes");
			}
            else
			{
                context.GoToNamedOutput(nodeData, "no");
			}
        }

        else if (ToolBox.StringCompare(data, "Update Friend Case File"))
        {
            // The case file is shown on the partner's advice page, and the new advice item is
            // found by the advice object.
            SceneToolbox.SetActive(caseFileAnimation.gameObject, true);
            caseFile.Populate(GameWorld.GameState.otherCharacter, false, true);
            caseFile.ShowAdvicePage();

            caseFileItem = caseFileAdvice.adviceOverview.FindAdviceItem(currentAdvice);
            // The item is made invisible at once so that OnCaseFileAnimatedIn can fade it in after
            // the file slides in.
            caseFileItem.Fade(0f, 0f);

            caseFileAnimation.Play(AnimationDirection.Reverse, OnCaseFileAnimatedIn);

            // Cleared after the item lookup, so later lines keep the raw @adviceDescription token
            // and the next round starts with no advice.
            currentAdvice = null;
        }

        else if (!compromiseGame.HandlePrototypeNode(context, nodeData, inputData, data))
        {
            conversationHandler.chooseStoryOutput.Setup("Prototype", data, context, nodeData);
        }
    }

    void OnProblemChoiceAnswered()
    {
        // Unsubscribing first stops the handler from running again on later, unrelated choices.
        conversationHandler.onChoiceAnswered -= OnProblemChoiceAnswered;

        // The exit button leaves problem and problemStr unchanged.
        if (!ToolBox.StringCompare((string)conversationHandler.choiceBubble.chosenButton.tag, "exit"))
        {
            Character friend = GameWorld.GameState.otherCharacter;

            int problemIndex = conversationHandler.choiceBubble.chosenButtonNumber;
            // Safe as an index because problem buttons are numbered 0 to problemList.size - 1 and
            // the exit button was filtered out above.
            problem = problemList[problemIndex];

            problemStr = ProblemHelper.GetProblemDialogueText(problem, friend.genderNumber == 0, GameWorld.GameState.client.speechVoice);
        }
    }

    /// <summary>
    /// Minigame callback. On success the reward extends the advice, which is stored on the partner
    /// and tied to the chosen problem; the result is stored whether or not the game was won.
    /// </summary>
    void CompromiseGameEnded(bool success)
    {
        if (success)
        {
            int gameRewardAmount = compromiseGame.GetGameRewardAmount();
            // The reward counts in days: an end date of the 10th with a reward of 2 becomes the
            // 12th.
            currentAdvice.endDate = currentAdvice.endDate.AddDays(gameRewardAmount);

			// Duplicates are removed before the add, so the partner ends up holding one copy of
			// this advice.
			GameWorld.GameState.otherCharacter.State.adviceTracking.RemoveDuplicateAdvice(currentAdvice);
			GameWorld.GameState.otherCharacter.State.adviceTracking.currentAdviceList.Add(currentAdvice);

            currentAdvice.problemID = problem.problemId;
            // The advice keeps a copy of the client's current problems along with the problem that
            // led to it.
            currentAdvice.problems = GameWorld.GameState.client.Relationships.problems.GetCopyOfCurrentProblems();

            ScheduleUpdater scheduleUpdater = GameWorld.GameState.gameSimulation.ScheduleUpdater;
            // The partner's activities from the next hour on are removed, keeping invited ones,
            // and then every character's schedule is rebuilt.
            scheduleUpdater.RemoveActivitiesForCharacter(GameWorld.GameState.otherCharacter, scheduleUpdater.RetainInvitedActivitiesRemovalFunction, GameWorld.GameTime.CurrentHour + 1);
			scheduleUpdater.FullUpdateForAllCharacters();

			Character client = GameWorld.GameState.client;
            // The relationship level is taken with the problem's target character, not necessarily
            // the partner.
            int partnerRelationshipLevel = client.Relationships.GetRelationshipWithCharacter(problem.problemOpinion.targetCharacterID).level;

			problem.ActionTaken(CharacterProblem.ProblemActionType.AdviceFollowedByOtherCharacter, client.Relationships.loveScore, partnerRelationshipLevel, GameWorld.GameTime.CurrentDateTime);
			
            // Recomputed after the advice is added, so later story branches see the partner's
            // current slot count.
            currentStoryContext.SetVariable("partnerCanCompromise", GameWorld.GameState.otherCharacter.GetAvailableCompromiseSlots() > 0);
        }

        lastCompromiseSuccess = success;
    }

    /// <summary>
    /// Animation chain: the item fades in over 0.5 s and its alpha tweens over 0.75 s; the item
    /// then pulses to 1.05 scale ping-pong twice after 0.15 s, waits 1.25 game seconds, and the
    /// case file plays forward to animate out.
    /// </summary>
    void OnCaseFileAnimatedIn(string animName)
    {
        caseFileItem.Fade(1f, 0.5f);
        CanvasGroup itemCanvasGroup = caseFileItem.GetComponent<CanvasGroup>();
        // Without a CanvasGroup on the item, only the fade runs: the out animation, and with it
        // the story's advance, are not triggered from here.
        if (itemCanvasGroup != null)
        {
            LTDescr fadeDescr = TweenHelper.TweenAlpha(itemCanvasGroup, 0f, 1f, 0.75f);
            Action onTweenComplete = delegate ()
            {
                LTDescr itemPulseDescr = LeanTween.scale(itemCanvasGroup.gameObject, new Vector3(1.05f, 1.05f, 1f), 0.2f);
                itemPulseDescr.setLoopPingPong();
                itemPulseDescr.setRepeat(2);
                itemPulseDescr.setDelay(0.15f);
                itemPulseDescr.setOnComplete(delegate ()
                {
                    //have a little brief delay 
                    CoroutineUtils.AfterGameSecondsCoroutine(1.25f, delegate ()
                    {
                        caseFileAnimation.Play(AnimationDirection.Forward, OnCaseFileAnimatedOut);
                    });
                });
            };
            fadeDescr.setOnComplete(onTweenComplete);
        }
    }

    /// <summary>
    /// Ends the case-file step by hiding the file, dropping the item and following the node's
    /// default output.
    /// </summary>
    void OnCaseFileAnimatedOut(string animName)
    {
        SceneToolbox.SetActive(caseFileAnimation.gameObject, false);
        caseFileItem = null;
        currentStoryContext.GoToDefaultOutput(currentNodeData);
    }

    /// <summary>
    /// Builds a readable activity phrase. An unknown activity key is returned as it is; interest
    /// activities with an associated key get interest-specific text; all others use the activity
    /// table's text.
    /// </summary>
    string GetActivityString(ScheduleActivity activity, bool usePresentParticiple)
    {
        SpreadsheetTable activitiesTable = SpreadsheetDatabase.Instance.GetTable("activities");
        SpreadsheetTableRow row = activitiesTable.GetRowByKey(activity.activityKey);

        if (row != null)
        {
            if (!string.IsNullOrEmpty(activity.associatedKey))
            {
                string type = row.GetValueFromColumnIndex((int)TableColumns.Type);
                if (ToolBox.StringCompare(type, "interest-do"))
                {
                    return InterestOccupationHelper.GetActiveInterestString(activity.associatedKey, usePresentParticiple);
                }
                else if (ToolBox.StringCompare(type, "interest-research"))
                {
                    // For research activities the @interest token in the activity text is filled
                    // with the localized name of the associated key.
                    return ActivityHelper.GetActivityString(activity.activityKey, usePresentParticiple).Replace("@interest", GameText.GetString(activity.associatedKey));
                }
            }

            return ActivityHelper.GetActivityString(activity.activityKey, usePresentParticiple);
        }

        return activity.activityKey;
    }

    /// <summary>
    /// The partner's love score before the game is passed as the previous level the mood bar
    /// animates from; PlayCompromiseGame runs once that animation finishes.
    /// </summary>
    private void DoMoodCompromiseGameUpdate()
    {
        int previousJudgementLevel = GameWorld.GameState.otherCharacter.Relationships.loveScore;
       
        compromiseGame.miniGameBarUpdater.Populate(conversationHandler.GetConversationCharacter(GameWorld.GameState.otherCharacter.GetCharacterID()));
        compromiseGame.miniGameBarUpdater.AnimateMoodScoreUpdate(previousJudgementLevel);
        compromiseGame.miniGameBarUpdater.AnimationFinishedDelegate = PlayCompromiseGame;
    }
    
    /// <summary>
    /// Starts the minigame for the partner, moves the love meter off screen, then advances the
    /// story so the game and the story proceed together.
    /// </summary>
    private void PlayCompromiseGame()
    {
        compromiseGame.StartGame(GameWorld.GameState.otherCharacter);
        sceneRoot.commonUI.loveScoreController.AnimateLoveMeterOffscreen(conversationHandler.GetConversationCharacter(GameWorld.GameState.otherCharacter.GetCharacterID()), null);
        currentStoryContext.GoToDefaultOutput(currentNodeData);
    }

    protected override void OnStoryEnded(StoryContext context)
    {
        base.OnStoryEnded(context);

        //Make sure the Intervention event gets removed from the schedule 
        BetterList<PlannedEvent> plannedEvents = GameWorld.GameState.plannedEvents;
        // Removes the first partner-intervention event for this hour today whose client and other
        // character are the current client and their partner; the break stops the loop once the
        // list has shifted.
        for (int i = 0; i < plannedEvents.size; ++i)
        {
            PlannedEvent plannedEvent = plannedEvents[i];
            if (plannedEvent.eventType == PlannedEventType.PartnerIntervention)
            {
                if (plannedEvent.specificDate.Date == GameWorld.GameTime.CurrentDateTime.Date &&
                    plannedEvent.specificDate.Hour == GameWorld.GameTime.CurrentHour &&
                    plannedEvent.clientCharacterID == GameWorld.GameState.client.GetCharacterID() &&
                    plannedEvent.otherCharacterID == GameWorld.GameState.client.Relationships.partnerID)
                {
                    plannedEvents.RemoveAt(i);
                    break;
                }
            }
        }

        Character client = GameWorld.GameState.client;
        BetterList<CharacterProblem> problems = client.Relationships.problems.problemList;
        // Problems still at "speak with other character" become "inaction", since the conversation
        // ended without advice being followed for them.
        for (int i = 0; i < problems.size; ++i)
        {
            CharacterProblem problem = problems[i];
            if (problem.GetLastActionTaken().actionType == CharacterProblem.ProblemActionType.SpeakWithOtherCharacter)
            {
                problem.ActionTaken(CharacterProblem.ProblemActionType.Inaction, client.Relationships.loveScore, client.Relationships.GetRelationshipWithCharacter(client.Relationships.partnerID).level, GameWorld.GameTime.CurrentDateTime);
            }
        }

        // The inner flow is set before the scene change so the next scene starts in the local town
        // flow.
        Top.Instance.innerFlow = InnerFlows.KittyvilleLocal;
        Top.Instance.ChangeScene("Kittyville", true);
    }

    LocationSceneRoot GetSceneRoot()
    {
        return sceneRoot;
    }

    /// <summary>
    /// Hides the minigame, the case-file animation and the compromise bubble.
    /// </summary>
    void HideAll()
    {
        SceneToolbox.SetActive(compromiseGame.gameObject, false);
        SceneToolbox.SetActive(caseFileAnimation.gameObject, false);
        compromiseBubbleController.Hide();
    }

    /// <summary>
    /// Builds a random partnered couple in a house for running this scene on its own.
    /// </summary>
    protected override void CreateTestData()
    {
        CharacterCreateParameters character1Params = new CharacterCreateParameters();

        CharacterCreateParameters character2Params = new CharacterCreateParameters();

        character1Params.FullRandom();
        character2Params.FullRandom();

        CharacterCoupleMaker characterCoupleMaker = new CharacterCoupleMaker();
        CharacterCouple couple = characterCoupleMaker.GetCouple(character1Params, character2Params);

        GameWorld.GameState.client = couple.character1;
        GameWorld.GameState.otherCharacter = couple.character2;

        CharacterRelationshipUpdater relationshipUpdater = new CharacterRelationshipUpdater();
		relationshipUpdater.MakePartners(couple.character1, couple.character2, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);

        Building building = GameWorld.GameState.AddBuildingToKittyville(20, 20, Vector3.one, BuildingType.House, spreadsheetKey: "#house004");
        GameWorld.GameState.MoveCoupleIntoBuilding(couple, building);

        //give the other partner some active advice
        ChoresAdvice advice = new ChoresAdvice();
        // The partner (character2) holds chores advice aimed at character1 that lasts four days
        // from now.
        advice.targetCharacterID = couple.character1.GetCharacterID();
        advice.startDate = GameWorld.GameTime.CurrentDateTime;

        int durationInDays = 4;
        // With durationInDays = 4, the end date is exactly four days after the current game time.
        advice.endDate = advice.startDate + TimeSpan.FromDays(durationInDays);

        couple.character2.State.adviceTracking.currentAdviceList.Add(advice);

        // Both love scores are set to the very-good threshold before the problems are added, so
        // each problem records that score.
        couple.character1.Relationships.SetLoveScore(Thresholds.VeryGoodLoveScore());
        couple.character2.Relationships.SetLoveScore(Thresholds.VeryGoodLoveScore());

        CharacterRelationship character1Relationship = couple.character1.Relationships.GetRelationshipWithCharacter(couple.character2.GetCharacterID());
        CharacterRelationship character2Relationship = couple.character2.Relationships.GetRelationshipWithCharacter(couple.character1.GetCharacterID());

        //Set 4 problems
        //mess
        CharacterOpinion problemOpinion = OpinionHelper.UpdateJudgementOpinion(couple.character1, couple.character2, character1Relationship, CharacterInfoCategory.BadHabit, -5f, GameWorld.GameTime.CurrentDateTime);
        // Each of the four problems is marked as "speak with other character" right after it is
        // added, the action SetupListOfProblems filters on.
        CharacterProblem problem = couple.character1.Relationships.problems.AddNewProblem(problemOpinion, couple.character1.Relationships.loveScore, 
            character1Relationship.level, GameWorld.GameTime.CurrentDateTime);
        problem.ActionTaken(CharacterProblem.ProblemActionType.SpeakWithOtherCharacter, couple.character1.Relationships.loveScore,
            character1Relationship.level, GameWorld.GameTime.CurrentDateTime);

        //conscientiouness - chores value
        problemOpinion = OpinionHelper.UpdateChoresOpinion(couple.character1, couple.character2, character1Relationship, -60f, GameWorld.GameTime.CurrentDateTime);
        problem = couple.character1.Relationships.problems.AddNewProblem(problemOpinion, couple.character1.Relationships.loveScore, 
            character1Relationship.level, GameWorld.GameTime.CurrentDateTime);
        problem.ActionTaken(CharacterProblem.ProblemActionType.SpeakWithOtherCharacter, couple.character1.Relationships.loveScore, 
            character1Relationship.level, GameWorld.GameTime.CurrentDateTime);

        //horoscopes - belief and interest
        problemOpinion = OpinionHelper.UpdateJudgementOpinion(couple.character1, couple.character2, character1Relationship, CharacterInfoCategory.Horoscope, -6f, GameWorld.GameTime.CurrentDateTime);
        problem = couple.character1.Relationships.problems.AddNewProblem(problemOpinion, couple.character1.Relationships.loveScore,
	        character1Relationship.level, GameWorld.GameTime.CurrentDateTime);
        problem.ActionTaken(CharacterProblem.ProblemActionType.SpeakWithOtherCharacter, couple.character1.Relationships.loveScore,
	        character1Relationship.level, GameWorld.GameTime.CurrentDateTime);

        // Set after the horoscope problem is created, so it affects only later reads of the
        // personality.
        couple.character1.Personality.horoscopeBelief = true;

		//shared mealtimes
		problemOpinion = OpinionHelper.UpdateSharedMealsOpinion(couple.character1, couple.character2, character1Relationship, -6f, GameWorld.GameTime.CurrentDateTime);
        problem = couple.character1.Relationships.problems.AddNewProblem(problemOpinion, couple.character1.Relationships.loveScore,
            character1Relationship.level, GameWorld.GameTime.CurrentDateTime);
        problem.ActionTaken(CharacterProblem.ProblemActionType.SpeakWithOtherCharacter, couple.character1.Relationships.loveScore,
            character1Relationship.level, GameWorld.GameTime.CurrentDateTime);

        // Applies the debug minigame difficulty setting once the test data is in place.
        GameDebug.SetMiniGameDifficulty();
    }   
}
