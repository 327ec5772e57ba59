/*
 * Shows a confirmation screen before removing the building or obstacle currently selected in
 * GameWorld.GameState. Populate checks currentBuilding first, then currentObstacle. For a building
 * it lists the planned events, fixed-location workers and planned activities tied to that
 * building, and it sets a refund of half the building's price. For an obstacle it hides those
 * lists and sets a demolition cost. The two private amounts carry the result from Populate to
 * ConfirmButtonClicked, so Populate must run before the player can confirm. Confirming charges the
 * cost or pays the refund, removes the object, clears both selections and returns to the town
 * flow.
 */
using DarkTonic.MasterAudio;
using System;
using TMPro;
using UnityEngine;

public class DemolishBuildingScreen : KittyvilleScreenBase
{
	public TextMeshProUGUI headerText;

	public GameObject eventsParent;

	public GameObject workParent;

	public GameObject friendsParent;

	public GameObject plannedEventPrefab;

	public GameObject workersPrefab;

	public GameObject friendsPrefab;

	public GameObject coinRefundParentGO;

	public GameObject demolishCostParentGO;

	public TextMeshProUGUI demolishCostText;

	public TextMeshProUGUI coinRefundText;

	/// <summary>
	/// Set only on the obstacle path, to the "#cost_demolish_obstacle" price. When it is above
	/// zero, the screen shows a cost and confirming tries a purchase instead of paying a refund.
	/// </summary>
	private uint demolishCost;

	/// <summary>
	/// Half the building's price, using integer division: a price of 151 gives a refund of 75.
	/// </summary>
	private uint refundCoins;

	public void Populate()
	{
		Show();
		Top.Instance.kittyPauseButton.Show();
		// The three prefabs act as templates. The Populate* methods create their copies under the
		// template's own parent, and the templates themselves are hidden right after.
		ObjectPool.InitPool(plannedEventPrefab);
		ObjectPool.InitPool(workersPrefab);
		ObjectPool.InitPool(friendsPrefab);
		SceneToolbox.SetActive(plannedEventPrefab, false);
		SceneToolbox.SetActive(workersPrefab, false);
		SceneToolbox.SetActive(friendsPrefab, false);
		// Both amounts are reset on every opening, so a value from an earlier building or obstacle
		// can't leak into this one.
		demolishCost = 0u;
		refundCoins = 0u;
		// If both a building and an obstacle are selected, the building path wins.
		if (GameWorld.GameState.currentBuilding != null)
		{
			headerText.text = GameText.GetString("#demolishBuildingHeader");
			PopulateEvents();
			PopulateWorkers();
			PopulateFriends();
			uint price = PriceHelper.GetPrice(GameWorld.GameState.currentBuilding.spreadsheetKey + PriceHelper.COST_SUFFIX_STR);
			refundCoins = price / 2u;
		}
		else if (GameWorld.GameState.currentObstacle != null)
		{
			headerText.text = GameText.GetString("#demolishObstacleHeader");
			// Obstacles have no events, workers or activities, so all three sections are hidden.
			SceneToolbox.SetActive(eventsParent, false);
			SceneToolbox.SetActive(workParent, false);
			SceneToolbox.SetActive(friendsParent, false);
			demolishCost = PriceHelper.GetPrice("#cost_demolish_obstacle");
		}
		// A cost above zero shows the cost panel. Otherwise the refund panel is shown, even when
		// the refund is 0.
		if (demolishCost > 0u)
		{
			SceneToolbox.SetActive(coinRefundParentGO, false);
			SceneToolbox.SetActive(demolishCostParentGO, true);
			demolishCostText.text = demolishCost.ToString();
		}
		else
		{
			SceneToolbox.SetActive(coinRefundParentGO, true);
			SceneToolbox.SetActive(demolishCostParentGO, false);
			coinRefundText.text = GameText.Hardcoded(string.Format("You will receive {0} coins for demolishing this building", refundCoins));
		}
	}

	private void PopulateEvents()
	{
		// The pool is reset before any entry for the current building is created.
		ObjectPool.ResetPool(plannedEventPrefab);
		BetterList<PlannedEvent> eventsAtBuilding = new BetterList<PlannedEvent>();
		// An event belongs to this building when its locationKey equals the building's townKey,
		// compared with ordinal ==.
		for (int i = 0; i < GameWorld.GameState.plannedEvents.size; i++)
		{
			PlannedEvent plannedEvent = GameWorld.GameState.plannedEvents[i];
			if (plannedEvent.locationKey == GameWorld.GameState.currentBuilding.townKey)
			{
				eventsAtBuilding.Add(plannedEvent);
			}
		}
		// The events section is shown only when at least one event matched.
		SceneToolbox.SetActive(eventsParent, eventsAtBuilding.size > 0);
		for (int j = 0; j < eventsAtBuilding.size; j++)
		{
			GameObject entryObject = ObjectPool.Instantiate(plannedEventPrefab, plannedEventPrefab.transform.parent);
			UIPlannedEvent entry = entryObject.GetComponent<UIPlannedEvent>();
			PlannedEvent shownEvent = eventsAtBuilding[j];
			// An event type not listed in the switch keeps the empty string, so the placeholder
			// replacements below change nothing.
			string text = string.Empty;
			switch (shownEvent.eventType)
			{
			case PlannedEventType.RelationshipUp:
				text = GameText.GetString("#demolishBuildingRelationshipUp");
				break;
			case PlannedEventType.RelationshipDown:
				text = GameText.GetString("#demolishBuildingRelationshipDown");
				break;
			case PlannedEventType.Salon:
				text = GameText.GetString("#demolishBuildingSalonEvent");
				break;
			case PlannedEventType.MakeFriends:
				text = GameText.GetString("#demolishBuildingBecomeFriends");
				break;
			case PlannedEventType.JobInterview:
				text = GameText.GetString("#demolishBuildingJobInterview");
				break;
			}
			// The client's lookup result is used directly. The other character may be missing, and
			// in that case the second picture is hidden.
			text = text.Replace("@characterName", GameWorld.GameState.GetCharacterByID(shownEvent.clientCharacterID).firstName);
			Character otherCharacter = GameWorld.GameState.GetCharacterByID(shownEvent.otherCharacterID);
			if (otherCharacter != null)
			{
				text = text.Replace("@otherCharacterName", otherCharacter.firstName);
				entry.characterPic2.Populate(shownEvent.otherCharacterID);
				SceneToolbox.SetActive(entry.characterPic2.gameObject, true);
			}
			else
			{
				SceneToolbox.SetActive(entry.characterPic2.gameObject, false);
			}
			entry.text.text = text;
			entry.characterPic1.Populate(shownEvent.clientCharacterID);
		}
	}

	private void PopulateWorkers()
	{
		ObjectPool.ResetPool(workersPrefab);
		BetterList<Character> workers = new BetterList<Character>();
		BetterList<CharacterCouple> couples = GameWorld.GameState.couples;
		for (int i = 0; i < couples.size; i++)
		{
			// Only occupations with a Fixed location type count. Both members of each couple are
			// checked against the building's townKey.
			if (couples[i].character1.Occupation.locationType == OccupationLocationType.Fixed && ToolBox.StringCompare(couples[i].character1.Occupation.location, GameWorld.GameState.currentBuilding.townKey))
			{
				workers.Add(couples[i].character1);
			}
			if (couples[i].character2.Occupation.locationType == OccupationLocationType.Fixed && ToolBox.StringCompare(couples[i].character2.Occupation.location, GameWorld.GameState.currentBuilding.townKey))
			{
				workers.Add(couples[i].character2);
			}
		}
		// The workers section is shown only when at least one worker was found.
		SceneToolbox.SetActive(workParent, workers.size > 0);
		for (int j = 0; j < workers.size; j++)
		{
			Character character = workers[j];
			GameObject entryObject = ObjectPool.Instantiate(workersPrefab, workersPrefab.transform.parent);
			UIPlannedEvent entry = entryObject.GetComponent<UIPlannedEvent>();
			entry.text.text = character.GetDisplayName();
			entry.characterPic1.Populate(character.GetCharacterID());
		}
	}

	private void PopulateFriends()
	{
		ObjectPool.ResetPool(friendsPrefab);
		// The activities come from ActivityHelper, keyed by this building's townKey.
		BetterList<PlannedActivity> listOfPlannedActivitiesThatHaveNoLocation = ActivityHelper.GetListOfPlannedActivitiesThatHaveNoLocation(GameWorld.GameState.currentBuilding.townKey);
		// The loop walks backwards so that RemoveAt doesn't shift the indices still to be visited.
		// An activity is dropped when a MakeFriends planned event has the same client and other
		// character IDs.
		for (int activityIndex = listOfPlannedActivitiesThatHaveNoLocation.size - 1; activityIndex >= 0; activityIndex--)
		{
			for (int i = 0; i < GameWorld.GameState.plannedEvents.size; i++)
			{
				PlannedEvent plannedEvent = GameWorld.GameState.plannedEvents[i];
				if (plannedEvent.eventType == PlannedEventType.MakeFriends && plannedEvent.clientCharacterID == listOfPlannedActivitiesThatHaveNoLocation[activityIndex].clientCharacterID && plannedEvent.otherCharacterID == listOfPlannedActivitiesThatHaveNoLocation[activityIndex].otherCharacterID)
				{
					listOfPlannedActivitiesThatHaveNoLocation.RemoveAt(activityIndex);
					// The activity at this index is gone, so the search for it stops here.
					break;
				}
			}
		}
		SceneToolbox.SetActive(friendsParent, listOfPlannedActivitiesThatHaveNoLocation.size > 0);
		for (int j = 0; j < listOfPlannedActivitiesThatHaveNoLocation.size; j++)
		{
			GameObject entryObject = ObjectPool.Instantiate(friendsPrefab, friendsPrefab.transform.parent);
			UIPlannedEvent entry = entryObject.GetComponent<UIPlannedEvent>();
			Character client = GameWorld.GameState.GetCharacterByID(listOfPlannedActivitiesThatHaveNoLocation[j].clientCharacterID);
			Character otherCharacter = GameWorld.GameState.GetCharacterByID(listOfPlannedActivitiesThatHaveNoLocation[j].otherCharacterID);
			// Interest activities take their text from associatedKey through
			// InterestOccupationHelper. Every other type uses activityKey through ActivityHelper.
			string activityText = (listOfPlannedActivitiesThatHaveNoLocation[j].activityType != ScheduleActivityType.Interest) ? ActivityHelper.GetActivityString(listOfPlannedActivitiesThatHaveNoLocation[j].activityKey, true) : InterestOccupationHelper.GetActiveInterestString(listOfPlannedActivitiesThatHaveNoLocation[j].associatedKey, true);
			string stopMessage = GameText.Hardcoded(string.Format("{0} and {1} will stop {2}", client.firstName, otherCharacter.firstName, activityText));
			entry.text.text = stopMessage;
			entry.characterPic1.Populate(listOfPlannedActivitiesThatHaveNoLocation[j].clientCharacterID);
			entry.characterPic2.Populate(listOfPlannedActivitiesThatHaveNoLocation[j].otherCharacterID);
		}
	}

	public void CancelButtonClicked()
	{
		// The flow moves back first. Then, for a building, its indicator is reopened on the town
		// map.
		SceneRoot.MoveFlowBack();
		KittyvilleBuilder kittyvilleBuilder = SceneRoot.kittyvilleBuilder;
		if (GameWorld.GameState.currentBuilding != null)
		{
			SceneRoot.kittyvilleController.OpenBuildingIndicator(kittyvilleBuilder.FindKittyvilleBuildingForBuilding(GameWorld.GameState.currentBuilding));
		}
	}

	public void ConfirmButtonClicked()
	{
		bool flag = false;
		// When a cost applies, the object is removed only if TryToMakePurchase succeeds. If it
		// fails, nothing changes and the screen stays open.
		if (demolishCost > 0)
		{
			if (Top.Instance.TryToMakePurchase(demolishCost))
			{
				flag = true;
			}
		}
		else
		{
			if (refundCoins > 0)
			{
				// The refund is cast to int for AddCoins. The coin display is then refreshed.
				GameWorld.GameState.AddCoins((int)refundCoins, true);
				Top.Instance.UpdateCoins(true);
			}
			flag = true;
		}
		if (flag)
		{
			KittyvilleBuilder kittyvilleBuilder = SceneRoot.kittyvilleBuilder;
			if (GameWorld.GameState.currentBuilding != null)
			{
				kittyvilleBuilder.RemoveBuilding(kittyvilleBuilder.FindKittyvilleBuildingForBuilding(GameWorld.GameState.currentBuilding), true, true);
				MasterAudio.PlaySoundAndForget("map_demolish_building", 1f, null, 0f, null);
			}
			else if (GameWorld.GameState.currentObstacle != null)
			{
				GameWorld.GameState.map.RemoveObstacle(GameWorld.GameState.currentObstacle);
			}
			// Both selections are cleared on either path, so the next screen starts with nothing
			// selected.
			GameWorld.GameState.currentBuilding = null;
			GameWorld.GameState.currentObstacle = null;
			SceneRoot.Flow(KittyvilleSceneFlow.Kittyville);
		}
	}
}
