using DarkTonic.MasterAudio;
using System;
using TMPro;
using UnityEngine;

/// <summary>
/// Confirms removal of GameState.currentBuilding or, if that is null, currentObstacle, and lists
/// what the removal cancels.
/// </summary>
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

	private uint demolishCost;

	private uint refundCoins;

	public void Populate()
	{
		Show();
		Top.Instance.kittyPauseButton.Show();
		// The pool templates stay inactive in the layout; clones are placed under the same parent.
		ObjectPool.InitPool(plannedEventPrefab);
		ObjectPool.InitPool(workersPrefab);
		ObjectPool.InitPool(friendsPrefab);
		SceneToolbox.SetActive(plannedEventPrefab, false);
		SceneToolbox.SetActive(workersPrefab, false);
		SceneToolbox.SetActive(friendsPrefab, false);
		// Both amounts are cleared so a previous opening cannot leak into this one.
		demolishCost = 0u;
		refundCoins = 0u;
		if (GameWorld.GameState.currentBuilding != null)
		{
			headerText.text = GameText.GetString("#demolishBuildingHeader");
			PopulateEvents();
			PopulateWorkers();
			PopulateFriends();
			uint price = PriceHelper.GetPrice(GameWorld.GameState.currentBuilding.spreadsheetKey + PriceHelper.COST_SUFFIX_STR);
			// Buildings refund half the build price, integer division, so a price of 101 refunds
			// 50.
			refundCoins = price / 2u;
		}
		else if (GameWorld.GameState.currentObstacle != null)
		{
			headerText.text = GameText.GetString("#demolishObstacleHeader");
			SceneToolbox.SetActive(eventsParent, false);
			SceneToolbox.SetActive(workParent, false);
			SceneToolbox.SetActive(friendsParent, false);
			demolishCost = PriceHelper.GetPrice("#cost_demolish_obstacle");
		}
		// Nonzero cost shows the cost panel; otherwise the refund panel, even when the refund is
		// 0.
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
		ObjectPool.ResetPool(plannedEventPrefab);
		BetterList<PlannedEvent> betterList = new BetterList<PlannedEvent>();
		for (int i = 0; i < GameWorld.GameState.plannedEvents.size; i++)
		{
			PlannedEvent plannedEvent = GameWorld.GameState.plannedEvents[i];
			// Only events held at this building's town key are listed.
			if (plannedEvent.locationKey == GameWorld.GameState.currentBuilding.townKey)
			{
				betterList.Add(plannedEvent);
			}
		}
		SceneToolbox.SetActive(eventsParent, betterList.size > 0);
		for (int j = 0; j < betterList.size; j++)
		{
			GameObject obj = ObjectPool.Instantiate(plannedEventPrefab, plannedEventPrefab.transform.parent);
			UIPlannedEvent component = obj.GetComponent<UIPlannedEvent>();
			PlannedEvent plannedEvent2 = betterList[j];
			string text = string.Empty;
			switch (plannedEvent2.eventType)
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
			text = text.Replace("@characterName", GameWorld.GameState.GetCharacterByID(plannedEvent2.clientCharacterID).firstName);
			Character characterByID = GameWorld.GameState.GetCharacterByID(plannedEvent2.otherCharacterID);
			// The second portrait is shown only when the event has a resolvable other character.
			if (characterByID != null)
			{
				text = text.Replace("@otherCharacterName", characterByID.firstName);
				component.characterPic2.Populate(plannedEvent2.otherCharacterID);
				SceneToolbox.SetActive(component.characterPic2.gameObject, true);
			}
			else
			{
				SceneToolbox.SetActive(component.characterPic2.gameObject, false);
			}
			component.text.text = text;
			component.characterPic1.Populate(plannedEvent2.clientCharacterID);
		}
	}

	private void PopulateWorkers()
	{
		ObjectPool.ResetPool(workersPrefab);
		BetterList<Character> betterList = new BetterList<Character>();
		BetterList<CharacterCouple> couples = GameWorld.GameState.couples;
		for (int i = 0; i < couples.size; i++)
		{
			// Both partners of each couple are checked; only couples are scanned for workers.
			if (couples[i].character1.Occupation.locationType == OccupationLocationType.Fixed && ToolBox.StringCompare(couples[i].character1.Occupation.location, GameWorld.GameState.currentBuilding.townKey))
			{
				betterList.Add(couples[i].character1);
			}
			if (couples[i].character2.Occupation.locationType == OccupationLocationType.Fixed && ToolBox.StringCompare(couples[i].character2.Occupation.location, GameWorld.GameState.currentBuilding.townKey))
			{
				betterList.Add(couples[i].character2);
			}
		}
		SceneToolbox.SetActive(workParent, betterList.size > 0);
		for (int j = 0; j < betterList.size; j++)
		{
			Character character = betterList[j];
			GameObject obj = ObjectPool.Instantiate(workersPrefab, workersPrefab.transform.parent);
			UIPlannedEvent component = obj.GetComponent<UIPlannedEvent>();
			component.text.text = character.GetDisplayName();
			component.characterPic1.Populate(character.GetCharacterID());
		}
	}

	private void PopulateFriends()
	{
		ObjectPool.ResetPool(friendsPrefab);
		BetterList<PlannedActivity> listOfPlannedActivitiesThatHaveNoLocation = ActivityHelper.GetListOfPlannedActivitiesThatHaveNoLocation(GameWorld.GameState.currentBuilding.townKey);
		// Walks backward so RemoveAt does not skip the next entry. Activities already covered by a
		// MakeFriends event are dropped, so they are not listed twice.
		for (int num = listOfPlannedActivitiesThatHaveNoLocation.size - 1; num >= 0; num--)
		{
			for (int i = 0; i < GameWorld.GameState.plannedEvents.size; i++)
			{
				PlannedEvent plannedEvent = GameWorld.GameState.plannedEvents[i];
				if (plannedEvent.eventType == PlannedEventType.MakeFriends && plannedEvent.clientCharacterID == listOfPlannedActivitiesThatHaveNoLocation[num].clientCharacterID && plannedEvent.otherCharacterID == listOfPlannedActivitiesThatHaveNoLocation[num].otherCharacterID)
				{
					listOfPlannedActivitiesThatHaveNoLocation.RemoveAt(num);
					break;
				}
			}
		}
		SceneToolbox.SetActive(friendsParent, listOfPlannedActivitiesThatHaveNoLocation.size > 0);
		for (int j = 0; j < listOfPlannedActivitiesThatHaveNoLocation.size; j++)
		{
			GameObject obj = ObjectPool.Instantiate(friendsPrefab, friendsPrefab.transform.parent);
			UIPlannedEvent component = obj.GetComponent<UIPlannedEvent>();
			Character characterByID = GameWorld.GameState.GetCharacterByID(listOfPlannedActivitiesThatHaveNoLocation[j].clientCharacterID);
			Character characterByID2 = GameWorld.GameState.GetCharacterByID(listOfPlannedActivitiesThatHaveNoLocation[j].otherCharacterID);
			string text = (listOfPlannedActivitiesThatHaveNoLocation[j].activityType != ScheduleActivityType.Interest) ? ActivityHelper.GetActivityString(listOfPlannedActivitiesThatHaveNoLocation[j].activityKey, true) : InterestOccupationHelper.GetActiveInterestString(listOfPlannedActivitiesThatHaveNoLocation[j].associatedKey, true);
			string text2 = GameText.Hardcoded(string.Format("{0} and {1} will stop {2}", characterByID.firstName, characterByID2.firstName, text));
			component.text.text = text2;
			component.characterPic1.Populate(listOfPlannedActivitiesThatHaveNoLocation[j].clientCharacterID);
			component.characterPic2.Populate(listOfPlannedActivitiesThatHaveNoLocation[j].otherCharacterID);
		}
	}

	public void CancelButtonClicked()
	{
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
		// Obstacles charge a purchase; failing it leaves everything unchanged.
		if (demolishCost > 0)
		{
			if (Top.Instance.TryToMakePurchase(demolishCost))
			{
				flag = true;
			}
		}
		else
		{
			// Refunds are paid before removal, so the coin update happens even if nothing follows.
			if (refundCoins > 0)
			{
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
			// Both selections are cleared so the next screen opens with neither still set.
			GameWorld.GameState.currentBuilding = null;
			GameWorld.GameState.currentObstacle = null;
			SceneRoot.Flow(KittyvilleSceneFlow.Kittyville);
		}
	}
}
