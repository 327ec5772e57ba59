/*
 * Shows a character's portrait, name, current scheduled activity, location and mood emoticon, and
 * refreshes them whenever the simulation's hour changes. Populate subscribes to HourChanged and
 * then runs the same handler once for the given hour. Hide, OnDisable and OnDestroy each remove
 * the subscription. For each hour, the handler looks up today's schedule activity, builds its
 * text, and adds a companion's name where one applies. It also resolves the location label and
 * maps the character's love score onto one of five emoticons. GetActivityText is static, so other
 * code can build the same activity string without this component.
 */
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UICharacterActivity : MonoBehaviour
{
    // Inspector assigned
    public Image characterImage;
    public TextMeshProUGUI nameText;
    public TextMeshProUGUI activityText;
    public TextMeshProUGUI locationText;

    public UIImage emoticonImage;

    /// <summary>
    /// When false, the companion's name is not appended even if one is found.
    /// </summary>
    public bool showWithText = true;

    Character character;

    public void Populate(Character character, int hour)
    {
        this.character = character;

        nameText.text = character.GetDisplayName();
        characterImage.sprite = CharacterPictureMaker.GetCharacterUIPortrait(character.GetCharacterID());

        // Removing the handler before adding it keeps a repeated Populate call from subscribing
        // twice and running the update twice per hour.
        GameWorld.GameState.gameSimulation.HourChanged -= OnGameTimeHourChanged;
        GameWorld.GameState.gameSimulation.HourChanged += OnGameTimeHourChanged;

        // The handler is called directly, so the panel is filled at once rather than at the next
        // hour change.
        OnGameTimeHourChanged(hour);

        SceneToolbox.SetActive(base.gameObject, true);
    }

    public void Hide ()
    {
        GameWorld.GameState.gameSimulation.HourChanged -= OnGameTimeHourChanged;
        SceneToolbox.SetActive(base.gameObject, false);
    }

    // Private
    void UpdateEmoticon (float value)
    {
        // Thresholds are checked from highest to lowest, so the first one the score reaches wins;
        // anything below BadLoveScore gets angry_2.
        if (value >= Thresholds.VeryGoodLoveScore())
            emoticonImage.ChangeSprite("happy_2");
        else if (value >= Thresholds.GoodLoveScore())
            emoticonImage.ChangeSprite("happy_1");
        else if (value >= Thresholds.NormalLoveScore())
            emoticonImage.ChangeSprite("neutral");
        else if (value >= Thresholds.BadLoveScore())
            emoticonImage.ChangeSprite("angry_1");
        else
            emoticonImage.ChangeSprite("angry_2");
    }

    void OnGameTimeHourChanged(int hour)
    {
        // With no activity for this hour, all labels keep whatever they showed before.
        ScheduleActivity activity = character.schedule.Today.GetScheduleActivityForHour(hour);

        if (activity != null)
        {
            UpdateCurrentActivity(activity);

            UpdateLocation(activity);

            if (emoticonImage != null)
            {
                UpdateEmoticon(character.Relationships.loveScore);
            }
        }
    }

    /// <summary>
    /// Returns an empty string for interest or planned-event rows whose type column holds none of
    /// the three recognised values.
    /// </summary>
    public static string GetActivityText (ScheduleActivity activity, Character character)
    {
        string activityString = string.Empty;

        if (activity.scheduleType == ScheduleActivityType.Chores)
        {
            // A skipped chore is shown as "not " followed by the chore's text.
            if (character.State.choresTracking.skippedLastChore == true)
                activityString = "not " + GameText.GetString(activity.associatedKey);
            else
                activityString = GameText.GetString(activity.associatedKey);
        }
        else if (activity.scheduleType == ScheduleActivityType.Interest || activity.scheduleType == ScheduleActivityType.PlannedEvent)
        {
            SpreadsheetTable activityTable = SpreadsheetDatabase.Instance.GetTable("activities");
            SpreadsheetTableRow activityRow = activityTable.GetRowByKey(activity.activityKey);

            // Column index 3 of the activities table holds the activity subtype that picks the
            // wording.
            string interestActType = activityRow.GetValueFromColumnIndex(3);
            if (ToolBox.StringCompare(interestActType, "interest-do"))
            {
                activityString = InterestOccupationHelper.GetActiveInterestString(activity.associatedKey, true);
            }
            else if (ToolBox.StringCompare(interestActType, "interest-research"))
            {
                // The activity's text has its @interest placeholder replaced by the text of the
                // associated interest.
                activityString = GameText.GetString(activity.activityKey).Replace("@interest", GameText.GetString(activity.associatedKey));
            }
            else if (ToolBox.StringCompare(interestActType, "planned-event"))
            {
                activityString = GameText.GetString(activity.activityKey);
            }
        }
        else if (activity.scheduleType != ScheduleActivityType.PlannedEvent)
        {
            // Every remaining schedule type uses the text for its activity key directly.
            activityString = GameText.GetString(activity.activityKey);
        }

        return activityString;
    }

    void UpdateCurrentActivity (ScheduleActivity activity)
    {
        if (activityText != null)
        {
            activityText.text = string.Empty;

            activityText.text = GetActivityText(activity, character);

            // Work activities never show a companion, even when other characters are listed.
            if (activity.otherCharacterIDs.size > 0 && activity.scheduleType != ScheduleActivityType.Work)
            {
                Character otherchar = null;

                // If someone else owns the event, that owner is the companion. Otherwise the
                // companion is the first listed character who is not this one.
                if (activity.eventOwnerID != character.GetCharacterID())
                    otherchar = GameWorld.GameState.GetCharacterByID(activity.eventOwnerID);
                else
                {
                    for (int i = 0; i < activity.otherCharacterIDs.size; ++i)
                    {
                        if (activity.otherCharacterIDs[i] != character.GetCharacterID())
                        {
                            otherchar = GameWorld.GameState.GetCharacterByID(activity.otherCharacterIDs[i]);
                            break;
                        }
                    }
                }

                if (otherchar != null && showWithText == true)
                {
                    // An empty activity string becomes "With X" instead of " with X", so the label
                    // never starts with a space.
                    if (string.IsNullOrEmpty(activityText.text) == false)
                        activityText.text += " with " + otherchar.GetDisplayName();
                    else
                        activityText.text += "With " + otherchar.GetDisplayName();
                }
            }
        }
    }

    void UpdateLocation(ScheduleActivity activity)
    {
        if (locationText != null)
        {
            // Checks are ordered so that the character's own house becomes "Home" before the
            // generic house match can label it with the owner's name.
            if (LocationHelper.IsLocationOwnHouse(character, activity.location))
                locationText.text = "Home";
            else if (activity.location.Contains(LocationHelper.homeString))
            {
                // A house location is labelled with the event owner's first name.
                Character characterWhoseHouseThisIs = GameWorld.GameState.GetCharacterByID(activity.eventOwnerID);
                locationText.text = GameText.Hardcoded(string.Format("{0}'s house", characterWhoseHouseThisIs.firstName));
            }
            else if (LocationHelper.IsOutOfTownLocation(activity.location))
            {
                string loc = GameText.GetString(activity.location);
                // The first letter is uppercased and the rest lowercased, so "CITY PARK" becomes
                // "City park".
                locationText.text = char.ToUpper(loc [0]) + loc.Substring(1).ToLower();
            }
            else
            {
                string hardText = GameText.Hardcoded(GameText.GetString(activity.location));
                locationText.text = char.ToUpper(hardText [0]) + hardText.Substring(1).ToLower();
            }
        }
    }

    /// <summary>
    /// Unsubscribing here too keeps a disabled or destroyed panel from receiving hour events.
    /// </summary>
    void OnDisable()
    {
        GameWorld.GameState.gameSimulation.HourChanged -= OnGameTimeHourChanged;
    }

    void OnDestroy()
    {
        GameWorld.GameState.gameSimulation.HourChanged -= OnGameTimeHourChanged;
    }
}
