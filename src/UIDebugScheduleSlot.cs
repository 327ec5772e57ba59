/*
 * Fills one debug schedule row with an hour label, an activity description and optional extra
 * details, looking text up in the spreadsheet database and game state.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDebugScheduleSlot : MonoBehaviour
{
	public Image bgImage;
	public Text timeText;
	public Text descriptionText;
	public Text extraDetailsText;	

	public void Populate(Character character, int hour, ScheduleActivity activity)
	{
		// A two-digit hour with zero minutes, so hour 7 shows as 07:00.
		timeText.text = string.Format("{0:00}:00", hour);

		if (activity != null)
		{
			// The description comes from the activities table when its key matches a row, else
			// from the raw key, else from the schedule type.
			SpreadsheetTable activitiesTable = SpreadsheetDatabase.Instance.GetTable("activities");
			SpreadsheetTableRow activityRow = activitiesTable.GetRowByKey(activity.activityKey);
			if (activityRow != null)
			{
				descriptionText.text = activityRow.GetValueFromColumnIndex(1);
			}
			else if (!string.IsNullOrEmpty(activity.activityKey))
			{
				descriptionText.text = activity.activityKey;
				Debug.Log("has activity key: " + descriptionText.text);
			}
			else
			{
				// With no key at all, a planned relationship level-up or level-down event for the
				// owner at this start time replaces the schedule type name.
				descriptionText.text = activity.scheduleType.ToString();

				PlannedEvent plannedEvent = GameWorld.GameState.GetPlannedEventForCharacter(activity.eventOwnerID, activity.startTime);
				if (plannedEvent != null)
				{
					switch (plannedEvent.eventType)
					{
						case PlannedEventType.RelationshipUp:
							descriptionText.text = GameText.GetString("#relationshipLevelUpEvent");
							break;

						case PlannedEventType.RelationshipDown:
							descriptionText.text = GameText.GetString("#relationshipLevelDownEvent");
							break;
					}
				}
			}

			// Locations that are houses are left off the description.
			if (!string.IsNullOrEmpty(activity.location) && !LocationHelper.IsLocationAHouse(activity.location))
			{
				descriptionText.text +=	string.Format(" ({0})", GameText.GetString(activity.location));
			}

			//Extra details
			extraDetailsText.text = string.Empty;

			if (activity.otherCharacterIDs.size > 0)
			{
				Character otherCharacter = GameWorld.GameState.GetCharacterByID(activity.otherCharacterIDs[0]);
				// If the first listed character is the one this schedule belongs to, the event
				// owner is shown instead, prefixed with an asterisk.
				if (otherCharacter == character)
				{
					otherCharacter = GameWorld.GameState.GetCharacterByID(activity.eventOwnerID);
					extraDetailsText.text += "*";
				}

				extraDetailsText.text += otherCharacter.GetDisplayName();
			}

			if (!string.IsNullOrEmpty(activity.associatedKey))
			{
				extraDetailsText.text += string.Format("({0})", GameText.GetString(activity.associatedKey));
			}
		}
		else
		{
			descriptionText.text = "UNKNOWN";
			extraDetailsText.text = string.Empty;
		}

		// The details line is hidden whenever nothing was added to it, including for a null
		// activity.
		SceneToolbox.SetActive(extraDetailsText.gameObject, !string.IsNullOrEmpty(extraDetailsText.text));
	}
}
