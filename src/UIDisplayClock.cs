/*
 * Writes the current in-game date as a localised month name and an ordinal day, and the time as
 * zero-padded 24-hour HH:mm. The labels are set only when Populate is called.
 */
using System;
using TMPro;
using UnityEngine;

public class UIDisplayClock : MonoBehaviour
{
    // Inspector assigned
    public TextMeshProUGUI timeText;
    public TextMeshProUGUI dateText;

    // Functions

    public void Populate ()
    {
        UpdateTimeAndDateText();
    }

    void UpdateTimeAndDateText()
    {
        DateTime currentTime = GameWorld.GameTime.CurrentDateTime;

        int dayInt = (int)currentTime.DayOfWeek;
        if (dayInt == 0)
            dayInt = 7;

        // The month name is looked up under "#months" followed by the month number, so March uses
        // "#months3".
        dateText.text = string.Format("{0} {1}", GameText.GetString("#months" + currentTime.Month), ToolBox.GetNumberAsOrdinal(currentTime.Day));

        UpdateTimeText();
    }

    void UpdateTimeText ()
    {
        DateTime currentTime = GameWorld.GameTime.CurrentDateTime;

        // DateTime.Hour runs from 0 to 23, so a time such as 9:05 pm shows as "21:05".
        timeText.text = string.Format("{0:00}:{1:00}", currentTime.Hour, currentTime.Minute);
    }
}
