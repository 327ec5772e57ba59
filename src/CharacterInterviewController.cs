/*
 * Runs the office interview scene for the current client. Populate prepares the UI and the
 * sub-controllers, drops the client's office appointments from the planned events, then starts the
 * "office main" story and sends every "prototype" node to PrototypeNodeHandler. That handler
 * either starts a sub-conversation controller or handles strikes and leaving inline. It also
 * stores the node and context, so ContinueStoryAfterSubStory can refresh the controllers and
 * resume at that node's "default" output. CheckChoiceOption filters the office menu, counting
 * displayed options in topicCount. When the story ends, onInterviewComplete is raised, and
 * CreateTestData first builds a populated world if there is no client.
 */
using FullSerializer;
using System;
using UnityEngine;

public class CharacterInterviewController : MonoBehaviour
{
	public SceneConversationHandler conversationHandler;

	public SceneSchedulePickerHandler schedulePickerHandler;

	public SceneLocationPickerHandler locationPickerHandler;

	public SceneGiftPickerHandler giftPickerHandler;

	public OfficeProblemsController problemsController;

	public PartnerRelationshipConversationController partnerRelationshipController;

	public ScheduleActivityController scheduleActivityController;

	public HypnotherapyController hypnoController;

	public OfficeAffairsController affairsController;

	public OfficeComeOutController comeOutController;

	public UIOfficeInformationOverlay informationOverlay;

	public UIScheduleDatePicker scheduleDatePicker;

	public SelectContactScreen contactPicker;

	public UIStrikesCounter strikesCounter;

	public PositiveScoringEffects clientPositiveEffects;

	public NegativeScoringEffects clientNegativeEffects;

	public UIInfoMessageBox infoMessageBox;

	/// <summary>
	/// Set only by PrototypeNodeHandler, so ContinueStoryAfterSubStory has a context to resume only
	/// after at least one prototype node has been handled.
	/// </summary>
	private StoryContext currentStoryContext;

	/// <summary>
	/// The last prototype node handled; resuming goes to this node's "default" output.
	/// </summary>
	private fsData currentNodeData;

	public UIMoodRelationshipBar loveScoreBar;

	/// <summary>
	/// Raised from InterviewEnded when the story finishes; left unset, the end of the story does
	/// nothing here.
	/// </summary>
	public Action onInterviewComplete;

	/// <summary>
	/// Number of options displayed so far. It is reset to 0 when the "problems" option is checked
	/// and incremented for every displayed option, including options of any other dataset. The
	/// "other" option is hidden once it reaches 5.
	/// </summary>
	private int topicCount;

	/// <summary>
	/// Must run before the story can drive the scene. The UI is reset and the controllers
	/// initialised first, and the story variables are set before Start, so the first node already
	/// sees the client's state.
	/// </summary>
	public void Populate()
	{
		SceneToolbox.SetActive(base.gameObject, true);
		// With no client the scene could not run at all, so a random world is generated and its
		// first character becomes the client.
		if (GameWorld.GameState.client == null)
		{
			this.CreateTestData();
		}
		this.HideAll();
		this.loveScoreBar.Init(GameWorld.GameState.client);
		this.problemsController.Init();
		this.scheduleActivityController.Init();
		this.partnerRelationshipController.Init();
		this.hypnoController.Init();
		// Seeds the counter from the client's stored mistakes, so strikes carry over between
		// interviews rather than restarting at zero.
		this.strikesCounter.SetInitialStrikes(GameWorld.GameState.client.State.mistakesMadeInProblemGame);
		this.SetupHandlers();
		// Walks backwards because RemoveAt shifts later items down. With appointments at indices 1
		// and 2, removing index 2 first leaves index 1 still pointing at the other appointment.
		for (int i = GameWorld.GameState.plannedEvents.size - 1; i >= 0; i--)
		{
			PlannedEvent plannedEvent = GameWorld.GameState.plannedEvents[i];
			if (plannedEvent.clientCharacterID == GameWorld.GameState.client.GetCharacterID() && plannedEvent.eventType == PlannedEventType.OfficeAppointment)
			{
				GameWorld.GameState.plannedEvents.RemoveAt(i);
			}
		}
		StoryContext storyContext = new StoryContext();
		storyContext.LoadStory("office main", Top.Instance.StoryManager);
		// Both hooks are attached before Start, so the first prototype node and the story's end
		// are handled by this controller.
		storyContext.StoryEnded = new StoryContext.StoryEndedHandler(this.InterviewEnded);
		storyContext.SetProcessNodeHandler("prototype", new ProcessStoryNodeHandler(this.PrototypeNodeHandler));
		this.SetupScriptingVariables(storyContext);
		storyContext.Start();
	}

	/// <summary>
	/// Called when a sub-conversation hands control back. Controller data is refreshed and
	/// clientRepressed recomputed, so the resumed story sees current state rather than the values
	/// captured in Populate. SetupHandlers also puts this controller's CheckChoiceOption back as
	/// the choice filter.
	/// </summary>
	public void ContinueStoryAfterSubStory()
	{
		this.problemsController.RefreshData();
		this.scheduleActivityController.RefreshData();
		this.partnerRelationshipController.RefreshData();
		this.hypnoController.RefreshData();
		this.SetupHandlers();
		this.currentStoryContext.SetVariable("clientRepressed", this.CheckIfClientWantsToRevealInnerType());
		this.currentStoryContext.GoToNamedOutput(this.currentNodeData, "default");
	}

	private void SetupScriptingVariables(StoryContext storyContext)
	{
		StoryVariableHelper.SetCharacterVariableValue(storyContext, "client", GameWorld.GameState.client);
		StoryVariableHelper.SetCharacterVariableValue(storyContext, "player", GameWorld.GameState.player.avatar);
		// An affairID of 0 means the client has no affair partner; the "affair" menu option uses
		// the same test.
		storyContext.SetVariable("clientHavingAffair", GameWorld.GameState.client.Relationships.affairID != 0);
		storyContext.SetVariable("clientRepressed", this.CheckIfClientWantsToRevealInnerType());
	}

	/// <summary>
	/// Re-registers the pickers with the story manager and makes CheckChoiceOption decide which
	/// conversation choices appear.
	/// </summary>
	private void SetupHandlers()
	{
		this.schedulePickerHandler.Setup(Top.Instance.StoryManager);
		this.locationPickerHandler.Setup(Top.Instance.StoryManager);
		this.giftPickerHandler.Setup(Top.Instance.StoryManager);
		this.conversationHandler.onCheckChoiceOption = new SceneConversationHandler.CheckChoiceOptionHandler(this.CheckChoiceOption);
	}

	/// <summary>
	/// Context and node are stored before dispatch, so a later ContinueStoryAfterSubStory resumes
	/// from this node. The sub-conversation branches do not advance the story here; it resumes
	/// later through ContinueStoryAfterSubStory. A node name that matches no branch does nothing,
	/// so the story stays on that node.
	/// </summary>
	private void PrototypeNodeHandler(StoryContext context, fsData nodeData, fsData inputData)
	{
		this.currentNodeData = nodeData;
		this.currentStoryContext = context;
		string nodeName = nodeData.AsDictionary["data"].GetDictionaryString("node name");
		if (ToolBox.StringCompare(nodeName, "Start Problems Convo"))
		{
			this.problemsController.Populate();
		}
		else if (ToolBox.StringCompare(nodeName, "Start Come Out Convo"))
		{
			this.comeOutController.Populate(context, nodeData);
		}
		else if (ToolBox.StringCompare(nodeName, "Start Do Hypnotherapy Convo"))
		{
			this.hypnoController.Populate();
		}
		else if (ToolBox.StringCompare(nodeName, "Start Relationship Convo"))
		{
			this.partnerRelationshipController.Populate();
		}
		else if (ToolBox.StringCompare(nodeName, "Start Schedule Friends Convo"))
		{
			this.scheduleActivityController.Populate();
		}
		else if (ToolBox.StringCompare(nodeName, "Start Affair Convo"))
		{
			this.affairsController.Populate(context, nodeData);
		}
		else if (ToolBox.StringCompare(nodeName, "Client Office Strikes"))
		{
			// Exposes the stored mistake count as an integer output of the node, then returns
			// through the call stack instead of following an output.
			StoryVariableHelper.MakeNodeOutputVariable(nodeData, "strikes", StoryVariableHelper.intString, new fsData((long)GameWorld.GameState.client.State.mistakesMadeInProblemGame));
			context.PopCallStack();
		}
		else if (ToolBox.StringCompare(nodeName, "Add Client Strike"))
		{
			// The stored count goes up at once, while the story waits for the counter's animation.
			// The callback clears itself, so later strikes do not re-advance this node. The story
			// moves on 0.8 game seconds after the strike is shown. The callback is assigned before
			// AddStrike so it is already in place when the strike registers.
			GameWorld.GameState.client.State.mistakesMadeInProblemGame++;
			SceneToolbox.SetActive(this.strikesCounter.gameObject, true);
			this.strikesCounter.onStrikeAdded = delegate()
			{
				this.strikesCounter.onStrikeAdded = null;
				CoroutineUtils.AfterGameSecondsCoroutine(0.8f, delegate
				{
					context.GoToDefaultOutput(nodeData);
				});
			};
			this.strikesCounter.AddStrike();
		}
		else if (ToolBox.StringCompare(nodeName, "Hide Strikes"))
		{
			SceneToolbox.SetActive(this.strikesCounter.gameObject, false);
			context.GoToDefaultOutput(nodeData);
		}
		else if (ToolBox.StringCompare(nodeName, "Leave Office"))
		{
			// Outputs are tried in priority order: pending hypnotherapy first. Then "planLevelUp"
			// when exactly one couple has moved in, nothing is planned and the first couple's
			// partner level is 0. Then "problemHelp" when the client has problems and the
			// problem-game tutorial message is unseen. The last two are skipped when the debug
			// startup skip is set; otherwise the default output is used.
			bool outputChosen = false;
			if (this.hypnoController.NeedsHypnotherapy)
			{
				context.GoToNamedOutput(nodeData, "doHypno");
				outputChosen = true;
			}
			else if (!GameDebug.skipInitialStatup && GameWorld.GameState.stats.GetIntStatValue(StatStrings.totalCouplesMovedIn, null) == 1 && GameWorld.GameState.plannedEvents.Count == 0 && GameWorld.GameState.couples[0].character1.Relationships.PartnerRelationship.level == 0)
			{
				context.GoToNamedOutput(nodeData, "planLevelUp");
				outputChosen = true;
			}
			else if (!GameDebug.skipInitialStatup && GameWorld.GameState.client.Relationships.problems.problemList.Count > 0 && !GameWorld.GameState.player.tutorial.HasSeenMessage("#tutProblemGame1"))
			{
				context.GoToNamedOutput(nodeData, "problemHelp");
				outputChosen = true;
			}
			if (!outputChosen)
			{
				context.GoToDefaultOutput(nodeData);
			}
		}
		else if (ToolBox.StringCompare(nodeName, "Continue After Sub-Story"))
		{
			this.ContinueStoryAfterSubStory();
		}
	}

	/// <summary>
	/// Only the "officeChoice" dataset is filtered; options of other datasets are always displayed.
	/// Every displayed option, of any dataset, increments topicCount.
	/// </summary>
	private ChoiceButtonDisplayType CheckChoiceOption(string dataset, string choiceOption)
	{
		if (ToolBox.StringCompare(dataset, "officeChoice"))
		{
			if (ToolBox.StringCompare(choiceOption, "problems"))
			{
				// "problems" resets the count, so counting for "other" starts again from this
				// option.
				this.topicCount = 0;
				if (GameWorld.GameState.client.Relationships.problems.problemList.size == 0)
				{
					return ChoiceButtonDisplayType.Hidden;
				}
			}
			else if (ToolBox.StringCompare(choiceOption, "repressed"))
			{
				bool comingOutAvailable = false;
				// Coming out is offered only at partner level 2 or more, when the inner type is
				// not yet revealed generally but has been revealed to the player. An inner-type
				// problem or a personal InnerTypeNotRevealed opinion must also exist, and no
				// ComingOut event may already be planned for this client.
				if (GameWorld.GameState.client.Relationships.PartnerRelationship.level >= 2 && !GameWorld.GameState.client.Personality.hasRevealedInnerType && GameWorld.GameState.client.Personality.hasRevealedInnerTypeToPlayer)
				{
					CharacterProblem innerTypeProblem = GameWorld.GameState.client.Relationships.problems.GetProblemForOpinionType(OpinionType.InnerTypeNotRevealed, false);
					if (innerTypeProblem != null || (innerTypeProblem == null && GameWorld.GameState.client.Relationships.personalOpinions.Find("personal", OpinionType.InnerTypeNotRevealed) != null))
					{
						PlannedEvent comingOutEvent = null;
						for (int i = 0; i < GameWorld.GameState.plannedEvents.Count; i++)
						{
							PlannedEvent plannedEvent = GameWorld.GameState.plannedEvents[i];
							if (plannedEvent.eventType == PlannedEventType.ComingOut && plannedEvent.clientCharacterID == GameWorld.GameState.client.GetCharacterID())
							{
								comingOutEvent = plannedEvent;
								break;
							}
						}
						if (comingOutEvent == null)
						{
							comingOutAvailable = true;
						}
					}
				}
				if (!comingOutAvailable)
				{
					return ChoiceButtonDisplayType.Hidden;
				}
			}
			else if (ToolBox.StringCompare(choiceOption, "doHypno"))
			{
				if (!this.hypnoController.NeedsHypnotherapy)
				{
					return ChoiceButtonDisplayType.Hidden;
				}
			}
			else if (ToolBox.StringCompare(choiceOption, "proposal"))
			{
				// The proposal, wedding and everAfter checks differ only in the partner level they
				// require (0, 1 and 2). Each needs a relationship-change message whose score is at
				// least MidLoveScore.
				if (!this.partnerRelationshipController.HasPartnerRelationshipChangeMessage || this.partnerRelationshipController.PartnerMessage.relationshipScore < (float)Thresholds.MidLoveScore() || GameWorld.GameState.client.Relationships.PartnerRelationship.level != 0)
				{
					return ChoiceButtonDisplayType.Hidden;
				}
			}
			else if (ToolBox.StringCompare(choiceOption, "wedding"))
			{
				if (!this.partnerRelationshipController.HasPartnerRelationshipChangeMessage || this.partnerRelationshipController.PartnerMessage.relationshipScore < (float)Thresholds.MidLoveScore() || GameWorld.GameState.client.Relationships.PartnerRelationship.level != 1)
				{
					return ChoiceButtonDisplayType.Hidden;
				}
			}
			else if (ToolBox.StringCompare(choiceOption, "everAfter"))
			{
				if (!this.partnerRelationshipController.HasPartnerRelationshipChangeMessage || this.partnerRelationshipController.PartnerMessage.relationshipScore < (float)Thresholds.MidLoveScore() || GameWorld.GameState.client.Relationships.PartnerRelationship.level != 2)
				{
					return ChoiceButtonDisplayType.Hidden;
				}
			}
			else if (ToolBox.StringCompare(choiceOption, "confrontation"))
			{
				// Hidden only when the score is above MidLoveScore. At exactly MidLoveScore, both
				// this and the level-matching proposal, wedding or everAfter option can be
				// displayed.
				if (!this.partnerRelationshipController.HasPartnerRelationshipChangeMessage || this.partnerRelationshipController.PartnerMessage.relationshipScore > (float)Thresholds.MidLoveScore())
				{
					return ChoiceButtonDisplayType.Hidden;
				}
			}
			else if (ToolBox.StringCompare(choiceOption, "affair"))
			{
				if (GameWorld.GameState.client.Relationships.affairID == 0)
				{
					return ChoiceButtonDisplayType.Hidden;
				}
				if (!GameWorld.GameState.client.Relationships.revealedAffair)
				{
					return ChoiceButtonDisplayType.Hidden;
				}
				// Finds the first AffairResolution event planned for either the client or the
				// affair partner. If that event belongs to the partner rather than the client, the
				// option is hidden; with no such event it stays visible.
				PlannedEvent affairResolutionEvent = null;
				for (int j = 0; j < GameWorld.GameState.plannedEvents.Count; j++)
				{
					if (GameWorld.GameState.plannedEvents[j].clientCharacterID == GameWorld.GameState.client.GetCharacterID() || GameWorld.GameState.plannedEvents[j].clientCharacterID == GameWorld.GameState.client.Relationships.affairID)
					{
						PlannedEvent plannedEvent = GameWorld.GameState.plannedEvents[j];
						if (plannedEvent.eventType == PlannedEventType.AffairResolution)
						{
							affairResolutionEvent = plannedEvent;
							break;
						}
					}
				}
				if (affairResolutionEvent != null && affairResolutionEvent.clientCharacterID != GameWorld.GameState.client.GetCharacterID())
				{
					return ChoiceButtonDisplayType.Hidden;
				}
			}
			else if (ToolBox.StringCompare(choiceOption, "friends"))
			{
				if (!this.scheduleActivityController.CanScheduleInterestsWithContacts)
				{
					return ChoiceButtonDisplayType.Hidden;
				}
			}
			else if (ToolBox.StringCompare(choiceOption, "other"))
			{
				// "other" has two modes. With fewer than 5 topics shown, no revealed affair and
				// fewer than 3 strikes, it needs a friend at level above 0. Otherwise it needs
				// fewer than 5 topics and a client who wants to reveal the inner type. For
				// example, with topicCount 2 and a revealed affair, it shows only if
				// CheckIfClientWantsToRevealInnerType returns true.
				if (this.topicCount < 5 && !GameWorld.GameState.client.Relationships.revealedAffair && GameWorld.GameState.client.State.mistakesMadeInProblemGame < 3)
				{
					bool hasFriend = false;
					BetterList<CharacterRelationship> relationships = GameWorld.GameState.client.Relationships.GetListOfRelationships();
					for (int k = 0; k < relationships.Count; k++)
					{
						if (relationships[k].relationshipType == CharacterRelationshipType.Friend && relationships[k].level > 0)
						{
							hasFriend = true;
							break;
						}
					}
					if (!hasFriend)
					{
						return ChoiceButtonDisplayType.Hidden;
					}
				}
				else if (this.topicCount >= 5 || !this.CheckIfClientWantsToRevealInnerType())
				{
					return ChoiceButtonDisplayType.Hidden;
				}
			}
		}
		this.topicCount++;
		return ChoiceButtonDisplayType.Display;
	}

	/// <summary>
	/// Choosing a character hides the picker before forwarding to the caller's callback. The cancel
	/// callback is passed straight through, so the picker is not hidden here on cancel.
	/// </summary>
	public void ShowContactPickerForCharacter(int characterID, bool showAcquaintences, bool showFriends, bool showPartner, Action<Character> characterChosenCallback, Action cancelPressedCallback)
	{
		Character character = GameWorld.GameState.GetCharacterByID(characterID);
		this.contactPicker.Populate(character, showAcquaintences, showFriends, showPartner);
		this.contactPicker.onCancelPressed = cancelPressedCallback;
		this.contactPicker.onCharacterChosen = delegate(Character character1)
		{
			this.contactPicker.Hide();
			if (characterChosenCallback != null)
			{
				characterChosenCallback(character1);
			}
		};
	}

	/// <summary>
	/// Does nothing for a null event. Otherwise it frees the event's hour on the client's schedule
	/// and, when a subject is given, on the subject's too. It then removes that day's activities
	/// through the retain-invited filter, places the event and updates every character's schedule.
	/// </summary>
	public void AddPlannedEventToSchedule(PlannedEvent plannedEvent, Character client, Character subject)
	{
		if (plannedEvent != null)
		{
			GameWorld.GameState.plannedEvents.Add(plannedEvent);
			Character character = subject;
			ScheduleUpdater scheduleUpdater = GameWorld.GameState.gameSimulation.ScheduleUpdater;
			// Whole days between the event's date and today, ignoring times. An event on the 12th
			// at 15:00 seen on the 10th at 22:00 gives 2.
			int dayOffset = (int)(plannedEvent.specificDate.Date - GameWorld.GameTime.CurrentDateTime.Date).TotalDays;
			ScheduleDay clientDay = client.schedule.GetDayByDate(plannedEvent.specificDate.Date);
			ScheduleActivity activityAtHour = clientDay.GetScheduleActivityForHour(plannedEvent.specificDate.Hour);
			clientDay.RemoveAndResolveActivity(activityAtHour, plannedEvent.specificDate.Hour);
			clientDay.ActivityWasCancelled(activityAtHour);
			if (character != null)
			{
				ScheduleDay subjectDay = character.schedule.GetDayByDate(plannedEvent.specificDate.Date);
				activityAtHour = subjectDay.GetScheduleActivityForHour(plannedEvent.specificDate.Hour);
				subjectDay.RemoveAndResolveActivity(activityAtHour, plannedEvent.specificDate.Hour);
				subjectDay.ActivityWasCancelled(activityAtHour);
			}
			scheduleUpdater.RemoveActivitiesForCharacterOnDay(client, new ShouldRemoveActivityDelegate(scheduleUpdater.RetainInvitedActivitiesRemovalFunction), dayOffset, 0);
			if (character != null)
			{
				scheduleUpdater.RemoveActivitiesForCharacterOnDay(character, new ShouldRemoveActivityDelegate(scheduleUpdater.RetainInvitedActivitiesRemovalFunction), dayOffset, 0);
			}
			GameWorld.GameState.gameSimulation.SchedulePlanner.PutPlannedEventOnSchedule(plannedEvent);
			scheduleUpdater.FullUpdateForAllCharacters();
		}
	}

	private void InterviewEnded(StoryContext context)
	{
		if (this.onInterviewComplete != null)
		{
			this.onInterviewComplete();
		}
	}

	/// <summary>
	/// The concern comes from a personal InnerTypeNotRevealed opinion, or failing that from an
	/// inner-type problem flagged isProblem. It counts only at partner level 2 or more and only
	/// while the inner type is unrevealed to the player, which is the opposite player condition
	/// from the "repressed" option.
	/// </summary>
	private bool CheckIfClientWantsToRevealInnerType()
	{
		bool hasInnerTypeConcern = GameWorld.GameState.client.Relationships.personalOpinions.Find("personal", OpinionType.InnerTypeNotRevealed) != null;
		if (!hasInnerTypeConcern)
		{
			CharacterProblem innerTypeProblem = GameWorld.GameState.client.Relationships.problems.GetProblemForOpinionType(OpinionType.InnerTypeNotRevealed, false);
			if (innerTypeProblem != null && innerTypeProblem.isProblem)
			{
				hasInnerTypeConcern = true;
			}
		}
		return GameWorld.GameState.client.Relationships.PartnerRelationship.level >= 2 && !GameWorld.GameState.client.Personality.hasRevealedInnerTypeToPlayer && hasInnerTypeConcern;
	}

	/// <summary>
	/// Hides the overlays, pickers and strike counter but leaves this controller's own object
	/// active; Hide deactivates only the root object.
	/// </summary>
	public void HideAll()
	{
		this.informationOverlay.Hide();
		SceneToolbox.SetActive(this.scheduleDatePicker.gameObject, false);
		SceneToolbox.SetActive(this.giftPickerHandler.giftShop.gameObject, false);
		this.contactPicker.Hide();
		SceneToolbox.SetActive(this.strikesCounter.gameObject, false);
		this.problemsController.HideAll();
	}

	public void Hide()
	{
		SceneToolbox.SetActive(base.gameObject, false);
	}

	/// <summary>
	/// Tries up to 50 random town locations and returns the first one open at the planned hour. A
	/// null or empty key stops the search early. When nothing is found, the client's house is
	/// returned.
	/// </summary>
	public string GetRandomActivityLocationForEvent(DateTime plannedDateTime, Character character)
	{
		for (int i = 0; i < 50; i++)
		{
			string locationKey = LocationHelper.GetRandomActivityLocationInTown(false, true);
			if (string.IsNullOrEmpty(locationKey))
			{
				break;
			}
			if (LocationHelper.IsLocationOpen(locationKey, plannedDateTime.Hour))
			{
				return locationKey;
			}
		}
		return LocationHelper.GetHouseKeyForCharacter(GameWorld.GameState.client);
	}

	public void PokeClient()
	{
		ConversationCharacter conversationCharacter = this.conversationHandler.GetConversationCharacter(GameWorld.GameState.client.GetCharacterID());
		// Stopping first makes the poke animation restart from its beginning, even when it is
		// already playing.
		conversationCharacter.Anim.Animation.Stop();
		conversationCharacter.Anim.Animation.Play("characterAnim_poked01");
		this.conversationHandler.conversationTools.vocalTools.PlayCharacterVoice(GameWorld.GameState.client, "characterAnim_poked");
		GameWorld.GameState.stats.UpdateStat(StatStrings.pokedCharacters, null);
	}

	private void CreateTestData()
	{
		CharacterCreateParameters firstParameters = new CharacterCreateParameters();
		CharacterCreateParameters secondParameters = new CharacterCreateParameters();
		firstParameters.FullRandom();
		secondParameters.FullRandom();
		CharacterCoupleMaker characterCoupleMaker = new CharacterCoupleMaker();
		CharacterCouple couple = characterCoupleMaker.GetCouple(firstParameters, secondParameters);
		// The first character of the first couple becomes the client; the other couples supply
		// acquaintances, friends and an affair partner.
		GameWorld.GameState.client = couple.character1;
		couple.character1.Personality.RevealInnerType();
		couple.character1.State.mistakesMadeInProblemGame = 0;
		CharacterRelationshipUpdater characterRelationshipUpdater = new CharacterRelationshipUpdater();
		characterRelationshipUpdater.MakePartners(couple.character1, couple.character2, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);
		GameWorld.GameState.couples.Add(couple);
		GameWorld.GameState.gameSimulation.NewCoupleAddedToWorld(couple);
		// Two forced level-up attempts are made on the client's partnership, which is what the
		// "repressed" and level-based options test.
		characterRelationshipUpdater.HandlePartnerLevelUpAttempt(couple.character1, couple.character2, true, GameWorld.GameTime.CurrentDateTime);
		characterRelationshipUpdater.HandlePartnerLevelUpAttempt(couple.character1, couple.character2, true, GameWorld.GameTime.CurrentDateTime);
		CharacterRelationship relationship = couple.character1.Relationships.GetRelationshipWithCharacter(couple.character2.GetCharacterID());
		couple.character1.Relationships.SetLoveScore(Thresholds.VeryGoodLoveScore() + 5);
		couple.character2.Relationships.SetLoveScore(Thresholds.BadLoveScore());
		couple.character2.Relationships.GetRelationshipWithCharacter(couple.character1.GetCharacterID());
		PlannedEvent plannedEvent = new PlannedEvent();
		plannedEvent.clientCharacterID = couple.character1.GetCharacterID();
		plannedEvent.locationKey = LocationHelper.kittyTowers;
		// A hypnotherapy event is planned for now, with the partner as the other character.
		plannedEvent.eventType = PlannedEventType.Hypnotherapy;
		plannedEvent.specificDate = GameWorld.GameTime.CurrentDateTime;
		plannedEvent.otherCharacterID = couple.character2.GetCharacterID();
		GameWorld.GameState.plannedEvents.Add(plannedEvent);
		couple.character1.Personality.habitControl = -100f;
		couple.character1.Personality.badHabitRevealed = true;
		couple.character1.Personality.goodHabitRevealed = true;
		CharacterCouple couple2 = characterCoupleMaker.GetCouple(firstParameters, secondParameters);
		characterRelationshipUpdater.MakePartners(couple2.character1, couple2.character2, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);
		GameWorld.GameState.couples.Add(couple2);
		GameWorld.GameState.gameSimulation.NewCoupleAddedToWorld(couple2);
		characterRelationshipUpdater.MakeAcquaintances(GameWorld.GameState, couple.character1, couple2.character1, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);
		characterRelationshipUpdater.MakeAcquaintances(GameWorld.GameState, couple.character1, couple2.character2, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);
		CharacterRelationship acquaintanceRelationship = couple.character1.Relationships.GetRelationshipWithCharacter(couple2.character1.GetCharacterID());
		couple.character2.Personality.guiltyPleasureRevealed[0] = true;
		couple.character2.Personality.badHabitRevealed = true;
		CharacterOpinion opinion = OpinionHelper.UpdateJudgementOpinion(couple.character1, couple.character2, relationship, CharacterInfoCategory.Hairstyle, -10f, GameWorld.GameTime.CurrentDateTime);
		// Three problems are added: hairstyle and house problems shared with the player, and an
		// inner-type problem left at its default status.
		CharacterProblem characterProblem = couple.character1.Relationships.problems.AddNewProblem(opinion, couple.character1.Relationships.loveScore, couple.character1.Relationships.GetRelationshipWithCharacter(couple.character2.GetCharacterID()).level, GameWorld.GameTime.CurrentDateTime);
		characterProblem.problemStatus = ProblemStatus.SharedWithPlayer;
		opinion = OpinionHelper.UpdateHouseOpinion(couple.character1, LocationHelper.homeString, -10f, GameWorld.GameTime.CurrentDateTime);
		characterProblem = couple.character1.Relationships.problems.AddNewProblem(opinion, couple.character1.Relationships.loveScore, couple.character1.Relationships.GetRelationshipWithCharacter(couple.character2.GetCharacterID()).level, GameWorld.GameTime.CurrentDateTime);
		characterProblem.problemStatus = ProblemStatus.SharedWithPlayer;
		opinion = OpinionHelper.UpdateInnerTypeNotRevealedOpinion(couple.character1, -100f, GameWorld.GameTime.CurrentDateTime);
		characterProblem = couple.character1.Relationships.problems.AddNewProblem(opinion, couple.character1.Relationships.loveScore, couple.character1.Relationships.GetRelationshipWithCharacter(couple.character2.GetCharacterID()).level, GameWorld.GameTime.CurrentDateTime);
		Building building = GameWorld.GameState.AddBuildingToKittyville(3, 5, new Vector2(1f, 1f), BuildingType.House, "#house001", true);
		building.couple = couple;
		PrivateMessageThread thread = GameWorld.GameState.privateMessageInbox.GetThreadForCharacter(couple.character1.GetCharacterID());
		RelationshipThresholdMessage message = new RelationshipThresholdMessage();
		message.Create(couple.character1, couple.character2, true, GameWorld.GameTime.CurrentDateTime);
		GameWorld.GameState.privateMessageInbox.AddMessageToThread(thread, message);
		CharacterCouple couple3 = characterCoupleMaker.GetCouple(firstParameters, secondParameters);
		characterRelationshipUpdater.MakePartners(couple3.character1, couple3.character2, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);
		GameWorld.GameState.couples.Add(couple3);
		GameWorld.GameState.gameSimulation.NewCoupleAddedToWorld(couple3);
		characterRelationshipUpdater.MakeFriends(GameWorld.GameState, couple.character1, couple3.character1, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);
		characterRelationshipUpdater.MakeFriends(GameWorld.GameState, couple.character1, couple3.character2, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);
		// The affair link is set on both sides, but only the client is given affair guilt.
		couple.character1.Relationships.affairID = couple3.character1.GetCharacterID();
		couple3.character1.Relationships.affairID = couple.character1.GetCharacterID();
		couple.character1.Relationships.hadAffair = true;
		couple3.character1.Relationships.hadAffair = true;
		couple.character1.Relationships.hasAffairGuilt = true;
		relationship = couple.character1.Relationships.GetRelationshipWithCharacter(couple3.character2.GetCharacterID());
		relationship.successfulScheduledActivities.Add(couple.character1.Personality.hobbies[2]);
		// Four planned interest activities are set up: two for the client with the second couple,
		// one from the third couple toward the client, and one for the client with the affair
		// partner.
		PlannedActivity plannedActivity = new PlannedActivity();
		plannedActivity.clientCharacterID = couple.character1.GetCharacterID();
		plannedActivity.otherCharacterID = couple2.character1.GetCharacterID();
		plannedActivity.dayOfWeek = DayOfWeek.Friday;
		plannedActivity.hour = 20;
		plannedActivity.activityType = ScheduleActivityType.Interest;
		plannedActivity.activityKey = "#activityName02";
		plannedActivity.associatedKey = couple.character1.Personality.hobbies[0];
		couple.character1.State.plannedActivities.Add(plannedActivity);
		plannedActivity = new PlannedActivity();
		plannedActivity.clientCharacterID = couple.character1.GetCharacterID();
		plannedActivity.otherCharacterID = couple2.character2.GetCharacterID();
		plannedActivity.dayOfWeek = DayOfWeek.Friday;
		plannedActivity.hour = 12;
		plannedActivity.activityType = ScheduleActivityType.Interest;
		plannedActivity.activityKey = "#activityName02";
		plannedActivity.associatedKey = couple.character1.Personality.hobbies[0];
		couple.character1.State.plannedActivities.Add(plannedActivity);
		plannedActivity = new PlannedActivity();
		plannedActivity.clientCharacterID = couple3.character1.GetCharacterID();
		plannedActivity.otherCharacterID = couple.character1.GetCharacterID();
		plannedActivity.dayOfWeek = DayOfWeek.Sunday;
		plannedActivity.hour = 20;
		plannedActivity.activityType = ScheduleActivityType.Interest;
		plannedActivity.activityKey = "#activityName02";
		plannedActivity.associatedKey = couple3.character1.Personality.hobbies[0];
		couple3.character1.State.plannedActivities.Add(plannedActivity);
		plannedActivity = new PlannedActivity();
		plannedActivity.clientCharacterID = couple.character1.GetCharacterID();
		plannedActivity.otherCharacterID = couple3.character1.GetCharacterID();
		plannedActivity.dayOfWeek = DayOfWeek.Saturday;
		plannedActivity.hour = 20;
		plannedActivity.activityType = ScheduleActivityType.Interest;
		plannedActivity.activityKey = "#activityName02";
		plannedActivity.associatedKey = couple.character1.Personality.hobbies[1];
		couple.character1.State.plannedActivities.Add(plannedActivity);
		ScheduleUpdater scheduleUpdater = GameWorld.GameState.gameSimulation.ScheduleUpdater;
		// The predicate accepts every activity, clearing schedules before the six characters are
		// set up again from their planned activities.
		scheduleUpdater.RemoveActivitiesForAllCharacters(delegate(ScheduleActivity removed, Character character, ScheduleDay day)
		{
			return true;
		}, -1);
		scheduleUpdater.SetupScheduleForCharacter(couple.character1);
		scheduleUpdater.SetupScheduleForCharacter(couple.character2);
		scheduleUpdater.SetupScheduleForCharacter(couple2.character1);
		scheduleUpdater.SetupScheduleForCharacter(couple2.character2);
		scheduleUpdater.SetupScheduleForCharacter(couple3.character1);
		scheduleUpdater.SetupScheduleForCharacter(couple3.character2);
		scheduleUpdater.FullUpdateForAllCharacters();
		// Keeps the simulation advancing each game hour while the scene is run without the rest of
		// the game.
		GameWorld.GameTime.HourChanged += delegate(int hour)
		{
			GameWorld.GameState.gameSimulation.ResolvePreviousHourAndPrepareNext();
		};
		Top.Instance.characterPictureMaker.MakeCharacterUIPortraits();
		// Overrides the love score set earlier for the client, leaving it at 100.
		GameWorld.GameState.client.Relationships.SetLoveScore(100);
		GameDebug.SetMiniGameDifficulty();
	}
}
