/*
 * Drives a test scene for character schedules. On Start it sets up the planner and an updater
 * built around it, subscribes to tab and hour events, and creates a couple with jobs, a house and
 * four places of interest. Time moves through GameTime.StepHour, and each hour change may start a
 * new day, plan one hour at a time when testHourlyDecisions is set, or switch starting activities
 * to worrying, then refreshes the day view with ChangeTab(0). The displayed character comes from
 * characterIndex, two characters per couple, and the bio, day view and decision list all read from
 * that character.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using TMPro;


public class ScheduleTesting : MonoBehaviour
{
    /// <summary>
    /// When true, activities are planned one hour at a time in OnGameTimeHourChanged and decision
    /// snapshots are recorded; when false, whole days are generated up front and the M key
    /// cancellation is enabled.
    /// </summary>
    public bool testHourlyDecisions = false;

    //Characters
    public CharacterVisuals characterVisuals;
    public UIBio bio;
    public UITabControl bioTabControl;
    public Text typeText;

    //Schedule
    public UIDebugSchedule uiSchedule;
    public UITabControl daysTabControl;
    public TextMeshProUGUI dateText;
    public TextMeshProUGUI timeText;
    public Button yesterdayButton;


    //Plans
    public ScrollRect planningScrollRect;
    public UISchedulePlanItem planItemPrefab;
    /// <summary>
    /// Rows for the decision panel, reset and reused on every redraw.
    /// </summary>
    ItemPool<UISchedulePlanItem> planItemPool = new ItemPool<UISchedulePlanItem>();
    /// <summary>
    /// Keyed by character ID and holding copies of the planner's masterPlanningList from the last
    /// hourly decision; only the two generated characters get entries, and indexing by any other ID
    /// throws KeyNotFoundException.
    /// </summary>
    Dictionary<int, BetterList<SchedulingInfo>> characterSchedulingDecisionDict = new Dictionary<int, BetterList<SchedulingInfo>>();

    //Buildings (testing)
    SchedulePlanner schedulePlanner = new SchedulePlanner();
    /// <summary>
    /// Must hold at least five entries, because GenerateNewCharacter and the E key write to indices
    /// 0 through 4.
    /// </summary>
    public KittyvilleBuilding[] buildings = new KittyvilleBuilding[0];

    /// <summary>
    /// The generated couple's first character; the hour handler plans for it and its partner,
    /// whichever character is on display.
    /// </summary>
    Character character = null;
    /// <summary>
    /// Display cursor: divided by 2 it gives the couple index, and the remainder picks character1
    /// (0) or character2 (1).
    /// </summary>
    int characterIndex;

    ScheduleUpdater scheduleUpdater;

    // Use this for initialization
    void Start()
    {
        // Setup must run before the updater is built from the planner and before
        // GenerateNewCharacter plans schedules.
        schedulePlanner.Setup();
        scheduleUpdater = new ScheduleUpdater(schedulePlanner);

        planItemPool.Setup(planItemPrefab);

        bioTabControl.TabChangedEvent += OnBioTabChanged;
        daysTabControl.TabChangedEvent += OnDayTabChanged;

        // Subscribed before the character is generated, so every later StepHour call goes through
        // OnGameTimeHourChanged.
        GameWorld.GameTime.HourChanged += OnGameTimeHourChanged;

        GenerateNewCharacter();
    }

    public void GenerateNewCharacter()
    {
        // Overwritten below by the couple maker's first character.
        character = Character.Create();

        CharacterCreateParameters parms1 = new CharacterCreateParameters();
        parms1.FullRandom();
        parms1.validStereotypes.Clear();
        parms1.validStereotypes.Add(StereoType.Glam);
        parms1.successLevel = 1;

        // Built from parms1 through the copy constructor, so the second partner starts from the
        // Glam-only, success-level-1 settings.
        CharacterCreateParameters parms2 = new CharacterCreateParameters(parms1);

        CharacterCoupleMaker maker = new CharacterCoupleMaker();
        CharacterCouple couple = maker.GetCouple(parms1, parms2);
        character = couple.character1;
        GameWorld.GameState.couples.Add(couple);

        CharacterRelationshipUpdater updater = new CharacterRelationshipUpdater();
        updater.MakePartners(couple.character1, couple.character2, GameWorld.GameTime.CurrentDateTime, ActivityHelper.characterScoring);

        character.Personality.RevealAll();

        typeText.text = GameText.GetString("#stereo0" + character.outerTypeNumber) + " / " + GameText.GetString("#stereo0" + character.innerTypeNumber);

        character.Occupation.SetupNew("#jobName86", false, OccupationShiftType.Day);
        couple.character2.Occupation.SetupNew("#jobName77", false, OccupationShiftType.Late);

        // The house takes index 0; the four places of interest below all share position (22, 7).
        buildings[0].building = GameWorld.GameState.AddBuildingToKittyville(17, 2, new Vector2(1, 1), BuildingType.House, "#house001", true);

        // Cleared so IDs from an earlier couple don't linger; Add throws if an ID is already
        // present.
        characterSchedulingDecisionDict.Clear();
        characterSchedulingDecisionDict.Add(character.GetCharacterID(), new BetterList<SchedulingInfo>());
        characterSchedulingDecisionDict.Add(couple.character2.GetCharacterID(), new BetterList<SchedulingInfo>());

        buildings[1].building = GameWorld.GameState.AddBuildingToKittyville(22, 7, new Vector2(1, 1), BuildingType.PlaceOfInterest, "#location008", true);
        buildings[2].building = GameWorld.GameState.AddBuildingToKittyville(22, 7, new Vector2(1, 1), BuildingType.PlaceOfInterest, "#location003", true);
        buildings[3].building = GameWorld.GameState.AddBuildingToKittyville(22, 7, new Vector2(1, 1), BuildingType.PlaceOfInterest, "#location005", true);
        buildings[4].building = GameWorld.GameState.AddBuildingToKittyville(22, 7, new Vector2(1, 1), BuildingType.PlaceOfInterest, "#location010", true);


        // Buildings without an owner go to couples[0], the first couple in the game state, which
        // is the one just added only if the list was empty before.
        for (int i = 0; i < buildings.Length; i++)
        {
            if (buildings[i].building != null && buildings[i].building.couple == null)
            {
                buildings[i].building.couple = GameWorld.GameState.couples[0];
            }
        }

        // Proximity is recomputed for every placed building against the whole array, house
        // included.
        BetterList<KittyvilleBuilding> list = new BetterList<KittyvilleBuilding>();
        list.AddRange(buildings);

        for (int i = 0; i < buildings.Length; i++)
        {
            if (buildings[i].building != null)
            {
                KittyvilleBuilding building = buildings[i];
                building.UpdateBuildingProximityList(list);
            }
        }

        bool lateStart = GameWorld.GameTime.CurrentHour > 20;
        schedulePlanner.SetupScheduleForCharacter(character, false, lateStart);         
        schedulePlanner.SetupScheduleForCharacter(couple.character2, false, lateStart);

        // In hourly mode, days are left empty and filled hour by hour instead.
        if(!testHourlyDecisions)
        {
            GenerateScheduleDays();
        }
        // Resets the day tab before ChangeCharacter reads daysTabControl.tabIndex.
        daysTabControl.ChangeTab(0); //call change day with day gen
        ChangeCharacter(character);
    }

    /// <summary>
    /// Moves the cursor by change and wraps. With 3 couples, index 5 plus 1 gives 6, couple 6/2 = 3
    /// is out of range, so it resets to 0; index 0 minus 1 gives -1, reset to 3*2-1 = 5. Any
    /// overshoot wraps to 0 or to the last index rather than by modulo.
    /// </summary>
    public void UpdateDisplayCharacter(int change)
    {
        characterIndex += change;
        
        if(change >= 0)
        {
            int coupleIndex = characterIndex / 2;
            if (coupleIndex >= GameWorld.GameState.couples.size)
            {
                characterIndex = 0;
            }
        }
        else
        {
            if(characterIndex < 0)
            {
                characterIndex = GameWorld.GameState.couples.size * 2 - 1;
            }
        }

        Character character = GetCharacterByIndex();
        ChangeCharacter(character);

    }

    /// <summary>
    /// Steps hour by hour until the calendar day changes, so the hour handler runs for every hour
    /// including midnight, then calls MakeScheduleForNewDay for the generated character only.
    /// </summary>
    public void ScheduleAdvanceButtonClicked() 
    {
        // Captured once; the loop compares its Day with the live current time.
        DateTime dt = GameWorld.GameTime.CurrentDateTime;
        while (dt.Day == GameWorld.GameTime.CurrentDateTime.Day)
        {
            GameWorld.GameTime.StepHour();
        }

        schedulePlanner.MakeScheduleForNewDay(character);

        daysTabControl.ChangeTab(0);
    }

    /// <summary>
    /// Shows the displayed character's previous day, or an empty ScheduleDay when there is none,
    /// and takes control away from the day tabs.
    /// </summary>
    public void YesterdayButtonClicked()
    {
        Character character = GetCharacterByIndex();
        if (character.schedule.Yesterday != null)
        {
            ChangeDay(character.schedule.Yesterday);
        }
        else
        {
            ChangeDay(new ScheduleDay());
        }

        daysTabControl.hasControl = false;  
    }

    // Update is called once per frame
    void Update()
    {
        // Space steps one hour, D regenerates all days, E clears activities and re-adds the places
        // of interest, M cancels the activity after the current one.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            StepHourButtonClicked(1);
        }
        else if (Input.GetKeyDown(KeyCode.D))
        {
          GenerateScheduleDays();
        }
        else if (Input.GetKeyDown(KeyCode.E))
        {
            // Activities are cleared for every character before the buildings are replaced.
            scheduleUpdater.RemoveActivitiesForAllCharacters(scheduleUpdater.GeneralActivityRemovalFunction, -1);      

            daysTabControl.ChangeTab(0);          

            // Overwrites slots 1 to 4 with new buildings at the same position; slot 1 now uses a
            // different location key than at generation.
            buildings[1].building = GameWorld.GameState.AddBuildingToKittyville(22, 7, new Vector2(1, 1), BuildingType.PlaceOfInterest, "#location001", true);
            buildings[2].building = GameWorld.GameState.AddBuildingToKittyville(22, 7, new Vector2(1, 1), BuildingType.PlaceOfInterest, "#location003", true);
            buildings[3].building = GameWorld.GameState.AddBuildingToKittyville(22, 7, new Vector2(1, 1), BuildingType.PlaceOfInterest, "#location005", true);
            buildings[4].building = GameWorld.GameState.AddBuildingToKittyville(22, 7, new Vector2(1, 1), BuildingType.PlaceOfInterest, "#location010", true);


            // The ownership and proximity pass from GenerateNewCharacter is repeated so the new
            // buildings get an owner and neighbour lists.
            for (int i = 0; i < buildings.Length; i++)
            {
                if (buildings[i].building != null && buildings[i].building.couple == null)
                {
                    buildings[i].building.couple = GameWorld.GameState.couples[0];
                }
            }

            //Proximity updating. This just means buildings are next to each other. This needs to update once we add a new building.

            BetterList<KittyvilleBuilding> list = new BetterList<KittyvilleBuilding>();
            list.AddRange(buildings);

            for (int i = 0; i < buildings.Length; i++)
            {
                if (buildings[i].building != null)
                {
                    KittyvilleBuilding building = buildings[i];
                    building.UpdateBuildingProximityList(list);
                }
            }
        }
        else if (Input.GetKeyDown(KeyCode.M) && !testHourlyDecisions)
        {
            //Manually cancelled

            ScheduleActivity activity = character.schedule.Today.GetScheduleActivityForHour(GameWorld.GameTime.CurrentHour);
            // Nothing is scheduled this hour, so there is no following activity to cancel.
            if (activity == null)
            {
                return;
            }
            // The next activity is looked up at the hour the current one ends: an activity
            // starting at 9 with duration 3 ends at 12, so the one at 12 is cancelled and all
            // characters are then fully updated.
            int activityEnd = character.schedule.Today.GetActivityStartTime(activity) + activity.duration;
            ScheduleActivity nextActivity = character.schedule.Today.GetScheduleActivityForHour(activityEnd);

            if (nextActivity != null)
            {
                character.schedule.Today.CancelActivity(nextActivity);

                scheduleUpdater.FullUpdateForAllCharacters();
                daysTabControl.ChangeTab(0);
            }         
        }
    }

    /// <summary>
    /// Each StepHour raises HourChanged, so stepAmount n runs the hour handler n times; zero or a
    /// negative value does nothing.
    /// </summary>
    public void StepHourButtonClicked(int stepAmount)
    {
        for(int i = 0; i < stepAmount; i++)
        {
            GameWorld.GameTime.StepHour();
        }
    }

    /// <summary>
    /// Works on the generated character and the partner found by partnerID, not on the displayed
    /// one. At hour 0 both get a new day; hourly mode then sets up the day start, otherwise the
    /// updater refreshes all characters' days with argument 6.
    /// </summary>
    void OnGameTimeHourChanged(int hour)
    {
        Character character0 = character;
        Character character1 = GameWorld.GameState.GetCharacterByID(character0.Relationships.partnerID);

        if (hour == 0)
        {
            schedulePlanner.MakeScheduleForNewDay(character0);
            schedulePlanner.MakeScheduleForNewDay(character1);

            if(testHourlyDecisions)
            {
                schedulePlanner.SetupScheduleAtStartOfDay(character0, character0.schedule.Today);
                schedulePlanner.SetupScheduleAtStartOfDay(character1, character1.schedule.Today);               
            }
            else
            {
                scheduleUpdater.UpdateDayForAllCharacters(6);
            }
        }

        if (testHourlyDecisions)
        {
            schedulePlanner.UpdateSchedulingLocations(hour);
            if (character0.schedule.Today.IsScheduleEmptyAtHour(hour))
            {
                // An empty hour is filled by the planner, which is asked once more if the returned
                // activity doesn't start at this hour; the planner's masterPlanningList is then
                // copied for this character and the panel is redrawn if this character is on
                // screen.
                ScheduleActivity activity = schedulePlanner.PlanActivityForHour(character0, character0.schedule.Today, hour);

                if (activity.startTime != hour)
                {
                    activity = schedulePlanner.PlanActivityForHour(character0, character0.schedule.Today, hour);
                }

                // Cleared first so the list holds only this hour's decisions.
                characterSchedulingDecisionDict[character0.GetCharacterID()].Clear();
                AddInfoToDecisionList(character0.GetCharacterID(), schedulePlanner.masterPlanningList);

                if (GetCharacterByIndex() == character0)
                {
                    UpdateDecisionListUI(character0);
                }
            }

            if (character1.schedule.Today.IsScheduleEmptyAtHour(hour))
            {
                ScheduleActivity activity = schedulePlanner.PlanActivityForHour(character1, character1.schedule.Today, hour);

                if (activity.startTime != hour)
                {
                    activity = schedulePlanner.PlanActivityForHour(character1, character1.schedule.Today, hour);
                }

                characterSchedulingDecisionDict[character1.GetCharacterID()].Clear();
                AddInfoToDecisionList(character1.GetCharacterID(), schedulePlanner.masterPlanningList);

                if (GetCharacterByIndex() == character1)
                {
                    UpdateDecisionListUI(character1);
                }
            }
        }

        // Each character starting an activity this hour may be switched to worrying; every one is
        // checked, and in full-day mode a single switch is enough to rebuild all days from hour 0.
        bool updateAll = false;
        BetterList<Character> characters = GameWorld.GameState.GetFullListOfCharacters();
        for (int i = 0; i < characters.size; i++)
        {
            if(characters[i].schedule.Today.IsStartingNewActivityAtHour(hour))
            {
                bool updatedToWorrying = schedulePlanner.ConvertActivityToWorryingIfNeeded(characters[i], characters[i].schedule.Today, characters[i].schedule.Today.GetScheduleActivityForHour(hour));

                if(updatedToWorrying && !testHourlyDecisions && !updateAll)
                {
                    updateAll = true;
                }
            }
        }

        if (!testHourlyDecisions)
        {
            if (updateAll)
            {
                scheduleUpdater.UpdateDayForAllCharacters(0);
            }
        }

        daysTabControl.ChangeTab(0); //I had this here just so it updates stuff for '0'.
    }

    /// <summary>
    /// Rebuilds every character's schedule, then refreshes the day view.
    /// </summary>
    void GenerateScheduleDays()
    {
        scheduleUpdater.FullUpdateForAllCharacters();
        daysTabControl.ChangeTab(0); //I had this here just so it updates stuff for '0'.
    }

    void OnBioTabChanged(int tabIndex)
    {
        bio.ShowPage(tabIndex);
    }

    /// <summary>
    /// Tabs 0 to 6 map to schedule days by number, and higher tabs are ignored; the yesterday
    /// button is enabled only on tab 0 when a previous day exists.
    /// </summary>
    void OnDayTabChanged(int tabIndex)
    {
        if(tabIndex < 7)
        {
            ScheduleDay day = GetCharacterByIndex().schedule.GetDayByNumber(tabIndex);
            ChangeDay(day);
            yesterdayButton.interactable = (tabIndex == 0) && (GetCharacterByIndex().schedule.Yesterday != null);
        }
      
    }

    /// <summary>
    /// The highlight is cleared first, so the current hour is highlighted only when today is shown.
    /// </summary>
    void ChangeDay(ScheduleDay day)
    {
        Character character = GetCharacterByIndex();

        uiSchedule.SetHighlightedSlot(-1);
        uiSchedule.Populate(character, character.schedule, day);

        if (day == character.schedule.Today)
        {
            uiSchedule.SetHighlightedSlot(GameWorld.GameTime.CurrentHour);
        }

        // The weekday goes in parentheses on the first line, then day/month/year with no zero
        // padding.
        dateText.text = string.Format("({3})\n{0}/{1}/{2}", day.date.Day, day.date.Month, day.date.Year, day.date.DayOfWeek);

        ChangeTime();               
    }

    void ChangeTime()
    {
        // Time moves in whole hours, so the minutes are always zero: hour 7 shows "07:00".
        timeText.text = string.Format("{0:00}:{1:00}", GameWorld.GameTime.CurrentHour, 0);
    }


    /// <summary>
    /// The day shown keeps the currently selected tab, now read from the new character's schedule.
    /// </summary>
    void ChangeCharacter(Character character)
    {
        //Visuals
        characterVisuals.character = character;
        characterVisuals.GenerateCharacter();

        //Bio
        bio.Populate(character);

        //Sched
        ChangeDay(character.schedule.GetDayByNumber(daysTabControl.tabIndex));

        //DecisionTest

        UpdateDecisionListUI(character);
    }

    /// <summary>
    /// Each entry is copied into a new instance of its runtime type, so every concrete type needs a
    /// parameterless constructor for Activator.CreateInstance; failed copies are skipped. It
    /// appends, so callers clear the list first.
    /// </summary>
    void AddInfoToDecisionList(int characterID, List<SchedulingInfo> infoList)
    {
        BetterList<SchedulingInfo> decisionList = characterSchedulingDecisionDict[characterID];

        for (int i = 0; i < infoList.Count; i++)
        {
            Type concreteType = infoList[i].GetType();
            object infoCopy = Activator.CreateInstance(concreteType);
            bool didCopy = Cloner.DeepCopy(infoList[i], ref infoCopy);
            if (didCopy == true)
            {
                decisionList.Add(infoCopy as SchedulingInfo);
            }
        }
    }

    /// <summary>
    /// A character without a dictionary entry leaves the panel as it was. Otherwise the pool is
    /// reset and rows are added from the end of the list backwards, skipping empty entries.
    /// </summary>
    void UpdateDecisionListUI(Character character)
    {
        if (characterSchedulingDecisionDict.ContainsKey(character.GetCharacterID()))
        {
            //Planning feedback
            BetterList<SchedulingInfo> pList = characterSchedulingDecisionDict[character.GetCharacterID()];

            planItemPool.ResetPool();

            for (int i = pList.Count - 1; i >= 0; i--)
            {
                if (!pList[i].IsEmpty)
                {
                    UISchedulePlanItem item = planItemPool.GetItemFromPool();

                    SceneToolbox.SetParent(item.gameObject, planningScrollRect.content.gameObject, false);
                    SceneToolbox.SetActive(item.gameObject, true);

                    item.Populate(pList[i]);
                }
            }
        }
    }

    /// <summary>
    /// Index 3 gives couple 1, second character; if the couple index is out of range, it falls back
    /// to the generated character.
    /// </summary>
    Character GetCharacterByIndex()
    {
        int coupleIndex = characterIndex / 2;
        int index = characterIndex % 2;

        if (GameWorld.GameState.couples.size > coupleIndex)
        {
            CharacterCouple couple = GameWorld.GameState.couples[coupleIndex];
            if (index == 0)
            {
                return couple.character1;
            }
            else
            {
                return couple.character2;
            }
        }

        return character;
    }
}
