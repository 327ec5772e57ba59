/*
 * Runs a slide-in panel where the player picks an hour on one day's schedule for a character,
 * optionally shown with a second character. Populate fills the schedule page and subscribes to its
 * slot clicks. A click swaps the schedule content for a confirmation view and stores the chosen
 * date and hour, which ConfirmDate passes on through DateSelectedDelegate. CancelDate returns to
 * the schedule, while CancelPressed slides the panel off screen and raises onCancelPressed.
 * Populate must run before TransitionIn or TransitionOut, because it caches the RectTransform they
 * move.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using TMPro;
using UnityEngine.UI;

public class UIScheduleDatePicker : MonoBehaviour {

	/// <summary>
	/// Called by PickDate with the chosen date and hour. When it is null, a pick only hides the
	/// panel.
	/// </summary>
	public UIScheduleDatePicker.DateSelectedHandler DateSelectedDelegate;
    public UISchedulePage uiSchedulePage;
	public RectTransform confirmDateRT;
	
	public TextMeshProUGUI dateText;
    public TextMeshProUGUI dateDescriptionText;
    public TextMeshProUGUI characterName;
    public UIProfilePicture characterPortrait;

    public RectTransform otherCharacterHeaderRT;
    public TextMeshProUGUI otherCharacterName;
    public UIProfilePicture otherCharacterPortrait;

    private DateTime selectedDateTime;
    public Action onCancelPressed;

    private RectTransform rectTransform;
    public GameObject content;

    /// <summary>
    /// X position the panel slides in from and out to. Tweens also reset y to 0.
    /// </summary>
    private const float offsceenPositionX = 1100f;
    /// <summary>
    /// Captured once, on the first transition, so later tweens always return to the laid-out
    /// position.
    /// </summary>
    private float startingPositionX;
    private bool haveSetStartingPosition;
    /// <summary>
    /// Maps each hour of the shown day to its number of planned office events. It is cleared and
    /// rebuilt on every DisableTimeslotsForOfficeAppointments call.
    /// </summary>
    private Dictionary<int, int> officeDates = new Dictionary<int, int>();

    public void Populate(Character character, Character otherCharacter = null, int planningDuration = 1) {
        // Cached here because both transition methods move this RectTransform.
        rectTransform = GetComponent<RectTransform>();
        // Each Populate starts on the schedule view, hiding any confirmation left over from an
        // earlier pick.
        SceneToolbox.SetActive(confirmDateRT.gameObject, false);
        SceneToolbox.SetActive(content, true);

        uiSchedulePage.Populate(character, true, true, planningDuration);

        if (otherCharacter != null) {
            uiSchedulePage.AddCharacterToSchedule(otherCharacter);
        }
        uiSchedulePage.uiSchedule.MoveViewToCurrentTime();

        characterName.text = character.GetDisplayName();
        characterPortrait.Populate(character.GetCharacterID());

        PopulateOtherCharacter(otherCharacter);

        // Removing the handler before adding it keeps repeated Populate calls from subscribing
        // twice, which would run the handler twice per click.
        uiSchedulePage.uiSchedule.onScheduleSlotClicked -= OnScheduleSlotSelected;
        uiSchedulePage.uiSchedule.onScheduleSlotClicked += OnScheduleSlotSelected;
	}

    public void TransitionIn() {
        if (!haveSetStartingPosition) {
            startingPositionX = rectTransform.anchoredPosition.x;
            haveSetStartingPosition = true;
        }
        // Snaps off screen first, so the slide starts from the edge even if the panel was already
        // visible.
        rectTransform.anchoredPosition = new Vector2(offsceenPositionX, 0f);
        LeanTween.value(gameObject, UpdateXAnchoredPosition, offsceenPositionX, startingPositionX, 0.3f).setEase(LeanTweenType.easeOutCubic);
    }

    private void UpdateXAnchoredPosition(float value) {
        rectTransform.anchoredPosition = new Vector2(value, 0f);
    }

    public void TransitionOut(System.Action onComplete = null) {
        if (!haveSetStartingPosition) {
            startingPositionX = rectTransform.anchoredPosition.x;
            haveSetStartingPosition = true;
        }
        LeanTween.value(gameObject, UpdateXAnchoredPosition, startingPositionX, offsceenPositionX, 0.3f).setEase(LeanTweenType.easeOutCubic).setOnComplete(() => {
            // The panel is deactivated only after the slide finishes, so the motion stays visible.
            SceneToolbox.SetActive(gameObject, false);
            if (onComplete != null) {
                onComplete();
            }
        });
    }

    public void CancelPressed() {
        TransitionOut();
        Top.Instance.kittyMessage.Hide();
        if (onCancelPressed != null) {
            onCancelPressed();
        }
    }

    public void PickDate(DateTime dateTime) {
		// Unlike TransitionOut, this hides the panel at once, with no animation.
		SceneToolbox.SetActive(gameObject, false);
        Top.Instance.kittyMessage.Hide();
		if (DateSelectedDelegate != null) { DateSelectedDelegate(dateTime); }
	}

	public void ConfirmDate() {
        PickDate(selectedDateTime);
    }

    public void CancelDate() {
        SceneToolbox.SetActive(confirmDateRT.gameObject, false);
        SceneToolbox.SetActive(content, true);
    }

    public void DisableTimeslotsForOfficeAppointments() {
        // Only events on the day currently shown are counted.
        DateTime currentDate = uiSchedulePage.CurrentDate.Date;

        officeDates.Clear();

        for (int i = 0; i < GameWorld.GameState.plannedEvents.size; ++i) {
            PlannedEvent eachPlannedEvent = GameWorld.GameState.plannedEvents[i];

            if (eachPlannedEvent.locationKey == LocationHelper.kittyTowers && eachPlannedEvent.specificDate.Date == currentDate.Date) {
                if (officeDates.ContainsKey(eachPlannedEvent.specificDate.Hour) == false) {
                    officeDates.Add(eachPlannedEvent.specificDate.Hour, 0);
                }

                // For example, three events at 14:00 give officeDates[14] == 3, which disables the
                // 14 o'clock slot.
                officeDates[eachPlannedEvent.specificDate.Hour] += 1;
            }
        }
        foreach(KeyValuePair<int,int> eachOfficeDate in officeDates) {
            // An hour is disabled when three or more office events share it, so changing the cap
            // means changing this comparison.
            if (eachOfficeDate.Value >= 3) {
                uiSchedulePage.uiSchedule.DisableItemAtHour(eachOfficeDate.Key, GameText.Hardcoded("Too many office appointments"), true);
            }
        }
    }

	void OnScheduleSlotSelected(int hour) {
        SceneToolbox.SetActive(content, false);
        SceneToolbox.SetActive(confirmDateRT.gameObject, true);

        DateTime currentDateTime = uiSchedulePage.CurrentDate;

        // Adding the slot hour to the shown date gives the picked time; if CurrentDate is at
        // midnight, hour 9 gives 09:00.
        selectedDateTime = currentDateTime.AddHours(hour);

        int currentDayOfWeekAsInt = DateHelper.DayOfWeekAsInt(currentDateTime);
        
        // The {hour:00} format pads to two digits, so hour 9 shows as "09:00".
        dateText.text = $"{GameText.GetString($"#days{currentDayOfWeekAsInt}")} {ToolBox.GetNumberAsOrdinal(currentDateTime.Day)} {GameText.GetString($"#months{currentDateTime.Month}")} at {hour:00}:00";
        if (currentDateTime == GameWorld.GameTime.CurrentDateTime.Date) {
            dateDescriptionText.text = GameText.Hardcoded("(Today)");
        } else {
            // The cast drops any fraction of a day, so a date two days after today shows "(+2
            // days)".
            int plusDays = (int)(currentDateTime - GameWorld.GameTime.CurrentDateTime.Date).TotalDays;
            if (plusDays == 1) {
                dateDescriptionText.text = GameText.Hardcoded("(Tomorrow)");
            } else {
                dateDescriptionText.text = GameText.Hardcoded($"(+{plusDays} days)");
            }
        }
    }

    private void PopulateOtherCharacter(Character otherCharacter) {
        // When the header is unassigned, the second character is still added to the schedule but
        // has no name or portrait shown.
        if (otherCharacterHeaderRT != null) {
            if (otherCharacter != null) {
                SceneToolbox.SetActive(otherCharacterHeaderRT.gameObject, true);
                otherCharacterName.text = otherCharacter.GetDisplayName();
                otherCharacterPortrait.Populate(otherCharacter.GetCharacterID());
            }
            else {
                SceneToolbox.SetActive(otherCharacterHeaderRT.gameObject, false);
            }
        }
    }

	public delegate void DateSelectedHandler(DateTime dateTime);
}
