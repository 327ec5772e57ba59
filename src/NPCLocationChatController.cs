/*
 * Chooses one NPC panic conversation from its child controllers and forwards Populate, StartStory
 * and RevealScene to it. The story is taken from a queue kept in game state. When the queue is
 * empty it is refilled with each non-dilemma story once plus dilemma copies at a set ratio, then
 * shuffled. Child controllers hand unhandled nodes to this class, where gift nodes roll a
 * location-based gift, reveal it and update achievements. When the chosen story ends, the player's
 * NPC chat event is removed and the scene returns to Kittyville.
 */
using UnityEngine;

public class NPCLocationChatController : LocationConversationController {

	public string panicScenarioToTest = "photofit";
	public float dilemmasPerPanicScenario = 2f;
	public string dilemmaStoryName = "npc dilemma - template";

	GiftUnlock giftUnlock;
	NPCPanicConversationController currentController;

	public override void Init ()
	{
		// ChoosePanicConversation runs before base.Init, so storyName already holds the chosen
		// story when the base initialises.
		ChoosePanicConversation ();
		base.Init ();

		if (currentController != null) {
			currentController.Init ();
			// The child's story end is routed to this class's OnStoryEnded.
			currentController.onStoryEnded += OnCurrentControllerStoryEnded;

			// The gift unlock object is found or loaded only for controllers that allow the player
			// to earn a gift.
			if (currentController.playerCanEarnGift) {
				giftUnlock = GetComponentInChildren<GiftUnlock> ();
				if (giftUnlock == null) {
					GameObject giftUnlockObject = LoadDynamicSceneObject ("Gift Unlock");
					if (giftUnlockObject != null) {
						giftUnlock = giftUnlockObject.GetComponent<GiftUnlock> ();
					} else {
						Debug.LogError ("Failed to load gift unlock.");
					}
				}
				if (giftUnlock != null) {
					SceneToolbox.SetActive (giftUnlock.gameObject, false);
					giftUnlock.onComplete = OnGiftUnlockComplete;
				}
			}
		}
	}

	public override void Populate ()
	{
		// Populate, StartStory and RevealScene go straight to the chosen child controller.
		currentController.Populate ();
	}

	public override void StartStory ()
	{
		currentController.StartStory ();
	}

	public override void RevealScene ()
	{
		currentController.RevealScene ();
	}

	void OnCurrentControllerStoryEnded (StoryContext context)
	{
		OnStoryEnded (context);
	}

	protected override void OnStoryEnded (StoryContext context)
	{
		base.OnStoryEnded (context);

		// Remove the planned activity involved in the conversation.
		PlayerEvent playerEvent;
		for (int i = 0; i < GameWorld.GameState.gameSimulation.playerEventList.size; ++i) {
			playerEvent = GameWorld.GameState.gameSimulation.playerEventList [i];
			if (playerEvent.eventType == PlayerEventType.NPCLocationChat) {
				if (playerEvent.clientCharacterID == GameWorld.GameState.client.GetCharacterID ()) {
					// Removes only the first NPC chat event belonging to the current client.
					GameWorld.GameState.gameSimulation.playerEventList.RemoveAt (i);
					break;
				}
			}
		}

		Top.Instance.innerFlow = -1;
		Top.Instance.ChangeScene ("Kittyville", true);
	}

	void ChoosePanicConversation ()
	{
		if (currentController == null) {
			NPCPanicConversationController[] components = GetComponentsInChildren<NPCPanicConversationController> (false);
			if (components.Length > 0) {

				// The queue lives in game state, so successive chats draw from it until it is
				// empty and is refilled.
				BetterList<string> panicScenarios = GameWorld.GameState.potentialNPCPanicScenario;

				if (panicScenarios.Count == 0) {
					for (int i = 0; i < components.Length; ++i) {
						if (string.IsNullOrEmpty (components [i].storyName) == false) {
							if (ToolBox.StringCompare (components [i].storyName, dilemmaStoryName) == false) {
								panicScenarios.Add (components [i].storyName);
							}
						}
					}

					// For example, with 3 stories and a ratio of 2, this adds 6 dilemma entries,
					// making a queue of 9.
					int numDilemmas = Mathf.RoundToInt (panicScenarios.Count * dilemmasPerPanicScenario);
					for (int i = 0; i < numDilemmas; ++i) {
						panicScenarios.Add (dilemmaStoryName);
					}

					ToolBox.Shuffle (panicScenarios);
				}
				// The chosen story is taken from the front of the queue and removed from it.
				storyName = panicScenarios [0];
				panicScenarios.RemoveAt (0);

				// If several components share the story name, the last match wins.
				for (int i = 0; i < components.Length; ++i) {
					if (ToolBox.StringCompare (components [i].storyName, storyName)) {
						currentController = components [i];
					}
				}
			}
		}
	}

	public void ControllerPrototypeNodeHandler (StoryContext context, FullSerializer.fsData nodeData, FullSerializer.fsData inputData)
	{
		string nodeName = nodeData.AsDictionary ["data"].GetDictionaryString ("node name");
		currentStoryContext = context;
		currentNodeData = nodeData;
		if (ToolBox.StringCompare (nodeName, "Choose Gift")) {
			string giftKey = SelectGiftToUnlock ();
			// The gift key is written as output even when it is empty; an empty key takes the
			// "noGift" output.
			StoryVariableHelper.MakeNodeOutputVariable (nodeData, "giftKey", StoryVariableHelper.stringString, new FullSerializer.fsData (giftKey));
			if (string.IsNullOrEmpty (giftKey)) {
				context.GoToNamedOutput (nodeData, "noGift");
			} else {
				context.GoToNamedOutput (nodeData, "gift");
			}
		} else if (ToolBox.StringCompare (nodeName, "Reveal Gift")) {
			// The key comes from the node input. The story waits for the GiftUnlock onComplete
			// callback wired in Init, which calls OnGiftUnlockComplete.
			string giftKey = inputData.AsDictionary ["giftKey"].AsString;
			giftUnlock.Populate (giftKey);
			GameWorld.GameState.player.gifts.AddGift (giftKey);

			// The gift is added before the achievement check, so the count there includes it.
			CheckGiftAchievements (giftKey);

			print (GameText.GetString (giftKey));
		} else {
			// Any other node name opens the choose-output UI labelled "Prototype".
			conversationHandler.chooseStoryOutput.Setup ("Prototype", nodeName, context, nodeData);
		}
	}

	public bool SupportsCatBonus ()
	{
		// The controller is cast to object before the type test. Controllers that are not moral
		// dilemmas always support the bonus.
		if((object)currentController is MoralDilemmaController) {
			MoralDilemmaController controller = (object)currentController as MoralDilemmaController;
			return controller.SupportsCatBonus();
		}

		return true;
	}

	string SelectGiftToUnlock ()
	{
		// Without a gift shop, an empty key is returned, which leads to "noGift".
		if (GameWorld.GameState.player.progression.hasGiftShop == false) {
			return string.Empty;
		}

		ScheduleActivity activity = GameWorld.GameState.client.schedule.Today.GetScheduleActivityForHour (GameWorld.GameTime.CurrentHour);
		string locationKey = activity.location;

		SpreadsheetTable gift = SpreadsheetDatabase.Instance.GetTable ("gifts");
		int locationColumn = gift.GetColumnIndexByName ("Location");
		int rarityColumn = gift.GetColumnIndexByName ("Rarity");

		BetterList<int> validLocations = new BetterList<int> ();
		// Collects the rows whose Location matches the location of the client's current-hour
		// activity.
		for (int i = 1/*skip header*/; i < gift.arrayData.Length; ++i) {
			if (ToolBox.StringCompare (gift.arrayData [i] [locationColumn], locationKey)) {
				validLocations.Add (i);
			}
		}
		int rarityScore = Probabilities.POIRareGiftChance ();
		int uncommonScore = Probabilities.POIUncommonGiftChance ();
		int commonScore = Probabilities.POICommonGiftChance ();

		// Modify probability of rarity here.
		int levelModifier;
		// Above level 1, each chance rises by the success level minus one; for example, level 3
		// adds 2 to each.
		if (GameWorld.GameState.client.Occupation.successLevel > 1) {
			levelModifier = GameWorld.GameState.client.Occupation.successLevel - 1;
			rarityScore += levelModifier;
			uncommonScore += levelModifier;
			commonScore += levelModifier;
		}

		int roll, rarity = 0;
		// The roll is 0 to 99 against cumulative bands. With chances of 5, 20 and 50, a roll of 3
		// gives rarity 3, 15 gives 2 and 60 gives 1. A roll of 80 gives 0, which means no gift.
		roll = UnityEngine.Random.Range (0, 100);
		if (roll < rarityScore) {
			rarity = 3;
		} else if (roll < rarityScore + uncommonScore) {
			rarity = 2;
		} else if (roll < rarityScore + uncommonScore + commonScore) {
			rarity = 1;
		}
		// Else - no gifts found for this location
		if (rarity > 0) {
			// Returns the key in column 0 of a random matching row, preferring gifts the player
			// does not own yet.
			BetterList<int> candidates = new BetterList<int> ();
			BetterList<int> unowned = new BetterList<int> ();
			for (int i = 0; i < validLocations.Count; ++i) {
				int row = validLocations [i];
				int gemRarity = int.Parse (gift.arrayData [row] [rarityColumn]);
				if (gemRarity == rarity) {
					candidates.Add (row);
					if (GameWorld.GameState.player.gifts.ownedGiftsDict.ContainsKey (gift.arrayData [row] [0]) == false) {
						unowned.Add (row);
					}
				}
			}
			// Unowned gifts of the rolled rarity are preferred; if all are owned, any gift of that
			// rarity can be picked.
			if (unowned.Count > 0) {
				candidates = unowned;
			}
			if (candidates.Count > 0) {
				// Column 0 holds the gift key.
				return gift.arrayData [candidates [UnityEngine.Random.Range (0, candidates.Count)]] [0];
			}

			// Couldn't find a gift with the required rarity?
			Debug.LogWarning (string.Format ("Failed to find a gift for the criteria (location - {0}, rarity - {1}", GameText.GetString (locationKey), rarity));
		}
		return string.Empty;
	}

	void OnGiftUnlockComplete ()
	{
		currentStoryContext.GoToDefaultOutput (currentNodeData);
	}

	/// <summary>
	/// Counts owned gifts across the whole sheet that share the new gift's rarity. Rarity 2 maps to
	/// the second achievement, 3 to the third and any other value to the first. The achievement is
	/// unlocked once the count reaches its target, and otherwise its progress is updated.
	/// </summary>
	void CheckGiftAchievements (string giftKey)
	{
		SpreadsheetTable giftSheet = SpreadsheetDatabase.Instance.GetTable ("gifts");
		int columnIndex = giftSheet.GetColumnIndexByName ("Rarity");
		SpreadsheetTableRow giftRow = giftSheet.GetRowByKey (giftKey);
		int giftRarity = int.Parse (giftRow.GetValueFromColumnIndex(columnIndex));

		int countOfRarity = 0;
		int rarity;
		for (int i = 1; i < giftSheet.arrayData.Length; ++i) {
			rarity = int.Parse (giftSheet.arrayData [i] [columnIndex]);
			if (rarity == giftRarity) {
				if (GameWorld.GameState.player.gifts.ownedGiftsDict.ContainsKey (giftSheet.arrayData [i] [0])) {
					countOfRarity++;
				}
			}
		}

		string achievementKey = "#achievement01";
		if (giftRarity == 2) {
			achievementKey = "#achievement02";
		} else if (giftRarity == 3) {
			achievementKey = "#achievement03";
		}
		int target = GameWorld.GameState.player.achievements.GetAchievementTarget (achievementKey);
		if (countOfRarity >= target) {
			GameWorld.GameState.player.achievements.UnlockAchievement (achievementKey);
		} else {
			GameWorld.GameState.player.achievements.UpdateAchievementProgress (achievementKey, countOfRarity, target);
		}
	}

	/// <summary>
	/// Creates a married client couple in a house with a love score of 20. It adds a place of
	/// interest at the debug location key and sets the client's current-hour activity there, so
	/// SelectGiftToUnlock has a location to match.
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
		Building newBuilding = GameWorld.GameState.AddBuildingToKittyville (3, 5, new Vector2 (1, 1), BuildingType.House, "#house001", true);
		GameWorld.GameState.MoveCoupleIntoBuilding (couple, newBuilding);

		// Give them love!
		couple.character2.Relationships.SetLoveScore (20);

		string newLocationKey = GameDebug.locationKey;
		GameWorld.GameState.AddBuildingToKittyville (5, 5, Vector2.one, BuildingType.PlaceOfInterest, newLocationKey, true);

		ScheduleActivity activity = GameWorld.GameState.client.schedule.Today.GetScheduleActivityForHour (GameWorld.GameTime.CurrentHour);
		activity.location = newLocationKey;

		GameDebug.SetMiniGameDifficulty ();
	}
}
