/*
 * Holds a character's job: its key, success level, workplace and weekly shift rota, filled from
 * the occupations spreadsheet. SetupNew looks up the row, then RandomLocation decides where the
 * workplace is and how often it moves, and PreferredOrRandomShift picks a shift type whose
 * SetShift call rebuilds shiftsForWeek through SetupShifts. shiftsForWeek holds one shift per
 * weekday, with None meaning a day off. GetShiftTypeForDate and IsDayOff read it by weekday alone,
 * so every week repeats the same rota. LogNewOccupation appends the current key to a change
 * history.
 */
using UnityEngine;

public class CharacterOccupation
{
    /// <summary>
    /// One entry of the occupation history, appended by LogNewOccupation.
    /// </summary>
    public class OccupationChange
    {
        public string occupationKey;
        public System.DateTime changeDate;
    }

    public string occupationKey;
    public int successLevel;
    public int startingSuccessLevel;
    public string location;
    public OccupationLocationType locationType;
    public OccupationShiftType shiftType;
    /// <summary>
    /// Seven slots indexed by DateHelper.DayOfWeekAsInt minus one; SetupShifts treats slot 6 as
    /// Sunday.
    /// </summary>
    public OccupationShiftType[] shiftsForWeek = new OccupationShiftType[7];
    public string potentialLocations = string.Empty;
    public BetterList<OccupationChange> occupationChange = new BetterList<OccupationChange>();

    private SpreadsheetTable OccupationsTable
    {
        get { return SpreadsheetDatabase.Instance.GetTable("occupations"); }
    }

    /// <summary>
    /// An unknown key leaves every field unchanged. startingSuccessLevel is set only while it is 0
    /// or below, so it keeps the first job's value across later calls. occupationKey is assigned
    /// before the two helpers run, because both check it and skip their work when it is empty.
    /// </summary>
    public void SetupNew(string occupationKey, bool canWorkInTown, OccupationShiftType shiftType = OccupationShiftType.None)
    {
        SpreadsheetTableRow occupationRow = OccupationsTable.GetRowByKey(occupationKey);

        if (occupationRow != null)
        {
            this.occupationKey = occupationKey;
            // The Success column must parse as an int, or int.Parse throws.
            this.successLevel = int.Parse(occupationRow.GetValueFromColumn("Success"));
            if(this.startingSuccessLevel <= 0)
            {
                this.startingSuccessLevel = this.successLevel;
            }
            RandomLocation(canWorkInTown, occupationRow);
            PreferredOrRandomShift(occupationRow, shiftType);
        }
    }

    /// <summary>
    /// Records whatever occupationKey currently holds, so call this after SetupNew.
    /// </summary>
    public void LogNewOccupation(System.DateTime startTime)
    {
        OccupationChange change = new OccupationChange();
        change.occupationKey = this.occupationKey;
        change.changeDate = startTime;

        occupationChange.Add(change);
    }

    void RandomLocation(bool canWorkInTown, SpreadsheetTableRow row)
    {
        if (!string.IsNullOrEmpty(this.occupationKey))
        {
            this.potentialLocations = row.GetValueFromColumn("Location");
            string locationChange = row.GetValueFromColumn("Location Change");

            string possibleLocation = LocationHelper.outOfTownLocationKey;
            // The location starts out of town and stays there unless the character may work in
            // town and the row lists potential locations.
            this.location = possibleLocation;

            if (canWorkInTown)
            {
                if (string.IsNullOrEmpty(this.potentialLocations))
                {
                    this.locationType = OccupationLocationType.Fixed;
                }
                else
                {
                    // The Location Change text sets how often the workplace moves; any other
                    // value, empty included, keeps it fixed.
                    if(ToolBox.StringCompare(locationChange, "daily"))
                    {
                        this.locationType = OccupationLocationType.ChangesEveryDay;
                    }
                    else if (ToolBox.StringCompare(locationChange, "hourly"))
                    {
                        this.locationType = OccupationLocationType.ChangesThroughoutDay;
                    }
                    else
                    {
                        this.locationType = OccupationLocationType.Fixed;
                    }

                    // locationType is set before this call because GetRandomPotentialLocation
                    // branches on it.
                    this.location = GetRandomPotentialLocation();
                }
            }
            else
            {
                this.locationType = OccupationLocationType.Fixed;
            }
        }
    }

    /// <summary>
    /// An empty potentialLocations gives the out-of-town key, and "all" picks any activity location
    /// in town. Otherwise the comma-separated list, for example "cafe,park" split into two
    /// candidates, is passed to GetRandomExistingLocationFromArray with out-of-town as the
    /// fallback.
    /// </summary>
    public string GetRandomPotentialLocation()
    {
        string possibleLocation = LocationHelper.outOfTownLocationKey;

        if (string.IsNullOrEmpty(this.potentialLocations))
        {
        }
        else if (ToolBox.StringCompare(this.potentialLocations, "all"))
        {
            possibleLocation = LocationHelper.GetRandomActivityLocationInTown(false, true);
        }
        else if (this.locationType == OccupationLocationType.ChangesEveryDay)
        {
            possibleLocation = LocationHelper.GetRandomExistingLocationFromArray(this.potentialLocations.Split(',')
                , possibleLocation);
        }
        else if (this.locationType == OccupationLocationType.ChangesThroughoutDay)
        {
            possibleLocation = LocationHelper.GetRandomExistingLocationFromArray(this.potentialLocations.Split(',')
                , possibleLocation);
        }
        else
        {
            possibleLocation = LocationHelper.GetRandomExistingLocationFromArray(this.potentialLocations.Split(',')
                , possibleLocation);
        }

        return possibleLocation;
    }

    /// <summary>
    /// For a workplace that moves, the given key is ignored and a fresh random location is drawn.
    /// Otherwise the key is stored and the type is forced to Fixed, and an empty key pins the job
    /// out of town.
    /// </summary>
    public void SetLocation(string locationKey)
    {
        string possibleLocation = LocationHelper.outOfTownLocationKey;
        this.location = possibleLocation;

        if (string.IsNullOrEmpty(locationKey))
        {
            this.locationType = OccupationLocationType.Fixed;
        }
        else if (this.locationType == OccupationLocationType.ChangesEveryDay)
        {
            this.location = GetRandomPotentialLocation();
        }
        else if (this.locationType == OccupationLocationType.ChangesThroughoutDay)
        {
            this.location = GetRandomPotentialLocation();
        }
        else
        {
            this.location = locationKey;
            this.locationType = OccupationLocationType.Fixed;
        }
    }

    void PreferredOrRandomShift(SpreadsheetTableRow row, OccupationShiftType preferredShiftType)
    {
        // A preferred shift is used only if the row lists it. Otherwise, or with no preference,
        // one listed shift is drawn uniformly, since int Random.Range excludes its upper bound. An
        // unrecognised shift name yields None, and the rota then becomes all days off.
        this.shiftType = OccupationShiftType.None;
        if (!string.IsNullOrEmpty(this.occupationKey))
        {
            string shiftsValue = row.GetValueFromColumn("Shifts");

            // Jobs without a Shifts column always work day shifts.
            if (string.IsNullOrEmpty(shiftsValue))
            {
                SetShift(OccupationShiftType.Day);
            }
            else
            {
                string[] shifts = shiftsValue.Split(',');

                if(preferredShiftType != OccupationShiftType.None)
                {
                    for (int i = 0; i < shifts.Length; i++)
                    {
                        if(StringToShiftType(shifts[i]) == preferredShiftType)
                        {
                            SetShift(preferredShiftType);
                            break;
                        }
                    }
                }

                if(this.shiftType == OccupationShiftType.None)
                {
                    string shift = shifts[UnityEngine.Random.Range(0, shifts.Length)];

                    SetShift(shift);
                }
            }
        }
    }

    /// <summary>
    /// Both overloads rebuild the whole week with fresh random days off, so calling either one
    /// again reshuffles the rota.
    /// </summary>
    public void SetShift(OccupationShiftType newShiftType)
    {
        this.shiftType = newShiftType;

        SetupShifts();
    }

    public void SetShift(string shift)
    {
        this.shiftType = StringToShiftType(shift);
        SetupShifts();
    }

    OccupationShiftType StringToShiftType(string shift)
    {
        // Unknown text logs a warning and maps to None.
        OccupationShiftType newShiftType = OccupationShiftType.None;

        if (ToolBox.StringCompare(shift, "early"))
        {
            newShiftType = OccupationShiftType.Early;
        }
        else if (ToolBox.StringCompare(shift, "late"))
        {
            newShiftType = OccupationShiftType.Late;
        }
        else if (ToolBox.StringCompare(shift, "mixed"))
        {
            newShiftType = OccupationShiftType.Mixed;
        }
        else if (ToolBox.StringCompare(shift, "day"))
        {
            newShiftType = OccupationShiftType.Day;
        }
        else if (ToolBox.StringCompare(shift, "night"))
        {
            newShiftType = OccupationShiftType.Night;
        }
        else
        {
            Debug.LogWarning("Unknown shift " + shift + ". Defaulting to default.");
            newShiftType = OccupationShiftType.None;
        }

        return newShiftType;
    }

    void SetupShifts()
    {
        // Off days are first held as 1-based weekday numbers, with -1 meaning unused, and are then
        // decremented to slot indexes. An unused one becomes -2, which the >= 0 guards below skip.
        int offDayOne = -1;
        int offDayTwo = -1;
        int offDayThree = -1;
        System.DayOfWeek offDayForWeekend = System.DayOfWeek.Monday;
        System.DayOfWeek dayOffInTheWeek = System.DayOfWeek.Monday;

        switch (this.shiftType)
        {
            case OccupationShiftType.Day:
                // Day shifts get one weekend day off. When ProbabilityCheck(95, 100) passes, the
                // other weekend day is off too; otherwise the second day off is a random Monday to
                // Friday, since Range(0, 5) + 1 is 1 to 5 cast to System.DayOfWeek.
                offDayForWeekend = (ToolBox.RandomBool() ? System.DayOfWeek.Saturday : System.DayOfWeek.Sunday);
                if(ToolBox.ProbabilityCheck(95, 100))
                {
                    dayOffInTheWeek = offDayForWeekend == System.DayOfWeek.Sunday ? System.DayOfWeek.Saturday : System.DayOfWeek.Sunday;
                }
                else
                {
                    int dayOfWeek = UnityEngine.Random.Range(0, 5) + 1;
                    dayOffInTheWeek = (System.DayOfWeek)(dayOfWeek);
                }
                break;
            case OccupationShiftType.Early:
            case OccupationShiftType.Late:
            case OccupationShiftType.Mixed:
                // Early, Late and Mixed shifts get one weekend day off plus one weekday off, drawn
                // from Monday to Friday.
                offDayForWeekend = (ToolBox.RandomBool() ? System.DayOfWeek.Saturday : System.DayOfWeek.Sunday);
                int roll = -1;
                do
                {
                    roll = (UnityEngine.Random.Range(0, 5) + 1);
                    if(roll == (int)offDayForWeekend)
                    {
                        roll = -1;
                    }
                } while (roll < 0);
                dayOffInTheWeek = (System.DayOfWeek)roll;
                break;
            case OccupationShiftType.Night:
                // Night shifts get three distinct days off: a weekend day, plus two more drawn
                // from the whole week, redrawing any number that is already taken.
                offDayForWeekend = (ToolBox.RandomBool() ? System.DayOfWeek.Saturday : System.DayOfWeek.Sunday);
                offDayOne = DateHelper.DayOfWeekAsInt(offDayForWeekend);
                for (int i = 0; i < 2; i++)
                {
                    int dayOff = -1;
                    do
                    {
                        dayOff = UnityEngine.Random.Range(0, 7) + 1;
                        if(dayOff == offDayOne || dayOff == offDayTwo)
                        {
                            dayOff = -1;
                        }
                    } while (dayOff < 0);

                    if(i == 0)
                    {
                        offDayTwo = dayOff;
                    }
                    else
                    {
                        offDayThree = dayOff;
                    }
                }
                break;
        }

        // Night shifts already filled offDayOne and offDayTwo in their own loop.
        if(this.shiftType != OccupationShiftType.Night)
        {
            offDayOne = DateHelper.DayOfWeekAsInt(offDayForWeekend);
            offDayTwo = DateHelper.DayOfWeekAsInt(dayOffInTheWeek);
        }
        offDayOne--;
        offDayTwo--;
        offDayThree--;

        // Sunday is settled first so that the Mixed chain below can start from it. Sunday is off
        // if any off-day slot is 6.
        OccupationShiftType sundayShift = shiftType;
        if (offDayOne >= 0 && offDayOne == 6 || offDayTwo >= 0 && offDayTwo == 6 || offDayThree >= 0 && offDayThree == 6)
        {
            sundayShift = OccupationShiftType.None;
        }
        else if (shiftType == OccupationShiftType.Mixed)
        {
            sundayShift = (ToolBox.RandomBool() ? OccupationShiftType.Early : OccupationShiftType.Late);
        }
        shiftsForWeek[6] = sundayShift;
        OccupationShiftType lastShift = sundayShift;
        // Fills Monday to Saturday, slots 0 to 5. For Mixed, a Late day is followed by Late until
        // a day off breaks the run; after an Early day or a day off, the next day is drawn at
        // random. Example: Sunday Late and Monday off make Tuesday a random draw again.
        for (int i = 0; i < shiftsForWeek.Length - 1; i++)
        {
            OccupationShiftType newShiftForDay = shiftType;
            if(offDayOne >= 0 && i == offDayOne || offDayTwo >= 0 && i == offDayTwo || offDayThree >= 0 && i == offDayThree)
            {
                newShiftForDay = OccupationShiftType.None;
            }
            else if(shiftType == OccupationShiftType.Mixed)
            {
                if(lastShift == OccupationShiftType.Late)
                {
                    newShiftForDay = OccupationShiftType.Late;
                }
                else
                {
                    newShiftForDay = (ToolBox.RandomBool() ? OccupationShiftType.Early : OccupationShiftType.Late);
                }
            }
            shiftsForWeek[i] = newShiftForDay;

            lastShift = newShiftForDay;
        }
    }

    public OccupationShiftType GetShiftTypeForDate(System.DateTime date, System.DateTime currentDateTime)
    {
        // Only the weekday of date matters; the slot is DayOfWeekAsInt minus one.
        int dayOfWeek = DateHelper.DayOfWeekAsInt(date.DayOfWeek) - 1;
        return shiftsForWeek[dayOfWeek];
    }

    public bool IsDayOff(System.DayOfWeek dayOfWeek)
    {
        // A None slot counts as a day off, so every day is off for a job whose shift type is None.
        int offsetDayOfWeek = DateHelper.DayOfWeekAsInt(dayOfWeek) - 1;
        return shiftsForWeek[offsetDayOfWeek] == OccupationShiftType.None;
    }
}
