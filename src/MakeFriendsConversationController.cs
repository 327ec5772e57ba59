/*
 * Drives a make-friends conversation between the client and a friend. SetupScriptingVariables
 * gives the story both characters, the friend's current activity score and a clamped difficulty.
 * Prototype nodes reset relationship strikes with a counter animation, or remove each character's
 * interests-with-friends problem with a love-meter animation. These nodes store the context and
 * node data so the animation callbacks can resume the story. When the story ends, OnStoryEnded
 * reads the outcome variables to make friends or enemies, records the activity as successful or
 * unsuccessful, removes the matching planned activity and event, and returns to Kittyville.
 */
using UnityEngine;

public class MakeFriendsConversationController : LocationConversationController {

	public UIStrikesCounter strikesCounter;
	public GameObject clientProblemParent;
	public GameObject friendProblemParent;

	LTDescr moveTween;

	public override void Init ()
	{
		base.Init ();
	}

	/// <summary>
	/// Overridden with an empty body, so this controller populates nothing.
	/// </summary>
	public override void Populate ()
	{
	}

	protected override void RevealSceneHandler (StoryContext context, FullSerializer.fsData nodeData, FullSerializer.fsData inputData)
	{
		// Only sets the ready flag and records the node; no output is chosen here.
		readyToRevealScene = true;
		currentStoryContext = context;
		currentNodeData = nodeData;
	}

	protected override void SetupScriptingVariables (StoryContext storyContext, Character client, Character friend)
	{
		base.SetupScriptingVariables (storyContext, client, friend);

		StoryVariableHelper.SetCharacterVariableValue (storyContext, "client", client);
		StoryVariableHelper.SetCharacterVariableValue (storyContext, "friend", friend);

		// Uses the friend's activity for the current hour. Interest activities are scored through
		// ScoreInterest on their associated key, and any other type through ScoreActivity.
		ScheduleActivity activityAfter = friend.schedule.Today.GetScheduleActivityForHour (GameWorld.GameTime.CurrentHour);
		int friendActivityScore = 0;
		if (activityAfter.scheduleType == ScheduleActivityType.Interest) {
			friendActivityScore = ActivityHelper.characterScoring.ScoreInterest (friend, activityAfter.associatedKey, true);
		} else {
			friendActivityScore = ActivityHelper.ScoreActivity (friend, activityAfter);
		}
		storyContext.SetVariable ("friendActivityScore", friendActivityScore);

		// The difficulty is the friend's occupation success level held to the range 1 to 3; for
		// example, 0 becomes 1 and 5 becomes 3.
		storyContext.SetVariable ("difficulty", Mathf.Clamp (friend.Occupation.successLevel, 1, 3));
	}

	protected override void PrototypeNodeHandler (StoryContext context, FullSerializer.fsData nodeData, FullSerializer.fsData inputData)
	{
		currentStoryContext = context;
		currentNodeData = nodeData;

		string nodeName = nodeData.AsDictionary ["data"].GetDictionaryString ("node name");
		Character client = clientVisuals.character;
		Character friend = friendVisuals.character;
		if (ToolBox.StringCompare (nodeName, "Reset Strikes")) {
			// The strikes read here belong to the other character's relationship toward the
			// client.
			CharacterRelationship playerToFriend = GameWorld.GameState.otherCharacter.Relationships.GetRelationshipWithCharacter (GameWorld.GameState.client.GetCharacterID ());
			if (playerToFriend.strike > 0) {
				// The counter takes the current strike count before ResetStrikes clears it. The
				// story only continues when the counter's reset animation calls back, and then the
				// counter is hidden again.
				strikesCounter.SetInitialStrikes (playerToFriend.strike);
				playerToFriend.ResetStrikes ();
				StatHelper.UpdateWeeklyMissionStat (GameWorld.GameState, StatStrings.enemyRelationshipsAvoided);
				SceneToolbox.SetActive (strikesCounter.gameObject, true);
				strikesCounter.ResetStrikes (() => {
					SceneToolbox.SetActive (strikesCounter.gameObject, false);
					context.GoToDefaultOutput (nodeData);
				});
			} else {
				context.GoToDefaultOutput (nodeData);
			}
		} else if (ToolBox.StringCompare (nodeName, "Client Problem Removal")) {

			CharacterProblem problem = client.Relationships.problems.GetProblemForOpinionType (OpinionType.InterestsWithFriends, false);
			if (problem != null) {
				SceneLoveScoreController sceneLoveScoreController = sceneRoot.commonUI.loveScoreController;
				SceneCharacterLoveScoreItems items = sceneLoveScoreController.GetItemsForCharacterIdentifier ("client");
				// The callback resumes the story after the pip animation, while
				// UpdateFriendsInterestsOpinion below runs at once rather than after it.
				items.loveMeter.onAnimateProblemPipComplete = OnRemoveProblemPip;
				items.loveMeter.AnimateProblemPipRemoval (problem);

				// Update fact to say they have found good activities.
				UpdateFriendsInterestsOpinion (client);
			} else {
				context.GoToDefaultOutput (nodeData);
			}
		} else if (ToolBox.StringCompare (nodeName, "Friend Problem Removal")) {
			// Mirrors the client branch, using the friend's character and the "friend" love-meter
			// items.
			CharacterProblem problem = friend.Relationships.problems.GetProblemForOpinionType (OpinionType.InterestsWithFriends, false);
			if (problem != null) {
				SceneLoveScoreController sceneLoveScoreController = sceneRoot.commonUI.loveScoreController;
				SceneCharacterLoveScoreItems items = sceneLoveScoreController.GetItemsForCharacterIdentifier ("friend");
				items.loveMeter.onAnimateProblemPipComplete = OnRemoveProblemPip;
				items.loveMeter.AnimateProblemPipRemoval (problem);

				// Update fact to say they have found good activities.
				UpdateFriendsInterestsOpinion (friend);
			} else {
				context.GoToDefaultOutput (nodeData);
			}
		} else {
			base.PrototypeNodeHandler (context, nodeData, inputData);
		}
	}

	void OnRemoveProblemPip (UIMoodRelationshipBar loveMeter)
	{
		// Cleared so that a later animation on the same meter does not advance this node a second
		// time.
		loveMeter.onAnimateProblemPipComplete = null;

		currentStoryContext.GoToDefaultOutput (currentNodeData);
	}

	/// <summary>
	/// Starts at index 1, so child 0 is never touched. With three problems, children 1 and 2 are
	/// switched on.
	/// </summary>
	void TurnOnOtherCharacterProblemPips ()
	{
		for (int i = 1; i < GameWorld.GameState.otherCharacter.Relationships.problems.problemList.Count; ++i) {
			SceneToolbox.SetActive (friendProblemParent.transform.GetChild (i).gameObject, true);
		}
	}

	protected override void OnStoryEnded (StoryContext context)
	{
		base.OnStoryEnded (context);

		Character client = GameWorld.GameState.client;
		Character other = GameWorld.GameState.otherCharacter;
		bool charactersWillRepeatActivity = false;

		ScheduleActivity activityBefore = client.schedule.Today.GetScheduleActivityForHour (GameWorld.GameTime.CurrentHour);
		CharacterRelationship relationship = client.Relationships.GetRelationshipWithCharacter (other.GetCharacterID ());

		// Outcome variables are stored as dictionaries whose "value" entry holds the boolean.
		bool becomeFriends = context.GetVariable ("becomeFriends").AsDictionary ["value"].AsBool;
		if (becomeFriends) {
			CharacterRelationshipUpdater updater = new CharacterRelationshipUpdater ();
			updater.MakeFriends (GameWorld.GameState, client, other, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);
			// The repeat flag is read only when the characters become friends; otherwise it stays
			// false and the planned activity is removed below.
			charactersWillRepeatActivity = context.GetVariable ("charactersWillRepeatActivity").AsDictionary ["value"].AsBool;

			// Add successful scheduled activity
			if (relationship.successfulScheduledActivities == null) {
				relationship.successfulScheduledActivities = new BetterList<string> ();
			}
			// The key recorded is that of the client's activity for the current hour.
			relationship.successfulScheduledActivities.Add (activityBefore.associatedKey);

			// The first-friends tutorial message is sent when the total-friends stat reads zero at
			// this point.
			if (GameWorld.GameState.stats.GetIntStatValue (StatStrings.totalFriends) == 0) {
				GameWorld.GameState.gameSimulation.SendTutorialMessage ("#tutFriends1");
			}
		} else {
			bool becomeEnemies = context.GetVariable ("becomeEnemies").AsDictionary ["value"].AsBool;
			if (becomeEnemies) {
				CharacterRelationshipUpdater updater = new CharacterRelationshipUpdater ();
				updater.MakeEnemies (GameWorld.GameState, client, other, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);
			}

			// Add unsuccessful scheduled activity
			if (relationship.unsuccessfulScheduledActivities == null) {
				relationship.unsuccessfulScheduledActivities = new BetterList<string> ();
			}
			relationship.unsuccessfulScheduledActivities.Add (activityBefore.associatedKey);
		}

		// Remove the planned activity involved in the conversation.
		for (int i = 0; i < client.State.plannedActivities.size; ++i) {
			// Removes only the first planned activity with the other character, and nothing when
			// they will repeat it. The break avoids continuing over the shifted indices.
			if (client.State.plannedActivities [i].otherCharacterID == other.GetCharacterID () && charactersWillRepeatActivity == false) {
				client.State.plannedActivities.RemoveAt (i);
				break;
			}
		}

		// Remove the planned meet friends event involved in the conversation.
		for (int i = GameWorld.GameState.plannedEvents.size - 1; i >= 0; --i) {
			PlannedEvent evt = GameWorld.GameState.plannedEvents [i];
			if (evt.eventType == PlannedEventType.MakeFriends) {
				if (evt.specificDate.Date == GameWorld.GameTime.CurrentDateTime.Date && evt.specificDate.Hour == GameWorld.GameTime.CurrentHour) {
					if (evt.clientCharacterID == client.GetCharacterID () && evt.otherCharacterID == other.GetCharacterID ()) {
						GameWorld.GameState.plannedEvents.RemoveAt (i);
						break;
					}
				}
			}
		}

		// innerFlow is set to 0 before the scene change, whereas the NPC chat controller uses -1.
		Top.Instance.innerFlow = 0;
		Top.Instance.ChangeScene ("Kittyville", true);
	}

	/// <summary>
	/// Resets the character's "friends" interests opinion and stamps it with the current time. Then
	/// it removes the matching problem and reports it solved, pushes the opinion timer back a week
	/// and drops any friends-activity advice.
	/// </summary>
	void UpdateFriendsInterestsOpinion (Character character)
	{
		CharacterOpinion opinion = character.Relationships.personalOpinions.Find ("friends", OpinionType.InterestsWithFriends);
		if (opinion != null) {
			opinion.Reset ();
			opinion.lastUpdated = GameWorld.GameTime.CurrentDateTime;
		}

		CharacterProblem problem = character.Relationships.problems.GetProblemForOpinionType (OpinionType.InterestsWithFriends, false);
		if (problem != null) {
			character.Relationships.problems.RemoveProblem (problem, true);
			GameWorld.GameState.ProblemSolved (character, problem, GameWorld.GameTime.CurrentDateTime);
		}

		// Put a week back on the character's timer to think about this again.
		character.State.timeToUpdateOpinionOnInterestsWithFriends = character.State.timeToUpdateOpinionOnInterestsWithFriends.AddDays (7);
		Advice advice = character.State.adviceTracking.GetAdviceByCategory (AdviceCategory.FriendsActivity);
		if (advice != null) {
			character.State.adviceTracking.currentAdviceList.Remove (advice);
		}
	}

	/// <summary>
	/// Builds a client couple and a neighbour couple in separate houses and makes the client and
	/// neighbour acquaintances. Both characters' current-hour activities are set to the client's
	/// first hobby as an Interest, and a place of interest is added.
	/// </summary>
	protected override void CreateTestData ()
	{
		CharacterCreateParameters p1 = new CharacterCreateParameters ();
		CharacterCreateParameters p2 = new CharacterCreateParameters ();
		p1.FullRandom ();
		p2.FullRandom ();

		CharacterCoupleMaker coupleMaker = new CharacterCoupleMaker ();
		CharacterCouple couple = coupleMaker.GetCouple (p1, p2);

		GameWorld.GameState.client = couple.character1;

		// Marry the player to a spouse.
		CharacterRelationshipUpdater updater = new CharacterRelationshipUpdater ();
		updater.MakePartners (couple.character1, couple.character2, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);

		// Add family 1 to a house.
		Building newBuilding = GameWorld.GameState.AddBuildingToKittyville (3, 3, new Vector2 (1, 1), BuildingType.House, "#house001", true);
		GameWorld.GameState.MoveCoupleIntoBuilding (couple, newBuilding);

		// Add neighbours 
		p1.FullRandom ();
		p2.FullRandom ();
		CharacterCouple otherCouple = coupleMaker.GetCouple (p1, p2);
		otherCouple.character1.outerTypeNumber = 0;
		updater.MakePartners (otherCouple.character1, otherCouple.character2, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);

		// Add family to a house.
		newBuilding = GameWorld.GameState.AddBuildingToKittyville (13, 13, new Vector2 (1, 1), BuildingType.House, "#house001", true);
		GameWorld.GameState.MoveCoupleIntoBuilding (otherCouple, newBuilding);

		GameWorld.GameState.otherCharacter = otherCouple.character1;
		// Make them acquaintances.
		updater.MakeAcquaintances (GameWorld.GameState, couple.character1, otherCouple.character1, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);

		ScheduleActivity activity;
		activity = otherCouple.character1.schedule.Today.GetScheduleActivityForHour (GameWorld.GameTime.CurrentHour);
		activity.activityKey = "#activityName02";
		activity.associatedKey = couple.character1.Personality.hobbies [0];
		activity.scheduleType = ScheduleActivityType.Interest;

		activity = couple.character1.schedule.Today.GetScheduleActivityForHour (GameWorld.GameTime.CurrentHour);
		activity.activityKey = "#activityName02";
		activity.associatedKey = couple.character1.Personality.hobbies [0];
		activity.scheduleType = ScheduleActivityType.Interest;

		Debug.Log ("key: " + activity.associatedKey);

		// Give enough strikes to require a reset.
		CharacterRelationship playerToFriend = otherCouple.character1.Relationships.GetRelationshipWithCharacter (couple.character1.GetCharacterID ());
		// The strike is set on the same relationship that "Reset Strikes" reads, the other
		// character toward the client, so that node plays its reset animation.
		playerToFriend.strike = 2;

		CharacterRelationship friendToPlayer = couple.character2.Relationships.GetRelationshipWithCharacter (couple.character1.GetCharacterID ());
		couple.character2.Relationships.SetLoveScore (20);

		GameWorld.GameState.AddBuildingToKittyville (5, 5, Vector2.one, BuildingType.PlaceOfInterest, "#location004", true);

		GameDebug.SetMiniGameDifficulty ();
	}
}
