/*
 * Offers one date choice: it shows the day of the month as an ordinal with a relative label, and
 * sends its date to the nearest UIDatePicker above it when selected.
 */
using System;
using TMPro;
using UnityEngine;

public class UIDatePickerButton : MonoBehaviour
{
    public TextMeshProUGUI dateText;
    public TextMeshProUGUI timeText;
    /// <summary>
    /// Set at runtime by Populate and kept out of Unity serialization.
    /// </summary>
    [NonSerialized]
    public DateTime dateTime;

    public void Populate(DateTime dateTime, string timeToDisplay)
    {
        SceneToolbox.SetActive(gameObject, true);
        this.dateTime = dateTime;
        this.dateText.text = ToolBox.GetNumberAsOrdinal(dateTime.Day);
        this.timeText.text = timeToDisplay;
    }

    public void Selected()
    {
        UIDatePicker datePicker = GetComponentInParent<UIDatePicker>();
        datePicker.PickDate(dateTime);
    }
}
