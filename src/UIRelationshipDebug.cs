/*
 * Debug screen that graphs one selected character's relationship scores over time, one line per
 * related character. Inputs step the character, date or range (daily, weekly, monthly), update the
 * fields and call Refresh. Refresh reloads characters from RelationshipDebug, redraws the date
 * labels, rebuilds the toggle list and replots a line for each ID in charactersEnabledInSeries.
 * The first Refresh also takes the date from game time and sets up the graph and its tooltip
 * callback. CharacterChanged resets the enabled IDs to the selected character and its
 * relationships, and list toggles edit them through SetSeriesEnabled.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIRelationshipDebug : MonoBehaviour
{
    public WMG_Axis_Graph graph;
    public Text characterNameText;
    public Text timeRangeText;
    public Text dayText;
    public Text monthText;
    public Text yearText;
    public ScrollRect seriesScrollRect;
    public UIRelationshipDebugListIem listItemPrefab;

    private RelationshipDebugTimeRange timeRange;
    private BetterList<DebugRelationshipCharacter> characters;
    private int selectedCharacterIndex;
    /// <summary>
    /// The viewed date; the first Refresh replaces it with the game date, and ValidateDate keeps
    /// the day in range after every change.
    /// </summary>
    private int day = 1;
    private int month = 1;
    private int year = 2015;
    private System.DateTime currentDateTime;
    /// <summary>
    /// Line colours are chosen by a relationship's index in the selected character's list; index 8
    /// and beyond is drawn in black.
    /// </summary>
    private Color[] seriesColorArray = new Color[] { Color.red, Color.green, Color.cyan, Color.blue, Color.magenta, Color.yellow, Color.grey, Color.white };
    private bool initialised;
    /// <summary>
    /// IDs of the characters whose lines are drawn; SetSeriesEnabled never adds an ID twice.
    /// </summary>
    private BetterList<int> charactersEnabledInSeries = new BetterList<int>();
    /// <summary>
    /// Turns a relationship's compatibility level into the grade shown before each name in the
    /// list.
    /// </summary>
    private CharacterCompatibility compatibility = new CharacterCompatibility();

    // PUBLIC

    #region initialisation

    void OnEnable()
    {
        // Each time the screen is shown it reloads the characters and redraws.
        Refresh();
    }

    #endregion

    #region input

    public void SetSelectedCharacter(int characterID)
    {
        // Runs first so that characters is loaded before the search; an unknown ID leaves the
        // selection unchanged, and the second Refresh redraws with the result.
        Refresh();

        for (int i = 0; i < characters.size; ++i)
        {
            if (characters[i].characterID == characterID)
            {
                // The enabled lines are reset only on a real change, so selecting the current
                // character again keeps the user's toggles.
                if (selectedCharacterIndex != i)
                {
                    selectedCharacterIndex = i;
                    CharacterChanged();
                }
                break;
            }
        }

        Refresh();
    }

    public void IncrementSelectedCharacter()
    {
        ++selectedCharacterIndex;
        // Wraps around, so stepping past the last character returns to index 0.
        if (selectedCharacterIndex > characters.size-1)
        {
            selectedCharacterIndex = 0;
        }
        CharacterChanged();
        Refresh();
    }

    public void DecrementSelectedCharacter()
    {
        --selectedCharacterIndex;
        // Stepping back from index 0 wraps to the last character.
        if (selectedCharacterIndex < 0)
        {
            selectedCharacterIndex = characters.size-1;
        }
        CharacterChanged();
        Refresh();
    }

    public void IncrementDay()
    {
        // Weekly range steps a whole week. On 31 January in daily range, day becomes 32, which is
        // past the 31 days, so ValidateDate resets it to 1 and IncrementMonth then moves to 1
        // February.
        if (timeRange == RelationshipDebugTimeRange.Weekly)
            day += 7;
        else
            day++;

        int days = System.DateTime.DaysInMonth(year, month);
        // The overflow is recorded against the current month before ValidateDate resets day,
        // because afterwards it is no longer visible.
        bool wrappedDay = false;
        if (day > days)
        {
            wrappedDay = true;
        }

        ValidateDate();

        if (wrappedDay)
        {
            IncrementMonth();
        }

        Refresh();
    }

    public void DecrementDay()
    {
        if (timeRange == RelationshipDebugTimeRange.Weekly)
            day -= 7;
        else
            day--;

        // Going below 1 moves to the previous month first, and that call's ValidateDate sets day
        // to the new month's last day; daily on 1 March gives day 0, then February, then day 28 or
        // 29.
        if (day < 1)
        {
            DecrementMonth();
        }

        ValidateDate();

        Refresh();
    }

    public void IncrementMonth()
    {
        month++;
        // Past December goes to January of the next year; a day too large for the new month
        // becomes 1 in ValidateDate, so 31 January becomes 1 February.
        if (month > 12)
        {
            month = 1;
            IncrementYear();
        }

        ValidateDate();
        Refresh();
    }

    public void DecrementMonth()
    {
        --month;
        if (month < 1)
        {
            month = 12;
            DecrementYear();
        }
        ValidateDate();
        Refresh();
    }

    public void IncrementYear()
    {
        ++year;
        ValidateDate();
        Refresh();
    }

    public void DecrementYear()
    {
        --year;
        ValidateDate();
        Refresh();
    }

    public void SetToCurrentDate()
    {
        // Jumps to the game's current date; in weekly range ValidateDate then moves it to the
        // start of that week.
        day = GameWorld.GameTime.CurrentDateTime.Day;
        month = GameWorld.GameTime.CurrentDateTime.Month;
        year = GameWorld.GameTime.CurrentDateTime.Year;
        ValidateDate();
        Refresh();
    }

    public void ChangeTimeRange(int direction)
    {
        // A positive direction cycles Daily to Weekly to Monthly and back to Daily, and any other
        // value cycles the opposite way; ValidateDate realigns the day when the new range is
        // weekly.
        if (timeRange == RelationshipDebugTimeRange.Daily)
        {
            timeRange = direction > 0 ? RelationshipDebugTimeRange.Weekly : RelationshipDebugTimeRange.Monthly;
        }
        else if (timeRange == RelationshipDebugTimeRange.Weekly)
        {
            timeRange = direction > 0 ? RelationshipDebugTimeRange.Monthly : RelationshipDebugTimeRange.Daily;
        }
        else if (timeRange == RelationshipDebugTimeRange.Monthly)
        {
            timeRange = direction > 0 ? RelationshipDebugTimeRange.Daily : RelationshipDebugTimeRange.Weekly;
        }
        ValidateDate();
        Refresh();
    }

    public void Close()
    {
        // Hands navigation back to the TopDebugScreen found among the parents.
        TopDebugScreen topDebugScreen = GetComponentInParent<TopDebugScreen>();
        topDebugScreen.ReturnToMainMenu();
    }

    #endregion

    #region series view

    public void SetSeriesEnabled(int characterID, bool enabled)
    {
        // Adds or removes one ID without duplicating it, then redraws; CharacterChanged calls this
        // once per relationship, so each of those calls runs its own Refresh.
        if (enabled && !charactersEnabledInSeries.Contains(characterID))
        {
            charactersEnabledInSeries.Add(characterID);
        }
        else if (!enabled && charactersEnabledInSeries.Contains(characterID))
        {
            charactersEnabledInSeries.Remove(characterID);
        }
        Refresh();
    }

    #endregion

    // PRIVATE

    #region refresh

    void Refresh()
    {
        // First run only: hides the list template, starts on the current game date, initialises
        // the graph and hooks up the tooltip text callback.
        if (!initialised)
        {
            SceneToolbox.SetActive(listItemPrefab.gameObject, false);
            day = GameWorld.GameTime.CurrentDateTime.Day;
            month = GameWorld.GameTime.CurrentDateTime.Month;
            year = GameWorld.GameTime.CurrentDateTime.Year;
            graph.Init();
            graph.theTooltip.tooltipLabeler = TooltipLabelHandler;
            initialised = true;
        }
        // Every date input runs ValidateDate before Refresh, so day is in range for this
        // constructor.
        currentDateTime = new System.DateTime(year,month,day);
        // The size before reloading, used to detect the change from an empty to a non-empty list
        // below.
        int numCharactersBeforeUpdate = characters == null ? 0 : characters.size;
        characters = RelationshipDebug.GetCharacters();

        // Resets a stale index to 0 if the list shrank.
        if (selectedCharacterIndex < 0 || selectedCharacterIndex > characters.size-1)
        {
            selectedCharacterIndex = 0;
        }

        // Fires only when the list goes from empty to non-empty, as on the first Refresh; the
        // nested Refresh calls made through SetSeriesEnabled see a non-empty list and do not come
        // back here.
        if (numCharactersBeforeUpdate == 0 && characters.size > 0)
        {
            CharacterChanged();
        }

        SetupTimeRange();

        if (characters.size > 0)
        {
            characterNameText.text = characters[selectedCharacterIndex].characterName;
            SetupSeriesScrollView(characters[selectedCharacterIndex]);
            SetupGrid(characters[selectedCharacterIndex]);
        }
        else
        {
            characterNameText.text = "NO CHARACTERS";
        }
    }

    /// <summary>
    /// Rebuilds the drawn set from the selected character plus every character it has a
    /// relationship with, so a newly selected character starts with all of its lines shown.
    /// </summary>
    void CharacterChanged()
    {
        charactersEnabledInSeries.Clear();
        if (characters.size > 0)
        {
            charactersEnabledInSeries.Add(characters[selectedCharacterIndex].characterID);
            for (int i = 0; i < characters[selectedCharacterIndex].relationships.size; ++i)
            {
                SetSeriesEnabled(characters[selectedCharacterIndex].relationships[i].characterID, true);
            }
        }
    }

    /// <summary>
    /// Destroys each child except the template, which may sit under the same content, then adds one
    /// toggle row per relationship other than the character's entry for itself.
    /// </summary>
    void SetupSeriesScrollView(DebugRelationshipCharacter debugCharacter)
    {
        // clear old data
        for (int i = seriesScrollRect.content.childCount - 1; i >= 0; --i)
        {
            GameObject child = seriesScrollRect.content.GetChild(i).gameObject;
            if (child != listItemPrefab.gameObject)
            {
                SceneToolbox.Destroy(child);
            }
        }

        // create new data
        for (int i = 0; i < debugCharacter.relationships.size; ++i)
        {
            if (debugCharacter.relationships[i].characterID != debugCharacter.characterID)
            {
                AddItemToScrollView(debugCharacter.relationships[i]);
            }
        }
    }

    /// <summary>
    /// The label is "(grade) name" built from live game data when both characters exist; otherwise
    /// it falls back to the debug list name or "Unknown - id".
    /// </summary>
    void AddItemToScrollView(DebugRelationship debugRelationship)
    {
        GameObject gameObj = GameObject.Instantiate(listItemPrefab.gameObject);
        SceneToolbox.SetParent(gameObj, seriesScrollRect.content.gameObject, false);
        SceneToolbox.SetActive(gameObj, true);
        UIRelationshipDebugListIem item = gameObj.GetComponent<UIRelationshipDebugListIem>();

        string name = string.Empty;
        Character character = GameWorld.GameState.GetCharacterByID(characters[selectedCharacterIndex].characterID);
        Character otherCharacter = GameWorld.GameState.GetCharacterByID(debugRelationship.characterID);
        if (character != null && otherCharacter != null)
        {
            CharacterRelationship realRelationshipData = character.Relationships.GetRelationshipWithCharacter(otherCharacter.GetCharacterID());
            string grade = compatibility.GetGradeFromLevel(realRelationshipData.currentCompatibilityLevel);
            name = string.Format("({0}) {1}", grade, otherCharacter.GetDisplayName());
        }
        else
        {
            name = GetCharacterNameFromID(debugRelationship.characterID);
        }

        // The toggle starts on when the ID is in the drawn set.
        item.Populate(name, charactersEnabledInSeries.Contains(debugRelationship.characterID), debugRelationship.characterID);
    }

    string GetCharacterNameFromID(int characterID)
    {
        for (int i = 0; i < characters.size; ++i)
        {
            if (characters[i].characterID == characterID)
            {
                return characters[i].characterName;
            }
        }
        return "Unknown - " + characterID;
    }

    #endregion

    #region setup

    void SetupTimeRange()
    {
        dayText.text = day.ToString();
        // The localised month name is looked up by "#months" followed by the month number, for
        // example "#months3".
        monthText.text = GameText.GetString("#months"+month);
        yearText.text = year.ToString();

        if (timeRange == RelationshipDebugTimeRange.Daily)
        {
            timeRangeText.text = "Daily";
            SceneToolbox.SetActive(dayText.transform.parent.gameObject, true);
        }
        else if (timeRange == RelationshipDebugTimeRange.Weekly)
        {
            timeRangeText.text = "Weekly";
            SceneToolbox.SetActive(dayText.transform.parent.gameObject, true);
        }
        else
        {
            timeRangeText.text = "Monthly";
            // The day selector is hidden in monthly range, where only the month and year are used.
            SceneToolbox.SetActive(dayText.transform.parent.gameObject, false);
        }
    }

    /// <summary>
    /// Clears every line, then sets the Y range from the love-score thresholds and the X labels and
    /// time window [min, max) for the current range; each line is plotted on a 0 to 100 X scale
    /// across that window.
    /// </summary>
    void SetupGrid(DebugRelationshipCharacter debugCharacter)
    {
        for (int i = graph.lineSeries.Count-1; i >= 0; --i)
        {
            graph.deleteSeriesAt(i);
        }

        graph.yAxis.AxisMinValue = Thresholds.VeryBadLoveScore();
        graph.yAxis.AxisMaxValue = Thresholds.PerfectLoveScore();

        System.DateTime min = System.DateTime.MinValue;
        System.DateTime max = System.DateTime.MaxValue;
        if (timeRange == RelationshipDebugTimeRange.Daily)
        {

            List<string> cols = new List<string>();
            // 25 ticks labelled 00 to 24 mark the hour boundaries from midnight to the next
            // midnight.
            for (int i = 0; i < 25; ++i)
            {
                cols.Add( string.Format("{0:00}", i) );
            }
            graph.xAxis.AxisNumTicks = 25;
            graph.xAxis.axisLabels.SetList(cols);

            min = DateHelper.ResetTime(currentDateTime);
            max = min + System.TimeSpan.FromDays(1);
        }
        else if (timeRange == RelationshipDebugTimeRange.Weekly)
        {
            List<string> cols = new List<string>();

            min = DateHelper.ResetTime(currentDateTime);
            int dayOfWeek = DateHelper.DayOfWeekAsInt(currentDateTime);
            // Moves min back to the day that DayOfWeekAsInt numbers 1; on weekday 4 it goes back 3
            // days, and the 8 labels give d/m for the seven days plus the day after the window
            // ends.
            if (dayOfWeek > 1)
            {
                min -= System.TimeSpan.FromDays(dayOfWeek - 1);
            }

            max = min + System.TimeSpan.FromDays(7);

            for (int i = 0; i < 8; ++i)
            {
                System.DateTime date = min + System.TimeSpan.FromDays(i);
                cols.Add(string.Format("{0}/{1}", date.Day, date.Month));
            }
            graph.xAxis.AxisNumTicks = 8;
            graph.xAxis.axisLabels.SetList(cols);
        }
        else
        {
            List<string> cols = new List<string>();

            // One label per day but one more tick than labels; April gives 30 labels and 31 ticks.
            int currentDaysInMonth = System.DateTime.DaysInMonth(year, month);
            for (int i = 0; i < currentDaysInMonth; ++i)
            {
                cols.Add( (i+1).ToString() );
            }
            graph.xAxis.AxisNumTicks = currentDaysInMonth + 1;
            graph.xAxis.axisLabels.SetList(cols);

            min = new System.DateTime(year, month, 1);
            max = min + System.TimeSpan.FromDays(currentDaysInMonth);
        }

        for (int i = 0; i < debugCharacter.relationships.size; ++i)
        {
            if (charactersEnabledInSeries.Contains(debugCharacter.relationships[i].characterID))
            {
                // The colour follows the relationship's position in the list rather than in the
                // enabled set, so a line keeps its colour when others are toggled off.
                Color color = i >= seriesColorArray.Length ? Color.black : seriesColorArray[i];
                PlotSeries(debugCharacter.relationships[i], color, min, max);
            }
        }
    }

    void PlotSeries(DebugRelationship relationship, Color color, System.DateTime min, System.DateTime max)
    {
        // Each change dated within [min, max) gets x equal to the elapsed share of the window
        // times 100; at 06:00 in a daily window that is 21600 / 86400 × 100 = 25. The loop stops
        // at the first change later than max.
        float maxTime = 1;
        System.TimeSpan time = (max - min);
        maxTime = (float)time.TotalSeconds;

        List<Vector2> dataSeries = new List<Vector2>();
        List<object> dataTooltips = new List<object>();

        // extraPrevChange is the change just before the first one in the window, drawn at x = 0;
        // extraNextChange is the change just before the first one past max, drawn at x = 100 as
        // the score held at the window's end.
        DebugRelationshipChange extraPrevChange = null;
        DebugRelationshipChange extraNextChange = null;
        for (int i = 0; i < relationship.changes.size; ++i)
        {
            if (relationship.changes[i].dateTime > max)
            {
                if (i > 0)
                {
                    extraNextChange = relationship.changes[i-1];
                    // When nothing fell inside the window, the same change is used for both edges,
                    // which gives a flat line across the window.
                    if (extraPrevChange == null && dataTooltips.Count == 0)
                        extraPrevChange = extraNextChange;
                }
                else
                {
                    // When the very first change is already past max, extraPrevChange is still
                    // null here, so neither edge point is added.
                    extraNextChange = extraPrevChange;
                }
                break;
            }
            if (relationship.changes[i].dateTime >= min)
            {
                if (extraPrevChange == null && i > 0)
                {
                    extraPrevChange = relationship.changes[i-1];
                }
                if (relationship.changes[i].dateTime < max)
                {
                    System.TimeSpan diff = relationship.changes[i].dateTime - min;
                    float diffSeconds = (float)diff.TotalSeconds;

                    float x = (diffSeconds / maxTime) * 100;
                    dataSeries.Add(new Vector2(x, relationship.changes[i].score));
                    dataTooltips.Add(relationship.changes[i]);
                }
            }
        }

        if (extraPrevChange != null)
        {
            // The start point is added unless that change is the same object as the first plotted
            // point.
            if (dataTooltips.Count == 0 || (dataTooltips.Count > 0 && extraPrevChange != dataTooltips[0]))
            {
                dataSeries.Insert(0, new Vector2(0, extraPrevChange.score));
                // Edge points carry plain strings instead of changes, and the tooltip handler
                // shows them through ToString.
                dataTooltips.Insert(0, "See previous day");
            }
        }
        if (extraNextChange != null)
        {
            dataSeries.Add(new Vector2(100, extraNextChange.score));
            dataTooltips.Add("See next day");
        }

        WMG_Series series = graph.addSeries();
        series.pointValues.SetList(dataSeries);
        series.pointData = dataTooltips;
        series.seriesName = GetCharacterNameFromID(relationship.characterID);
        series.pointColor = color;
        series.lineColor = color;
    }

    void ValidateDate()
    {
        // A day out of range wraps rather than clamps: too large becomes 1 and too small becomes
        // the month's last day, so 31 with April becomes 1.
        int days = System.DateTime.DaysInMonth(year, month);
        if (day > days)
        {
            day = 1;
        }
        else if (day < 1)
        {
            day = days;
        }

        if (timeRange == RelationshipDebugTimeRange.Weekly)
        {
            // In weekly range the day moves back to the week's day numbered 1, or forward to the
            // next such day if that would fall before the 1st; day 2 on weekday 4 gives 2 - 3 =
            // -1, so day becomes 2 + 4 = 6.
            int currentSeriesWeekday = DateHelper.DayOfWeekAsInt(new System.DateTime(year, month, day));
            if (currentSeriesWeekday != 1)
            {
                int newDay = day - (currentSeriesWeekday-1);
                if (newDay < 1)
                {
                    newDay = day + (7 - (currentSeriesWeekday-1));
                }
                day = newDay;
            }
        }
    }

    #endregion

    #region tooltips

    /// <summary>
    /// Nodes holding a change get a time label, the relationship level if one is set, and the
    /// selected character's simulated activity for that hour; string nodes return their text, and
    /// anything else returns a fallback with its value.
    /// </summary>
    string TooltipLabelHandler(WMG_Series series, WMG_Node node)
    {
        object nodeData = series.getNodeData(node);
        if (nodeData is DebugRelationshipChange)
        {
            DebugRelationshipChange change = nodeData as DebugRelationshipChange;
            
            Vector2 pos = series.getNodeValue(node);
            // Tooltips for points in the left half open 10 units to the right, and those in the
            // right half are offset 200 units to the left.
            if (pos.x < 50)
            {
                series.theGraph.tooltipOffset = new Vector2(10, 10);
            }
            else
            {
                series.theGraph.tooltipOffset = new Vector2(-200, 10);
            }

            // Looks up the activity by the change's date at midnight and its hour.
            SimulationDebugActivity activity = SimulationDebug.GetActivityForDateTime(characters[selectedCharacterIndex].characterID, DateHelper.ResetTime(change.dateTime), change.dateTime.Hour);

            string label = null;
            if (timeRange == RelationshipDebugTimeRange.Daily)
            {
                label = string.Format("{0:00}:{1:00}", change.dateTime.Hour, change.dateTime.Minute);
            }
            else
            {
                label = string.Format("{0}/{1} {2:00}:{3:00}", change.dateTime.Day, change.dateTime.Month, change.dateTime.Hour, change.dateTime.Minute);
            }

            if (!string.IsNullOrEmpty(change.relationshipType))
            {
                label += " - " + GetRelationshipLevelString(change.relationshipType, change.level);
            }

            label += "\n";
            if (activity != null)
            {
                label += activity.activity;
                SimulationDebugActivityHour hour = activity.GetHour(change.dateTime.Hour);
                
                // An invited character is shown in place of the other character recorded for that
                // hour.
                if (!string.IsNullOrEmpty(activity.invitedCharacter))
                {
                    label += " with " + activity.invitedCharacter;
                }
                else if (!string.IsNullOrEmpty(hour.otherCharacter))
                {
                    label += "\ninteracted with " + hour.otherCharacter;
                }
                
                for (int i = 0; i < hour.details.size; ++i)
                {
                    // Detail lines in the "kittybook" category are left out.
                    if (!ToolBox.StringCompare(hour.details[i].category, "kittybook"))
                    {
                        label += "\n\n" + hour.details[i].text;
                    }
                }
            }

            return label;
        }
        else if (nodeData != null)
        {
            return nodeData.ToString();
        }
        return "UNKNOWN INFO " +series.getNodeValue(node).ToString();
    }

    #endregion

    /// <summary>
    /// Level 2 and level 1 name the higher stages of Partner and Friend, any other level gives the
    /// base name, and any other type gives "Not Established".
    /// </summary>
    string GetRelationshipLevelString(string relationshipTypeStr, int level)
    {
        if (ToolBox.StringCompare(relationshipTypeStr, "Partner"))
        {
            if (level == 2)
            {
                return "Married";
            }
            else if (level == 1)
            {
                return "Engaged";
            }
            else
            {
                return "Partner";
            }
        }
        else if (ToolBox.StringCompare(relationshipTypeStr, "Friend"))
        {
            if (level == 2)
            {
                return "Close Friend";
            }
            else if (level == 1)
            {
                return "Good Friend";
            }
            else
            {
                return "Friend";
            }
        }
        return "Not Established";
    }
}
