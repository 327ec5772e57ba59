/*
 * Shows one activity block in a schedule. Populate fills the description, an optional detail line
 * naming another character or an associated key, and an icon. SetPositionAndSize then stretches
 * the block over its hours. The description built during Populate is kept in
 * originalDescriptionString, so MakeAvailable and MakeUnavailable can switch between a "Replace
 * ..." prompt and the plain text. isAvailable records which of those two states applies.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIScheduleItem : MonoBehaviour
{
    /// <summary>
    /// Used only as the source of the default text colours, so each Populate undoes a tint left by
    /// MakePastActivity.
    /// </summary>
    public UIScheduleItem prefab;
    public Image bgImage;
    public Image image;
    public TextMeshProUGUI descriptionText;
    public TextMeshProUGUI extraDetailsText;
    public Color pastActivityColor;
    public float preferredHeight = 50;
    [System.NonSerialized]
    public int startTime;
    public float duration;

    private string originalDescriptionString;

    private bool isAvailable = true;

    public void Populate(Character character, int startTimeToday, int durationToday, ScheduleActivity activity, Sprite sprite)
	{
        duration = durationToday;
        startTime = startTimeToday;

        isAvailable = true;

        if(activity != null)
        {
            originalDescriptionString = GetTextForActivity(activity);
            descriptionText.text = originalDescriptionString;
            descriptionText.color = prefab.descriptionText.color;
                       
            extraDetailsText.text = string.Empty;

            if(activity.otherCharacterIDs.size > 0)
            {
                // Only the first listed character is named. If that is the character whose
                // schedule is shown, the event owner is named instead, so the text points at the
                // other party.
                int characterID = activity.otherCharacterIDs[0];
                if (characterID == character.GetCharacterID())
                {
                    characterID = activity.eventOwnerID;
                }
                Character otherCharacter = GameWorld.GameState.GetCharacterByID(characterID);
                extraDetailsText.text += "with " + otherCharacter.GetDisplayName();
            }

            // Interest activities are skipped here because GetTextForActivity already uses their
            // associated key for the description.
            if(!string.IsNullOrEmpty(activity.associatedKey) && activity.scheduleType != ScheduleActivityType.Interest)
            {
                extraDetailsText.text += string.Format("({0})", GameText.GetString(activity.associatedKey));
            }            
            extraDetailsText.color = prefab.extraDetailsText.color;
        }
        else
        {
            originalDescriptionString = "UNKNOWN";
            descriptionText.text = originalDescriptionString;
            descriptionText.color = prefab.descriptionText.color;
            extraDetailsText.text = string.Empty;
            extraDetailsText.color = prefab.extraDetailsText.color;
        }

        image.sprite = sprite;
        // The icon and the detail line are hidden when they have nothing to show, so a plain block
        // shows only its description.
        SceneToolbox.SetActive(image.gameObject, image.sprite != null);
        SceneToolbox.SetActive(extraDetailsText.gameObject, !string.IsNullOrEmpty(extraDetailsText.text));
    }

    /// <summary>
    /// Used when the activity shown may differ from the one replaced. After the normal Populate,
    /// the detail line can be overwritten with "instead of" plus the replaced activity's text, and
    /// its visibility is checked again at the end.
    /// </summary>
    public void Populate(Character character, int actualStartTime, int durationToday, ScheduleActivity activity, Sprite sprite, ScheduleActivity replacedActivity)
    {
        Populate(character, actualStartTime, durationToday, activity, sprite);

        if(activity != null && replacedActivity != null)
        {
            bool showReplacedString = false;
            // Two activities count as the same when their activity keys match and, for Interest
            // activities, their associated keys also match. Only a difference produces the
            // "instead of" line.
            if (ToolBox.StringCompare(activity.activityKey, replacedActivity.activityKey))
            {
                if (activity.scheduleType == ScheduleActivityType.Interest)
                {
                    showReplacedString = ToolBox.StringCompare(activity.associatedKey, replacedActivity.associatedKey);
                }
                else
                {
                    showReplacedString = true;
                }
            }

            if (!showReplacedString)
            {
                extraDetailsText.text = GameText.Hardcoded("instead of " + GetTextForActivity(replacedActivity));
            }
        }

        SceneToolbox.SetActive(extraDetailsText.gameObject, !string.IsNullOrEmpty(extraDetailsText.text));
    }

    /// <summary>
    /// Relies on originalDescriptionString from a prior Populate.
    /// </summary>
    public void MakeAvailable(Color buttonColor)
    {
        // Shows the block as a replaceable slot by prefixing the stored description.
        // MakeUnavailable restores the unprefixed text, so the two can be toggled any number of
        // times.
        bgImage.color = buttonColor;
        descriptionText.text = GameText.Hardcoded("Replace " + originalDescriptionString);
        isAvailable = true;
    }

    public void MakeUnavailable(Color buttonColor)
    {
        bgImage.color = buttonColor;
        descriptionText.text = originalDescriptionString;
        isAvailable = false;
    }

    public void MakePastActivity()
    {
        // Only the text colours and availability change here; the background and the texts
        // themselves stay as they were.
        descriptionText.color = pastActivityColor;
        extraDetailsText.color = pastActivityColor;
        isAvailable = false;
    }

    /// <summary>
    /// Precedence: an Interest with an associated key uses the interest text; otherwise a non-empty
    /// activity key uses the activity text; otherwise the schedule type's name is used, replaced by
    /// a planned-event label when the owner has a planned event at that start time.
    /// </summary>
    string GetTextForActivity(ScheduleActivity activity)
    {
        string scheduleActivityString = string.Empty;

        if (!string.IsNullOrEmpty(activity.associatedKey) && activity.scheduleType == ScheduleActivityType.Interest)
        {
            scheduleActivityString = InterestOccupationHelper.GetActiveInterestString(activity.associatedKey, true);
        }
        else if (!string.IsNullOrEmpty(activity.activityKey))
        {
            scheduleActivityString = ActivityHelper.GetActivityString(activity.activityKey, true);
        }
        else
        {
            scheduleActivityString = activity.scheduleType.ToString();
            PlannedEvent plannedEvent = GameWorld.GameState.GetPlannedEventForCharacter(activity.eventOwnerID, activity.startTime);
            if(plannedEvent != null)
            {
                // Event types not listed here keep the schedule type's name.
                switch(plannedEvent.eventType)
                {
                    case PlannedEventType.RelationshipUp:
                        scheduleActivityString = GameText.GetString("#relationshipLevelUpEvent");
                        break;
                    case PlannedEventType.RelationshipDown:
                        scheduleActivityString = GameText.GetString("#relationshipLevelDownEvent");
                        break;
                    case PlannedEventType.Hypnotherapy:
                        scheduleActivityString = GameText.GetString("#hypnotherapy");
                        break;
                    case PlannedEventType.Salon:
                        scheduleActivityString = GameText.GetString("#salonEvent");
                        break;
                    case PlannedEventType.OfficeAppointment:
                        scheduleActivityString = GameText.GetString("#officeAppointmentEvent");
                        break;
                    case PlannedEventType.JobInterview:
                        scheduleActivityString = GameText.GetString("#jobInterviewEvent");
                        break;
                    case PlannedEventType.ComingOut:
                        scheduleActivityString = GameText.GetString("#comingOutEvent");
                        break;
                    case PlannedEventType.AffairResolution:
                        scheduleActivityString = GameText.GetString("#affairResolutionEvent");
                        break;
                }
            }
        }

        // A location is appended in brackets unless it is empty or contains the home string. An
        // unconfirmed location is shown as TBC rather than by name.
        if(!string.IsNullOrEmpty(activity.location) && !activity.location.Contains(LocationHelper.homeString))
        {
            if(LocationHelper.IsUnconfirmedLocation(activity.location))
            {
                scheduleActivityString += string.Format(" ({0})", GameText.Hardcoded("TBC"));
            }
            else
            {
                scheduleActivityString += string.Format(" ({0})", GameText.GetString(activity.location));
            }
        }

        return scheduleActivityString;
    }

    public void SetPositionAndSize(float positionY, float slotPadding)
    {
        RectTransform rt = GetComponent<RectTransform>();
        rt.anchoredPosition = new Vector2(rt.localPosition.x, positionY);
        // Each extra hour adds a full block plus one gap of padding. With preferredHeight 50,
        // slotPadding 10 and duration 3, the height is 50 + 60 * 2 = 170.
        rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, preferredHeight + ((preferredHeight + slotPadding) * (duration - 1.0f)));
    }

    public bool IsAvailable()
    {
        return isAvailable;
    }

    public bool ContainsHour(int hour)
    {
        bool containsHour = false;

        // Half-open range: with startTime 9 and duration 2, hours 9 and 10 match and hour 11 does
        // not.
        if (hour >= startTime && hour < startTime + duration)
        {
            containsHour = true;
        }

        return containsHour;
    }

    /// <summary>
    /// Copies timing, availability, the stored description, both texts and the sprite. Colours and
    /// the active state of child objects are not copied.
    /// </summary>
    public void CopyTo(UIScheduleItem item)
    {
        item.startTime = startTime;
        item.duration = duration;
        item.originalDescriptionString = originalDescriptionString;
        item.isAvailable = isAvailable;
        item.descriptionText.text = descriptionText.text;
        item.extraDetailsText.text = extraDetailsText.text;
        item.image.sprite = image.sprite;
    }
}
