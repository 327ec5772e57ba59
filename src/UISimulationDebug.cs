/*
 * Lets a user step through recorded simulation data by hour and by day. SimulationDebugScoreChange
 * is a record that is copied to and from a JSON dictionary under fixed keys. UISimulationDebug
 * keeps a current date and time, a character index for that day, a view category and a list of
 * open character tracks. The time buttons move the date, and UpdateTime then rewrites the three
 * hour labels and calls SetupForDateTime on every track. The view buttons change the category and
 * then call UpdateTime.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SimulationDebugScoreChange
{
    public int associatedCharacterID;

    public string category;

    public SimulationDebugScoreChangeType scoreType;

    public int points;

    public int previousScore;

    public int currentScore;

    /// <summary>
    /// Keys must match those LoadJSON reads. Dictionary.Add throws if any key is already present.
    /// </summary>
    public void SaveJSON(Dictionary<string, object> json)
    {
        json.Add("characterID", associatedCharacterID);
        json.Add("category", category);
        json.Add("type", (int)scoreType);
        json.Add("points", points);
        json.Add("prevScore", previousScore);
        json.Add("currentScore", currentScore);
    }

    public void LoadJSON(Dictionary<string, object> json)
    {
        associatedCharacterID = JSONHelper.AsInt(json, "characterID");
        category = JSONHelper.AsString(json, "category");
        // The enum is stored as its int value.
        scoreType = (SimulationDebugScoreChangeType)JSONHelper.AsInt(json, "type");
        points = JSONHelper.AsInt(json, "points");
        previousScore = JSONHelper.AsInt(json, "prevScore");
        currentScore = JSONHelper.AsInt(json, "currentScore");
    }
}

public class UISimulationDebug : MonoBehaviour
{
    public Text dateText;

    public Text[] timeText;

    public UISimulationDebugCharacter characterPrefab;

    public RectTransform characterTrackRT;

    public RectTransform viewCharacterRT;

    public Text viewCharacterName;

    public Image[] viewIcons;

    public Color viewIconDefaultColor;

    public Color viewIconSelectedColor;

    private DateTime currentDateTime;

    private int viewCharacterIndex;

    private bool initialised;

    private string currentView = "activity";

    private BetterList<UISimulationDebugCharacter> characterList = new BetterList<UISimulationDebugCharacter>();

    public void Populate()
    {
        // Setup runs once; later calls keep the time, view and open tracks.
        if (!initialised)
        {
            characterPrefab.Hide();
            currentDateTime = GameWorld.GameTime.CurrentDateTime;
            UpdateViewCharacter();
            // Starts in activity view, which also calls UpdateTime to fill the labels.
            ActivityViewButtonPressed();
            initialised = true;
        }
    }

    public void CreateCharacter()
    {
        SimulationDebugDay day = SimulationDebug.GetDay(currentDateTime);
        // Nothing is created when the day has no record or the index is out of range, but the
        // add-panel state is still refreshed.
        if (day != null && viewCharacterIndex >= 0 && viewCharacterIndex < day.characters.size)
        {
            GameObject characterObject = UnityEngine.Object.Instantiate(characterPrefab.gameObject);
            UISimulationDebugCharacter characterUI = characterObject.GetComponent<UISimulationDebugCharacter>();
            SceneToolbox.SetParent(characterObject, characterTrackRT.gameObject, false);
            characterObject.transform.localScale = Vector3.one;
            characterUI.Populate(day.characters[viewCharacterIndex].id, day.characters[viewCharacterIndex].name);
            characterUI.SetupForDateTime(currentDateTime, currentView);
            characterList.Add(characterUI);
        }
        UpdateViewCharacterUIState();
    }

    public void IncrementViewCharacterIndex()
    {
        viewCharacterIndex++;
        UpdateViewCharacter();
    }

    public void DecrementViewCharacterIndex()
    {
        viewCharacterIndex--;
        UpdateViewCharacter();
    }

    public void ForwardTime()
    {
        currentDateTime += TimeSpan.FromHours(1.0);
        UpdateTime();
    }

    public void BackwardsTime()
    {
        currentDateTime -= TimeSpan.FromHours(1.0);
        UpdateTime();
    }

    public void ForwardDay()
    {
        currentDateTime += TimeSpan.FromDays(1.0);
        UpdateTime();
    }

    public void BackwardsDay()
    {
        currentDateTime -= TimeSpan.FromDays(1.0);
        UpdateTime();
    }

    public void UpdateViewCharacter()
    {
        SimulationDebugDay day = SimulationDebug.GetDay(currentDateTime);
        if (day != null)
        {
            if (day.characters.size == 0)
            {
                viewCharacterName.text = "NO CHARACTERS";
            }
            else
            {
                // An out-of-range index resets to 0, e.g. decrementing from 0 gives -1, which
                // returns to the first character.
                if (viewCharacterIndex < 0 || viewCharacterIndex > day.characters.size - 1)
                {
                    viewCharacterIndex = 0;
                }
                viewCharacterName.text = day.characters[viewCharacterIndex].name;
            }
        }
        else
        {
            viewCharacterIndex = 0;
            viewCharacterName.text = "NO CHARACTERS";
        }
    }

    public void ViewCharacterButtonPressed()
    {
        CreateCharacter();
    }

    public void DeleteCharacter(UISimulationDebugCharacter debugCharacter)
    {
        characterList.Remove(debugCharacter);
        UpdateViewCharacterUIState();
    }

    public void JumpToNow()
    {
        currentDateTime = GameWorld.GameTime.CurrentDateTime;
        UpdateTime();
    }

    public void Close()
    {
        TopDebugScreen topDebugScreen = GetComponentInParent<TopDebugScreen>();
        topDebugScreen.ReturnToMainMenu();
    }

    public void InteractionViewButtonPressed()
    {
        DeselectAllViewIcons();
        // Icon slots: 0 interaction, 1 kittybook, 2 activity, 3 location, 4 otherActivity.
        // UISimulationDebugActivityEntry uses the same order.
        viewIcons[0].color = viewIconSelectedColor;
        currentView = "interaction";
        UpdateTime();
    }

    public void KittyBookViewButtonPressed()
    {
        DeselectAllViewIcons();
        viewIcons[1].color = viewIconSelectedColor;
        currentView = "kittybook";
        UpdateTime();
    }

    public void ActivityViewButtonPressed()
    {
        DeselectAllViewIcons();
        viewIcons[2].color = viewIconSelectedColor;
        currentView = "activity";
        UpdateTime();
    }

    public void OtherActivityViewButtonPressed()
    {
        DeselectAllViewIcons();
        viewIcons[4].color = viewIconSelectedColor;
        currentView = "otherActivity";
        UpdateTime();
    }

    public void LocationViewButtonPressed()
    {
        DeselectAllViewIcons();
        viewIcons[3].color = viewIconSelectedColor;
        currentView = "location";
        UpdateTime();
    }

    private void DeselectAllViewIcons()
    {
        for (int i = 0; i < viewIcons.Length; i++)
        {
            viewIcons[i].color = viewIconDefaultColor;
        }
    }

    private void UpdateViewCharacterUIState()
    {
        // The character picker stays visible while fewer than two tracks are open, and it is moved
        // last among its siblings so it follows the tracks.
        SceneToolbox.SetActive(viewCharacterRT.gameObject, characterList.size <2);
        viewCharacterRT.SetAsLastSibling();
    }

    private void UpdateTime()
    {
        SetTimeText(currentDateTime.Hour, timeText[1]);
        // The neighbouring hours fall outside 0..23 around midnight; SetTimeText wraps them.
        SetTimeText(currentDateTime.Hour - 1, timeText[0]);
        SetTimeText(currentDateTime.Hour + 1, timeText[2]);
        for (int i = 0; i < characterList.size; i++)
        {
            characterList[i].SetupForDateTime(currentDateTime, currentView);
        }
    }

    private void SetTimeText(int hour, Text text)
    {
        // Wraps by one step only, which covers the ±1 passed in, e.g. hour 0 - 1 = -1 shows
        // "23:00-00:00".
        if (hour < 0)
        {
            hour = 23;
        }
        else if (hour > 23)
        {
            hour = 0;
        }
        int nextHour = hour + 1;
        if (nextHour > 23)
        {
            nextHour = 0;
        }
        text.text = $"{hour:00}:00-{nextHour:00}:00";
        // The date label is rewritten with the same value on each of the three calls.
        dateText.text = currentDateTime.ToLongDateString();
    }
}
