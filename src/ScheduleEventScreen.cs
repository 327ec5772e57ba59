/*
 * Runs the flow for booking one planned event for a client: the static Schedule* methods first set
 * the event type, the location and any job, and Populate then either opens the date picker for the
 * current client or shows a directory to choose one. While the picker is open, the date-change
 * handler re-applies the time-slot limits for office hours, closed locations and an upcoming
 * couple event. Confirming a date builds a PlannedEvent, clears the client's day around it, hands
 * it to the schedule planner and returns to the town scene. Cancelling unhooks the date handler
 * and leaves by the same route.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ScheduleEventScreen : KittyvilleScreenBase
{
    [SerializeField]
    private UIScheduleDatePicker datePicker;
    [SerializeField]
    private UIDirectory directory;
    [SerializeField]
    private GameObject jobHeader;
    [SerializeField]
    private TextMeshProUGUI jobNameText;
    public Image[] jobStarImageArray;
    public TextMeshProUGUI vipText;
    public GameObject scheduleBackButtonGO;
    [SerializeField]
    private UIInfoMessageBox infoMessageBox;
    [SerializeField]
    private SpriteCollection commonUISpriteCollection;
    /// <summary>
    /// These fields are static so the static Schedule* methods can fill them before the screen
    /// exists. Populate reads them later. Their defaults give an office appointment at
    /// LocationHelper.kittyTowers.
    /// </summary>
    private static PlannedEventType eventTypeToSchedule = PlannedEventType.OfficeAppointment;
    private static string locationKeyForScheduledEvent = LocationHelper.kittyTowers;
    /// <summary>
    /// The client's next future RelationshipUp event, found while the salon info box is built. It
    /// limits which days and hours can be picked, and it decides whether a salon booking becomes an
    /// EventSalon. Each static Schedule* method clears it.
    /// </summary>
    private static PlannedEvent associatedEvent;
    private Character characterToSchedule;
    /// <summary>
    /// Kept only until an interview date is confirmed. Its time text is then refreshed and the
    /// reference is dropped.
    /// </summary>
    private static UISocialTimelineJobAdvert jobAdvert;

    public static Job job;


    private KittyMessageUI kittyUI;
    
    public void Populate()
    {
        // This HUD is only used for the "choose client" title in PickClientToSchedule, placed at
        // an explicit screen position.
        this.kittyUI = KittyMessageUI.MakeHUD();
        this.kittyUI.horizontalLayout = false;
        this.kittyUI.position = KittyMessageScreenPosition.Explicit;
        this.kittyUI.explicitPosition = new Vector3(-244, 168);
        
        Show();

        SceneToolbox.SetActive(datePicker.gameObject, false);
        SceneToolbox.SetActive(directory.gameObject, false);
        SceneToolbox.SetActive(infoMessageBox.gameObject, false);

        // Job is only set by ScheduleJobInterview, so the job header with its stars and name shows
        // only for interviews.
        if (job != null) {
            SceneToolbox.SetActive(jobHeader.gameObject, true);
            FillJobInfo(job);
        } else {
            SceneToolbox.SetActive(jobHeader.gameObject, false);
        }

        // When a client was set beforehand, for example by ScheduleSalonAppointment, the picker
        // opens straight away with its transition. Otherwise the directory is shown, and picking a
        // character from it calls ScheduleClient with no transition.
        if(GameWorld.GameState.client != null)
        {
            ScheduleClient(true);
        }
        else
        {
            PickClientToSchedule();
        }
    }

    void ScheduleClient(bool transition = false)
    {
        Top.Instance.Kitty.Hide(false);
        SceneToolbox.SetActive(datePicker.gameObject, true);
        SceneToolbox.SetActive(directory.gameObject, false);

        characterToSchedule = GameWorld.GameState.client;
        datePicker.Populate(characterToSchedule);
        // Hides the day button at offset -1, one day before the current date.
        datePicker.uiSchedulePage.HideButtonForDayOffset(-1);

        datePicker.onCancelPressed = OnCancelPressed;
        datePicker.DateSelectedDelegate = DateSelectedDelegate;

        // This is added again on every ScheduleClient call. DateSelectedDelegate and
        // OnCancelPressed remove it, so each date change re-applies the slot limits only while
        // this screen is open.
        datePicker.uiSchedulePage.onDateChanged += OnDateChanged;
        datePicker.uiSchedulePage.ResetToMidnightOnDateChange = true;
        
        // Office and hypnotherapy bookings get the same time-slot restriction. OnDateChanged
        // repeats this check for each newly shown date.
        if (eventTypeToSchedule == PlannedEventType.OfficeAppointment || eventTypeToSchedule == PlannedEventType.Hypnotherapy)
        {
            datePicker.DisableTimeslotsForOfficeAppointments();
        }

        // This must run before the associatedEvent check below, because for salon bookings this
        // call is what finds and sets associatedEvent.
        SetupInfoMessageBoxForSchedule();

        if(associatedEvent != null)
        {
            DisableDaysAfterAssociatedEvent();
            DisableTimeslotsAfterAssociatedEvent(GameWorld.GameTime.CurrentDateTime);
        }

        if (!string.IsNullOrEmpty(locationKeyForScheduledEvent))
        {
            // For a job interview the key is the recruitment centre building's townKey, set in
            // ScheduleJobInterview.
            datePicker.uiSchedulePage.uiSchedule.DisableScheduleTimesWhenLocationIsClosed(locationKeyForScheduledEvent);
        }

        // The directory path arrives here with transition false, so the picker is snapped to the
        // centre instead of sliding in.
        if (transition)
            datePicker.TransitionIn();
        else
            datePicker.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 0, 0);

        SceneToolbox.SetActive(scheduleBackButtonGO, true);

        if(eventTypeToSchedule == PlannedEventType.OfficeAppointment)
        {
            // During these two tutorials the back button is hidden and an extra slot-click check
            // is added. Both checks are removed again in DateSelectedDelegate.
            if (ToolBox.StringCompare(Top.Instance.Kitty.CurrentTutorialKey, "#tutFirstPM1"))
            {
                SceneToolbox.SetActive(scheduleBackButtonGO, false);
                datePicker.uiSchedulePage.uiSchedule.onScheduleSlotClicked += OnScheduleSlotClickedDuringLevelUpTutorial;
            }
            else if(ToolBox.StringCompare(Top.Instance.Kitty.CurrentTutorialKey, "#tutFirstProblem1"))
            {
                SceneToolbox.SetActive(scheduleBackButtonGO, false);
                datePicker.uiSchedulePage.uiSchedule.onScheduleSlotClicked += OnScheduleSlotClickedDuringProblemTutorial;
            }
        }
    }

    private void SetupInfoMessageBoxForSchedule() 
    {
        // Types with no case, such as Hypnotherapy, leave the message empty.
        string message = string.Empty;
        switch (eventTypeToSchedule)
        {
            case PlannedEventType.OfficeAppointment:
                
                message = GameText.Hardcoded("Kitty Towers Appointment");
                break;
            case PlannedEventType.Salon:
            case PlannedEventType.EventSalon:
                message = GameText.Hardcoded("Salon Appointment");
                break;
            case PlannedEventType.JobInterview:
                message = GameText.Hardcoded("Job Interview");
                break;
        }

        infoMessageBox.Populate(message);

        if (eventTypeToSchedule == PlannedEventType.OfficeAppointment)
        {
            // Three or more mistakes in the problem game, while the client still has unknown
            // problems, adds a warning line to the box.
            if (characterToSchedule.State.mistakesMadeInProblemGame >= 3 && characterToSchedule.Relationships.problems.GetNumberOfUnknownProblems() > 0)
            {
                infoMessageBox.AddItem("Won't discuss unknown problems again today", "cancel");
            }

        }
        else if (eventTypeToSchedule == PlannedEventType.Salon || eventTypeToSchedule == PlannedEventType.EventSalon)
        {
            PlannedEvent plannedEvent = null;
            // Every match overwrites the previous one, so when several future RelationshipUp
            // events exist for this client, the last one in the list is used.
            for(int i = 0; i < GameWorld.GameState.plannedEvents.Count; i++)
            {
                var evt = GameWorld.GameState.plannedEvents[i];
                if(evt.eventType == PlannedEventType.RelationshipUp && evt.specificDate > GameWorld.GameTime.CurrentDateTime && evt.clientCharacterID == GameWorld.GameState.client.GetCharacterID())
                {
                    plannedEvent = evt;
                }
            }

            if(plannedEvent != null)
            {
                associatedEvent = plannedEvent;
                string infoMessage = string.Empty;
                int hour = plannedEvent.specificDate.Hour;
                // Converts to a 12-hour clock: 15 shows as 3pm. Hour 0 shows as 12am, and 12 stays
                // 12pm.
                if(hour > 12)
                {
                    hour -= 12;
                }
                else if(hour == 0)
                {
                    hour = 12;
                }
                if(GameWorld.GameState.client.Relationships.PartnerRelationship.level == (int)PartnerRelationshipLevel.engaged)
                {
                    // The pronoun is "#hisPronoun" when genderNumber is 0 and "#herPronoun"
                    // otherwise. The am/pm suffix comes from the unconverted hour, so 12:00 reads
                    // 12pm.
                    infoMessage =
                        $"{GameWorld.GameState.client.firstName} is getting engaged to {(GameWorld.GameState.client.genderNumber == 0 ? GameText.GetString("#hisPronoun") : GameText.GetString("#herPronoun"))} partner on {plannedEvent.specificDate.DayOfWeek} at {hour}{(plannedEvent.specificDate.Hour < 12 ? "am" : "pm")}.";
                }
                else if(GameWorld.GameState.client.Relationships.PartnerRelationship.level == (int)PartnerRelationshipLevel.married)
                {
                    infoMessage = $"{GameWorld.GameState.client.firstName} is getting married to {(GameWorld.GameState.client.genderNumber == 0 ? GameText.GetString("#hisPronoun") : GameText.GetString("#herPronoun"))} partner on {plannedEvent.specificDate.DayOfWeek} at {hour}{(plannedEvent.specificDate.Hour < 12 ? "am" : "pm")}.";
                }
                else if(GameWorld.GameState.client.Relationships.PartnerRelationship.level == (int) PartnerRelationshipLevel.moveInWithEachOther)
                {
                    infoMessage = $"{GameWorld.GameState.client.firstName} is planning to leave Kittyville with {(GameWorld.GameState.client.genderNumber == 0 ? GameText.GetString("#hisPronoun") : GameText.GetString("#herPronoun"))} partner on {plannedEvent.specificDate.DayOfWeek} at {hour}{(plannedEvent.specificDate.Hour < 12 ? "am" : "pm")}.";
                }
                // If the partner level matches none of the three cases, the item is added with an
                // empty text.
                infoMessageBox.AddItem(GameText.Hardcoded(infoMessage), "Question");

                DateTime makeoverTime = plannedEvent.specificDate.AddHours(-1);
                ScheduleDay day = GameWorld.GameState.client.schedule.GetDayByDate(makeoverTime.Date);
                // The makeover slot is the hour before the event; an event at 18:00 checks hour
                // 17. An event at midnight checks hour 23 of the day before.
                ScheduleActivity scheduleActivity = day.GetScheduleActivityForHour(makeoverTime.Hour);

                // A fixed activity in that hour means the makeover cannot be booked, so the box
                // says so. Otherwise it suggests booking that hour.
                if (ScheduleHelper.IsImmutableActivity(scheduleActivity, day))
                {
                    infoMessageBox.AddItem($"{GameWorld.GameState.client.firstName} can't have a makeover for this event as {(GameWorld.GameState.client.genderNumber == 0 ? GameText.GetString("#hisPronoun") : GameText.GetString("#herPronoun"))} schedule is busy.", "cancel");
                }
                else
                {
                    infoMessageBox.AddItem($"Choose the hour before this event so that {GameWorld.GameState.client.firstName} can have a makeover for it.", "accept");
                }
            }
        }
    }

    /// <summary>
    /// Runs the same restrictions as ScheduleClient, but against the date the schedule page now
    /// shows. The exception is day hiding, which is set only once.
    /// </summary>
    private void OnDateChanged(System.DateTime dateTime)
    {
        if (eventTypeToSchedule == PlannedEventType.OfficeAppointment || eventTypeToSchedule == PlannedEventType.Hypnotherapy)
        {
            datePicker.DisableTimeslotsForOfficeAppointments();
        }

        if (associatedEvent != null)
        {
            DisableTimeslotsAfterAssociatedEvent(dateTime);
        }

        if (!string.IsNullOrEmpty(locationKeyForScheduledEvent))
        {
            datePicker.uiSchedulePage.uiSchedule.DisableScheduleTimesWhenLocationIsClosed(locationKeyForScheduledEvent);
        }
    }

    void PickClientToSchedule()
    {
        SceneToolbox.SetActive(directory.gameObject, true);
        SceneToolbox.SetActive(datePicker.gameObject, false);

        // The directory starts off-screen at x 1100 and slides to 0 over 0.3 seconds.
        // OnCancelPressed slides it back out the same way.
        directory.Populate(OnDirectoryButtonPressed);
        directory.transform.localPosition = new Vector3(1100, 0, 0);
        LeanTween.moveLocalX(directory.gameObject, 0, 0.3f).setEase(LeanTweenType.easeOutQuart);


        Top.Instance.Kitty.ShowTitle("#kittyUIChooseClient", kittyUI, TopKittyMessage.MessageType.UI);
        Top.Instance.Kitty.SetScale(0.8f);
    }

    void OnDirectoryButtonPressed(Character character)
    {
        // Setting the shared client first matters, because ScheduleClient reads the character to
        // schedule from GameState.client.
        GameWorld.GameState.client = character;
        ScheduleClient();
    }


    void DateSelectedDelegate(System.DateTime dateTime)
    {
        // Unhooks every handler ScheduleClient added, so a later opening of this screen does not
        // stack old handlers on the same date picker.
        datePicker.uiSchedulePage.onDateChanged -= OnDateChanged;

        datePicker.uiSchedulePage.uiSchedule.onScheduleSlotClicked -= OnScheduleSlotClickedDuringLevelUpTutorial;
        datePicker.uiSchedulePage.uiSchedule.onScheduleSlotClicked -= OnScheduleSlotClickedDuringProblemTutorial;

        var plannedEvent = new PlannedEvent();

        plannedEvent.clientCharacterID = characterToSchedule.GetCharacterID();
        // The event starts with no other character and no problem (-1 for both). Only job
        // interviews put anything in data, which is the job's id.
        plannedEvent.otherCharacterID = -1;
        plannedEvent.specificDate = dateTime;
        plannedEvent.locationKey = locationKeyForScheduledEvent;
        plannedEvent.eventType = eventTypeToSchedule;
        plannedEvent.problemID = -1;

        if (plannedEvent.eventType == PlannedEventType.JobInterview)
        {
            plannedEvent.data = job.id;
            // The client is recorded both as a past applicant and as the current applicant for the
            // job.
            job.previousApplicants.Add(characterToSchedule.GetCharacterID());
            job.currentApplicantId = characterToSchedule.GetCharacterID();

            if (jobAdvert != null)
            {
                jobAdvert.UpdateTimeText(GameWorld.GameTime.CurrentDateTime);
                jobAdvert = null;
            }
                
        }
        else if(plannedEvent.eventType == PlannedEventType.Salon && associatedEvent != null)
        {
            DateTime makeoverTime = associatedEvent.specificDate.AddHours(-1);
            if(dateTime.Date == makeoverTime.Date)
            {
                // Only a salon exactly one hour before the couple's event becomes an EventSalon
                // makeover; for an event at midnight that is hour 23 of the day before.
                if(dateTime.Hour == makeoverTime.Hour)
                {
                    plannedEvent.eventType = PlannedEventType.EventSalon;
                }
            }
        }

        // The subject is null here, so only the client's schedule is cleared.
        AddPlannedEventToSchedule(plannedEvent, characterToSchedule, null);

        // The static job is cleared so that a later Populate with no interview does not show the
        // job header.
        job = null;
        this.SceneRoot.Flow(KittyvilleSceneFlow.Kittyville);
    }

    public void OnCancelPressed()
    {
        datePicker.uiSchedulePage.onDateChanged -= OnDateChanged;
        job = null;

        // An active directory means no client has been chosen yet. The directory slides out, and
        // the scene changes only when that tween completes, while the kitty message is hidden at
        // once.
        if (directory.gameObject.activeSelf)
        {
            LeanTween.moveLocalX(directory.gameObject, 1100f, 0.3f).setEase(LeanTweenType.easeOutQuart)
                .setOnComplete(() =>
                {
                    this.SceneRoot.Flow(KittyvilleSceneFlow.Kittyville);
                });
            Top.Instance.Kitty.Hide(true);
        }
        else
            datePicker.TransitionOut(() =>
            {
                this.SceneRoot.Flow(KittyvilleSceneFlow.Kittyville);
            });
    }

    /* This static functions are used to schedule events from different parts of the UI, when associated Character and/or location are known */
    public static void ScheduleSalonAppointment(Character character)
    {
        // Each of these static setters clears any previous associatedEvent and picks the type and
        // location for the next Populate. The two appointment setters also set the client.
        associatedEvent = null;
        GameWorld.GameState.client = character;
        eventTypeToSchedule = PlannedEventType.Salon;
        locationKeyForScheduledEvent = LocationHelper.salon;
    }

    public static void ScheduleOfficeAppointment(Character character)
    {
        associatedEvent = null;
        GameWorld.GameState.client = character;
        eventTypeToSchedule = PlannedEventType.OfficeAppointment;
        locationKeyForScheduledEvent = LocationHelper.kittyTowers;
    }

    public static void ScheduleJobInterview(Job potentialJob, UISocialTimelineJobAdvert currentJobAdvert)
    {
        associatedEvent = null;
        job = potentialJob;
        jobAdvert = currentJobAdvert;
        eventTypeToSchedule = PlannedEventType.JobInterview;
        // This setter does not touch GameState.client. If no client is set, Populate sends the
        // player to the directory to choose one.
        locationKeyForScheduledEvent = GameWorld.GameState.map.GetBuilding(LocationHelper.recruitmentCenter).townKey;
    }

    void FillJobInfo(Job job) {
        int currentJobLevel = InterestOccupationHelper.GetOccupationLevel(job.occupationKey);

        // There are three stars, and a star is filled while its position is within the level.
        // Example: level 2 gives two filled stars and one empty one. The VIP text below shows only
        // at level 4.
        for (int i = 0; i < 3; i++) {
            if (i + 1 <= currentJobLevel) {
                jobStarImageArray[i].sprite = commonUISpriteCollection.GetSpriteByName("star");
            } else {
                jobStarImageArray[i].sprite = commonUISpriteCollection.GetSpriteByName("star_empty");
            }
        }

        SceneToolbox.SetActive(vipText.gameObject, currentJobLevel == 4);

        jobNameText.text = InterestOccupationHelper.GetOccupationString(job.occupationKey);
    }

    private void AddPlannedEventToSchedule(PlannedEvent plannedEvent, Character client, Character subject) {
        if (plannedEvent != null)
        {
            GameWorld.GameState.plannedEvents.Add(plannedEvent);

            ScheduleUpdater scheduleUpdater = GameWorld.GameState.gameSimulation.ScheduleUpdater;

            // Whole days between the event's date and today. Example: an event on a date two days
            // ahead gives 2. This is used to clear that day of the schedule.
            int dayOffset = (plannedEvent.specificDate.Date - GameWorld.GameTime.CurrentDateTime.Date).Days;

            var day = client.schedule.GetDayByDate(plannedEvent.specificDate.Date);
            var activity = day.GetScheduleActivityForHour(plannedEvent.specificDate.Hour);
            // Whatever activity sits in the event's hour is removed and marked cancelled before
            // the day's other activities are thinned out.
            day.RemoveAndResolveActivity(activity, plannedEvent.specificDate.Hour);
            day.ActivityWasCancelled(activity);
            if(subject != null)
            {
                var otherDay = subject.schedule.GetDayByDate(plannedEvent.specificDate.Date);
                activity = otherDay.GetScheduleActivityForHour(plannedEvent.specificDate.Hour);
                otherDay.RemoveAndResolveActivity(activity, plannedEvent.specificDate.Hour);
                otherDay.ActivityWasCancelled(activity);
            }
            
            // The day is cleared with the invite-retaining removal rule before the planner places
            // the event. After that, a full update runs for all characters.
            scheduleUpdater.RemoveActivitiesForCharacterOnDay(client,scheduleUpdater.RetainInvitedActivitiesRemovalFunction,dayOffset);
            if(subject != null)
            {
                scheduleUpdater.RemoveActivitiesForCharacterOnDay(subject,scheduleUpdater.RetainInvitedActivitiesRemovalFunction,dayOffset);
            }
            

            GameWorld.GameState.gameSimulation.SchedulePlanner.PutPlannedEventOnSchedule(plannedEvent);
            scheduleUpdater.FullUpdateForAllCharacters();
        }
    }

    private void DisableDaysAfterAssociatedEvent()
    {
        // Offset of the day after the event. Example: an event two days ahead gives 3, so the
        // buttons for offsets 3 to 6 are hidden. An event six or more days ahead hides none.
        int index = (int)(associatedEvent.specificDate.Date - GameWorld.GameTime.CurrentDateTime.Date).TotalDays + 1;
        for(int i = index; i < 7; ++i)
        {
            datePicker.uiSchedulePage.HideButtonForDayOffset(i);
        }
    }

    private void DisableTimeslotsAfterAssociatedEvent(DateTime dateTime)
    {
        // Applies on the event's date and on any later date shown. Example: an event at 18:00
        // disables hours 19 to 23.
        if(dateTime.Date >= associatedEvent.specificDate.Date)
        {
            int hour = associatedEvent.specificDate.Hour;
            for(int i = hour + 1; i < 24; ++i)
            {
                datePicker.uiSchedulePage.uiSchedule.DisableItemAtHour(i, GameText.Hardcoded("After event"));
            }
        }
    }

    /* 
     * This is a work around.
     * The delegate is used in the TimePicker from the UIScheduleDatePicker to lock the timeslot this event is scheduled on
        * We don't want that behaviour in these tutorials (since the event dates are usually asking for some leniency in the day)
        * Luckily, if you choose a date 5+ days from the tutorial start date, it loops back around which gives us the opportunity to filter the date here
    */
    private void OnScheduleSlotClickedDuringLevelUpTutorial(int hour)
    {
        DateTime pickedDate = this.datePicker.uiSchedulePage.CurrentDate;
        // Example: if the game started on day 1 and the pick falls on day 7, the gap is more than
        // 5 days, so the kitty complains and the pick is cancelled.
        if((pickedDate - GameWorld.GameState.gameTimeStartTime.Date).TotalDays > 5)
        {
            string kittyKey = "#kittyScheduleOfficeDateWrong";
            string kittyMessage = GameText.GetString(kittyKey);
            Top.Instance.Kitty.ShowMessage(kittyKey, kittyMessage, KittyUIHelper.GetKittyFaceForMessageKey(kittyKey), KittyMessageUI.MakeDefault());

            this.datePicker.CancelDate();
        }
    }

    private void OnScheduleSlotClickedDuringProblemTutorial(int hour)
    {
        // during the problem game, events happen in free timeslots
        // loop from the current date until a free timeslot is found

        // count up to 6 days from the current day to check for a free timeslot
        int dayOffset = 0;
        // From 20:00 onward, the search starts at tomorrow (offset 1) instead of today.
        if(GameWorld.GameTime.CurrentHour > 19)
        {
            dayOffset = 1;
        }

        ScheduleDay availableDay = null;
        // Checks at most day offsets 0 to 5 and stops at the first day that has a movable activity
        // whose scheduleType is not the enum's default value.
        while (availableDay == null && dayOffset < 6)
        {
            availableDay = GameWorld.GameState.client.schedule.GetDayByNumber(dayOffset);
            bool dayHasFreeTimeslot = false;
            for (int hr = 0; hr < 24; hr++)
            {
                var scheduleActivity = availableDay.GetScheduleActivityForHour(hr);
                if (scheduleActivity != null)
                {
                    if (!ScheduleHelper.IsImmutableActivity(scheduleActivity, availableDay)) // activity is movable, so could be picked in previous runs, or is free timeslot
                    {
                        // Movable slots that hold the default activity type do not count as free.
                        if (scheduleActivity.scheduleType != default(ScheduleActivityType))
                        {
                            dayHasFreeTimeslot = true;
                        }
                    }
                }
            }
            if (!dayHasFreeTimeslot)
            {
                availableDay = null;
                dayOffset++;
            }
        }

        DateTime pickedDate = this.datePicker.uiSchedulePage.CurrentDate;
        // If no day qualifies, the pick is left as it is.
        if (availableDay == null)
        {
            return;
        }
        // Only picks later than 23:59 on the first free day are rejected. Picks on that day or
        // earlier pass.
        DateTime availableDate = availableDay.date;

        /// create an available DateTime but at end of day as a margin of error
        DateTime endOfDay = availableDate.AddHours(23).AddMinutes(59);

        // if the picked date is for a DateTime after end of day, make user unpick it and try again
        if (pickedDate > endOfDay)
        {
            var correctDay = availableDay.date; // tell player the free day
            // The @scheduleDay replacement is set only around this ShowMessage call and cleared
            // right after it.
            Top.Instance.Kitty.ProcessString = (text) => {
                // format day (like "Monday") with #id syntax for localisation
                text = text.Replace("@scheduleDay", GameText.Hardcoded(correctDay.DayOfWeek.ToString()));
                return text;
            };
            string kittyKey = "#kittyScheduleProblemDateWrong"; // response if trying to pick a date that isn't available
            string kittyMessage = GameText.GetString(kittyKey);
            Top.Instance.Kitty.ShowMessage(kittyKey, kittyMessage, KittyUIHelper.GetKittyFaceForMessageKey(kittyKey), KittyMessageUI.MakeDefault());
            Top.Instance.Kitty.ProcessString = null;
            datePicker.CancelDate();
        }

    }
}
