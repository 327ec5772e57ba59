/*
 * Runs the hypnotherapy flow inside a panic conversation using generated data. Init first creates
 * the test data, then initialises the base controller and the hypnotherapy controller. Scripting
 * setup runs the base setup and then the hypnotherapy setup, while every story node goes only to
 * the hypnotherapy controller. The test data adds a hypnotherapy event for the first couple,
 * planned for today at kittyTowers.
 */
using UnityEngine;

public class TestStoryController : PanicConversationController
{
	public HypnotherapyController hypnotherapyController;

	public override void Init ()
	{
		//create test data
		CreateTestData ();

		base.Init ();
		hypnotherapyController.Init ();
	}

	public override void Populate ()
	{
		base.Populate ();
	}
		
	protected override void SetupScriptingVariables(StoryContext storyContext, Character client, Character friend)
	{
		base.SetupScriptingVariables(storyContext, client, friend);
		hypnotherapyController.SetupScriptingVariables (storyContext);
	}

	protected override void PrototypeNodeHandler (StoryContext context, FullSerializer.fsData nodeData, FullSerializer.fsData inputData)
	{
		// The base handler is never called here, so every node, whatever its name, goes to the
		// hypnotherapy controller.
		hypnotherapyController.PrototypeNodeHandler (context, nodeData, inputData);
	}
	
	protected override void CreateTestData()
	{
		base.CreateTestData();
		
		// This relies on base.CreateTestData having added at least one couple; the first one is
		// used.
		CharacterCouple couple = GameWorld.GameState.couples[0];
		
		PlannedEvent plannedEvent = new PlannedEvent();
		plannedEvent.clientCharacterID = couple.character1.GetCharacterID();
		plannedEvent.locationKey = LocationHelper.kittyTowers;
		plannedEvent.eventType = PlannedEventType.Hypnotherapy;
		plannedEvent.specificDate = GameWorld.GameTime.CurrentDateTime;
		plannedEvent.otherCharacterID = couple.character2.GetCharacterID();
		GameWorld.GameState.plannedEvents.Add(plannedEvent);
		
		// The client's habit control is set to -100, and both habits are marked as revealed.
		couple.character1.Personality.habitControl = -100;
		couple.character1.Personality.badHabitRevealed = true;
		couple.character1.Personality.goodHabitRevealed = true;
	}
}
