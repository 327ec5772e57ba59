/*
 * Runs a personality-discussion conversation between the client and their partner.
 * SetupScriptingVariables exposes both characters to the story, plus whether they share the
 * current hour's activity. The story engine passes each custom node to PrototypeNodeHandler. Its
 * branches show, pulse, reveal, compare or hide the two rows of personality icons, or record one
 * personality category in the partner relationship, and every branch ends in GoToDefaultOutput to
 * move the story on. Unmatched nodes go to the base handler. CheckChoiceOption hides "traits"
 * choices the client has already revealed.
 */
using FullSerializer;

public class PartnerPersonalityConversationController : LocationConversationController
{
	public PartnerPersonalityConversationController() { }

	public override void Populate()
	{
	}

	public override void Init()
	{
		base.Init();

		// Assigned after base.Init, so the handler asks this class whether each choice button is
		// shown.
		conversationHandler.onCheckChoiceOption = CheckChoiceOption;
	}

	protected override void SetupScriptingVariables(StoryContext storyContext, Character client, Character friend)
	{
		base.SetupScriptingVariables(storyContext, client, friend);
		StoryVariableHelper.SetCharacterVariableValue(storyContext, "client", client);
		StoryVariableHelper.SetCharacterVariableValue(storyContext, "partner", friend);

		// Find out if the characters are doing the same activity
		ScheduleActivity clientActivity = client.schedule.Today.GetScheduleActivityForHour(GameWorld.GameTime.CurrentHour);
		// Both lookups use the same current hour, so the flag compares the two characters' slots
		// for that single hour.
		ScheduleActivity partnerActivity = friend.schedule.Today.GetScheduleActivityForHour(GameWorld.GameTime.CurrentHour);

		// The story can branch on this flag; it holds the result of the == comparison of the two
		// activities.
		storyContext.SetVariable("isSharedActivity", clientActivity == partnerActivity);
	}
	
	protected override void PrototypeNodeHandler(StoryContext context, fsData nodeData, fsData inputData)
	{
		// Stored so that callbacks running later, such as CharacterAnimComplete, can advance the
		// same node.
		currentStoryContext = context;
		currentNodeData = nodeData;
		// The node name under "data" picks the branch below; any name not listed falls through to
		// the base handler.
		string nodeName = nodeData.AsDictionary["data"].GetDictionaryString("node name");

		if (ToolBox.StringCompare(nodeName, "Show Personality UI"))
		{
			sceneRoot.commonUI.clientPersonalityIcons.Fill(GameWorld.GameState.client, false);
			sceneRoot.commonUI.candidatePersonalityIcons.Fill(GameWorld.GameState.otherCharacter, false);
			sceneRoot.commonUI.clientPersonalityIcons.Enter();
			sceneRoot.commonUI.candidatePersonalityIcons.Enter();

			// Advancing waits 0.5 game seconds so the icons enter first. The topic index is read
			// inside the callback, so it reflects the story variable when the delay ends.
			CoroutineUtils.AfterGameSecondsCoroutine(0.5f, () =>
			{
				// The story variable is a dictionary whose "value" is a 64-bit integer, cast to
				// int to index the icons; a value of 2 pulses icon 2 in both rows.
				int topicIndex = (int)context.GetVariable("personalityTopicIndex").AsDictionary["value"].AsInt64;
				sceneRoot.commonUI.clientPersonalityIcons.PulseIcon(topicIndex);
				sceneRoot.commonUI.candidatePersonalityIcons.PulseIcon(topicIndex);
				context.GoToDefaultOutput(nodeData);
			});
		}
		else if (ToolBox.StringCompare(nodeName, "Hide Personality UI"))
		{
			sceneRoot.commonUI.clientPersonalityIcons.Exit();
			sceneRoot.commonUI.candidatePersonalityIcons.Exit();

			// The same half-second delay lets the exit animation play before the story continues.
			CoroutineUtils.AfterGameSecondsCoroutine(0.5f, () =>
			{
				context.GoToDefaultOutput(nodeData);
			});
		}
		else if (ToolBox.StringCompare(nodeName, "Reveal Client Personality"))
		{
			int topicIndex = (int)context.GetVariable("personalityTopicIndex").AsDictionary["value"].AsInt64;

			sceneRoot.commonUI.clientPersonalityIcons.Reveal(GameWorld.GameState.client, topicIndex);
			// Running tweens on the client row are stopped once the topic is revealed.
			sceneRoot.commonUI.clientPersonalityIcons.StopTweens();

			// Compare runs for both rows with the two characters swapped, so each row compares its
			// own character against the other.
			sceneRoot.commonUI.clientPersonalityIcons.Compare(topicIndex, GameWorld.GameState.client, GameWorld.GameState.otherCharacter);
			sceneRoot.commonUI.candidatePersonalityIcons.Compare(topicIndex, GameWorld.GameState.otherCharacter, GameWorld.GameState.client);

			context.GoToDefaultOutput(nodeData);
		}
		else if (ToolBox.StringCompare(nodeName, "Reveal Partner Personality"))
		{
			int topicIndex = (int)context.GetVariable("personalityTopicIndex").AsDictionary["value"].AsInt64;
			// Unlike the client reveal, this branch stops tweens but runs no comparison.
			sceneRoot.commonUI.candidatePersonalityIcons.Reveal(GameWorld.GameState.otherCharacter, topicIndex);
			sceneRoot.commonUI.candidatePersonalityIcons.StopTweens();
			context.GoToDefaultOutput(nodeData);
		}
		else if (ToolBox.StringCompare(nodeName, "Reveal Activity"))
		{
			// Each "Reveal ..." node maps to one CharacterInfoCategory and continues at once,
			// without a delay.
			RevealPersonality(CharacterInfoCategory.PersonalityActiveRelaxed, context, nodeData);
		}
		else if (ToolBox.StringCompare(nodeName, "Reveal Organisation"))
		{
			RevealPersonality(CharacterInfoCategory.PersonalityMethodicalCarefree, context, nodeData);
		}
		else if (ToolBox.StringCompare(nodeName, "Reveal Social"))
		{
			RevealPersonality(CharacterInfoCategory.PersonalityExtrovertIntrovert, context, nodeData);
		}
		else if (ToolBox.StringCompare(nodeName, "Reveal Tradition"))
		{
			RevealPersonality(CharacterInfoCategory.PersonalityTraditionalExperimental, context, nodeData);
		}
		else if (ToolBox.StringCompare(nodeName, "Reveal Spiciness"))
		{
			RevealPersonality(CharacterInfoCategory.PersonalityRomanticSpicy, context, nodeData);
		}
		else
		{
			base.PrototypeNodeHandler(context, nodeData, inputData);
		}
	}

	/// <summary>
	/// Re-enables the friend's Animation component if it was disabled, then advances the node
	/// stored by PrototypeNodeHandler, so that handler must have run first.
	/// </summary>
	void CharacterAnimComplete(string clipName)
	{
		var characterController = friendVisuals.GetComponent<ConversationCharacter>();

		if (!characterController.Anim.Animation.enabled)
		{
			characterController.Anim.Animation.enabled = true;
		}

		currentStoryContext.GoToDefaultOutput(currentNodeData);
	}

	private void RevealPersonality(CharacterInfoCategory infoCategory, StoryContext context, fsData nodeData)
	{
		// The tracking entry comes from the client's partner relationship; the reveal goes from
		// client to otherCharacter and is stamped with the current game date-time.
		PartnerRelationship relationship = GameWorld.GameState.client.Relationships.PartnerRelationship;
		CharacterInfoCategoryTracking tracking = relationship.GetInfoTracking(infoCategory);

		CharacterInformationRevealHelper.RevealInformation(GameWorld.GameState.client, GameWorld.GameState.otherCharacter,
														   tracking, GameWorld.GameTime.CurrentDateTime);

		context.GoToDefaultOutput(nodeData);
	}

	/// <summary>
	/// Fixed indexes map options to flags: activity 0, organisation 1, social 2, tradition 3,
	/// spiciness 4. If personalityRevealed[2] is true, "social" is Hidden. Any other dataset or
	/// option is Displayed.
	/// </summary>
	ChoiceButtonDisplayType CheckChoiceOption(string dataset, string choiceOption)
	{
		if (ToolBox.StringCompare(dataset, "traits"))
		{
			if (ToolBox.StringCompare(choiceOption, "activity") && GameWorld.GameState.client.Personality.personalityRevealed[0])
			{
				return ChoiceButtonDisplayType.Hidden;
			}
			else if (ToolBox.StringCompare(choiceOption, "organisation") && GameWorld.GameState.client.Personality.personalityRevealed[1])
			{
				return ChoiceButtonDisplayType.Hidden;
			}
			else if (ToolBox.StringCompare(choiceOption, "social") && GameWorld.GameState.client.Personality.personalityRevealed[2])
			{
				return ChoiceButtonDisplayType.Hidden;
			}
			else if (ToolBox.StringCompare(choiceOption, "tradition") && GameWorld.GameState.client.Personality.personalityRevealed[3])
			{
				return ChoiceButtonDisplayType.Hidden;
			}
			else if (ToolBox.StringCompare(choiceOption, "spiciness") && GameWorld.GameState.client.Personality.personalityRevealed[4])
			{
				return ChoiceButtonDisplayType.Hidden;
			}
		}

		return ChoiceButtonDisplayType.Display;
	}

	protected override void OnStoryEnded(StoryContext context)
	{
		base.OnStoryEnded(context);
	}

	/// <summary>
	/// Builds a random couple and makes character1 the client and character2 the other character.
	/// It registers the couple with the simulation and makes the two partners, so the conversation
	/// can run standalone.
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
		GameWorld.GameState.couples.Add(couple);

		GameWorld.GameState.gameSimulation.NewCoupleAddedToWorld(couple);

		GameWorld.GameState.otherCharacter = couple.character2;

		CharacterRelationshipUpdater crel = new CharacterRelationshipUpdater();
		crel.MakePartners(couple.character1, couple.character2, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);
	}
}
