/*
 * Shows one character's schedule for a day picked from a row of buttons, where button index i
 * stands for day offset i - 1, so index 0 is yesterday and index 1 is today. Populate stores the
 * character and options, relabels the buttons and calls SetupUISchedule. That method finds the
 * ScheduleDay and, when it changed, repopulates UISchedule, re-adds each character given to
 * AddCharacterToSchedule, moves the highlight and week separator, updates the date text and raises
 * onDateChanged. Added characters stay overlaid across day changes until the next Populate clears
 * them.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System;

public class UISchedulePage : MonoBehaviour
{
    public Action<DateTime> onDateChanged;
    public Action<int> onNewDateButtonClicked;
    public UISchedule uiSchedule;
    public Button[] changeDayButtons;
    public TextMeshProUGUI dateText;

    public RectTransform separatorRT;

    Character character = null;
    ScheduleDay currentScheduleDay = null;
    bool canSelectSlots = false;
    /// <summary>
    /// Last requested day offset. Populate shows it again unless resetToDayZero is set.
    /// </summary>
    int scheduleDayIndex = 0;
    UIButtonStateController[] changeDayButtonControllerArray;

    /// <summary>
    /// The kitty character has no real schedule here, so one shared all-day free-time day is built
    /// once and re-dated on each use.
    /// </summary>
    ScheduleDay kittyScheduleDay = null;

    BetterList<Character> otherCharacters = new BetterList<Character>();

    public DateTime CurrentDate
    {
        get { return currentScheduleDay.date; }
    }

    public bool ResetToMidnightOnDateChange
    {
        get;set;
    }

    int planningDuration = 1;

    public void Populate(Character character, bool canSelectScheduleSlots, bool resetToDayZero, int planningDuration = 1)
	{
        this.character = character;
        this.canSelectSlots = canSelectScheduleSlots;
        this.planningDuration = planningDuration;

        // Clearing the current day makes a non-null day found by SetupUISchedule count as a
        // change, so UISchedule is repopulated even when the day is the same.
        currentScheduleDay = null;
        otherCharacters.Clear();

        for(int i = 0; i < changeDayButtons.Length; i++)
        {
            SceneToolbox.SetActive(changeDayButtons[i].gameObject, true);
        }

        if(resetToDayZero)
        {
            scheduleDayIndex = 0;
        }



        SetButtonsText();
        SetupUISchedule(scheduleDayIndex);
    }

    public void AddCharacterToSchedule(Character otherCharacter)
    {
        // A character already listed is not added twice but is still overlaid again.
        if (!otherCharacters.Contains(otherCharacter))
        {
            otherCharacters.Add(otherCharacter);
        }

        UpdateScheduleWithOtherCharacter(otherCharacter);
    }

    void UpdateScheduleWithOtherCharacter(Character otherCharacter)
    {
        DateTime day = currentScheduleDay.date;
        ScheduleDay scheduleDay = otherCharacter.schedule.GetDayByDate(day);
        // A character with no entry for the shown date stays listed but is not drawn.
        if(scheduleDay != null)
        {
            uiSchedule.AddOtherCharacter(otherCharacter, scheduleDay);
        }
    }


    public void ChangeScheduleDayButtonPressed(int dayOffsetFromToday)
	{
        SetupUISchedule(dayOffsetFromToday);

        if(onNewDateButtonClicked != null)
        {
            onNewDateButtonClicked(dayOffsetFromToday);
        }

    }

    public void HideButtonForDayOffset(int dayOffset)
    {
        // Offsets -1 to 6 map to button indexes 0 to 7; other offsets are ignored.
        if (dayOffset >= -1 && dayOffset < 7)
        {
            int index = dayOffset + 1;
            SceneToolbox.SetActive(changeDayButtons[index].gameObject, false);
        }
    }
	
	public void SetupUISchedule(int dayOffsetFromToday)
    {
        ScheduleDay scheduleDay = null;

        if(character == GameWorld.GameState.kitty)
        {
            scheduleDay = UpdateKittyScheduleDay(dayOffsetFromToday);
        }
        else
        {
            scheduleDay = character.schedule.GetDayByNumber(dayOffsetFromToday);
            // Any negative offset shows the schedule's Yesterday, whatever GetDayByNumber
            // returned.
            if (dayOffsetFromToday < 0)
            {
                scheduleDay = character.schedule.Yesterday;
            }            
        }





        // The kitty day is the same object on every call, so its identity never signals a change.
        // The second test forces a repopulate after its date is rewritten.
        if (scheduleDay != currentScheduleDay || scheduleDay == kittyScheduleDay)
		{
            uiSchedule.Populate(character, scheduleDay, canSelectSlots, ResetToMidnightOnDateChange, planningDuration);
            currentScheduleDay = scheduleDay;

            int otherCharacterCount = otherCharacters.size;
            for(int i = 0; i < otherCharacterCount; i++)
            {
                UpdateScheduleWithOtherCharacter(otherCharacters[i]);
            }

            if(changeDayButtonControllerArray == null)
            {
                changeDayButtonControllerArray = new UIButtonStateController[changeDayButtons.Length];
                for(int i = 0; i < changeDayButtonControllerArray.Length; i++)
                {
                    changeDayButtonControllerArray[i] = changeDayButtons[i].GetComponent<UIButtonStateController>();
                }
            }

            // A schedule without a Yesterday disables the yesterday button. A null schedule falls
            // to the else branch and leaves it enabled.
            if(character.schedule != null && character.schedule.Yesterday == null)
            {
                changeDayButtons[0].interactable = false;
            }
            else
            {
                changeDayButtonControllerArray[0].Unhighlight();
                changeDayButtons[0].interactable = true;
            }

            // Looks for a Sunday among the buttons from today onward. If today is Friday, index 3
            // is Sunday and the separator moves to sibling index 4; with no Sunday found it moves
            // to index 0.
            int dayIndexForSeparator = -1;
            for (int i = 1; i < changeDayButtonControllerArray.Length; i++)
            {
                changeDayButtonControllerArray[i].Unhighlight();

                DateTime thisDate = GameWorld.GameTime.CurrentDateTime.Date.AddDays(-1 + i);
                if(thisDate.DayOfWeek == System.DayOfWeek.Sunday)
                {
                    dayIndexForSeparator = i;
                }
            }

            separatorRT.SetSiblingIndex(dayIndexForSeparator + 1);

			UIButtonStateController buttonStateController = null;
			if (dayOffsetFromToday < 0)
			{
                buttonStateController = changeDayButtonControllerArray[0];
			}
			else
			{
				buttonStateController = changeDayButtonControllerArray[dayOffsetFromToday + 1];
			}

			if (buttonStateController != null)
			{
                buttonStateController.Highlight();
			}

            UpdateDateText();

            if(onDateChanged != null)
            {
                onDateChanged(currentScheduleDay.date);
            }
		}

        // Stored even when nothing was repopulated, so a later Populate returns to this offset.
        scheduleDayIndex = dayOffsetFromToday;
    }

    void UpdateDateText()
    {
        if(currentScheduleDay != null)
        {
            DateTime currentDate = currentScheduleDay.date;
            int day = (int)currentDate.DayOfWeek;
            // Deal with culture information which starts with Monday.
            if (day == 0)
                day = 7;

            // With Sunday mapped to 7, keys run from #days1 for Monday to #days7 for Sunday. A
            // Sunday on day 5 of month 3 reads #days7, #months3 and the ordinal of 5.
            dateText.text = string.Format("{0}, {1} {2}"
                , GameText.GetString("#days" + day)
                , GameText.GetString("#months" + currentDate.Month)
                , ToolBox.GetNumberAsOrdinal(currentDate.Day));
        }
    }

    void SetButtonsText()
    {
        for (int i = 0; i < changeDayButtons.Length; i++)
        {
            DateTime day = GameWorld.GameTime.CurrentDateTime.Date.AddDays(-1 + i);
            // Today's button keeps its own label; the rest get a short weekday name.
            if(day == GameWorld.GameTime.CurrentDateTime.Date)
            {
                continue;
            }

            int weekday = DateHelper.DayOfWeekAsInt(day.DayOfWeek);
            string text = GameText.GetString("#daysShort" + weekday);
            TextMeshProUGUI ugui = changeDayButtons[i].GetComponentInChildren<TextMeshProUGUI>();
            ugui.text = text;
        }
    }

    ScheduleDay UpdateKittyScheduleDay(int dayOffsetFromToday)
    {
        if(kittyScheduleDay == null)
        {
            kittyScheduleDay = new ScheduleDay();
            // Twenty-four one-hour activities cover hours 0 to 23, each ending up as free time
            // owned by the kitty character.
            for(int i = 0; i < 24; ++i)
            {
                ScheduleActivity activity = new ScheduleActivity(i, 1);
                activity.scheduleType = ScheduleActivityType.Other;
                activity.eventOwnerID = GameWorld.GameState.kitty.GetCharacterID();
                activity.activityKey = "#activityName104";
                activity.scheduleType = ScheduleActivityType.FreeTime;

                kittyScheduleDay.AddActivity(activity);
            }
        }

        // The offset is added to today's date, so -1 gives yesterday's date without using a
        // Yesterday entry.
        kittyScheduleDay.date = GameWorld.GameTime.CurrentDateTime.Date.AddDays(dayOffsetFromToday);
        return kittyScheduleDay;
    }
}
