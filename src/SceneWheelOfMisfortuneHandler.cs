/*
 * Runs a wheel mini-game as a story node. Setup registers a handler for "wheelOfMisfortune" nodes.
 * When such a node runs, the handler stores the story context and node data, builds a wheel layout
 * from the current difficulty, subscribes to the wheel's cancel and complete events, and hides any
 * visible love meters. When the wheel finishes, either callback unsubscribes, restores the hidden
 * meters, and continues the story through the "cancel", "fail" or "success" output. The callbacks
 * rely on the context and node data stored by the handler, so the handler must run first.
 */
using FullSerializer;

public class SceneWheelOfMisfortuneHandler : SceneNodeHandler
{
	public ConversationTools		conversationTools;
	public WheelOfFortune			wheelOfFortune;

	/// <summary>
	/// Holds only the meters that were active when the node started, so restoring them never
	/// switches on meters that were already hidden; it is cleared at the start of each node run.
	/// </summary>
	private BetterList<UIMoodRelationshipBar>	loveMetersOnscreen = new BetterList<UIMoodRelationshipBar>();

	private void Awake()
	{
		Setup(Top.Instance.StoryManager);
	}

	public override void Setup(StoryManager storyManager)
	{
		base.Setup(storyManager);

		SetNodeHandler("wheelOfMisfortune", 	new ProcessStoryNodeHandler(this.WheelOfMisfortuneHandler));
	}

	private void WheelOfMisfortuneHandler(StoryContext context, fsData nodeData, fsData inputData)
	{
		// The wheel callbacks arrive later and take no context, so they read these stored values
		// to choose the next story output.
		currentStoryContext = context;
		currentNodeData		= nodeData;

		// Reroute the mini-game to do its thing as if interacting with the other character
		MiniGameHelper.SetCharacterAsOtherCharacter();

		// Configure the wheel
		int difficulty = MiniGameHelper.GetDifficulty();

		// Subscribed on every node run and removed on either outcome; if they were not removed, a
		// second run would add them again and each callback would fire twice.
		wheelOfFortune.onGameCancelled += this.OnGameCancelled;
		wheelOfFortune.onGameComplete += this.OnGameComplete;
		wheelOfFortune.Populate(GetDefinitionForDifficulty(difficulty));

		UIWheelOfFortuneDifficulty uiDifficulty = wheelOfFortune.GetComponentInChildren<UIWheelOfFortuneDifficulty>();

		if (uiDifficulty != null)
		{
			uiDifficulty.Populate(GameWorld.GameState.otherCharacter);
		}

		// Lovemeters
		this.loveMetersOnscreen.Clear();

		// Hide lovemeters in the scene
		SceneLoveScoreController loveController = this.GetComponent<SceneLoveScoreController>();

		// Without a SceneLoveScoreController on this object nothing is hidden, and the restore
		// loop then has nothing to re-enable.
		if (loveController != null)
		{
			for (int i = 0; i < loveController.characterLoveScoreItemsArray.Length; ++i)
			{
				if (loveController.characterLoveScoreItemsArray[i].loveMeter.gameObject.activeSelf)
				{
					// Add them so we can restore them later
					this.loveMetersOnscreen.Add(loveController.characterLoveScoreItemsArray[i].loveMeter);
					SceneToolbox.SetActive(loveController.characterLoveScoreItemsArray[i].loveMeter.gameObject, false);
				}
			}
		}
	}

	private void OnGameCancelled()
	{
		this.UnhookHandlers();
		this.UnhideLoveMeters();

		currentStoryContext.GoToNamedOutput(currentNodeData, "cancel");
	}

	private void OnGameComplete(GameResult gameResult)
	{
		this.UnhookHandlers();
		this.UnhideLoveMeters();

		if (conversationTools.clientEarpiece != null)
		{
			conversationTools.clientEarpiece.Play();
		}

		// Bad and Poor both count as failure; every other result counts as a success and adds to
		// the successfulLies town and weekly mission stats.
		if (gameResult == GameResult.Bad || gameResult == GameResult.Poor)
		{
			currentStoryContext.GoToNamedOutput(currentNodeData, "fail");
		}
		else
		{
			StatHelper.UpdateTownStat(GameWorld.GameState, StatStrings.successfulLies);
			StatHelper.UpdateWeeklyMissionStat(GameWorld.GameState, StatStrings.successfulLies);

			currentStoryContext.GoToNamedOutput(currentNodeData, "success");
		}
	}

	/// <summary>
	/// Removing a delegate that is not subscribed does nothing in C#, so calling this more than
	/// once is harmless.
	/// </summary>
	private void UnhookHandlers()
	{
		wheelOfFortune.onGameCancelled   -= this.OnGameCancelled;
		wheelOfFortune.onGameComplete    -= this.OnGameComplete;
	}

	/// <summary>
	/// The list is not cleared here; the next run of the node handler clears it before filling it
	/// again.
	/// </summary>
	private void UnhideLoveMeters()
	{
		for (int i = 0; i < this.loveMetersOnscreen.Count; ++i)
		{
			SceneToolbox.SetActive(this.loveMetersOnscreen[i].gameObject, true);
		}
	}

	/// <summary>
	/// Every layout has 12 segments: three Fabulous segments first (two with 10u, one with 25u),
	/// then good and bad segments. For example, difficulty 3 gives 3 + 2 good + 7 bad = 12. Any
	/// level other than 2 or 3, such as 0 or 5, takes the easiest layout of 5 good and 4 bad.
	/// </summary>
	private WheelOfFortuneSetupDefinition GetDefinitionForDifficulty(int difficultyLevel)
	{
		WheelOfFortuneSetupDefinition   definition = new WheelOfFortuneSetupDefinition();

		WheelOfFortuneSegmentData       badOuter = new WheelOfFortuneSegmentData(WheelOfFortuneSegmentType.Bad, WheelOfFortuneSegmentContentType.Wrong);
		WheelOfFortuneSegmentData       goodOuter = new WheelOfFortuneSegmentData(WheelOfFortuneSegmentType.Good, WheelOfFortuneSegmentContentType.Correct);

		WheelOfFortuneSegmentData       fabOuter   = new WheelOfFortuneSegmentData(WheelOfFortuneSegmentType.Fabulous, WheelOfFortuneSegmentContentType.Correct, 10u);
		WheelOfFortuneSegmentData       neonOuter  = new WheelOfFortuneSegmentData(WheelOfFortuneSegmentType.Fabulous, WheelOfFortuneSegmentContentType.Correct, 25u);

		definition.definitionList.Add(fabOuter);
		definition.definitionList.Add(fabOuter);
		definition.definitionList.Add(neonOuter);

		// Level 3 - 2 good, 7 bad; level 2 - 4 good, 5 bad; otherwise - 5 good, 4 bad
		if (difficultyLevel == 3)
		{
			definition.definitionList.Add(goodOuter);
			definition.definitionList.Add(goodOuter);
			definition.definitionList.Add(badOuter);
			definition.definitionList.Add(badOuter);
			definition.definitionList.Add(badOuter);
			definition.definitionList.Add(badOuter);
			definition.definitionList.Add(badOuter);
			definition.definitionList.Add(badOuter);
			definition.definitionList.Add(badOuter);
		}
		else if (difficultyLevel == 2)
		{
			definition.definitionList.Add(goodOuter);
			definition.definitionList.Add(goodOuter);
			definition.definitionList.Add(goodOuter);
			definition.definitionList.Add(goodOuter);
			definition.definitionList.Add(badOuter);
			definition.definitionList.Add(badOuter);
			definition.definitionList.Add(badOuter);
			definition.definitionList.Add(badOuter);
			definition.definitionList.Add(badOuter);
		}
		else
		{
			definition.definitionList.Add(goodOuter);
			definition.definitionList.Add(goodOuter);
			definition.definitionList.Add(goodOuter);
			definition.definitionList.Add(goodOuter);
			definition.definitionList.Add(goodOuter);
			definition.definitionList.Add(badOuter);
			definition.definitionList.Add(badOuter);
			definition.definitionList.Add(badOuter);
			definition.definitionList.Add(badOuter);
		}

		return definition;
	}
}
