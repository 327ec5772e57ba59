/*
 * Keeps a per-day record of the simulation for debugging. Each day is keyed by a formatted date
 * string and holds its characters, their activities, and the hours those activities cover with
 * details and score changes. Lookups go through MakeDateStringFromDate, so callers pass DateTime
 * values and never build keys themselves. MakeSaveData and LoadData move the day dictionary and
 * the current date in and out of save data. The activity and hour classes write themselves to
 * nested string-keyed dictionaries with SaveJSON and read them back with LoadJSON.
 */
using UnityEngine;
using System.Collections.Generic;

public static class SimulationDebug
{
    /// <summary>
    /// The key format comes from MakeDateStringFromDate, and every lookup must use it or entries
    /// will not be found.
    /// </summary>
    static Dictionary<string, SimulationDebugDay> debugDayDict = new Dictionary<string, SimulationDebugDay>();


    public static bool writeToFile = false;
    /// <summary>
    /// Resets all recorded days before the first day starts.
    /// </summary>
    public static void StartNewGame()
    {
        Clear();
        StartNewDay();
    }

    public static void EndOfHour(int hour)
    {
    }

    public static void WriteCharacterActivityForHour(Character character, int hour)
    {
    }

    public static void FinishCharacterActivityForHour(Character character, int hour)
    {
    }

    public static void WriteInteractionResultsForHour(GameSimulationActivityBaseEvent.ActivityResults results, int hour)
    {
    }

    static void WriteCharacterInteractionInformation(GameSimulationActivityBaseEvent.ActivityCharacterInfo eventCharacter, SimulationDebugActivityHour hour, Character otherCharacter)
    {

    }


    public static void WriteAdditionalCategoriesForHour(Character character, SimulationDebugActivityHour debugHour)
    {
    }

    public static void WriteScoreChangeInformation(Character character, Character otherCharacter, int hour, string category, SimulationDebugScoreChangeType scoreType, int points, int previousScore, int currentScore)
    {
    }

    public static void WriteSocialPostForHour(Character character, int hour, int postID)
    {
    }




    /// <summary>
    /// Returns the character's entry for that day, creating and appending one on the first request.
    /// Returns null without creating anything when the day itself has no entry.
    /// </summary>
    static SimulationDebugCharacter GetCharacterForDate(Character character, System.DateTime dateTime)
    {
        string key = MakeDateStringFromDate(dateTime);
        if (debugDayDict.ContainsKey(key))
        {
            SimulationDebugDay day = debugDayDict[key];
            for (int i = 0; i < day.characters.size; i++)
            {
                if (day.characters[i].id == character.GetCharacterID())
                {
                    return day.characters[i];
                }
            }

            SimulationDebugCharacter debugCharacter = new SimulationDebugCharacter();
            debugCharacter.Setup(character);
            day.characters.Add(debugCharacter);
            return debugCharacter;
        }
        return null;
    }

    public static void StartNewDay()
    {
    }

    /// <summary>
    /// Returns the first activity, across that character's entries for the day, whose hours include
    /// the given hour. Returns null when the day, character or hour is not recorded.
    /// </summary>
    public static SimulationDebugActivity GetActivityForDateTime(int characterID, System.DateTime date, int hour)
    {
        string key = MakeDateStringFromDate(date);
        if (debugDayDict.ContainsKey(key))
        {
            SimulationDebugDay day = debugDayDict[key];
            for (int i = 0; i < day.characters.size; i++)
            {
                if (day.characters[i].id == characterID)
                {
                    SimulationDebugCharacter debugCharacter = day.characters[i];
                    for (int j = 0; j < debugCharacter.activities.size; j++)
                    {
                        if (debugCharacter.activities[j].ContainsHour(hour))
                        {
                            return debugCharacter.activities[j];
                        }
                    }
                }
            }                
        }
        return null;
    }

    static SimulationDebugActivity GetActivityForDateTime(Character character, System.DateTime date, int hour)
    {
        return GetActivityForDateTime(character.GetCharacterID(), date, hour);
    }

    public static SimulationDebugDay GetDay(System.DateTime dateTime)
    {
        string key = MakeDateStringFromDate(dateTime);
        if (debugDayDict.ContainsKey(key))
        {
            return debugDayDict[key];
        }
        return null;
    }

    static string MakeDateStringFromDate(System.DateTime dateTime)
    {
        // Month and day are zero-padded to two digits and the year is written in full, so month 3,
        // day 5 gives a key starting "03-05-".
        return string.Format("{0:00}-{1:00}-{2}", dateTime.Month, dateTime.Day, dateTime.Year);
    }

    public class SimulationDebugSaveData
    {
        public System.DateTime currentDateTime;
        public Dictionary<string, SimulationDebugDay> debugDayDict = new Dictionary<string, SimulationDebugDay>();
    }
    /// <summary>
    /// The save data holds the same dictionary instance, not a copy, so days recorded after this
    /// call still appear in it until it is serialized.
    /// </summary>
    public static SimulationDebugSaveData MakeSaveData()
    {
        SimulationDebugSaveData saveData = new SimulationDebugSaveData();
        saveData.debugDayDict = debugDayDict;
        saveData.currentDateTime = currentDateTime;
        return saveData;
    }

    static System.DateTime currentDateTime;
    static string currentDateString;
    /// <summary>
    /// A null save restarts recording through StartNewGame, and currentDateTime and
    /// currentDateString then keep their previous values.
    /// </summary>
    public static void LoadData(SimulationDebugSaveData saveData)
    {
        if (saveData != null)
        {
            // Adopts the saved dictionary directly, so further recording also edits the loaded
            // save data object.
            debugDayDict = saveData.debugDayDict;
            currentDateTime = saveData.currentDateTime;
            currentDateString = MakeDateStringFromDate(currentDateTime);
        }
        else
            StartNewGame();
    }

    /// <summary>
    /// Empties the dictionary in place, which also empties any save data that shares it.
    /// </summary>
    public static void Clear()
    {
        debugDayDict.Clear();
    }

    /// <summary>
    /// Maps the judgement's associated key to the character's side of that trait; "#social" gives
    /// "introvert" or "extrovert", and an unmatched key gives an empty string.
    /// </summary>
    static string PersonalityInteractionString(GameSimulationActivityBaseEvent.ActivityCharacterInfo eventCharacter)
    {
        string text = string.Empty;
        if (ToolBox.StringCompare(eventCharacter.interaction.characterJudgement.associatedKey, "#active"))
        {
            if (eventCharacter.character.Personality.pActive)
            {
                text = "active";
            } else
            {
                text = "relaxed";
            }
        } else if (ToolBox.StringCompare(eventCharacter.interaction.characterJudgement.associatedKey, "#control"))
        {
            if (eventCharacter.character.Personality.pControl)
            {
                text = "controlling";
            } else
            {
                text = "carefree";
            }
        }
        if (ToolBox.StringCompare(eventCharacter.interaction.characterJudgement.associatedKey, "#social"))
        {
            if (eventCharacter.character.Personality.pIntro)
            {
                text = "introvert";
            }
            else
            {
                text = "extrovert";
            }
        }
        if (ToolBox.StringCompare(eventCharacter.interaction.characterJudgement.associatedKey, "#oldnew"))
        {
            if (eventCharacter.character.Personality.pOld)
            {
                text = "traditional";
            }
            else
            {
                text = "modern";
            }
        }
        // This check uses string.Compare instead of ToolBox.StringCompare, so it follows the
        // default culture-sensitive, case-sensitive comparison.
        if (string.Compare(eventCharacter.interaction.characterJudgement.associatedKey, "#romantic") == 0)
        {
            if (eventCharacter.character.Personality.pRom)
            {
                text = "romantic";
            } else
            {
                text = "spicy";
            }
        }
        return text;
    }
}

/// <summary>
/// One day's debug record, with character entries added through GetCharacterForDate.
/// </summary>
public class SimulationDebugDay
{
    public BetterList<SimulationDebugCharacter> characters = new BetterList<SimulationDebugCharacter>();
}

public class SimulationDebugCharacter
{
    public string name;
    public int id;
    public BetterList<SimulationDebugActivity> activities = new BetterList<SimulationDebugActivity>();

    public void Setup(Character character)
    {
        name = character.GetDisplayName();
        id = character.GetCharacterID();
    }
}

public class SimulationDebugActivity
{
    public string activity;
    public string location;

    public string invitedCharacter = string.Empty;

    public BetterList<SimulationDebugActivityHour> hours = new BetterList<SimulationDebugActivityHour>();

    /// <summary>
    /// A chore that was skipped last time is labelled with a "not " prefix and a planned event gets
    /// a fixed label. Any other activity uses its localized text.
    /// </summary>
    public void SetupActivity(Character character, ScheduleActivity scheduleActivity, int hour)
    {           
        if (scheduleActivity.scheduleType == ScheduleActivityType.Chores && character.State.choresTracking.skippedLastChore)
        {
            activity = "not " + GameText.GetString(scheduleActivity.activityKey);            
        }else if (scheduleActivity.scheduleType == ScheduleActivityType.PlannedEvent)
        {
            activity = "planned event";
        }else
        {
            activity = GameText.GetString(scheduleActivity.activityKey);                             
        }            
        location = LocationHelper.GetLocationNameFromKey(scheduleActivity.location);
        
        // When the character owns the event, the partner shown is the first of the other invited
        // IDs, if there are any. Otherwise the owner is shown as the one who invited.
        if (scheduleActivity.eventOwnerID == character.GetCharacterID())
        {
            if (scheduleActivity.otherCharacterIDs.size > 0)
            {
                invitedCharacter = GameWorld.GameState.GetCharacterByID(scheduleActivity.otherCharacterIDs[0]).GetDisplayName();
            }
        }else
        {
            //I was invited
            invitedCharacter = GameWorld.GameState.GetCharacterByID(scheduleActivity.eventOwnerID).GetDisplayName();
        }           

        // Calling again for another hour extends the same activity, and a repeated hour is not
        // added twice.
        if (!ContainsHour(hour))
        {
            SimulationDebugActivityHour debugActivity = new SimulationDebugActivityHour();
            debugActivity.hour = hour;
            hours.Add(debugActivity);
        }
    }

    public bool ContainsHour(int hour)
    {
        return GetHour(hour) != null;
    }

    /// <summary>
    /// Linear search that returns the first hour entry with that number, or null.
    /// </summary>
    public SimulationDebugActivityHour GetHour(int hour)
    {
        for (int i = 0; i < hours.size; i++)
        {
            if (hours[i].hour == hour)
            {
                return hours[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Writes the fields plus an "hours" list of per-hour dictionaries; LoadJSON reads the same
    /// keys.
    /// </summary>
    public void SaveJSON(Dictionary<string, object> json)
    {
        json.Add("activity", activity);
        json.Add("location", location);
        json.Add("invitedCharacter", invitedCharacter);

        List<Dictionary<string, object>> hoursArray = new List<Dictionary<string, object>>();
        for (int i = 0; i < hours.size; i++)
        {
            Dictionary<string, object> hourDict = new Dictionary<string, object>();
            hours[i].SaveJSON(hourDict);
            hoursArray.Add(hourDict);
        }
        json.Add("hours", hoursArray);
    }

    /// <summary>
    /// Appends the loaded hours to the current list without clearing it, so load into a fresh
    /// instance to avoid duplicates.
    /// </summary>
    public void LoadJSON(Dictionary<string, object> json)
    {
        activity = JSONHelper.AsString(json, "activity");
        location = JSONHelper.AsString(json, "location");
        invitedCharacter = JSONHelper.AsString(json, "invitedCharacter");

        List<object> hoursList = JSONHelper.AsList(json, "hours");
        for (int i = 0; i < hoursList.Count; i++)
        {
            Dictionary<string, object> hourDict = hoursList[i] as Dictionary<string, object>;
            SimulationDebugActivityHour debugActivity = new SimulationDebugActivityHour();
            debugActivity.LoadJSON(hourDict);
            hours.Add(debugActivity);
        }
    }
}

public class SimulationDebugActivityHour
{
    public int hour;
    public string otherCharacter;        

    public BetterList<SimulationDebugActivityDetail> details = new BetterList<SimulationDebugActivityDetail>();

    public BetterList<SimulationDebugScoreChange> scoreChanges = new BetterList<SimulationDebugScoreChange>();

    /// <summary>
    /// Matches on both score type and category and returns the first such change or null, so one
    /// entry per pair is expected.
    /// </summary>
    public SimulationDebugScoreChange GetScoreChange(string category, SimulationDebugScoreChangeType scoreType)
    {
        for (int i = 0; i < scoreChanges.size; i++)
        {
            if ((scoreChanges[i].scoreType == scoreType) && ToolBox.StringCompare(scoreChanges[i].category, category))
            {
                return scoreChanges[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Score changes are written under "scores" rather than the field name, and LoadJSON reads the
    /// same key.
    /// </summary>
    public void SaveJSON(Dictionary<string, object> json)
    {
        json.Add("hour", hour);            
        json.Add("otherCharacter", otherCharacter);

        List<Dictionary<string, object>> detailsArray = new List<Dictionary<string, object>>();
        for (int i = 0; i < details.size; i++)
        {
            Dictionary<string, object> detailDict = new Dictionary<string, object>();
            details[i].SaveJSON(detailDict);
            detailsArray.Add(detailDict);
        }
        json.Add("details", detailsArray);

        List<Dictionary<string, object>> scoresArray = new List<Dictionary<string, object>>();
        for (int i = 0; i < scoreChanges.size; i++)
        {
            Dictionary<string, object> scoreDict = new Dictionary<string, object>();
            scoreChanges[i].SaveJSON(scoreDict);
            scoresArray.Add(scoreDict);
        }
        json.Add("scores", scoresArray);
    }

    /// <summary>
    /// Like the activity loader, this appends to the existing details and score lists.
    /// </summary>
    public void LoadJSON(Dictionary<string, object> json)
    {
        hour = JSONHelper.AsInt(json, "hour");
        otherCharacter = JSONHelper.AsString(json, "otherCharacter");

        List<object> detailsArray = JSONHelper.AsList(json, "details");
        for (int i = 0; i < detailsArray.Count; i++)
        {
            Dictionary<string, object> detailDict = detailsArray[i] as Dictionary<string, object>;
            SimulationDebugActivityDetail detail = new SimulationDebugActivityDetail();
            detail.LoadJSON(detailDict);
            details.Add(detail);
        }

        List<object> scoresArray = JSONHelper.AsList(json, "scores");
        for (int i = 0; i < scoresArray.Count; i++)
        {
            Dictionary<string, object> scoreDict = scoresArray[i] as Dictionary<string, object>;
            SimulationDebugScoreChange score = new SimulationDebugScoreChange();
            score.LoadJSON(scoreDict);
            scoreChanges.Add(score);
        }
    }
}
public class SimulationDebugActivityDetail
{
    public string category;
    public string text;

    /// <summary>
    /// A flat pair of strings; LoadJSON reads back the same two keys.
    /// </summary>
    public void SaveJSON(Dictionary<string, object> json)
    {
        json.Add("category", category);
        json.Add("text", text);
    }

    public void LoadJSON(Dictionary<string, object> json)
    {
        category = JSONHelper.AsString(json, "category");
        text = JSONHelper.AsString(json, "text");
    }
}
