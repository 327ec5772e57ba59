/*
 * Runs the office conversation in which the player reviews and acts on the client's relationship
 * problems. Populate loads a story graph and sends its "prototype" nodes to PrototypeNodeHandler,
 * which dispatches on each node's name. A node either advances the story at once or hands off to
 * the case file, mini-games, the contact picker or an animation, whose callback later resumes it.
 * Resumption works through currentStoryContext and currentNodeData, which the handler overwrites
 * on every node. Init must run before Populate: it wires the UI delegates and fills the problem
 * counters that the scripting variables and the "Client Problem Outline" branch read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FullSerializer;
using UnityEngine;

public class OfficeProblemsController : MonoBehaviour
{
   public SceneConversationHandler conversationHandler;
   public UICaseFile caseFile;
   public GameObject caseFileExitButton;
   public UIAwardSequence awardSequence;
   public CompromiseBubbleController compromiseBubbleController;
   public CompromiseGame compromiseGame;
   public ProblemGameController problemGameController;
   public UILoveJuiceOfficeInfo loveJuiceInfo;

   /// <summary>
   /// Kitty HUD configured in Init and passed to Kitty.ShowTitle for the "pick a problem" prompt
   /// over the case file.
   /// </summary>
   private KittyMessageUI kittyUI;
   private AnimationPlayer caseFileAnimation;
   private UICurrentAdviceItem caseFileItem;
   /// <summary>
   /// Handle of the delayed kitty prompt coroutine. It is stopped and nulled when a problem is
   /// picked or the case file is cancelled, so the prompt cannot pop up after the case file has
   /// closed.
   /// </summary>
   private Coroutine pickAProblemKittyCoroutine;
   /// <summary>
   /// The context and node of the most recent prototype node. Every callback below resumes the
   /// story from these, so a callback arriving after a later node has run resumes that later node
   /// instead.
   /// </summary>
   private StoryContext currentStoryContext;
   private fsData currentNodeData;
   private CharacterProblem currentProblem;
   /// <summary>
   /// Cache key for GetAdviceListForCurrentProblem; advice options are rebuilt only when
   /// currentProblem differs from this.
   /// </summary>
   private CharacterProblem lastProblemWithCompromises;
   private Advice currentAdvice;
   /// <summary>
   /// Counters filled by CountUnresolvedProblems and reset by CheckProblems. Disappeared problems
   /// are counted in none of them.
   /// </summary>
   private int undiscoveredProblems;
   private int actionableProblems;
   private int problemsInProgress;
   /// <summary>
   /// Makes the problem-game tutorial check happen only on the first "Play Problem Game" node for
   /// this controller instance.
   /// </summary>
   private bool playedProblemGame;
   /// <summary>
   /// Problems whose status is Disappeared, gathered by UpdateDisappearedProblemsList.
   /// RemoveProblemsThatHaveDisappeared does not empty this list, so it keeps its entries until the
   /// next CheckProblems.
   /// </summary>
   private BetterList<CharacterProblem> disappearedProblemsList = new BetterList<CharacterProblem>();
   private CompromiseFlowClientOnly compromiseFlow = new CompromiseFlowClientOnly();
   /// <summary>
   /// Delay before the case-file kitty prompt: 0, or 0.6 seconds after a successful compromise so
   /// the tick pulse plays first.
   /// </summary>
   private float kittyMessageDelay;
   private Character chosenCharacter;
   /// <summary>
   /// Assigned in SetupScriptingVariables, which Populate runs before the story starts, so
   /// ProcessDialogString can read the partner's bad habit.
   /// </summary>
   private Character partner;

   private CharacterInterviewController parentController;

   /// <summary>
   /// Looks up the CharacterInterviewController on this object or its parents and caches it. The
   /// search repeats on each access while none is found.
   /// </summary>
   public CharacterInterviewController ParentController
   {
      get
      {
         if (parentController == null)
         {
            parentController = GetComponentInParent<CharacterInterviewController>();
         }

         return parentController;
      }
   }

   public void Init()
   {
      // Builds the kitty HUD once. It uses a vertical layout, no kitty graphic and a fixed
      // explicit position so the prompt sits beside the case file.
      kittyUI = KittyMessageUI.MakeHUD();
      kittyUI.horizontalLayout = false;
      kittyUI.hideKitty = true;
      kittyUI.position = KittyMessageScreenPosition.Explicit;
      kittyUI.explicitPosition = new Vector3(-254, 210, 0);
      caseFileAnimation = caseFile.GetComponent<AnimationPlayer>();
      // Case-file picks route through ProblemSelectedInCaseFile, which resumes whichever node
      // showed the case file.
      caseFile.ProblemSelectedDelegate = ProblemSelectedInCaseFile;

      compromiseBubbleController.AdviceChosen = CompromiseAdviceChosen;
      compromiseGame.GameEnded = CompromiseGameEnded;
      // compromiseFlow is bound to the client and the bubble controller here;
      // GetAdviceListForCurrentProblem relies on this setup.
      compromiseFlow.Setup(GameWorld.GameState.client, compromiseBubbleController);
      GameWorld.GameState.otherCharacter = GameWorld.GameState.GetCharacterByID(GameWorld.GameState.client.Relationships.partnerID);
      // Clears the selected problem and advice and recounts problems, so SetupScriptingVariables
      // sees current counts.
      RefreshData();
   }

   public void RefreshData()
   {
      currentProblem = null;
      currentAdvice = null;
      // Counts must be recomputed after clearing, because the outline node branches on them.
      CheckProblems();
   }

   public void Populate()
   {
      // Both hooks are installed before the story starts, so the first node's choices and text are
      // already filtered and substituted.
      conversationHandler.onCheckChoiceOption = CheckChoiceOption;
      conversationHandler.conversationTools.ProcessDialogString = ProcessDialogString;
      StoryContext storyContext = new StoryContext();
      storyContext.LoadStory("office problems convo", Top.Instance.StoryManager);
      storyContext.StoryEnded = ConversationEnded;
      // Only nodes of type "prototype" reach PrototypeNodeHandler; other node types are handled by
      // StoryContext itself.
      storyContext.SetProcessNodeHandler("prototype", PrototypeNodeHandler);
      // Variables are set before Start because the opening nodes may branch on them.
      SetupScriptingVariables(storyContext);
      storyContext.Start();
      // Clears the client's hasReportedWorrying flag once this conversation has begun.
      GameWorld.GameState.client.Relationships.problems.hasReportedWorrying = false;
   }

   public void HideAll()
   {
      SceneToolbox.SetActive(caseFile.gameObject, false);
      SceneToolbox.SetActive(loveJuiceInfo.gameObject, false);
      awardSequence.Hide();
      compromiseBubbleController.Hide();
   }

   private void SetupScriptingVariables(StoryContext storyContext)
   {
      StoryVariableHelper.SetCharacterVariableValue(storyContext, "client", GameWorld.GameState.client);
      StoryVariableHelper.SetCharacterVariableValue(storyContext, "player", GameWorld.GameState.player.avatar);

      // An affairID of 0 is treated as no affair, so "affairPartner" is only defined when one
      // exists.
      if (GameWorld.GameState.client.Relationships.affairID != 0)
      {
         StoryVariableHelper.SetCharacterVariableValue(storyContext, "affairPartner",
            GameWorld.GameState.GetCharacterByID(GameWorld.GameState.client.Relationships.affairID));
      }

      // True when at least one compromise slot is free, for example 1 free slot gives true and 0
      // gives false. CompromiseGameEnded recomputes this after a compromise uses a slot.
      storyContext.SetVariable("canCompromise", GameWorld.GameState.client.GetAvailableCompromiseSlots() > 0);
      partner = GameWorld.GameState.GetCharacterByID(GameWorld.GameState.client.Relationships.partnerID);
      storyContext.SetVariable("canPartnerCompromise", partner.GetAvailableCompromiseSlots() > 0);
      // Uses counts from the last CheckProblems. For example, 0 actionable and 1 in progress gives
      // true; undiscovered problems do not count.
      storyContext.SetVariable("hasDiscoveredProblems", actionableProblems + problemsInProgress > 0);
      bool hasInterventionScheduled = false;

      // Scans every planned event. The flag is true if any PartnerIntervention pairs the client
      // with the partner, in that role order.
      for (int i = 0; i < GameWorld.GameState.plannedEvents.size; i++)
      {
         PlannedEvent eventAtHour = GameWorld.GameState.plannedEvents[i];

         if (eventAtHour.eventType == PlannedEventType.PartnerIntervention && eventAtHour.clientCharacterID == GameWorld.GameState.client.GetCharacterID()
                                                                           && eventAtHour.otherCharacterID == partner.GetCharacterID())
         {
            hasInterventionScheduled = true;
         }
      }

      storyContext.SetVariable("hasInterventionScheduled", hasInterventionScheduled);
   }

   /// <summary>
   /// Central dispatcher for story nodes. Branches that call GoToNamedOutput, GoToDefaultOutput or
   /// PopCallStack advance immediately. The others leave the story waiting for a UI or game
   /// callback that resumes through the stored context and node. Node names not matched here are
   /// offered to compromiseGame.HandlePrototypeNode and only logged if it declines them.
   /// </summary>
   private void PrototypeNodeHandler(StoryContext context, fsData nodeData, fsData inputData)
   {
      currentNodeData = nodeData;
      currentStoryContext = context;
      Character clientCharacter = GameWorld.GameState.client;
      // Love level with the problem's target when the problem concerns someone other than the
      // client. Otherwise it is 1, including when no problem is selected yet. For example, a
      // problem about the client's own opinion of themselves yields 1.
      int targetLoveLevel = currentProblem != null && currentProblem.problemOpinion.targetCharacterID != clientCharacter.GetCharacterID()
         ? clientCharacter.Relationships.GetRelationshipWithCharacter(currentProblem.problemOpinion.targetCharacterID).level
         : 1;
      string nodeName = nodeData.AsDictionary["data"].GetDictionaryString("node name");

      // Chooses the opening topic in priority order. Undiscovered problems come first while the
      // client has made fewer than 3 problem-game mistakes, then disappeared problems under the
      // same limit, then actionable, then already-advised problems. Undiscovered problems with 3
      // or more mistakes take "undiscovered" without a description. Example: 2 undiscovered, 3
      // mistakes and 1 actionable goes to "discovered" with the single-problem text.
      if (ToolBox.StringCompare(nodeName, "Client Problem Outline"))
      {
         if (undiscoveredProblems > 0 && GameWorld.GameState.client.State.mistakesMadeInProblemGame < 3)
         {
            // Deletes every disappeared problem from the client's list, without counting it as
            // solved, before talking about new ones.
            RemoveProblemsThatHaveDisappeared(GameWorld.GameState.client);
            SetProblemDescriptionVariable(undiscoveredProblems);
            context.GoToNamedOutput(nodeData, "undiscovered");
         }
         else if (disappearedProblemsList.Count > 0 && GameWorld.GameState.client.State.mistakesMadeInProblemGame < 3)
         {
            RemoveProblemsThatHaveDisappeared(GameWorld.GameState.client);
            context.GoToNamedOutput(nodeData, "disappeared");
         }
         else if (actionableProblems > 0)
         {
            SetProblemDescriptionVariable(actionableProblems);
            context.GoToNamedOutput(nodeData, "discovered");
         }
         else if (problemsInProgress > 0)
         {
            SetProblemDescriptionVariable(problemsInProgress);
            context.GoToNamedOutput(nodeData, "alreadyAdvised");
         }
         else if (undiscoveredProblems > 0)
         {
            context.GoToNamedOutput(nodeData, "undiscovered");
         }
         else
         {
            context.GoToNamedOutput(nodeData, "none");
         }
      }
      else if (ToolBox.StringCompare(nodeName, "Discuss New Problems"))
      {
         // New problems cannot be discussed once 3 or more problem-game mistakes are made, but
         // only when there are undiscovered or disappeared problems to discuss.
         bool hasTooManyMistakes = (undiscoveredProblems > 0 || disappearedProblemsList.Count > 0) &&
                                   GameWorld.GameState.client.State.mistakesMadeInProblemGame >= 3;

         if (hasTooManyMistakes)
         {
            context.GoToNamedOutput(nodeData, "no");
         }
         else
         {
            context.GoToNamedOutput(nodeData, "yes");
         }
      }
      else if (ToolBox.StringCompare(nodeName, "Show Problems Case File"))
      {
         // Story variables are stored as dictionaries, and the flag lives under "value".
         fsData compromiseMade = context.GetVariable("compromiseMade");
         bool lastCompromiseSucceeded = compromiseMade.AsDictionary["value"].AsBool;
         caseFile.ShowProblemsPage();
         caseFile.Populate(clientCharacter, true, true);
         kittyMessageDelay = 0;

         // After a successful compromise the case file pulses the current problem's tick, and the
         // kitty prompt waits 0.6 seconds for it.
         if (lastCompromiseSucceeded)
         {
            kittyMessageDelay = 0.6f;
            caseFile.problemsPage.PulseTick(currentProblem);
         }

         // Reset so that reopening the case file later does not pulse again.
         context.SetVariable("compromiseMade", false);
         ParentController.loveScoreBar.UpdateLoveValue(clientCharacter.Relationships.loveScore);
         // The exit button is shown here, but tabs stay disabled until the animate-in finishes in
         // OnCompromiseCaseFileAnimatedIn.
         SceneToolbox.SetActive(caseFileExitButton.gameObject, true);
         caseFile.SetTabsEnabled(false);
         // Plays the case-file animation in reverse to bring it on screen. The story then waits
         // for ProblemSelectedInCaseFile or CancelCaseFileSelection.
         caseFileAnimation.Play(AnimationDirection.Reverse, OnCompromiseCaseFileAnimatedIn);
      }
      else if (ToolBox.StringCompare(nodeName, "Get Problem Action Status"))
      {
         AdvanceStoryWithProblemAction(context, nodeData);
      }
      else if (ToolBox.StringCompare(nodeName, "Get Problem Update Status"))
      {
         AdvanceStoryWithProblemUpdate(context, nodeData);
      }
      else if (ToolBox.StringCompare(nodeName, "Problem Solved Rewards"))
      {
         context.GoToDefaultOutput(nodeData);
      }
      else if (ToolBox.StringCompare(nodeName, "Problem Solved"))
      {
         // Removes the problem and passes whether the player solved it. The game-wide
         // ProblemSolved record is made only when the player did solve it.
         bool wasProblemSolved = currentProblem.DidPlayerSolveProblem(GameWorld.GameState.client);
         GameWorld.GameState.client.Relationships.problems.RemoveProblem(currentProblem, wasProblemSolved);
         ParentController.loveScoreBar.UpdateLoveValue(GameWorld.GameState.client.Relationships.loveScore);

         if (wasProblemSolved)
         {
            GameWorld.GameState.ProblemSolved(GameWorld.GameState.client, currentProblem, GameWorld.GameTime.CurrentDateTime);
         }

         context.GoToDefaultOutput(nodeData);
      }
      else if (ToolBox.StringCompare(nodeName, "Play Problem Game"))
      {
         // The story waits here until OnProblemGameComplete reports success or failure.
         problemGameController.Populate();

         if (!playedProblemGame)
         {
            playedProblemGame = true;

            // The tutorial is shown at most once per controller, and only if the player has not
            // already seen it.
            if (!GameWorld.GameState.player.tutorial.HasSeenMessage("#tutorialProblemGame1"))
            {
               Top.Instance.ShowTutorialMessage("#tutorialProblemGame1");
            }
         }

         ParentController.informationOverlay.Populate(GameWorld.GameState.client);
         problemGameController.Play(currentProblem);
      }
      else if (ToolBox.StringCompare(nodeName, "Do Nothing Problem Update"))
      {
         // Records a DoNothing action using targetLoveLevel, which is 1 when the problem concerns
         // the client.
         currentProblem.ActionTaken(CharacterProblem.ProblemActionType.DoNothing, clientCharacter.Relationships.loveScore, targetLoveLevel,
            GameWorld.GameTime.CurrentDateTime);
         context.GoToDefaultOutput(nodeData);
      }
      else if (ToolBox.StringCompare(nodeName, "Intervention Problem Update"))
      {
         // The chosen time arrives as a DateTime binary value (Int64) in the node input.
         DateTime plannedEventDateTime = DateTime.FromBinary(inputData.AsDictionary["datetime"].AsInt64);
         bool createPlannedEvent = inputData.AsDictionary["createEvent"].AsBool;
         // Interventions always use the partner relationship level, not targetLoveLevel.
         CharacterRelationship relationship = GameWorld.GameState.client.Relationships.GetRelationshipWithCharacter(GameWorld.GameState.client.Relationships.partnerID);
         currentProblem.ActionTaken(CharacterProblem.ProblemActionType.SpeakWithOtherCharacter, GameWorld.GameState.client.Relationships.loveScore, relationship.level,
            GameWorld.GameTime.CurrentDateTime);

         // The scheduled event and the story flag are only set when the input asks for an event.
         // This keeps "hasInterventionScheduled" consistent with the planned events.
         if (createPlannedEvent)
         {
            CreatePartnerInterventionEvent(plannedEventDateTime);
            context.SetVariable("hasInterventionScheduled", true);
         }

         context.GoToDefaultOutput(nodeData);
      }
      else if (ToolBox.StringCompare(nodeName, "Setup Info Box"))
      {
         string infoText = inputData.AsDictionary["display"].AsString;
         // Story variables in the display text are expanded before the info box shows it.
         infoText = context.ReplaceStoryVariablesInString(infoText);
         ParentController.infoMessageBox.Populate(infoText);
         context.GoToDefaultOutput(nodeData);
      }
      else if (ToolBox.StringCompare(nodeName, "Start Affair Convo"))
      {
         // The affairs controller receives the context and node and is left to advance the story
         // itself.
         ParentController.affairsController.Populate(context, nodeData);
      }
      else if (ToolBox.StringCompare(nodeName, "Start Come Out Convo"))
      {
         ParentController.comeOutController.Populate(context, nodeData);
      }
      else if (ToolBox.StringCompare(nodeName, "Compromise Problem Update"))
      {
         currentProblem.ActionTaken(CharacterProblem.ProblemActionType.AdviceFollowed, clientCharacter.Relationships.loveScore, targetLoveLevel,
            GameWorld.GameTime.CurrentDateTime);
         context.GoToDefaultOutput(nodeData);
      }
      else if (ToolBox.StringCompare(nodeName, "Hypno Already Scheduled"))
      {
         // Finds the first hypnotherapy event booked for this problem's target. When one exists,
         // the problem records HypnotherapyScheduled again without creating a new event.
         PlannedEvent scheduledHypnoEvent = null;

         for (int i = 0; i < GameWorld.GameState.plannedEvents.Count; i++)
         {
            PlannedEvent eventAtHour = GameWorld.GameState.plannedEvents[i];

            if (eventAtHour.eventType == PlannedEventType.Hypnotherapy && eventAtHour.clientCharacterID == currentProblem.problemOpinion.targetCharacterID)
            {
               scheduledHypnoEvent = eventAtHour;
               break;
            }
         }

         if (scheduledHypnoEvent == null)
         {
            context.GoToNamedOutput(nodeData, "no");
         }
         else
         {
            CharacterRelationship relationship = GameWorld.GameState.client.Relationships.GetRelationshipWithCharacter(currentProblem.problemOpinion.targetCharacterID);
            currentProblem.ActionTaken(CharacterProblem.ProblemActionType.HypnotherapyScheduled, GameWorld.GameState.client.Relationships.loveScore,
               relationship.level, GameWorld.GameTime.CurrentDateTime);
            context.GoToNamedOutput(nodeData, "yes");
         }
      }
      else if (ToolBox.StringCompare(nodeName, "Hypno Problem Update"))
      {
         DateTime plannedEventDateTime = DateTime.FromBinary(inputData.AsDictionary["datetime"].AsInt64);
         // CreatePlannedHypnotherapyEvent both books the event and records the
         // HypnotherapyScheduled action.
         CreatePlannedHypnotherapyEvent(plannedEventDateTime);
         context.GoToDefaultOutput(nodeData);
      }
      else if (ToolBox.StringCompare(nodeName, "Salon Problem Update"))
      {
         DateTime plannedEventDateTime = DateTime.FromBinary(inputData.AsDictionary["datetime"].AsInt64);
         CreatePlannedSalonEvent(plannedEventDateTime);
         context.GoToDefaultOutput(nodeData);
      }
      else if (ToolBox.StringCompare(nodeName, "Choose Compromise"))
      {
         // The bubble controller reports back through CompromiseAdviceChosen, which picks the next
         // output.
         BetterList<Advice> adviceOptions = GetAdviceListForCurrentProblem();
         compromiseBubbleController.Populate(adviceOptions, GameWorld.GameState.client, GameWorld.GameState.client);
      }
      else if (ToolBox.StringCompare(nodeName, "Start Compromise Game"))
      {
         // DoLoveScoreCompromiseGameUpdate animates the love bar first; its finish delegate,
         // PlayCompromiseGame, starts the game and advances the story.
         compromiseGame.Populate(currentAdvice);
         DoLoveScoreCompromiseGameUpdate();
      }
      else if (ToolBox.StringCompare(nodeName, "Last Compromise Success"))
      {
         fsData compromiseMade = context.GetVariable("compromiseMade");
         bool lastCompromiseSucceeded = compromiseMade.AsDictionary["value"].AsBool;

         if (lastCompromiseSucceeded)
         {
            context.GoToNamedOutput(nodeData, "yes");
         }
         else
         {
            context.GoToNamedOutput(nodeData, "no");
         }
      }
      else if (ToolBox.StringCompare(nodeName, "Update Case File"))
      {
         // Shows the advice page with the new advice item hidden by an instant fade to 0. After
         // the case file animates in, OnPostCompromiseCaseFileAnimatedIn fades and pulses it, then
         // closes the case file and advances.
         SceneToolbox.SetActive(caseFile.gameObject, true);
         caseFile.ShowAdvicePage();
         caseFile.advicePage.adviceOverview.Populate(clientCharacter);
         SceneToolbox.SetActive(caseFileExitButton.gameObject, false);
         caseFileItem = caseFile.advicePage.adviceOverview.FindAdviceItem(currentAdvice);
         caseFileItem.Fade(0, 0);
         caseFile.SetTabsEnabled(false);
         caseFileAnimation.Play(AnimationDirection.Reverse, OnPostCompromiseCaseFileAnimatedIn);
      }
      else if (ToolBox.StringCompare(nodeName, "Choose Character"))
      {
         Debug.Log("Choose Character");
         // On a pick, the chosen character's ID is written as the node's "chosenCharacter" output
         // variable before taking "choose". Dismissing the picker takes "cancel".
         ParentController.ShowContactPickerForCharacter(clientCharacter.GetCharacterID(), false, true, false, character =>
         {
            chosenCharacter = character;
            StoryVariableHelper.MakeNodeOutputVariable(nodeData, "chosenCharacter", "character",
               new fsData(character.GetCharacterID().ToString()));
            context.GoToNamedOutput(nodeData, "choose");
         }, () => { context.GoToNamedOutput(nodeData, "cancel"); });
      }
      else if (ToolBox.StringCompare(nodeName, "Has Unadvised Problems"))
      {
         // Acts like a function node: it writes a bool "value" output and returns to the calling
         // story with PopCallStack instead of following an output.
         bool hasUnadvisedProblems = clientCharacter.Relationships.problems.GetNumberOfUnadvisedProblems() > 0;
         StoryVariableHelper.MakeNodeOutputVariable(nodeData, "value", StoryVariableHelper.boolString, new fsData(hasUnadvisedProblems));
         context.PopCallStack();
      }
      else if (ToolBox.StringCompare(nodeName, "Cancel Advice For Problem"))
      {
         // Undoes the player's last action on this problem. Advice is dropped from the client's
         // tracking, or the partner intervention is cancelled. Other action types change nothing
         // before the default output.
         CharacterProblem.ProblemAction problemAction = currentProblem.GetLastActionTaken();

         if (problemAction.actionType == CharacterProblem.ProblemActionType.AdviceFollowed)
         {
            Advice advice = null;

            // Only the first advice entry tagged with this problem's ID is removed.
            for (int i = 0; i < clientCharacter.State.adviceTracking.currentAdviceList.Count; i++)
            {
               Advice currentAdviceItem = clientCharacter.State.adviceTracking.currentAdviceList[i];

               if (currentAdviceItem.problemID == currentProblem.problemId)
               {
                  advice = currentAdviceItem;
                  break;
               }
            }

            if (advice != null)
            {
               clientCharacter.State.adviceTracking.currentAdviceList.Remove(advice);
            }
         }
         else if (problemAction.actionType == CharacterProblem.ProblemActionType.SpeakWithOtherCharacter)
         {
            // Starts at 1 for this problem and adds every other problem whose last action is also
            // an intervention. The shared partner intervention is cancelled only when the count
            // stays at 1. For example, two problems awaiting intervention give 2 and keep the
            // event.
            int totalInterventionsScheduled = 1;

            for (int i = 0; i < clientCharacter.Relationships.problems.problemList.Count; i++)
            {
               if (clientCharacter.Relationships.problems.problemList[i] != currentProblem &&
                   clientCharacter.Relationships.problems.problemList[i].GetLastActionTaken().actionType == CharacterProblem.ProblemActionType.SpeakWithOtherCharacter)
               {
                  totalInterventionsScheduled++;
               }
            }

            if (totalInterventionsScheduled == 1)
            {
               // Removes the first PartnerIntervention for the client, clears its schedule slot at
               // that hour, and rebuilds both characters' schedules. The loop breaks right after
               // RemoveAt, so the shifted indexes are never read.
               for (int i = 0; i < GameWorld.GameState.plannedEvents.Count; i++)
               {
                  PlannedEvent eventAtHour = GameWorld.GameState.plannedEvents[i];

                  if (eventAtHour.eventType == PlannedEventType.PartnerIntervention && eventAtHour.clientCharacterID == clientCharacter.GetCharacterID())
                  {
                     GameWorld.GameState.plannedEvents.RemoveAt(i);
                     ScheduleDay schedDay = clientCharacter.schedule.GetDayByDate(eventAtHour.specificDate.Date);
                     ScheduleActivity schedActivity = schedDay.GetScheduleActivityForHour(eventAtHour.specificDate.Hour);
                     schedDay.RemoveAndResolveActivity(schedActivity, eventAtHour.specificDate.Hour);
                     Character otherCharacter = GameWorld.GameState.GetCharacterByID(eventAtHour.otherCharacterID);
                     GameWorld.GameState.gameSimulation.ScheduleUpdater.FullUpdateForCharacter(clientCharacter);
                     GameWorld.GameState.gameSimulation.ScheduleUpdater.FullUpdateForCharacter(otherCharacter);
                     context.SetVariable("hasInterventionScheduled", false);
                     break;
                  }
               }
            }
         }

         context.GoToDefaultOutput(nodeData);
      }
      else if (ToolBox.StringCompare(nodeName, "Show Problem Change"))
      {
         // For advised problems the love meter slides on and the problem pip changes colour;
         // OnAnimateProblemPipChangeColor then advances. Otherwise the story moves on directly.
         if (currentProblem.HasBeenAdvisedOn())
         {
            ConversationCharacter conversationCharacter = ParentController.conversationHandler.GetConversationCharacter(GameWorld.GameState.client.GetCharacterID());
            ParentController.conversationHandler.loveScoreController.AnimateLoveMeterOnscreen(conversationCharacter, () =>
            {
               UIMoodRelationshipBar loveMeter = ParentController.loveScoreBar;
               loveMeter.onAnimateProblemPipComplete = OnAnimateProblemPipChangeColor;
               loveMeter.AnimateProblemPipChangeColour(currentProblem);
            });
         }
         else
         {
            context.GoToDefaultOutput(nodeData);
         }
      }
      else if (ToolBox.StringCompare(nodeName, "Update Hypno Tutorials"))
      {
         GameWorld.GameState.player.tutorial.HasSeenMessage("#tutProblemHypnoAction1");
         GameWorld.GameState.player.tutorial.HasSeenMessage("#tutProblemHypnoAction2");
         context.GoToDefaultOutput(nodeData);
      }
      else if (ToolBox.StringCompare(nodeName, "Show Love Juice"))
      {
         loveJuiceInfo.Populate();
         context.GoToDefaultOutput(nodeData);
      }
      else if (ToolBox.StringCompare(nodeName, "Hide Love Juice"))
      {
         loveJuiceInfo.Hide();
         // Waits a quarter of a game second after hiding the love juice panel before continuing.
         CoroutineUtils.AfterGameSecondsCoroutine(0.25f, () => { context.GoToDefaultOutput(nodeData); });
      }
      else if (ToolBox.StringCompare(nodeName, "Take Love Juice"))
      {
         // The coroutine ends by animating pip removal, and OnAnimateRemoveProblemPip advances the
         // story.
         StartCoroutine(TakeLoveJuiceCoroutine());
      }
      else if (!compromiseGame.HandlePrototypeNode(context, nodeData, inputData, nodeName))
      {
         Debug.Log($"node name = {nodeName}");
      }
   }

   /// <summary>
   /// Called for each choice option. Only the "adviceOptions" dataset is filtered; other datasets
   /// and unknown option names are displayed. Every rule reads currentProblem, so a problem must be
   /// selected before these choices appear.
   /// </summary>
   private ChoiceButtonDisplayType CheckChoiceOption(string dataset, string choiceOption)
   {
      if (ToolBox.StringCompare(dataset, "adviceOptions"))
      {
         // True when the problem is about someone other than the client, in practice the partner's
         // trait.
         bool isProblemPartners = currentProblem.problemOpinion.targetCharacterID != GameWorld.GameState.client.GetCharacterID();

         if (ToolBox.StringCompare(choiceOption, "salon"))
         {
            if (!isProblemPartners)
            {
               return ChoiceButtonDisplayType.Hidden;
            }

            // Salon is offered only for looks-related opinions (facial, hair colour, hairstyle,
            // clothes) and only when a salon exists in the game world.
            if ((currentProblem.problemOpinion.opinionType != OpinionType.Facial && currentProblem.problemOpinion.opinionType != OpinionType.HairColour &&
                 currentProblem.problemOpinion.opinionType != OpinionType.Hairstyle && currentProblem.problemOpinion.opinionType != OpinionType.Clothes) ||
                !LocationHelper.IsLocationKeyInGameWorld(LocationHelper.salon))
            {
               return ChoiceButtonDisplayType.Hidden;
            }
         }
         else if (ToolBox.StringCompare(choiceOption, "hypno"))
         {
            // Hypnotherapy is offered only for someone else's bad habit.
            if (!isProblemPartners)
            {
               return ChoiceButtonDisplayType.Hidden;
            }
            else if (currentProblem.problemOpinion.opinionType != OpinionType.BadHabit)
            {
               return ChoiceButtonDisplayType.Hidden;
            }
         }
         else if (ToolBox.StringCompare(choiceOption, "intervention"))
         {
            // Interventions cover someone else's problems except bad habits, which go to
            // hypnotherapy instead.
            if (!isProblemPartners || currentProblem.problemOpinion.opinionType == OpinionType.BadHabit)
            {
               return ChoiceButtonDisplayType.Hidden;
            }
         }
         else if (ToolBox.StringCompare(choiceOption, "comeOut"))
         {
            // Coming out is offered for an unrevealed inner type, whoever the target is.
            if (currentProblem.problemOpinion.opinionType != OpinionType.InnerTypeNotRevealed)
            {
               return ChoiceButtonDisplayType.Hidden;
            }
         }
         else if (ToolBox.StringCompare(choiceOption, "compromise"))
         {
            // Also fills the advice cache for this problem, so "Choose Compromise" reuses the same
            // list. Compromise is offered only for the client's own problems with at least one
            // option.
            BetterList<Advice> adviceOptions = GetAdviceListForCurrentProblem();

            if (adviceOptions.Count == 0 || isProblemPartners)
            {
               return ChoiceButtonDisplayType.Hidden;
            }
         }
         else if (ToolBox.StringCompare(choiceOption, "affair"))
         {
            if (currentProblem.problemOpinion.opinionType != OpinionType.Affair)
            {
               return ChoiceButtonDisplayType.Hidden;
            }
         }
         else if (ToolBox.StringCompare(choiceOption, "loveJuice"))
         {
            // Love juice is hidden when the player has none, as a count of 0.
            if (GameWorld.GameState.player.loveJuiceCount == 0)
            {
               return ChoiceButtonDisplayType.Hidden;
            }
         }
      }

      return ChoiceButtonDisplayType.Display;
   }

   /// <summary>
   /// Rebuilds options only when the selected problem has changed since the last call. Otherwise it
   /// returns compromiseFlow.adviceList without calling CreatePotentialAdviceOptions again.
   /// </summary>
   private BetterList<Advice> GetAdviceListForCurrentProblem()
   {
      BetterList<Advice> adviceList = compromiseFlow.adviceList;

      if (lastProblemWithCompromises != currentProblem)
      {
         adviceList = compromiseFlow.CreatePotentialAdviceOptions(GameWorld.GameState.client, currentProblem);
         lastProblemWithCompromises = currentProblem;
      }

      return adviceList;
   }

   /// <summary>
   /// Maps the problem's last action to a story output. Action types not listed here choose no
   /// output at all.
   /// </summary>
   private void AdvanceStoryWithProblemAction(StoryContext context, fsData nodeData)
   {
      CharacterProblem.ProblemAction action = currentProblem.GetLastActionTaken();

      if (action.actionType == CharacterProblem.ProblemActionType.DoNothing || action.actionType == CharacterProblem.ProblemActionType.None)
      {
         context.GoToNamedOutput(nodeData, "noAction");
      }
      else if (action.actionType == CharacterProblem.ProblemActionType.Inaction)
      {
         // For inaction, the output depends on the player's own last action, so an ignored
         // intervention gets its own line.
         CharacterProblem.ProblemAction playerAction = currentProblem.GetLastActionTakenByPlayer();

         if (playerAction.actionType == CharacterProblem.ProblemActionType.SpeakWithOtherCharacter)
         {
            context.GoToNamedOutput(nodeData, "interventionInaction");
         }
         else
         {
            context.GoToNamedOutput(nodeData, "inaction");
         }
      }
      else if (action.actionType == CharacterProblem.ProblemActionType.CompromiseExpired)
      {
         context.GoToNamedOutput(nodeData, "adviceExpired");
      }
      else if (action.actionType == CharacterProblem.ProblemActionType.HypnotherapyExpired)
      {
         context.GoToNamedOutput(nodeData, "hypnoWornOff");
      }
      else if (action.actionType == CharacterProblem.ProblemActionType.ComingOutPassed)
      {
         context.GoToNamedOutput(nodeData, "comingOutPassed");
      }
   }

   /// <summary>
   /// Resolved problems take precedence: once isProblem is false the output depends only on whether
   /// the player caused it. Still-open problems branch on the last action, and unlisted actions
   /// choose no output.
   /// </summary>
   private void AdvanceStoryWithProblemUpdate(StoryContext context, fsData nodeData)
   {
      CharacterProblem.ProblemAction action = currentProblem.GetLastActionTaken();

      if (!currentProblem.isProblem)
      {
         // A compromise or any player-driven hypnotherapy, salon or coming-out action counts as
         // resolved by the player. For example, a problem that ended after a DoNothing action with
         // no compromise goes to "resolvedWithoutPlayer".
         bool resolvedByPlayer = currentProblem.hasCompromiseBeenMade || currentProblem.GetLastActionTaken().actionType == CharacterProblem.ProblemActionType.CompromiseExpired ||
                                 currentProblem.GetLastActionTaken().actionType == CharacterProblem.ProblemActionType.HypnotherapyScheduled ||
                                 currentProblem.GetLastActionTaken().actionType == CharacterProblem.ProblemActionType.HypnotherapyExpired ||
                                 currentProblem.GetLastActionTaken().actionType == CharacterProblem.ProblemActionType.SalonScheduled ||
                                 currentProblem.GetLastActionTaken().actionType == CharacterProblem.ProblemActionType.SalonUsed ||
                                 currentProblem.GetLastActionTaken().actionType == CharacterProblem.ProblemActionType.ComingOutScheduled ||
                                 currentProblem.GetLastActionTaken().actionType == CharacterProblem.ProblemActionType.ComingOutPassed;

         if (resolvedByPlayer)
         {
            context.GoToNamedOutput(nodeData, "resolvedByPlayer");
         }
         else
         {
            context.GoToNamedOutput(nodeData, "resolvedWithoutPlayer");
         }
      }
      else if (action.actionType == CharacterProblem.ProblemActionType.SpeakWithOtherCharacter)
      {
         // An intervention on an affair problem has its own follow-up line.
         if (currentProblem.problemOpinion.opinionType == OpinionType.Affair)
         {
            context.GoToNamedOutput(nodeData, "affair");
         }
         else
         {
            context.GoToNamedOutput(nodeData, "awaitingIntervention");
         }
      }
      else if (action.actionType == CharacterProblem.ProblemActionType.AdviceFollowed)
      {
         context.GoToNamedOutput(nodeData, "compromised");
      }
      else if (action.actionType == CharacterProblem.ProblemActionType.AdviceFollowedByOtherCharacter)
      {
         context.GoToNamedOutput(nodeData, "friendCompromised");
      }
      else if (action.actionType == CharacterProblem.ProblemActionType.HypnotherapyScheduled)
      {
         context.GoToNamedOutput(nodeData, "upcomingHypno");
      }
      else if (action.actionType == CharacterProblem.ProblemActionType.HypnotherapyApplied)
      {
         context.GoToNamedOutput(nodeData, "hypnoResolved");
      }
      else if (action.actionType == CharacterProblem.ProblemActionType.SalonScheduled)
      {
         context.GoToNamedOutput(nodeData, "upcomingSalon");
      }
      else if (action.actionType == CharacterProblem.ProblemActionType.ComingOutScheduled)
      {
         context.GoToNamedOutput(nodeData, "upcomingComingOut");
      }
   }

   /// <summary>
   /// The counters and list only accumulate, so they must be cleared before each recount.
   /// </summary>
   private void CheckProblems()
   {
      Character clientCharacter = GameWorld.GameState.client;
      undiscoveredProblems = 0;
      actionableProblems = 0;
      problemsInProgress = 0;
      disappearedProblemsList.Clear();
      CountUnresolvedProblems(clientCharacter);
      UpdateDisappearedProblemsList(clientCharacter);
   }

   /// <summary>
   /// Sorts each problem into one of three counters. Undiscovered is counted as such. A
   /// non-disappeared problem is counted as actionable when it has no advice yet, otherwise as in
   /// progress. For example, statuses Undiscovered, advised SharedWithPlayer and Disappeared give
   /// 1, 0 and 1.
   /// </summary>
   private void CountUnresolvedProblems(Character character)
   {
      for (int i = 0; i < character.Relationships.problems.problemList.size; i++)
      {
         if (character.Relationships.problems.problemList[i].problemStatus == ProblemStatus.Undiscovered)
         {
            undiscoveredProblems++;
         }
         else if (character.Relationships.problems.problemList[i].problemStatus != ProblemStatus.Disappeared)
         {
            if (!character.Relationships.problems.problemList[i].HasBeenAdvisedOn())
            {
               actionableProblems++;
            }
            else
            {
               problemsInProgress++;
            }
         }
      }
   }

   /// <summary>
   /// Appends without clearing, so CheckProblems must clear the list first.
   /// </summary>
   private void UpdateDisappearedProblemsList(Character character)
   {
      for (int i = 0; i < character.Relationships.problems.problemList.size; i++)
      {
         if (character.Relationships.problems.problemList[i].problemStatus == ProblemStatus.Disappeared)
         {
            disappearedProblemsList.Add(character.Relationships.problems.problemList[i]);
         }
      }
   }

   /// <summary>
   /// Each disappeared problem is removed as not solved.
   /// </summary>
   private void RemoveProblemsThatHaveDisappeared(Character character)
   {
      for (int i = 0; i < disappearedProblemsList.Count; i++)
      {
         character.Relationships.problems.RemoveProblem(disappearedProblemsList[i], false);
      }
   }

   /// <summary>
   /// Public entry for the case-file exit. It closes the case file and the kitty prompt before
   /// resuming the waiting node along "cancel".
   /// </summary>
   public void CancelCaseFileSelection()
   {
      SceneToolbox.SetActive(caseFile.gameObject, false);
      Top.Instance.Kitty.Hide();

      if (pickAProblemKittyCoroutine != null)
      {
         StopCoroutine(pickAProblemKittyCoroutine);
         pickAProblemKittyCoroutine = null;
      }

      currentStoryContext.GoToNamedOutput(currentNodeData, "cancel");
   }

   /// <summary>
   /// The exit button and tabs become usable only once the case file is fully on screen. Any
   /// earlier prompt coroutine is stopped so only one runs.
   /// </summary>
   private void OnCompromiseCaseFileAnimatedIn(string animName)
   {
      SceneToolbox.SetActive(caseFileExitButton.gameObject, true);
      caseFile.SetTabsEnabled(true);

      if (pickAProblemKittyCoroutine != null)
      {
         StopCoroutine(pickAProblemKittyCoroutine);
      }

      pickAProblemKittyCoroutine = StartCoroutine(ShowKittyMessageForCaseFile(kittyMessageDelay));
   }

   /// <summary>
   /// Shows the "pick a problem" prompt after the given delay (0 or 0.6 seconds) at 0.8 scale.
   /// </summary>
   private IEnumerator ShowKittyMessageForCaseFile(float delay)
   {
      yield return new WaitForSeconds(delay);
      Top.Instance.Kitty.ShowTitle("#kittyUICaseFileProblem", kittyUI, TopKittyMessage.MessageType.UI, true);
      Top.Instance.Kitty.SetScale(0.8f);
   }

   /// <summary>
   /// Makes the picked opinion's problem current and closes the case file and prompt. Undiscovered
   /// problems take "newProblem". Advised or already-resolved ones take "updateProblem", and the
   /// rest "actionProblem".
   /// </summary>
   private void ProblemSelectedInCaseFile(CharacterOpinion opinion)
   {
      CharacterProblem problem = GameWorld.GameState.client.Relationships.problems.GetProblemForOpinion(opinion);
      currentProblem = problem;
      CharacterProblem.ProblemAction lastAction = currentProblem.GetLastActionTaken();
      SceneToolbox.SetActive(caseFile.gameObject, false);
      Top.Instance.Kitty.Hide();

      if (pickAProblemKittyCoroutine != null)
      {
         StopCoroutine(pickAProblemKittyCoroutine);
         pickAProblemKittyCoroutine = null;
      }

      if (problem.problemStatus == ProblemStatus.Undiscovered)
      {
         currentStoryContext.GoToNamedOutput(currentNodeData, "newProblem");
      }
      else if (problem.HasBeenAdvisedOn() || !problem.isProblem)
      {
         currentStoryContext.GoToNamedOutput(currentNodeData, "updateProblem");
      }
      else
      {
         currentStoryContext.GoToNamedOutput(currentNodeData, "actionProblem");
      }
   }

   /// <summary>
   /// Fades the new advice item in over 0.5 seconds. With a CanvasGroup it also tweens alpha over
   /// 0.75 seconds, then pulses to 1.05 scale ping-pong twice after 0.15 seconds. It then waits
   /// 1.25 game seconds before animating the case file out.
   /// </summary>
   private void OnPostCompromiseCaseFileAnimatedIn(string animName)
   {
      caseFileItem.Fade(1, 0.5f);
      CanvasGroup itemCanvasGroup = caseFileItem.GetComponent<CanvasGroup>();

      if (itemCanvasGroup != null)
      {
         LTDescr fadeTween = TweenHelper.TweenAlpha(itemCanvasGroup, 0f, 1f, 0.75f);
         Action onFadeInComplete = (() =>
         {
            // Pulse the UI
            GameObject popGO = itemCanvasGroup.gameObject;
            LTDescr pulseTween = LeanTween.scale(popGO, new Vector3(1.05f, 1.05f, 1f), 0.2f);
            pulseTween.setLoopPingPong();
            pulseTween.setRepeat(2);
            pulseTween.setDelay(0.15f);
            pulseTween.setOnComplete(() =>
            {
               CoroutineUtils.AfterGameSecondsCoroutine(1.25f, () =>
               {
                  caseFileAnimation.Play(AnimationDirection.Forward, OnPostCompromiseCaseFileAnimatedOut);
               });
            });
         });
         fadeTween.setOnComplete(onFadeInComplete);
      }
   }

   /// <summary>
   /// Restores tabs for the next use of the case file, then advances.
   /// </summary>
   private void OnPostCompromiseCaseFileAnimatedOut(string animName)
   {
      caseFile.SetTabsEnabled(true);
      SceneToolbox.SetActive(caseFile.gameObject, false);
      caseFileItem = null;
      currentStoryContext.GoToDefaultOutput(currentNodeData);
   }

   private void OnAwardSequenceFinished()
   {
      currentStoryContext.GoToDefaultOutput(currentNodeData);
   }

   /// <summary>
   /// Chosen advice is kept as currentAdvice. Advice the client already has goes to
   /// "duplicateAdvice", and dismissing the bubbles goes to "cancelled".
   /// </summary>
   private void CompromiseAdviceChosen(bool adviceChosen)
   {
      if (adviceChosen)
      {
         currentAdvice = compromiseBubbleController.GetAdvice();

         if (AdviceHelper.DoesCharacterAlreadyHaveAdvice(GameWorld.GameState.client, currentAdvice))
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
   /// Prepares the client's love bar, animates it to the current love score, and sets
   /// PlayCompromiseGame as the delegate to run when that animation finishes.
   /// </summary>
   private void DoLoveScoreCompromiseGameUpdate()
   {
      int loveScore = GameWorld.GameState.client.Relationships.loveScore;
      compromiseGame.miniGameBarUpdater.Populate(conversationHandler.GetConversationCharacter(GameWorld.GameState.client.GetCharacterID()));
      compromiseGame.miniGameBarUpdater.AnimateMoodScoreUpdate(loveScore);
      compromiseGame.miniGameBarUpdater.AnimationFinishedDelegate = PlayCompromiseGame;
   }

   /// <summary>
   /// The story advances as soon as the game starts; the result arrives separately through
   /// CompromiseGameEnded.
   /// </summary>
   private void PlayCompromiseGame()
   {
      compromiseGame.StartGame(GameWorld.GameState.client);
      conversationHandler.loveScoreController.AnimateLoveMeterOffscreen(conversationHandler.GetConversationCharacter(GameWorld.GameState.client.GetCharacterID()));
      currentStoryContext.GoToDefaultOutput(currentNodeData);
   }

   /// <summary>
   /// On success the advice's end date moves later by the reward, for example a reward of 3 pushes
   /// it 3 days on. The advice replaces any duplicate, is tagged with the problem and a snapshot of
   /// the current problems, and the problem records the action. A failure records nothing, and
   /// neither path advances the story here.
   /// </summary>
   private void CompromiseGameEnded(bool success)
   {
      if (success)
      {
         int compromiseSuccessRate = compromiseGame.GetGameRewardAmount();
         currentAdvice.endDate = currentAdvice.endDate.AddDays(compromiseSuccessRate);
         Character clientCharacter = GameWorld.GameState.client;
         clientCharacter.State.adviceTracking.RemoveDuplicateAdvice(currentAdvice);
         clientCharacter.State.adviceTracking.currentAdviceList.Add(currentAdvice);
         currentAdvice.problemID = currentProblem.problemId;
         currentAdvice.problems = clientCharacter.Relationships.problems.GetCopyOfCurrentProblems();

         // Cancel any hang-out plans the client has made because they're now follow advice (we don't do this at the last possible
         // moment as this will confuse players, since the problem is only marked as being no longer an issue once the next day starts).
         ScheduleUpdater scheduleUpdater = GameWorld.GameState.gameSimulation.ScheduleUpdater;
         // Removal starts at the next hour, so the client's current activity is left in place.
         scheduleUpdater.RemoveActivitiesForCharacter(clientCharacter, scheduleUpdater.RetainInvitedActivitiesRemovalFunction, GameWorld.GameTime.CurrentHour + 1);
         scheduleUpdater.FullUpdateForAllCharacters();

         Character targetCharacter = GameWorld.GameState.GetCharacterByID(currentProblem.problemOpinion.targetCharacterID);
         CharacterProblem.ProblemActionType problemActionType = CharacterProblem.ProblemActionType.AdviceFollowedByOtherCharacter;

         // AdviceFollowed when the target is the client or cannot be found; otherwise
         // AdviceFollowedByOtherCharacter.
         if (GameWorld.GameState.client == targetCharacter || targetCharacter == null)
         {
            problemActionType = CharacterProblem.ProblemActionType.AdviceFollowed;
         }

         int partnerLoveLevel = clientCharacter.Relationships.GetRelationshipWithCharacter(clientCharacter.Relationships.partnerID).level;
         currentProblem.ActionTaken(problemActionType, clientCharacter.Relationships.loveScore, partnerLoveLevel, GameWorld.GameTime.CurrentDateTime);
         // The new advice may have taken the last slot, so the story flag is refreshed.
         currentStoryContext.SetVariable("canCompromise", clientCharacter.GetAvailableCompromiseSlots() > 0);
      }
   }

   /// <summary>
   /// Public callback from the problem game. Success marks the problem as shared with the player
   /// before taking "success".
   /// </summary>
   public void OnProblemGameComplete(bool success)
   {
      ParentController.informationOverlay.Hide();

      if (success)
      {
         currentProblem.problemStatus = ProblemStatus.SharedWithPlayer;
         currentStoryContext.GoToNamedOutput(currentNodeData, "success");
      }
      else
      {
         currentStoryContext.GoToNamedOutput(currentNodeData, "fail");
      }
   }

   private void OnAnimateRemoveProblemPip(UIMoodRelationshipBar loveMeter)
   {
      // The callback is cleared first so it fires only once.
      loveMeter.onAnimateProblemPipComplete = null;
      bool wasProblemSolved = currentProblem.DidPlayerSolveProblem(GameWorld.GameState.client);
      CharacterProblem.ProblemAction action = currentProblem.GetLastActionTaken();
      // Counts as solved when the player solved it or when love juice was the last action. The
      // game-wide ProblemSolved record still requires DidPlayerSolveProblem.
      GameWorld.GameState.client.Relationships.problems.RemoveProblem(currentProblem, wasProblemSolved || action.actionType == CharacterProblem.ProblemActionType.LoveJuice);

      if (wasProblemSolved)
      {
         GameWorld.GameState.ProblemSolved(GameWorld.GameState.client, currentProblem, GameWorld.GameTime.CurrentDateTime);
      }

      ParentController.loveScoreBar.UpdateLoveValue(GameWorld.GameState.client.Relationships.loveScore);
      currentStoryContext.GoToDefaultOutput(currentNodeData);
   }

   private void OnAnimateProblemPipChangeColor(UIMoodRelationshipBar loveMeter)
   {
      loveMeter.onAnimateProblemPipComplete = null;
      currentStoryContext.GoToDefaultOutput(currentNodeData);
   }

   /// <summary>
   /// The intervention is held at the client's house, with the client and partner as its two
   /// characters.
   /// </summary>
   private void CreatePartnerInterventionEvent(DateTime plannedDateTime)
   {
      PlannedEvent interventionEvent = new PlannedEvent();
      interventionEvent.clientCharacterID = GameWorld.GameState.client.GetCharacterID();
      interventionEvent.otherCharacterID = GameWorld.GameState.client.Relationships.partnerID;
      interventionEvent.specificDate = plannedDateTime;
      interventionEvent.locationKey = LocationHelper.GetHouseKeyForCharacter(GameWorld.GameState.client);
      interventionEvent.eventType = PlannedEventType.PartnerIntervention;
      ParentController.AddPlannedEventToSchedule(interventionEvent, GameWorld.GameState.GetCharacterByID(interventionEvent.clientCharacterID),
         GameWorld.GameState.GetCharacterByID(interventionEvent.otherCharacterID));
   }

   /// <summary>
   /// Books hypnotherapy at the kitty towers location for the problem's target and links it to the
   /// problem ID. The client's ID is set as otherCharacterID only after the event is scheduled with
   /// no other character, then HypnotherapyScheduled is recorded.
   /// </summary>
   private void CreatePlannedHypnotherapyEvent(DateTime plannedDateTime)
   {
      PlannedEvent hypnoEvent = new PlannedEvent();
      hypnoEvent.clientCharacterID = currentProblem.problemOpinion.targetCharacterID;
      hypnoEvent.specificDate = plannedDateTime;
      hypnoEvent.locationKey = LocationHelper.kittyTowers;
      hypnoEvent.eventType = PlannedEventType.Hypnotherapy;
      hypnoEvent.problemID = currentProblem.problemId;
      ParentController.AddPlannedEventToSchedule(hypnoEvent, GameWorld.GameState.GetCharacterByID(hypnoEvent.clientCharacterID), null);
      hypnoEvent.otherCharacterID = GameWorld.GameState.client.GetCharacterID();
      CharacterRelationship relationship = GameWorld.GameState.client.Relationships.GetRelationshipWithCharacter(currentProblem.problemOpinion.targetCharacterID);
      currentProblem.ActionTaken(CharacterProblem.ProblemActionType.HypnotherapyScheduled,
         GameWorld.GameState.client.Relationships.loveScore, relationship.level, GameWorld.GameTime.CurrentDateTime);
   }

   /// <summary>
   /// Same pattern as hypnotherapy, but at the salon and recording SalonScheduled.
   /// </summary>
   private void CreatePlannedSalonEvent(DateTime plannedDateTime)
   {
      PlannedEvent salonEvent = new PlannedEvent();
      salonEvent.clientCharacterID = currentProblem.problemOpinion.targetCharacterID;
      salonEvent.specificDate = plannedDateTime;
      salonEvent.locationKey = LocationHelper.salon;
      salonEvent.eventType = PlannedEventType.Salon;
      salonEvent.problemID = currentProblem.problemId;
      ParentController.AddPlannedEventToSchedule(salonEvent, GameWorld.GameState.GetCharacterByID(salonEvent.clientCharacterID), null);
      salonEvent.otherCharacterID = GameWorld.GameState.client.GetCharacterID();
      CharacterRelationship relationship = GameWorld.GameState.client.Relationships.GetRelationshipWithCharacter(currentProblem.problemOpinion.targetCharacterID);
      currentProblem.ActionTaken(CharacterProblem.ProblemActionType.SalonScheduled,
         GameWorld.GameState.client.Relationships.loveScore, relationship.level, GameWorld.GameTime.CurrentDateTime);
   }

   /// <summary>
   /// Timeline of roughly 5.2 seconds. It waits 0.5 seconds, spends one love juice, then flies the
   /// item 5 units above the client over 1 second. The panel hides halfway through the flight, then
   /// come the tilt, fade and gulp sound, the shocked animation and the positive effects. Only
   /// after the final 2.25-second wait is the LoveJuice action recorded and the pip removal
   /// started.
   /// </summary>
   private IEnumerator TakeLoveJuiceCoroutine()
   {
      yield return new WaitForSeconds(0.5f);
      Character clientCharacter = GameWorld.GameState.client;
      GameWorld.GameState.player.loveJuiceCount--;
      loveJuiceInfo.UpdateCount();
      yield return new WaitForSeconds(0.25f);
      GameObject animateGO = loveJuiceInfo.animateItem.gameObject;
      SceneToolbox.SetActive(animateGO, true);
      // Reparents the item out of the panel so it stays visible after loveJuiceInfo is hidden
      // mid-flight.
      SceneToolbox.SetParent(animateGO, loveJuiceInfo.transform.parent.gameObject, true);
      ConversationCharacter clientConvCharacter = conversationHandler.GetConversationCharacter(clientCharacter.GetCharacterID());
      LTDescr moveTween = LeanTween.move(animateGO, clientConvCharacter.transform.position + new Vector3(0, 5, 0), 1);
      moveTween.setEaseInCubic();
      // The panel hides at half the move time, and the wait after that adds the other half plus
      // 0.5 seconds.
      yield return new WaitForSeconds(moveTween.time / 2);
      loveJuiceInfo.Hide();
      yield return new WaitForSeconds((moveTween.time / 2) + 0.5f);
      LTDescr rotateTween = LeanTween.rotateZ(animateGO, -100, 0.3f);
      LTDescr alphaTween = LeanTween.alpha(animateGO.GetComponent<RectTransform>(), 0f, 0.35f);
      DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("love_juice_gulp");
      yield return new WaitForSeconds(alphaTween.time);
      clientConvCharacter.Anim.Animation.Play("characterAnim_shocked01_player");
      yield return new WaitForSeconds(0.35f);
      ParentController.clientPositiveEffects.Play(4, true);
      yield return new WaitForSeconds(2.25f);
      loveJuiceInfo.ResetAnimateItem();

      // Don't update the problem until the animation has run (we started it with a delay)
      currentProblem.ActionTaken(CharacterProblem.ProblemActionType.LoveJuice,
         clientCharacter.Relationships.loveScore, clientCharacter.Relationships.PartnerRelationship.level, GameWorld.GameTime.CurrentDateTime);

      // Add visual update
      UIMoodRelationshipBar loveMeter = ParentController.loveScoreBar;
      // OnAnimateRemoveProblemPip removes the problem and advances the story once the pip
      // animation completes.
      loveMeter.onAnimateProblemPipComplete = OnAnimateRemoveProblemPip;
      loveMeter.AnimateProblemPipRemoval(currentProblem);
   }

   /// <summary>
   /// Picks a text key from the count. 1 gives the 01 text, 2 gives 02, 3 or 4 give 03, and 5 or
   /// more give 04. A count of 0 leaves the variable null.
   /// </summary>
   private void SetProblemDescriptionVariable(int problems)
   {
      string problemDescription = null;
      Character client = GameWorld.GameState.client;

      if (problems > 4)
      {
         problemDescription = DialogueHelper.GetStringForVoiceType("#problemOverview04", client.speechVoice);
      }
      else if (problems > 2)
      {
         problemDescription = DialogueHelper.GetStringForVoiceType("#problemOverview03", client.speechVoice);
      }
      else if (problems == 2)
      {
         problemDescription = DialogueHelper.GetStringForVoiceType("#problemOverview02", client.speechVoice);
      }
      else if (problems == 1)
      {
         problemDescription = DialogueHelper.GetStringForVoiceType("#problemOverview01", client.speechVoice);
      }

      currentStoryContext.SetVariable("problemsDescription", problemDescription);
   }

   private string ProcessDialogString(string text)
   {
      if (currentAdvice != null && text.Contains("@adviceDescription"))
      {
         bool addActionColour = true;

         if (ParentController.conversationHandler.conversationTools.SpeakingCharacter == null)
         {
            addActionColour = false;
         }

         text = text.Replace("@adviceDescription", AdviceHelper.GetAdviceDialogueText(currentAdvice, GameWorld.GameState.client, GameWorld.GameState.client.speechVoice, addActionColour));
      }

      if (chosenCharacter != null)
      {
         text = text.Replace("@chosenCharacterFirstName", chosenCharacter.firstName);
      }

      text = text.Replace("@clientBadHabit", GameText.GetString(GameWorld.GameState.client.Personality.badHabit));
      text = text.Replace("@partnerBadHabit", GameText.GetString(partner.Personality.badHabit));
      return text;
   }

   private void ConversationEnded(StoryContext context)
   {
      // Unhooks the text processor so other conversations stop using these substitutions, then
      // returns control to the parent story.
      ParentController.conversationHandler.conversationTools.ProcessDialogString = null;
      ParentController.ContinueStoryAfterSubStory();
   }
}
