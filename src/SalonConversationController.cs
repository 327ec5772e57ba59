/*
 * Runs the salon conversation in which the client gets a makeover. Init makes the salon NPC the
 * other character, picks the event the makeover is for and registers a deep copy of the client's
 * look under that event name. "Load Salon UI" loads the Salon scene additively and keeps it
 * hidden. "Event Salon" fades to black and shows the salon screen. Leaving that screen fades back
 * and routes the story to "confirm" or "cancel". OnStoryEnded then commits or discards the event
 * appearance, updates stats and changes scene. The fields carry state across these fades and
 * coroutines.
 */
using FullSerializer;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SalonConversationController : LocationConversationController
{
	/// <summary>
	/// Overrides the event name for testing; Init clears it unless Top.Instance.isDebug is set.
	/// </summary>
	public string eventToTest = string.Empty;
	private Character npcCharacter;

	private SalonSceneRoot salonSceneRoot;

	private int totalCost;
	private string eventBeingPlanned;
	private CharacterAppearance newAppearance = new CharacterAppearance();
	private string originalAppearanceName;
	private bool[] appearanceChanged = new bool[4];
	private bool didChangeAppearance;

	/// <summary>
	/// True for every event name other than "popIn", such as "proposal", "wedding",
	/// "happyEverAfter" or a test name.
	/// </summary>
	public bool IsLevelUpAppearanceChange
	{
		get
		{
			return !ToolBox.StringCompare(eventBeingPlanned, "popIn");
		}
	}

	public override void Init()
	{
		// The NPC is set as otherCharacter before base.Init, so base setup runs with it already in
		// place.
		npcCharacter = GameWorld.GameState.GetPlaceOfInterestCharacter(LocationHelper.salon);
		GameWorld.GameState.otherCharacter = npcCharacter;

		base.Init();

		// The event name is picked first because the copied appearance is registered under it.
		// originalAppearanceName is kept for restoring on cancel.
		eventBeingPlanned = GetEventBeingPlanned();
		originalAppearanceName = GameWorld.GameState.client.Appearances.CurrentName;

		// A deep copy, so newAppearance shares no objects with the appearance shown by
		// clientVisuals.
		Cloner.DeepCopy(clientVisuals.character.Appearance, ref newAppearance);
		GameWorld.GameState.client.Appearances.AddAppearance(eventBeingPlanned, newAppearance);

		// The fader starts fully transparent black.
		Top.Instance.fader.SetColor(new Color(0f, 0f, 0f, 0f));

		if (!Top.Instance.isDebug)
		{
			eventToTest = string.Empty;
		}
	}

	public override void Populate()
	{
		// Remove any salon events from the plans
		PlannedEvent testSalonEvent = null;
		Building buildingContainingSalon = GameWorld.GameState.GetBuilding(LocationHelper.salon);
		// Only the last EventSalon entry found is kept, and only that one is removed from the
		// global plannedEvents list.
		BetterList<PlannedEvent> plannedEvents = LocationHelper.PlannedEventsForCharacterAtLocationAndCurrentTime(GameWorld.GameState.client, buildingContainingSalon);

		for (int i = 0; i < plannedEvents.Count; i++)
		{
			PlannedEvent pEvent = plannedEvents[i];
			if (pEvent.eventType == PlannedEventType.EventSalon)
			{
				testSalonEvent = pEvent;
			}
		}

		if (testSalonEvent != null)
		{
			GameWorld.GameState.plannedEvents.Remove(testSalonEvent);
		}
	}

	protected override void SetupScriptingVariables(StoryContext storyContext, Character client, Character partner)
	{
		base.SetupScriptingVariables(storyContext, client, partner);
		StoryVariableHelper.SetCharacterVariableValue(storyContext, "client", client);
		StoryVariableHelper.SetCharacterVariableValue(storyContext, "npc", npcCharacter);
	}

	protected override void PrototypeNodeHandler(StoryContext context, fsData nodeData, fsData inputData)
	{
		string nodeName = nodeData.AsDictionary["data"].GetDictionaryString("node name");
		// Stored for the scene-loading coroutine and the fade callbacks, which advance this node
		// later.
		currentStoryContext = context;
		currentNodeData = nodeData;

		if (ToolBox.StringCompare(nodeName, "Load Salon UI"))
		{
			StartCoroutine(LoadSalonSceneCoroutine());
		}
		else if (ToolBox.StringCompare(nodeName, "Event Salon"))
		{
			// The callback is assigned before Fade, so it is in place when the 0.2-second fade to
			// black completes.
			Top.Instance.fader.onFadeComplete = FadeOutAndShowSalonScreen;
			Top.Instance.fader.Fade(1f, 0.2f);
		}
		else if (ToolBox.StringCompare(nodeName, "Current Event"))
		{
			// The output is named after the event, so a wedding makeover continues on the
			// "wedding" output.
			context.GoToNamedOutput(nodeData, eventBeingPlanned);
		}
		else
		{
			conversationHandler.chooseStoryOutput.Setup("Prototype", nodeName, context, nodeData);
		}
	}

	System.Collections.IEnumerator LoadSalonSceneCoroutine()
	{
		// Additive loading keeps the conversation scene alive; the coroutine resumes once loading
		// is done.
		var asyncLoadLevel = SceneManager.LoadSceneAsync("Salon", LoadSceneMode.Additive);
		yield return asyncLoadLevel;

		salonSceneRoot = FindObjectOfType<SalonSceneRoot>();
		Camera salonCamera = salonSceneRoot.GetComponentInChildren<Camera>();
		// The salon camera's listener is disabled and it clears only depth, so it draws over the
		// existing view without adding a second audio listener.
		salonCamera.GetComponent<AudioListener>().enabled = false;
		salonCamera.clearFlags = CameraClearFlags.Depth;
		salonSceneRoot.SceneLoaded(0);
		Top.Instance.CorrectAspectRatio();

		// The salon root stays hidden until "Event Salon". onExit is hooked before the story
		// advances.
		SceneToolbox.SetActive(salonSceneRoot.gameObject, false);
		salonSceneRoot.salonScreenController.onExit = OnSalonScreenExit;

		currentStoryContext.GoToDefaultOutput(currentNodeData);
	}

	void FadeOutAndShowSalonScreen()
	{
		// The client switches to the event appearance before the screen is populated, so the edits
		// apply to that appearance. The fade back in and the tutorial come 0.75 seconds later.
		GameWorld.GameState.client.Appearances.SetCurrentAppearance(eventBeingPlanned);

		SceneToolbox.SetActive(salonSceneRoot.gameObject, true);
		SceneToolbox.SetActive(salonSceneRoot.backgroundGO, true);
		SceneToolbox.SetActive(salonSceneRoot.foregroundGO, true);

		salonSceneRoot.salonScreenController.Populate(GameWorld.GameState.client, null, false, string.Empty);
		CoroutineUtils.AfterGameSecondsCoroutine(0.75f, () =>
		{
			Top.Instance.fader.onFadeComplete = OnFadeOutComplete;
			Top.Instance.fader.Fade(0f, 0.2f);
			Top.Instance.ShowTutorialMessage("#tutSalon1");
		});
	}

	void OnFadeOutComplete()
	{
		// Clearing the callback stops a later fade from re-running it; the fader is then disabled.
		Top.Instance.fader.onFadeComplete = null;
		Top.Instance.fader.enabled = false;
	}

	bool OnSalonScreenExit()
	{
		// Chains a fade to black into FadeOutAndContinueSalonConvo.
		Top.Instance.fader.onFadeComplete = FadeOutAndContinueSalonConvo;
		Top.Instance.fader.Fade(1f, 0.2f);
		return true;
	}

	void FadeOutAndContinueSalonConvo()
	{
		SceneToolbox.SetActive(salonSceneRoot.gameObject, false);
		CoroutineUtils.AfterGameSecondsCoroutine(0.75f, () =>
		{
			Top.Instance.fader.onFadeComplete = OnFadeOutComplete;
			Top.Instance.fader.Fade(0f, 0.2f);

			CharacterAppearance desiredAppearance = GameWorld.GameState.client.Appearances.GetAppearance("main");
			// A mismatch between "main" and newAppearance counts as a change. The original name is
			// stored in storedAppearanceName, the visuals are rebuilt and the story takes
			// "confirm"; otherwise it takes "cancel".
			if (!desiredAppearance.Match(newAppearance))
			{
				didChangeAppearance = true;
				GameWorld.GameState.client.Appearances.storedAppearanceName = originalAppearanceName;
				clientVisuals.GenerateCharacter();
				currentStoryContext.GoToNamedOutput(currentNodeData, "confirm");
			}
			else
			{
				currentStoryContext.GoToNamedOutput(currentNodeData, "cancel");
			}
		});
	}

	/// <summary>
	/// Scans the client's planned events. A Salon or EventSalon event at the current date and hour
	/// becomes eventToday, and the last RelationshipUp event becomes levelUpEvent. EventSalon now
	/// plus a level-up at level 1 gives "wedding"; a plain salon event now gives "popIn". With no
	/// event now, the name is eventToTest if set, else "popIn". A level outside 0–2 falls through
	/// to the same fallback.
	/// </summary>
	private string GetEventBeingPlanned()
	{
		PlannedEvent eventToday = null;
		PlannedEvent levelUpEvent = null;
		Character client = GameWorld.GameState.client;

		for (int i = 0; i < GameWorld.GameState.plannedEvents.Count; i++)
		{
			PlannedEvent plannedEvent = GameWorld.GameState.plannedEvents[i];
			if (plannedEvent.clientCharacterID == client.GetCharacterID())
			{
				if (plannedEvent.eventType == PlannedEventType.Salon || plannedEvent.eventType == PlannedEventType.EventSalon)
				{
					if (plannedEvent.specificDate.Date == GameWorld.GameTime.CurrentDateTime.Date)
					{
						if (plannedEvent.specificDate.Hour == GameWorld.GameTime.CurrentDateTime.Hour)
						{
							eventToday = plannedEvent;
						}
					}
				}
				else if (plannedEvent.eventType == PlannedEventType.RelationshipUp)
				{
					levelUpEvent = plannedEvent;
				}
			}
		}

		// When a salon event is happening now alongside a level up,
		// the character makes over for the level up, not the salon event
		if (eventToday != null)
		{
			if (eventToday.eventType == PlannedEventType.EventSalon && levelUpEvent != null)
			{
				if (client.Relationships.PartnerRelationship.level == 0)
				{
					return "proposal";
				}
				else if (client.Relationships.PartnerRelationship.level == 1)
				{
					return "wedding";
				}
				else if (client.Relationships.PartnerRelationship.level == 2)
				{
					return "happyEverAfter";
				}
			}
			else
			{
				// Just a normal salon event
				return "popIn";
			}
		}

		// We're testing a specific style of makeover
		if (!string.IsNullOrEmpty(eventToTest))
		{
			return eventToTest;
		}

		// The default in this case is just a pop in
		return "popIn";
	}

	// The outfit texts are currently unused
	private string GetEventOutfitText(string eventStr)
	{
		// Proposal
		if (ToolBox.StringCompare(eventStr, "proposal"))
		{
			return GameText.Hardcoded("Outfit for Proposal");
		}
		// Wedding
		else if (ToolBox.StringCompare(eventStr, "wedding"))
		{
			return GameText.Hardcoded("Outfit for Wedding");
		}
		// Happy ever after
		else if (ToolBox.StringCompare(eventStr, "happyEverAfter"))
		{
			return GameText.Hardcoded("Outfit for Happy-Ever-After");
		}

		return string.Empty;
	}

	protected override void OnStoryEnded(StoryContext context)
	{
		if (didChangeAppearance)
		{
			CharacterAppearance confirmedAppearance = GameWorld.GameState.client.Appearances.GetAppearance("main");

			// The fullMakeovers stat counts only makeovers that differ in all four categories.
			if (!confirmedAppearance.ClothesMatch(newAppearance) &&
				!confirmedAppearance.HairMatch(newAppearance, false) &&
				!confirmedAppearance.FacialMatch(newAppearance) &&
				!confirmedAppearance.HairColourMatch(newAppearance))
			{
				StatHelper.UpdateWeeklyMissionStat(GameWorld.GameState, StatStrings.fullMakeovers, 1);
			}

			// For a pop-in, the edited look replaces "main" and the event appearance is removed.
			// For level-up events, the event appearance stays current with storedAppearanceName
			// set.
			if (!IsLevelUpAppearanceChange)
			{
				GameWorld.GameState.client.Appearances.RemoveAppearance("main");
				GameWorld.GameState.client.Appearances.AddAppearance("main", newAppearance);

				GameWorld.GameState.client.Appearances.RemoveAppearance(eventBeingPlanned);
				GameWorld.GameState.client.Appearances.SetCurrentAppearance("main");
				GameWorld.GameState.client.Appearances.storedAppearanceName = string.Empty;
			}

			StatHelper.UpdateTownStat(GameWorld.GameState, StatStrings.makeovers);

			// Update character appearance
			Top.Instance.characterPictureMaker.MakeCharacterUIPortraits();
		}
		else
		{
			// On cancel, the original appearance is restored and the temporary event appearance
			// dropped.
			GameWorld.GameState.client.Appearances.SetCurrentAppearance(originalAppearanceName);
			GameWorld.GameState.client.Appearances.RemoveAppearance(eventBeingPlanned);
		}

		// Leaves for the "Kittyville" scene with innerFlow -1, whether or not the appearance
		// changed.
		Top.Instance.innerFlow = -1;
		Top.Instance.ChangeScene("Kittyville", true);
	}

	/// <summary>
	/// Builds a random partnered couple, moves them into a house and sets character2's love score
	/// to 20. It then adds a place-of-interest building so the salon conversation can run
	/// standalone.
	/// </summary>
	protected override void CreateTestData()
	{
		CharacterCreateParameters p1 = new CharacterCreateParameters();
		CharacterCreateParameters p2 = new CharacterCreateParameters();
		p1.FullRandom();
		p2.FullRandom();
		CharacterCoupleMaker coupleMaker = new CharacterCoupleMaker();

		CharacterCouple couple = coupleMaker.GetCouple(p1, p2);
		GameWorld.GameState.client = couple.character1;
		GameWorld.GameState.otherCharacter = couple.character2;

		CharacterRelationshipUpdater crel = new CharacterRelationshipUpdater();
		crel.MakePartners(couple.character1, couple.character2, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);

		Building house = GameWorld.GameState.AddBuildingToKittyville(3, 5, new Vector2(1, 1), BuildingType.House, "#house001", true);

		GameWorld.GameState.MoveCoupleIntoBuilding(couple, house);

		couple.character1.Relationships.GetRelationshipWithCharacter(couple.character2.GetCharacterID());
		couple.character2.Relationships.GetRelationshipWithCharacter(couple.character1.GetCharacterID());
		couple.character2.Relationships.SetLoveScore(20);

		// Add salon
		GameWorld.GameState.AddBuildingToKittyville(5, 5, Vector2.one, BuildingType.PlaceOfInterest, "#location004", true);
	}
}
