/*
 * Renders one planned activity as day, time and description, shows a cancel button only where
 * cancelling applies, and can pulse its text colour. The stored activity is what
 * OnCancelButtonPressed hands to onCancelActivity.
 */
using System;
using TMPro;
using UnityEngine;

public class UIFriendsListPlannedActivityItem : MonoBehaviour
{
    public TextMeshProUGUI text;
    public GameObject cancelButton;
    public Action<PlannedActivity> onCancelActivity;
    private PlannedActivity activity;
    private LTDescr flashTween;

    public void Populate(PlannedActivity activity)
    {
        int dayIndex = DateHelper.DayOfWeekAsInt(activity.dayOfWeek);
        string dayText = GameText.GetString("#daysShort" + dayIndex);
        // Converts to a 12-hour clock: 0 becomes 12am, 12 becomes 12pm and 15 becomes 3pm.
        int hour12 = activity.hour % 12;
        if (hour12 == 0)
        {
            hour12 = 12;
        }
        string timeText = !(activity.hour < 12) ? GameText.Hardcoded(hour12 + "pm") : GameText.Hardcoded(hour12 + "am");
        string activityText = string.Empty;
        if (activity.activityType == ScheduleActivityType.Interest)
        {
            activityText = InterestOccupationHelper.GetActiveInterestString(activity.associatedKey, usePresentParticiple: true);
        }
        else
        {
            activityText = ActivityHelper.GetActivityString(activity.activityKey, usePresentParticiple: true);
        }
        // An hour of -1 gives -1 % 12 = -1, which is below 12 and yields "-1am"; that case drops
        // the time from the text.
        if (timeText != "-1am" && timeText != "-1pm")
        {
            this.text.text = GameText.Hardcoded($"{dayText} - {timeText} - {activityText}");
        }
        else
        {
            this.text.text = GameText.Hardcoded($"{dayText} - {activityText}");
        }
        PlannedEvent plannedEventForPlannedActivity = GameWorld.GameState.GetPlannedEventForPlannedActivity(activity);
        // Cancel is offered only for activities of the current GameState client that have no
        // planned event yet.
        if (activity.clientCharacterID == GameWorld.GameState.client.GetCharacterID() && plannedEventForPlannedActivity == null)
        {
            SceneToolbox.SetActive(cancelButton, value: true);
        }
        else
        {
            SceneToolbox.SetActive(cancelButton, value: false);
        }
        this.activity = activity;
    }

    public void OnCancelButtonPressed()
    {
        if (onCancelActivity != null)
        {
            onCancelActivity(activity);
        }
    }

    /// <summary>
    /// Starts at the given colour and ping-pongs to black and back, 0.75 seconds each way, until
    /// StopFlashingTextColor cancels the tween and restores black.
    /// </summary>
    public void FlashTextColor(Color color)
    {
        text.color = color;
        flashTween = LeanTween.value(text.gameObject, text.color, Color.black, 0.75f).setOnUpdate(delegate(Color val)
        {
            text.color = val;
        });
        flashTween.setLoopPingPong();
    }

    public void StopFlashingTextColor()
    {
        if (flashTween != null)
        {
            LeanTween.cancel(flashTween.uniqueId);
            flashTween = null;
        }
        text.color = Color.black;
    }
}
