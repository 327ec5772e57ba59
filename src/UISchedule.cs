using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UISchedule : MonoBehaviour
{
	#region Events
	public Action<int> onScheduleSlotClicked;
	#endregion

	#region Vars
	public UIScheduleItem itemPrefab;
	public SpriteCollection buildingUISpriteCollection;
	public ScrollRect scrollRect;
	public UIScheduleSlot[] slots;

	private VerticalLayoutGroup itemLayoutGroup;
	private BetterList<UIScheduleItem> items = new BetterList<UIScheduleItem>();
	/// <summary>
	/// float.MinValue means no pending scroll; any value of zero or more is applied once on the
	/// next enable.
	/// </summary>
	private float pendingViewVerticalPosition = float.MinValue;
	private bool canSelectSlots = false;

	public Color itemHighlightColor = Color.green;
	public Color itemRegularColor = Color.magenta;
	public Color itemLockedColor = Color.red;
	public Color itemAvailableColor = Color.yellow;
	public Color slotEmptyColor = Color.blue;

	private int currentHourHighlighted = -1;
	private int planningDuration = 1;
	/// <summary>
	/// One flag per hour of the day; true means the hour may be picked when planning.
	/// </summary>
	private bool[] slotAvailableArray = new bool[24];
	private Coroutine slotHighlightedCoroutine;
	#endregion

	#region Populate
	/// <summary>
	/// Rebuilds all schedule items from the day; slotAvailableArray is reset to all true each call,
	/// so availability never carries over between days.
	/// </summary>
	public void Populate(Character character, ScheduleDay scheduleDay, bool canSelectSlots, bool resetPosition, int planningDuration)
	{
		this.canSelectSlots = canSelectSlots;
		this.planningDuration = planningDuration;

		SceneToolbox.SetActive(itemPrefab.gameObject, false);
		// Returns earlier items to the pool before rebuilding; items is cleared to match.
		ObjectPool.ResetPool(itemPrefab.gameObject);

		items.Clear();

		itemLayoutGroup = scrollRect.content.GetComponent<VerticalLayoutGroup>();
		// Forces layout now so the slot offsets read later for item positioning are current.
		LayoutRebuilder.ForceRebuildLayoutImmediate(itemLayoutGroup.GetComponent<RectTransform>());

		//Pre-Populate times
		for (var i = 0; i < 24; i++) 
		{
			slots[i].timeText.text = string.Format("{0:00}:00", i);
		}

		//Setup Base Slots (before scheduled) All slots as available
		for (var i = 0; i < 24; i++)
		{
			slotAvailableArray[i] = true;
		}

		// With no day, every slot stays available and UpdateSlots and the scroll reset are
		// skipped.
		if (scheduleDay == null)
		{
			return;
		}

		//Populate Activity Items
		for (var i = 0; i < 24; i++)
		{
			ScheduleActivity activity = scheduleDay.GetScheduleActivityForHour(i);
			if (activity != null)
			{
				Sprite iconSprite = null;

				if (activity.otherCharacterIDs.size > 0)
				{
					int otherCharacterID = activity.otherCharacterIDs[0];
					// Shared activities show the other party; if this character is listed first,
					// the owner is shown instead.
					if (otherCharacterID == character.GetCharacterID())
					{
						otherCharacterID = activity.eventOwnerID;
					}

					iconSprite = CharacterPictureMaker.GetCharacterUIPortrait(otherCharacterID);
				}
				else
				{
					SpreadsheetTable placesTable = SpreadsheetDatabase.Instance.GetTable("places");
					string locationKey = activity.location;
					string locationKeyAsSpritePath = placesTable.GetValue(locationKey, "Sprite");

					// Home activities resolve to the character's own house sprite, which only the
					// Kittyville scene can supply.
					if (activity.IsLocationAtHome())
					{
						//Special case home - location is always 'HOME', so find which building in kittyville the character lives in
						locationKey = LocationHelper.GetHouseKeyForCharacter(character);
						Building characterHouse = GameWorld.GameState.GetBuilding(locationKey);

						//This would fail in case we have an assortment of sprites for houses (like the corner buildings in kittyville)
						if (Top.Instance != null && Top.Instance.sceneRoot is KittyvilleSceneRoot)
						{
							//kittyvilleBuilder is only populated in Kittyville scene
							KittyvilleBuilding kittyvilleHouse = (Top.Instance.sceneRoot as KittyvilleSceneRoot).kittyvilleBuilder.FindKittyvilleBuildingForBuilding(characterHouse);
							locationKeyAsSpritePath = "UI_Buildings-" + kittyvilleHouse.facingSW.buildingSprite.name;
						}
					}
					else
					{
						locationKeyAsSpritePath = placesTable.GetValue(locationKey, "Sprite");
					}

					iconSprite = buildingUISpriteCollection.GetSpriteByName(locationKeyAsSpritePath);
				}

				// The start may be negative or the end past 24 for activities crossing midnight.
				int activityStartTime = scheduleDay.GetActivityStartTime(activity);
				int startTime = activityStartTime;
				int duration = activity.duration;

				//Make sure to fit the (multihour) activity within the 24 slots of the schedule
				if (activityStartTime < 0)
				{
					//Start time before 00:00
					duration += activityStartTime;
					startTime = 0;
				}
				else if (activityStartTime + duration > 24)
				{
					//End time after 24:00
					duration = 24 - activityStartTime;
				}

				//Check if ui item is an event in the past - show it as completed
				bool isPastEvent = ((scheduleDay.date < GameWorld.GameTime.CurrentDateTime.Date)
					|| (scheduleDay.date == GameWorld.GameTime.CurrentDateTime.Date && startTime + duration <= GameWorld.GameTime.CurrentHour));

				UIScheduleItem item = ObjectPool.Instantiate(itemPrefab.gameObject).GetComponent<UIScheduleItem>();
				item.prefab = itemPrefab;

				SceneToolbox.SetParent(item.gameObject, itemPrefab.transform.parent.gameObject, false);
				SceneToolbox.SetActive(item.gameObject, true);

				RectTransform rt = item.GetComponent<RectTransform>();
				rt.anchoredPosition = new Vector2(0f, 0f);

				//Check if we cancelled a day-part (part of day)
				ScheduleActivity cancelledActivity = scheduleDay.GetCancelledScheduleActivityForHour(activityStartTime);

				item.Populate(character, startTime, duration, activity, iconSprite, cancelledActivity);

				if (isPastEvent)
				{
					item.MakePastActivity();

					//Mark the Past events as unavailable
					for (var k = i; k < i + duration && k < slotAvailableArray.Length; k++)
					{
						slotAvailableArray[k] = false;
					}
				}

				//Position resize must be done after fx the duration is set..
				RectTransform slotRT = slots[i].GetComponent<RectTransform>();
				item.SetPositionAndSize(slotRT.offsetMax.y, itemLayoutGroup.spacing);
				items.Add(item);

				// Uses the unclipped end, so an activity still running counts as current even if
				// clipped on screen.
				if (scheduleDay.date == GameWorld.GameTime.CurrentDateTime.Date && i <= GameWorld.GameTime.CurrentHour && (activityStartTime + activity.duration) > GameWorld.GameTime.CurrentHour)
				{
					//Current event
					item.MakeUnavailable(itemHighlightColor);

					//Mark it unavailable in appointment logic..
					for (var k = i; k < i + duration && k < slotAvailableArray.Length; k++)
					{
						slotAvailableArray[k] = false;
					}
				}
				else if (canSelectSlots && (scheduleDay.date != GameWorld.GameTime.CurrentDateTime.Date || i > GameWorld.GameTime.CurrentHour))
				{
					//Future event
					bool isAvailable = true;
					string additionalInformation = string.Empty;

					// Immutable activities can never be replaced, so they are locked outright.
					if (ScheduleHelper.IsImmutableActivity(activity, scheduleDay))
					{
						//Regular immutable activities do nothing..
						isAvailable = false;
					}
					else if (planningDuration > 1)
					{
						//Different case for planning activity based on planning duration
						//(aka appointment duration, or whatever the duration of the event is)
						//We populate this event with the possibility of doing it, if there is an event we can't overwrite
						//During the planning phase within this next duration of hours then lock this event
						//We also set the slot that is conflicting in the base version of this method
						//	When the user switches the current duration, this method is not recalled, so it won't be updated!

						//Check within duration of planning for availability
						int startSlot = activityStartTime;
						for (var k = 0; k < activity.duration; k++)
						{
							//Skip the first hour, which means that it is always available for itself
							for (var t1 = k + 1; t1 < k + planningDuration;)
							{
								int totalHour = startSlot + t1;

								ScheduleActivity overlappedActivity = scheduleDay.GetScheduleActivityForHour(totalHour);
								if (overlappedActivity != activity)
								{
									if (overlappedActivity == null)
									{
										//We need to check tomorrow as well in this case - we could have a hour overlapped 
										//in the hour right after this day is over (aka tomorrow), so we have to check it
										//as well, for the overlapping of the activity a.duration (which is the event).
										if (totalHour >= 24)
										{
											int tomorrowSlot = totalHour - 24;
											ScheduleDay tomorrowDay = character.schedule.GetDayAfter(scheduleDay);
											if (tomorrowDay != null)
											{
												overlappedActivity = tomorrowDay.GetScheduleActivityForHour(tomorrowSlot);
											}
										}

										if (overlappedActivity == null)
										{
											//Still no overlap? Then it's fine..
											break;
										}
									}

									if (ScheduleHelper.IsImmutableActivity(overlappedActivity, scheduleDay))
									{
										// Collision from the first hour locks the whole item with
										// a note.
										if (k == 0)
										{
											//No space at all, hide event - this slot is the beginning of the overlapped event
											isAvailable = false;

											//Mark this slot as overlapped by an immutable event
											//We should give the user this feedback
											additionalInformation = GameText.Hardcoded("not enough time");
											break;
										}
										else if (k < activity.duration)
										{
											//If we this event in the middle of the activity, we only show parts of the event as available
											for (var z = k; z < activity.duration; z++)
											{
												int mutableSlot = startSlot + z;

												if (mutableSlot >= 24)
												{
													//We overflow the array, which means that that slot tramples over to bigger than 24
													//We simply don't care about these for-now, it means over the day
													break;
												}
												else
												{
													//Store in our availability table for appointments
													slotAvailableArray[mutableSlot] = false;
												}
											}
											break;
										}
									}
									else
									{
										//Continue to a possible next slot
										t1 += overlappedActivity.duration;
									}
								}
								else
								{
									//Fast-forward t to the original length of this activity
									//Since these are currently known distinct activities
									t1 = activity.duration;
								}
							}
						}
					}

					if (isAvailable)
					{
						item.MakeAvailable(itemAvailableColor);
					}
					else
					{
						//Event unavailable
						item.MakeUnavailable(itemLockedColor);

						// Clipped start and duration keep indices in 0 to 23.
						int startIndex = Mathf.Max(0, activityStartTime); //Hack for events 'before day', won't actually animate those
						for (var t = startIndex; t < startIndex + duration; t++)
						{
							slotAvailableArray[t] = false;
						}

						//If there is additional information to display because of this deactivation
						if (!string.IsNullOrEmpty(additionalInformation))
						{
							//This UI element is always seen for disable events, but it does not always get any additional information
							item.extraDetailsText.text = additionalInformation;							
							SceneToolbox.SetActive(item.extraDetailsText.gameObject, true);
						}
					}
				}
				else
				{
					//Not selectable in this scene..
					item.bgImage.color = itemRegularColor;
				}

				// Slots covered by an item are not empty, which UpdateSlots relies on.
				for (var k = i; k < i + duration; k++)
				{
					slots[k].isEmpty = false;
				}
				// Skips the hours this activity covers; the loop increment moves to its end hour.
				i = activityStartTime + activity.duration - 1; //Round it off, this event takes up all the necessary slots
			}
		}

		// Applies the availability gathered above to the slot visuals.
		UpdateSlots(canSelectSlots);

		if (resetPosition)
		{
			MoveViewToTop();
		}
	}

	/// <summary>
	/// Locks available items in which the other character is busy, at work or asleep during the
	/// item plus the extra planning hours.
	/// </summary>
	public void AddOtherCharacter(Character character, ScheduleDay scheduleDay)
	{
		for (var i = 0; i < items.size; i++)
		{
			if (items[i].IsAvailable())
			{
				// Checks planningDuration minus 1 hours past the item end, so an event starting in
				// the item's last hour still fits. Example: duration 2, planning 3 checks 4 hours.
				for (var a = 0; a < items[i].duration + (planningDuration - 1); a++)
				{
					ScheduleActivity actObj = scheduleDay.GetScheduleActivityForHour(items[i].startTime + a);
					if (actObj != null)
					{
						if (ScheduleHelper.IsImmutableActivity(actObj, scheduleDay))
						{
							string markerText = string.Empty;
							if (actObj.scheduleType == ScheduleActivityType.Work)
							{
								markerText = GameText.Hardcoded(string.Format("{0} is at work", character.firstName));
							}
							else
							{
								markerText = GameText.Hardcoded(string.Format("{0} is busy", character.firstName));
							}
							// Disabled at the item's first hour, the only hour DisableItemAtHour
							// acts on when not splitting.
							DisableItemAtHour(items[i].startTime, markerText, false);
							break;
						}
						else if (actObj.scheduleType == ScheduleActivityType.Sleep)
						{
							DisableItemAtHour(items[i].startTime, GameText.Hardcoded(string.Format("{0} is sleeping", character.firstName)), false);
							break;
						}
					}
				}
			}
		}

		UpdateSlots(canSelectSlots);
	}

	/// <summary>
	/// This closes all slots that were not activated as events.
	/// The activated event-slots for the second part of the 'hours' in event duration are closed
	/// later on - this is because this method is part of the original populate call.
	/// </summary>
	/// <param name="canSelectSlots"></param>
	void UpdateSlots(bool canSelectSlots)
	{
		for (var i = 0; i < 24; i++)
		{
			if (!canSelectSlots)
			{
				slots[i].SetupAsEmptySlot();
			}
			else if (slotAvailableArray[i] == true)
			{
				slots[i].SetupAsAvailableSlot();
			}
			else
			{
				//Slot unavailable
				slots[i].SetupAsUnavailableSlot();
			}
		}
	}

	public void DisableScheduleTimesWhenLocationIsClosed(string locationKey)
	{
		Building locationBuilding = GameWorld.GameState.GetBuilding(locationKey);

		switch (locationBuilding.buildingType)
		{
			case BuildingType.PlaceOfInterest:
				int startTime = LocationHelper.GetLocationOpeningTime(locationKey);
				int endTime = LocationHelper.GetLocationClosingTime(locationKey);

				//Do nothing if the location is open all day
				if (!(startTime == 0 && endTime == 24))
				{
					// Closing past midnight, e.g. 18 to 2, becomes 18 to 26 so only 2 to 17 count
					// as closed.
					if (endTime < startTime)
					{
						endTime += 24;
					}

					string closedText = GameText.Hardcoded(string.Format("{0} is closed", GameText.GetString(locationBuilding.spreadsheetKey)));
					for (int i = 0; i < 24; i++)
					{
						if ((i < startTime && i + 24 >= endTime) || i >= endTime)
						{
							DisableItemAtHour(i, closedText, false);
						}
					}
				}
				break;

			default:
				break;
		}

		UpdateSlots(canSelectSlots);
	}

	/// <summary>
	/// Locks the available item covering the hour; a non-split call does nothing unless the hour is
	/// that item's first hour.
	/// </summary>
	public void DisableItemAtHour(int hour, string text, bool disableSingleHourOnly = false)
	{
		for (var i = 0; i < items.size; i++)
		{
			if (items[i].ContainsHour(hour))
			{
				//Only deactivate the first ScheduleItemUI visual object
				if (items[i].IsAvailable())
				{
					UIScheduleItem itemUI = items[i];
					if (items[i].duration > 1 && disableSingleHourOnly)
					{
						// Splitting replaces the item with up to three pieces: before, the single
						// locked hour, and after, the outer two staying available.
						UIScheduleItem itemCurrent = CreateItemCopy(itemUI, hour, 1f);

						//Create part before changed item, if necessary
						if (hour > itemUI.startTime)
						{
							UIScheduleItem itemBefore = CreateItemCopy(itemUI, itemUI.startTime, hour - itemUI.startTime);
							itemBefore.MakeAvailable(itemAvailableColor);
						}

						//Create part after changed item, if necessary
						if (itemUI.startTime + itemUI.duration > hour + 1)
						{
							UIScheduleItem itemAfter = CreateItemCopy(itemUI, hour + 1, (itemUI.startTime + itemUI.duration) - (hour + 1));
							itemAfter.MakeAvailable(itemAvailableColor);
						}

						//Remove original item, replace with the three new ones (or less if no before/after item is created)
						items.Remove(itemUI);
						ObjectPool.Destroy(itemUI.gameObject);

						itemUI = itemCurrent;
					}
					else if (itemUI.startTime != hour)
					{
						//Not the first time in this event, so don't do anything..
						//We only handle this item for the first hour it is actually in the itemUI event..
						//Somewhat ugly way of doing this, because of the search for conflicting events
						//in the 'AddOtherCharacter' method 
						itemUI = null;
					}

					if (itemUI != null)
					{
						itemUI.MakeUnavailable(itemLockedColor); //A bit overkill because we use the extra Text object now as well..
						itemUI.extraDetailsText.text = text;
						SceneToolbox.SetActive(itemUI.extraDetailsText.gameObject, true); //Activate marker with explanation text
						SceneToolbox.SetActive(itemUI.image.gameObject, false); //Deactivate 'deactivated'-actobject object

						//Mark it unavailable in appointment logic..
						int startIndex = Mathf.Max(0, itemUI.startTime); //Prevent <0 slotAvailableArray indexes
						// Clipped start with unclipped duration; assumes the item ends by 24.
						for (var t = startIndex; t < startIndex + itemUI.duration; t++)
						{
							slotAvailableArray[t] = false;
						}

						//Block out the "never" option where the "day-long event" can't even be placed..!
						if (planningDuration > 1)
						{
							for (int b = 1; b < planningDuration; b++)
							{
								int checkSlot = (startIndex - b);

								//Only check slots in the current day
								if (checkSlot >= 0)
								{
									//Mark the slot unavailable for booking in itself
									//since the whole event won't be able to book for 24 hours
									//because of this 
									slotAvailableArray[checkSlot] = false;

									//Don't overlap other items..
									UIScheduleItem overlapItemUI = GetScheduleItemForHour(checkSlot);
									// Only available one-hour items are relabelled; longer items
									// keep their state though their slot is locked.
									if (overlapItemUI != null && overlapItemUI.duration == 1 && overlapItemUI.IsAvailable())
									{
										overlapItemUI.MakeUnavailable(itemLockedColor); //A bit overkill because we use the extra Text object now as well..
										overlapItemUI.extraDetailsText.text = GameText.Hardcoded("not enough time");
										SceneToolbox.SetActive(overlapItemUI.extraDetailsText.gameObject, true); //Activate marker with explanation text
										SceneToolbox.SetActive(overlapItemUI.image.gameObject, false); //Deactivate 'deactivated'-actobject object
									}
								}
								else
								{
									//Still a different day..
									break;
								}
							}
						}
					}
				}
				// Stops at the first item covering the hour, whether or not it was changed.
				break;
			}
		}

		UpdateSlots(canSelectSlots);
	}

	public UIScheduleItem CreateItemCopy(UIScheduleItem originalItem, int newStartHour, float newDuration)
	{
		UIScheduleItem item = ObjectPool.Instantiate(itemPrefab.gameObject).GetComponent<UIScheduleItem>();
		item.prefab = itemPrefab;

		SceneToolbox.SetParent(item.gameObject, itemPrefab.transform.parent.gameObject, false);
		SceneToolbox.SetActive(item.gameObject, true);

		RectTransform rt = item.GetComponent<RectTransform>();
		rt.anchoredPosition = new Vector2(0f, 0f);

		originalItem.CopyTo(item);
		item.startTime = newStartHour;
		item.duration = newDuration;

		//Position resize must be done after fx the duration is set..
		RectTransform slotRT = slots[newStartHour].GetComponent<RectTransform>();
		item.SetPositionAndSize(slotRT.offsetMax.y, itemLayoutGroup.spacing);

		items.Add(item);

		return item;
	}
	#endregion
	
	#region Buttons
	public void SelectSlot(UIScheduleSlot slot)
	{
		// An unknown slot falls back to hour 0.
		int index = 0;
		for (var i = 0; i < slots.Length; i++)
		{
			if (slots[i] == slot)
			{
				index = i;
				break;
			}
		}

		//Deselect
		SlotHighlighted(null);

		if (onScheduleSlotClicked != null)
		{
			onScheduleSlotClicked(index);
		}
	}

	public void SlotHighlighted(UIScheduleSlot slot)
	{
		int index = -1;

		if (slot != null)
		{
			for (int i = 0; i < slots.Length; i++)
			{
				if (slots[i] == slot)
				{
					index = i;
					break;
				}
			}
		}

		if (index != currentHourHighlighted)
		{
			if (slotHighlightedCoroutine != null)
			{
				StopCoroutine(slotHighlightedCoroutine);
				slotHighlightedCoroutine = null;
			}

			if (index == -1)
			{
				slotHighlightedCoroutine = StartCoroutine(NoSlotHighlightedCoroutine(currentHourHighlighted));
			}
			else
			{
				// Resets all other slots, so a previous multi-hour hover does not linger when
				// moving between hours.
				if (planningDuration > 1 && currentHourHighlighted > -1)
				{
					for (var h = 0; h < 24; h++)
					{
						if (h != index)
						{
							UIButtonStateController button = slots[h].GetComponent<UIButtonStateController>();
							button.ForceInputStateChange(UIButtonInputState.None);
						}
					}
				}
				currentHourHighlighted = index;

				// Delayed briefly so the forced hover on the following hours is applied after the
				// pointer's own state changes.
				CoroutineUtils.AfterGameSecondsCoroutine(0.01f, () => 
				{
					//Set all - select all in slot
					if (planningDuration > 1 && currentHourHighlighted > -1)
					{
						//We still don't want the mouse to signal the first slot, if we already
						//are selecting a slot in another hour.
						//If we move, we just lose that selection in a way, which is not good.
						for (int i = currentHourHighlighted + 1; i < currentHourHighlighted + planningDuration && i < 24; i++)
						{
							UIButtonStateController button = slots[i].GetComponent<UIButtonStateController>();
							button.ForceInputStateChange(UIButtonInputState.Hovered);
						}
					}
				});
			}
		}
	}

	private IEnumerator NoSlotHighlightedCoroutine(int previousHourHighlight)
	{
		// Delayed so a move straight onto another slot can stop this coroutine before the hover is
		// cleared.
		yield return new WaitForSeconds(0.10f);

		//Reset all - deselect all in slot
		for (int i = previousHourHighlight + 1; i < previousHourHighlight + planningDuration && i < 24; i++)
		{
			UIButtonStateController button = slots[i].GetComponent<UIButtonStateController>();
			button.ForceInputStateChange(UIButtonInputState.None);
		}
		currentHourHighlighted = -1;
	}
	#endregion

	public void MoveViewToTop()
	{
		scrollRect.verticalNormalizedPosition = 1.0f;
	}

	public void MoveViewToCurrentTime()
	{
		// From 19:00 the view pins to the bottom. Example: hour 10 gives 10/23, about 0.43, so
		// position about 0.57.
		float currentHour = GameWorld.GameTime.CurrentHour/23f;
		if (GameWorld.GameTime.CurrentHour >= 19)
		{
			currentHour = 1.0f;
		}

		pendingViewVerticalPosition = 1f - currentHour;
		// An inactive object keeps the value pending until OnEnable applies it.
		if (this.gameObject.activeInHierarchy)
		{
			UpdateViewVerticalPosition();
		}
	}

	void UpdateViewVerticalPosition()
	{
		if (pendingViewVerticalPosition >= 0.0f)
		{
			scrollRect.verticalNormalizedPosition = pendingViewVerticalPosition;
			pendingViewVerticalPosition = float.MinValue;
		}
	}

	UIScheduleItem GetScheduleItemForHour(int hour)
	{
		for (var i = 0; i < items.size; i++)
		{
			if (items[i].ContainsHour(hour))
			{
				return items[i];
			}
		}

		return null;
	}

	void OnEnable()
	{
		UpdateViewVerticalPosition();
	}
}
